/*
 * Tests the barcode processor fed by OPOS scanners and its rule for when any scanner counts as
 * configured. It also tests the keyboard driver's packing of card prefix and suffix keys, the ANSI
 * keyboard processor that collects a card typed between a prefix and a suffix, and the abort key
 * check. The keyboard processor tests call its private CheckNewKey by reflection, one key event at
 * a time, then read the results and the collected Card.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Interop;
using Brarovo.Framework.Common.CardProcessor;
using Brarovo.Framework.Windows;
using Brarovo.Input.Processors;
using Brarovo.Input.Processors.BarcodeDrivers;
using OposScanner_1_8_Lib;
using Xunit;

namespace Brarovo.Tests
{
    public class InputProcessorsTests
    {
        /// <summary>
        /// A plain settings holder; each test fills only the properties it needs and leaves the
        /// rest null, false or zero.
        /// </summary>
        private sealed class Config : ICardReaderConfig
        {
            public List<string> OPOSBarcodeScanerName { get; set; }
            public List<string> ComBarcodeScanerPort { get; set; }
            public bool UseKeyboardBarcodeScaner { get; set; }
            public bool Configured { get; set; }
            public uint BarcodeReaderTimeout { get; set; }
        }

        [Fact]
        public void BarcodeProcessorDeliversOposScansAndErrorsWhileAttached()
        {
            // Unique device names keep these scanners apart from any others used through the
            // static scanner class.
            var names = new List<string> { "Test-" + Guid.NewGuid(), "Test-" + Guid.NewGuid() };
            var config = new Config { OPOSBarcodeScanerName = names };
            var processor = new BarcodeProcessor();
            var scans = new List<MagnetTrackData>();
            var failures = new List<object>();
            processor.CardRollSucceeded += (sender, e) => scans.Add(e.Value);
            processor.CardRollFailed += (sender, e) => failures.Add(e.Value);

            // The processor is active because the OPOS name list is not empty.
            Assert.True(processor.CheckIsActive(config));
            processor.Configurate(config);
            // Before Attach the scan is not accepted, so no scan event comes from it.
            Assert.False(OPOSScannerClass.Scan(names[0], "1"));
            processor.Attach();
            Assert.True(processor.Enabled);
            // While attached, each accepted scan raises CardRollSucceeded with the scanned data
            // and a device name that contains the scanner name.
            Assert.True(OPOSScannerClass.Scan(names[0], "4600000000017"));
            Assert.True(OPOSScannerClass.Scan(names[0], "4600000000024"));
            // An error on the second scanner is expected to raise CardRollFailed once, with a text
            // that carries both result codes.
            OPOSScannerClass.Error(names[1], 111, 5);
            processor.Detach();

            Assert.False(processor.Enabled);
            // After Detach the scanner no longer accepts scans.
            Assert.False(OPOSScannerClass.Scan(names[1], "2"));
            Assert.Equal(new[] { "4600000000017", "4600000000024" }, scans.Select(scan => scan.Data));
            Assert.Contains(names[0], scans[0].DeviceName);
            Assert.Contains("ResultCode=111, ResultCodeExtended=5", (string)failures.Single());
        }

        [Fact]
        public void BarcodeProcessorIsActiveForAnyConfiguredScanner()
        {
            var processor = new BarcodeProcessor();
            // With both lists null or empty and the keyboard flag off, no scanner is configured;
            // one COM port or the keyboard flag alone is enough.
            Assert.False(processor.CheckIsActive(new Config()));
            Assert.False(processor.CheckIsActive(new Config { OPOSBarcodeScanerName = new List<string>(), ComBarcodeScanerPort = new List<string>() }));
            Assert.True(processor.CheckIsActive(new Config { ComBarcodeScanerPort = new List<string> { "COM1" } }));
            Assert.True(processor.CheckIsActive(new Config { UseKeyboardBarcodeScaner = true }));
        }

        [Fact]
        public void KeyboardDriverKeepsCardKeysInTypedOrder()
        {
            var driver = new BarcodeKeyboardDriver(true, new[] { WinApi.VK_SHIFT, 'A', 'B' }, new int[] { 'B', 'C' }, 100);
            // Reads a private short[] field of the driver by reflection.
            Func<string, short[]> keys = name => (short[])typeof(BarcodeKeyboardDriver).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(driver);

            // Shift is folded into the key after it as 0x100: 'A' is 0x41, so Shift then 'A'
            // becomes 0x141. 'B' stays 0x42, and the suffix keeps 0x42, 0x43 in the given order.
            Assert.Equal(new short[] { 0x141, 0x42 }, keys("cardPrefixKeys"));
            Assert.Equal(new short[] { 0x42, 0x43 }, keys("cardSuffixKeys"));
        }

        // Mono's WindowsBase leaves MSG's members unimplemented, so ProcessMessage, which reads
        // msg.message, cannot run here; the card detection under it takes the key alone.
        private static KeyboardProcessResult Send(KeyboardMessageProcessor processor, bool keydown, int key)
        {
            // CheckNewKey is private to AnsiMessageProcessor, so it is invoked by reflection with
            // an empty MSG.
            var checkNewKey = typeof(AnsiMessageProcessor).GetMethod("CheckNewKey", BindingFlags.Instance | BindingFlags.NonPublic);
            return (KeyboardProcessResult)checkNewKey.Invoke(processor, new object[] { keydown, key, default(MSG) });
        }

        private static List<KeyboardProcessResult> Type(KeyboardMessageProcessor processor, params int[] keys)
        {
            // Each key yields a key-down result and then a key-up result, so n keys give 2n
            // results.
            var results = new List<KeyboardProcessResult>();
            foreach (var key in keys)
            {
                results.Add(Send(processor, true, key));
                results.Add(Send(processor, false, key));
            }
            return results;
        }

        private static KeyboardMessageProcessor CardReader(params int[] suffix)
        {
            var processor = new AnsiMessageProcessor();
            // The prefix is always 'P'; with no arguments the suffix list is empty.
            processor.SetupPrefixAndSuffix(new List<int> { 'P' }, suffix.ToList());
            return processor;
        }

        [Fact]
        public void AnsiMessageProcessorReadsCardBetweenPrefixAndSuffix()
        {
            var processor = CardReader('S');

            // Eight keys give sixteen results. The key-down of the prefix starts the timer, every
            // later event up to the last is handled, and the key-up of Return completes the card.
            var results = Type(processor, 'P', '1', 0xBB, '2', 0xBE, '3', 'S', WinApi.VK_RETURN);

            Assert.Equal(KeyboardProcessResult.START_TIMER, results[0]);
            Assert.All(results.Skip(1).Take(results.Count - 2), result => Assert.Equal(KeyboardProcessResult.MESSAGE_HANDLED, result));
            Assert.Equal(KeyboardProcessResult.CARD_RECEIVED, results.Last());
            // The card excludes prefix and suffix; 0xBB appears as '=' and 0xBE adds nothing, so
            // 1, 0xBB, 2, 0xBE, 3 give "1=23".
            Assert.Equal("1=23", processor.Card);
        }

        [Fact]
        public void AnsiMessageProcessorGivesBackWhatIsNotACard()
        {
            // With an empty suffix, the prefix alone is expected to be given back, as is a first
            // key that is not the prefix; a first Return is given back with a repost.
            Assert.Equal(KeyboardProcessResult.RESEND_BUFFER, Send(CardReader(), true, 'P'));
            Assert.Equal(KeyboardProcessResult.RESEND_BUFFER, Send(CardReader('S'), true, 'X'));
            Assert.Equal(KeyboardProcessResult.RESEND_BUFFER_REPOST, Send(CardReader('S'), true, WinApi.VK_RETURN));

            var wrongSuffix = CardReader('S');
            // 'T' where the suffix 'S' is expected makes the final Return give back the buffer as
            // handled, and no card is kept.
            Assert.Equal(KeyboardProcessResult.RESEND_BUFFER_HANDLED, Type(wrongSuffix, 'P', '1', 'T', WinApi.VK_RETURN).Last());
            Assert.Equal(string.Empty, wrongSuffix.Card);
        }

        [Fact]
        public void AbortKeysAreThoseThatCannotBeOnATrack()
        {
            // 0x1B and 0x20 are expected abort keys. The listed keys, including 187 (0xBB) and 190
            // (0xBE) from the card test, are not.
            Assert.True(KeyboardMessageProcessor.IsAbortKey((IntPtr)0x1B));
            Assert.True(KeyboardMessageProcessor.IsAbortKey((IntPtr)0x20));
            Assert.All(new[] { 'A', '7', 13, 16, 187, 188, 190, 191 },
                key => Assert.False(KeyboardMessageProcessor.IsAbortKey((IntPtr)key)));
        }
    }
}
