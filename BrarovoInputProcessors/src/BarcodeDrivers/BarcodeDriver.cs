/*
 * Base type for barcode drivers: subclasses implement Open, Close and Enabled and call
 * OnBarcodeScanned, which raises BarcodeScanned with the driver as sender, a source name and the
 * scanned text.
 */
namespace Brarovo.Input.Processors.BarcodeDrivers
{
    internal abstract class BarcodeDriver
    {
        public abstract bool Enabled { get; set; }

        public delegate void BarcodeScannedHandler(object sender, string name, string data);
        public delegate void ScanerErrorHandler(object sender, string data);

        public event BarcodeScannedHandler BarcodeScanned;

        public abstract void Open();
        public abstract void Close();

        protected void OnBarcodeScanned(string name, string data)
        {
            var handler = BarcodeScanned;
            if (handler != null)
            {
                handler(this, name, data);
            }
        }
    }
}
