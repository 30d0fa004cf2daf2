/*
 * Wraps an OPOS scanner control object as a barcode driver. The constructor hooks the control's
 * events, and Open opens the device by Name, claims it and enables data events. Each DataEvent
 * reads ScanData, passes it on through BarcodeScanned and re-enables data events for the next
 * scan. Control errors are formatted into a text message and raised through ScanerError.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using log4net;
using OposScanner_1_8_Lib;
using Brarovo.Framework.Common;

namespace Brarovo.Input.Processors.BarcodeDrivers
{
    internal sealed class BarcodeOPOSDriver : BarcodeDriver
    {
        const int OposSuccess = 0;

        public event ScanerErrorHandler ScanerError;

        public string Name { get; private set; }

        readonly OPOSScannerClass driver;

        readonly OPOSScanner iDriver;
        
        readonly _IOPOSScannerEvents_Event iEvents;
        
        private static readonly ILog Log = LogFactory.Instance.GetLogger(typeof (BarcodeOPOSDriver));

        public BarcodeOPOSDriver(string name)
        {
            Name = name;
            driver = new OPOSScannerClass();
            iDriver = driver;
            iEvents = driver;
            iEvents.DataEvent += driver_DataEvent;
            iEvents.ErrorEvent += driver_ErrorEvent;
            iEvents.DirectIOEvent += driver_DirectIOEvent;
            iEvents.StatusUpdateEvent += driver_StatusUpdateEvent;
        }

        /// <summary>
        /// Reads and writes the device's DeviceEnabled property directly, with no local state.
        /// </summary>
        public override bool Enabled
        {
            get
            {
                return iDriver.DeviceEnabled;
            }
            set
            {
                iDriver.DeviceEnabled = value;
            }
        }

        void ClearData()
        {
        }

        public override void Open()
        {
            // Returns early if already enabled. A failed Open or ClaimDevice is only logged, and
            // the device is left disabled.
            if (Enabled)
            {
                return;
            }
            ClearData();
            int resultCode = iDriver.Open(Name);
            if (resultCode != OposSuccess)
            {
                Log.Error("Cannot open driver result=" + resultCode);
                return;
            }
            // In OPOS, a timeout of -1 waits indefinitely for the claim.
            resultCode = iDriver.ClaimDevice(-1);
            if (resultCode != OposSuccess)
            {
                Log.Error("Cannot claim driver result=" + resultCode);
                return;
            }
            iDriver.FreezeEvents = false;
            iDriver.DataEventEnabled = true;
            // With AutoDisable false, the device stays enabled after each scan instead of
            // disabling itself.
            iDriver.AutoDisable = false;
            Enabled = true;
        }

        public override void Close()
        {
            // Disables, releases and closes the device in that order; the result codes are not
            // checked.
            Enabled = false;
            ClearData();
            iDriver.ReleaseDevice();
            iDriver.Close();
        }

        void driver_DataEvent(int status)
        {
            string data = iDriver.ScanData;
            Log.Info("scanData=" + data);
            OnBarcodeScanned(String.Format(@"<OPOSDriver name=""{0}""/>", Name), data);
            // OPOS clears DataEventEnabled when it delivers a data event, so it is set again here
            // to receive the next scan.
            iDriver.DataEventEnabled = true;
        }

        void driver_ErrorEvent(int resultCode, int resultCodeExtended, int errorLocus, ref int pErrorResponse)
        {
            // The message combines the driver name, the result codes and the error locus.
            // pErrorResponse is left as the control passed it.
            if (ScanerError != null)
            {
                ScanerError(this, String.Format("{0} \"{1}\" error.\nResultCode={2}, ResultCodeExtended={3}, ErrorLocus={4}", "BarcodeProcessor::BarcodeOPOSDriver", Name, resultCode, resultCodeExtended, errorLocus));
            }
        }
        
        [SuppressMessage("ReSharper", "UnusedParameter.Local")]
        void driver_DirectIOEvent(int eventNumber, ref int pData, ref string pString)
        {
        }

        [SuppressMessage("ReSharper", "UnusedParameter.Local")]
        void driver_StatusUpdateEvent(int data)
        {
        }
    }
}
