/*
 * Reads barcodes from a serial port at 9600 baud and reports them through events. Open creates the
 * port, sizes the shared BarcodeBuffer and subscribes to DataReceived. Each DataReceived call
 * appends the incoming characters and treats the buffer as a complete barcode once it holds a CR
 * or LF. The first chunk of a scan raises CardRollStarted and starts a three-second timeout.
 * Unless a completed scan or an error cancels it first, the timeout clears the buffer and raises
 * CardRollFailed. The buffer, the cancellation source and the read-start flag are shared between
 * the serial event thread and the timeout continuation, so they are used under lockObject.
 */
using System;
using System.IO.Ports;
using System.Threading;
using System.Threading.Tasks;
using log4net;
using JetBrains.Annotations;
using LogFactory = Brarovo.Framework.Common.LogFactory;

namespace Brarovo.Input.Processors.BarcodeDrivers
{
    internal sealed class BarcodeComDriver : BarcodeDriver
    {
        private static readonly ILog Log = LogFactory.Instance.GetLogger(typeof(BarcodeComDriver));
        private const int BaudRate = 9600;

        private readonly object lockObject = new object();

        /// <summary>
        /// Used both to detect a finished scan and to trim the terminator off the result.
        /// </summary>
        private readonly char[] newLine = "\r\n".ToCharArray();

        private readonly BarcodeBuffer buffer = new BarcodeBuffer();
        private readonly string comPort;
        private CancellationTokenSource cts;

        private bool isReadStart;

        /// <summary>
        /// Counted from the first chunk of a scan, not from the latest one.
        /// </summary>
        private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(3);

        private SerialPort port;

        public BarcodeComDriver(string comPort)
        {
            this.comPort = comPort;
        }

        /// <summary>
        /// Does nothing once Close has nulled the port, so a timeout that fires after Close leaves
        /// the buffer alone.
        /// </summary>
        private void ClearBuffer()
        {
            if (port == null)
            {
                return;
            }
            buffer.Clear();
        }

        public override bool Enabled
        {
            get { return port != null && port.IsOpen; }
            set { }
        }

        public override void Open()
        {
            // Calling Open on an open port does nothing; otherwise any stale port is closed and
            // replaced.
            if (Enabled)
            {
                return;
            }

            Close();

            port = new SerialPort(comPort, BaudRate);
            lock (lockObject)
            {
                // Capacity is half the port's read buffer, e.g. 4096 gives 2048 chars. It must be
                // set before ClearBuffer, which allocates Data from Size and runs only once port
                // is non-null.
                buffer.Size = port.ReadBufferSize / 2;
                ClearBuffer();
            }
            try
            {
                port.Open();
            }
            catch (Exception e)
            {
                Log.Warn("Cannot open port: " + e.Message);
            }
            Log.Info("Barcode driver opened on port " + comPort);

            port.PinChanged += port_PinChanged;
            port.DataReceived += port_DataReceived;
            port.ErrorReceived += port_ErrorReceived;
        }

        public override void Close()
        {
            if (port != null && port.IsOpen)
            {
                port.Close();
            }

            // A null port makes Enabled false and makes later handler calls and ClearBuffer return
            // early.
            port = null;
        }

        private static void port_PinChanged([NotNull] object sender, SerialPinChangedEventArgs e)
        {
        }

        private void port_DataReceived([NotNull] object sender, SerialDataReceivedEventArgs e)
        {
            if (port == null)
            {
                Log.Warn($"{nameof(port)} == null");
                return;
            }

            if (e.EventType == SerialData.Chars)
            {
                try
                {
                    lock (lockObject)
                    {
                        // An empty buffer means this chunk begins a new scan.
                        isReadStart = buffer.Length == 0;
                    }
                    if (isReadStart)
                    {
                        lock (lockObject)
                        {
                            cts = new CancellationTokenSource();
                        }
                        OnCardRollStarted(this, System.EventArgs.Empty);
                        // The continuation runs only if the delay finishes uncancelled; the
                        // IsCancellationRequested check under the lock also catches a cancel that
                        // lands after the delay ends but before the continuation takes the lock.
                        Task.Delay(Timeout, cts.Token).ContinueWith(_ =>
                        {
                            var isNeedTimeoutMessage = false;
                            lock (lockObject)
                            {
                                if (!cts.IsCancellationRequested)
                                {
                                    ClearBuffer();
                                    isNeedTimeoutMessage = true;
                                }
                            }
                            if (isNeedTimeoutMessage)
                            {
                                OnCardRollFailed(this, new Framework.Common.EventArgs<object>(Front.Localization.Resources.InputProcessorsLocalResources.TimeoutBarcodeReader));
                            }
                        }, TaskContinuationOptions.NotOnCanceled);
                    }

                    var tmp = new char[port.BytesToRead];
                    var count = port.Read(tmp, 0, tmp.Length);

                    lock (lockObject)
                    {
                        // CopyTo throws ArgumentException when the chunk does not fit in the space
                        // left in Data, and the catch below reports that as a buffer overflow.
                        tmp.CopyTo(buffer.Data, buffer.Length);
                        buffer.Length += count;
                    }
                }
                catch (Exception exc)
                {
                    // Overflow drops the partial scan and cancels the timeout, so no second
                    // failure event follows.
                    if (exc is ArgumentException)
                    {
                        Log.Warn("ArgumentException = " + exc.Message);
                        lock (lockObject)
                        {
                            ClearBuffer();
                            if (cts != null)
                            {
                                cts.Cancel();
                            }
                        }
                        OnCardRollFailed(this, new Framework.Common.EventArgs<object>(Front.Localization.Resources.InputProcessorsLocalResources.BufferOverflow));
                        return;
                    }

                    // IsSerialIoException also lists ArgumentException, but that case has already
                    // returned above; here the buffer is kept and only the timeout is cancelled.
                    if (IsSerialIoException(exc))
                    {
                        Log.Warn("Connection error = " + exc.Message);
                        lock (lockObject)
                        {
                            if (cts != null)
                            {
                                cts.Cancel();
                            }
                        }
                        OnCardRollFailed(this, new Framework.Common.EventArgs<object>(Front.Localization.Resources.InputProcessorsLocalResources.ConnectionError));
                        return;
                    }

                    // Any other exception just empties the buffer and raises no event.
                    Log.Error("Read error = " + exc.Message, exc);
                    lock (lockObject)
                    {
                        ClearBuffer();
                    }
                    return;
                }
            }
            else if (e.EventType == SerialData.Eof)
            {
                Log.Info("e.EventType == SerialData.Eof");
            }

            string barcode = null;
            lock (lockObject)
            {
                // A found barcode cancels the timeout and resets the buffer before the events are
                // raised outside the lock.
                barcode = GetBarcode();
                if (barcode != null)
                {
                    Log.Info("Barcode Scanned: code=" + barcode);
                    if (cts != null)
                    {
                        cts.Cancel();
                    }
                    ClearBuffer();
                }
            }
            if (barcode == null)
            {
                return;
            }

            // CardRollCompleted comes before BarcodeScanned; the name argument identifies the
            // source port in a small XML-like tag.
            OnCardRollCompleted(this, System.EventArgs.Empty);
            OnBarcodeScanned("<ComDriver portName=" + comPort + "/>", barcode);
        }

        private void port_ErrorReceived([NotNull] object sender, SerialErrorReceivedEventArgs e)
        {
            // Line errors drop any partial scan; no failure event is raised here.
            Log.Warn("Error Receives: EventType=" + e.EventType);
            lock (lockObject)
            {
                ClearBuffer();
            }
        }

        [CanBeNull]
        private string GetBarcode()
        {
            // The whole array is converted, so slots past Length hold the NULs left by Clear. new
            // char[1] is a one-element array holding '\0', so "12345\r\n" followed by NULs first
            // trims to "12345\r\n" and then to "12345".
            var dataStr = new string(buffer.Data);

            if (dataStr.IndexOfAny(newLine) == -1)
            {
                return null;
            }
            return dataStr.Trim(new char[1]).Trim(newLine);
        }

        public event EventHandler CardRollStarted;

        private void OnCardRollStarted(object sender, System.EventArgs e)
        {
            if (CardRollStarted != null)
            {
                CardRollStarted(sender, e);
            }
        }

        public event EventHandler CardRollCompleted;

        private void OnCardRollCompleted(object sender, System.EventArgs e)
        {
            var handler = CardRollCompleted;
            if (handler != null)
            {
                handler(this, System.EventArgs.Empty);
            }
        }

        /// <summary>
        /// Raised from the serial event thread for read errors and from the timeout continuation
        /// for timeouts, so handlers may run on either.
        /// </summary>
        public event EventHandler<Framework.Common.EventArgs<object>> CardRollFailed;

        private void OnCardRollFailed(object sender, Framework.Common.EventArgs<object> e)
        {
            if (CardRollFailed != null)
            {
                CardRollFailed(sender, e);
            }
        }

        private static bool IsSerialIoException(Exception e)
        {
            return e is InvalidOperationException || e is ArgumentException ||
                e is System.IO.IOException || e is UnauthorizedAccessException || e is TimeoutException;
        }
    }
}
