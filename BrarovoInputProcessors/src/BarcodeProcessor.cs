/*
 * Combines the configured barcode drivers into one card processor. Configurate rebuilds the driver
 * list from the reader config: one OPOS driver per scanner name, one COM driver per port and an
 * optional keyboard driver, each with its events hooked. Attach opens the drivers and Detach
 * closes them. A scan from any driver becomes CardRollSucceeded carrying MagnetTrackData. Start,
 * completion, failure and error events from the drivers are re-raised with the processor as
 * sender.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using log4net;
using Brarovo.Framework.Common;
using Brarovo.Framework.Common.CardProcessor;
using Brarovo.Input.Processors.BarcodeDrivers;

namespace Brarovo.Input.Processors
{
    public sealed class BarcodeProcessor : Framework.Common.CardProcessor.Processor
    {
        /// <summary>
        /// Active when at least one OPOS scanner name or COM port is listed, or the keyboard
        /// scanner is on. Because &amp;&amp; binds tighter than ||, each null check guards its own
        /// Count.
        /// </summary>
        public override bool CheckIsActive(ICardReaderConfig config)
        {
            return config.OPOSBarcodeScanerName != null && config.OPOSBarcodeScanerName.Count > 0 ||
                   config.ComBarcodeScanerPort != null && config.ComBarcodeScanerPort.Count > 0 ||
                   config.UseKeyboardBarcodeScaner;
        }

         /// <summary>
         /// True only when every driver is enabled. With no drivers, All returns true, so Attach
         /// does nothing.
         /// </summary>
         public override bool Enabled
         {
             get
             {
                 return drivers.All(driver => driver.Enabled);
             }
             set
             {
                 drivers.ForEach(driver =>
                     {
                         driver.Enabled = value;
                     });
             }
         }

         /// <summary>
         /// If any driver is disabled, Open is called on all of them; the OPOS and keyboard drivers
         /// return from Open early when already enabled.
         /// </summary>
         public override void Attach()
         {
             if (Enabled)
             {
                 return;
             }
             Log.Info("Attach");
             foreach (var driver in drivers)
             {
                 driver.Open();
             }
         }

         readonly List<BarcodeDriver> drivers = new List<BarcodeDriver>();

         /// <summary>
         /// Closes and drops the old drivers, then creates new ones without opening them; only
         /// Attach opens them. A null name or port list is treated as empty.
         /// </summary>
         public override void Configurate([NotNull] ICardReaderConfig config)
         {
             Log.Info("Configurate");
             ClearDrivers();
             foreach (var scannerName in config.OPOSBarcodeScanerName ?? new List<string>())
             {
                 BarcodeOPOSDriver driver = new BarcodeOPOSDriver(scannerName);
                 driver.BarcodeScanned += driver_BarcodeScanned;
                 // OPOS drivers report problems through ScanerError, not through the card roll
                 // events.
                 driver.ScanerError += driver_ScanerError;
                 drivers.Add(driver);
                 Log.Info("Add Driver " + driver.Name);
             }
             foreach (var comPort in config.ComBarcodeScanerPort ?? new List<string>())
             {
                 BarcodeComDriver driver = new BarcodeComDriver(comPort);
                 driver.CardRollStarted += driver_CardRollStarted;
                 driver.CardRollCompleted += driver_CardRollCompleted;
                 driver.CardRollFailed += driver_CardRollFailed;
                 driver.BarcodeScanned += driver_BarcodeScanned;
                 drivers.Add(driver);
                 Log.Info("Add Driver COM-port");
             }
             if (config.UseKeyboardBarcodeScaner)
             {
                 // The config must also implement INonPOSCardReaderConfig to supply the prefix and
                 // suffix keys; otherwise the cast throws InvalidCastException.
                 BarcodeKeyboardDriver driver = new BarcodeKeyboardDriver(config.Configured,
                     ((INonPOSCardReaderConfig)config).CardReaderPrefix, ((INonPOSCardReaderConfig)config).CardReaderSuffix, config.BarcodeReaderTimeout);
                 driver.CardRollStarted += driver_CardRollStarted;
                 driver.CardRollFailed += driver_CardRollFailed;
                 driver.CardRollCompleted += driver_CardRollCompleted;
                 driver.BarcodeScanned += driver_BarcodeScanned;
                 drivers.Add(driver);
                 Log.Info("Add Driver Keyboard");
             }
         }

         public override void Detach()
         {
             Log.Info("Detach");
             foreach (var driver in drivers)
             {
                 driver.Close();
             }
         }

         public override void Claim()
         {
             base.Claim();
             Log.Info("Claim");
         }

         public override void Release()
         {
             base.Release();
             Log.Info("Release");
         }

         /// <summary>
         /// Detach runs before Clear, so every old driver is closed while it is still in the list.
         /// </summary>
         void ClearDrivers()
         {
             Detach();
             drivers.Clear();
         }

         /// <summary>
         /// The sender's string form goes into the class attribute of the first MagnetTrackData
         /// argument. The driver's name tag is passed third, and the scanned data is passed both
         /// second and fourth.
         /// </summary>
         void driver_BarcodeScanned(object sender, string name, string data)
         {
             Log.Info(String.Format("BarcodeScanned - name={0}; data={1}", name, data));
             var trackData = new MagnetTrackData(
                 String.Format(@"<barcode class=""{0}""/>", sender),
                 data,
                 name,
                 data);
             OnCardRollSucceeded(this, new EventArgs<MagnetTrackData>(trackData));
         }

         void driver_ScanerError(object sender, string data)
         {
             Log.Error(String.Format("ScanerError - data={0}", data));
             OnCardRollFailed(this, new EventArgs<object>(data));
         }

         void driver_CardRollFailed(object sender, EventArgs<object> eventArgs)
         {
             OnCardRollFailed(this, eventArgs);
         }
    
         /// <summary>
         /// The started and completed relays drop the driver's arguments and pass EventArgs.Empty;
         /// the failure relay keeps the original arguments.
         /// </summary>
         void driver_CardRollCompleted(object sender, EventArgs eventArgs)
         {
             OnCardRollCompleted(this, EventArgs.Empty);
         }
       
         void driver_CardRollStarted(object sender, EventArgs eventArgs)
         {
             OnCardRollStarted(this, EventArgs.Empty);
         }
         
         static readonly ILog Log = LogFactory.Instance.GetLogger(typeof(BarcodeProcessor));
    }
}
