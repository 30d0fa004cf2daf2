/*
 * Configures a BarcodeProcessor with two OPOS scanner names and no COM ports, and subscribes to
 * its success and failure events. It then attaches the processor, drives two scans and one error
 * through OPOSScannerClass by scanner name, and detaches it. Enabled is printed after Attach and
 * after Detach. The last line prints what Scan returns once the processor is detached.
 */
using System;
using System.Collections.Generic;
using Brarovo.Framework.Common.CardProcessor;
using Brarovo.Input.Processors;
using OposScanner_1_8_Lib;

namespace Brarovo.Examples
{
    /// <summary>
    /// The host configures a barcode processor with two OPOS scanners, which scan and fail.
    /// </summary>
    internal static class ProcessorsExample
    {
        /// <summary>
        /// Holds the settings the processor reads; UseKeyboardBarcodeScaner is left false, so only
        /// the OPOS names take part.
        /// </summary>
        private sealed class Config : ICardReaderConfig
        {
            public List<string> OPOSBarcodeScanerName { get; set; }
            public List<string> ComBarcodeScanerPort { get; set; }
            public bool UseKeyboardBarcodeScaner { get; set; }
            public bool Configured { get; set; }
            public uint BarcodeReaderTimeout { get; set; }
        }

        public static void Run()
        {
            var config = new Config
            {
                OPOSBarcodeScanerName = new List<string> { "Scanner1", "Scanner2" },
                ComBarcodeScanerPort = new List<string>(),
                Configured = true,
                BarcodeReaderTimeout = 1000
            };
            var processor = new BarcodeProcessor();
            processor.CardRollSucceeded += (sender, e) =>
                Console.WriteLine("CardRollSucceeded: {0} data={1} device={2}", e.Value.Source, e.Value.Data, e.Value.DeviceName);
            processor.CardRollFailed += (sender, e) => Console.WriteLine("CardRollFailed: {0}", e.Value);

            // CheckIsActive is called before Configurate, so it judges from the config object
            // alone.
            Console.WriteLine("active: {0}", processor.CheckIsActive(config));
            processor.Configurate(config);
            processor.Attach();
            Console.WriteLine("attached, enabled: {0}", processor.Enabled);
            // Each Scan names the device, so the success handler can show the source, the data and
            // the device name for each scanner.
            OPOSScannerClass.Scan("Scanner1", "4600000000017");
            OPOSScannerClass.Scan("Scanner2", "2000000000015");
            // The error is raised on the second scanner only; the failure handler prints just the
            // event's Value.
            OPOSScannerClass.Error("Scanner2", 111, 0);
            processor.Detach();
            Console.WriteLine("detached, enabled: {0}", processor.Enabled);
            Console.WriteLine("scan after detach raised: {0}", OPOSScannerClass.Scan("Scanner1", "4600000000017"));
        }
    }
}
