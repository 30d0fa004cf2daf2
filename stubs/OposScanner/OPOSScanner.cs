// Stand-in for the OPOS scanner COM library OposScanner_1_8_Lib: a plain device replacement,
// with only the members that Brarovo.Input.Processors calls. Scan and Error play the device.
using System.Collections.Generic;

namespace OposScanner_1_8_Lib
{
    public delegate void _IOPOSScannerEvents_DataEventEventHandler(int Status);
    public delegate void _IOPOSScannerEvents_ErrorEventEventHandler(int ResultCode, int ResultCodeExtended, int ErrorLocus, ref int pErrorResponse);
    public delegate void _IOPOSScannerEvents_DirectIOEventEventHandler(int EventNumber, ref int pData, ref string pString);
    public delegate void _IOPOSScannerEvents_StatusUpdateEventEventHandler(int Data);

    public interface OPOSScanner
    {
        bool DeviceEnabled { get; set; }
        bool DataEventEnabled { get; set; }
        bool FreezeEvents { get; set; }
        bool AutoDisable { get; set; }
        string ScanData { get; }
        int Open(string DeviceName);
        int ClaimDevice(int Timeout);
        int ReleaseDevice();
        int Close();
    }

    public interface _IOPOSScannerEvents_Event
    {
        event _IOPOSScannerEvents_DataEventEventHandler DataEvent;
        event _IOPOSScannerEvents_ErrorEventEventHandler ErrorEvent;
        event _IOPOSScannerEvents_DirectIOEventEventHandler DirectIOEvent;
        event _IOPOSScannerEvents_StatusUpdateEventEventHandler StatusUpdateEvent;
    }

    public class OPOSScannerClass : OPOSScanner, _IOPOSScannerEvents_Event
    {
        public const int OPOS_SUCCESS = 0;
        public const int OPOS_E_CLOSED = 101;
        public const int OPOS_E_CLAIMED = 102;
        public const int OPOS_E_NOTCLAIMED = 103;
        public const int OPOS_E_ILLEGAL = 106;
        /// <summary>ErrorLocus: the error came while reading input.</summary>
        public const int OPOS_EL_INPUT = 2;

        private static readonly Dictionary<string, OPOSScannerClass> opened = new Dictionary<string, OPOSScannerClass>();
        private string deviceName;
        private bool claimed;
        private bool deviceEnabled;

        public event _IOPOSScannerEvents_DataEventEventHandler DataEvent;
        public event _IOPOSScannerEvents_ErrorEventEventHandler ErrorEvent;
        public event _IOPOSScannerEvents_DirectIOEventEventHandler DirectIOEvent;
        public event _IOPOSScannerEvents_StatusUpdateEventEventHandler StatusUpdateEvent;

        /// <summary>Enabling needs a claimed device; otherwise the device stays disabled.</summary>
        public bool DeviceEnabled
        {
            get { return deviceEnabled; }
            set { deviceEnabled = value && claimed; }
        }

        public bool DataEventEnabled { get; set; }
        public bool FreezeEvents { get; set; }
        public bool AutoDisable { get; set; }
        public string ScanData { get; private set; }

        public int Open(string DeviceName)
        {
            lock (opened)
            {
                if (deviceName != null || opened.ContainsKey(DeviceName))
                    return OPOS_E_ILLEGAL;
                deviceName = DeviceName;
                opened.Add(DeviceName, this);
                return OPOS_SUCCESS;
            }
        }

        public int ClaimDevice(int Timeout)
        {
            if (deviceName == null)
                return OPOS_E_CLOSED;
            claimed = true;
            return OPOS_SUCCESS;
        }

        public int ReleaseDevice()
        {
            if (!claimed)
                return OPOS_E_NOTCLAIMED;
            claimed = false;
            deviceEnabled = false;
            return OPOS_SUCCESS;
        }

        public int Close()
        {
            lock (opened)
            {
                if (deviceName == null)
                    return OPOS_E_CLOSED;
                ReleaseDevice();
                opened.Remove(deviceName);
                deviceName = null;
                return OPOS_SUCCESS;
            }
        }

        private static OPOSScannerClass Active(string deviceName)
        {
            OPOSScannerClass device;
            lock (opened)
                opened.TryGetValue(deviceName, out device);
            return device != null && device.deviceEnabled && !device.FreezeEvents ? device : null;
        }

        /// <summary>
        /// The device named reads <paramref name="data"/>: sets ScanData and raises DataEvent,
        /// only while it is enabled with DataEventEnabled, which the event clears as OPOS does.
        /// Returns whether the event was raised.
        /// </summary>
        public static bool Scan(string deviceName, string data)
        {
            var device = Active(deviceName);
            if (device == null || !device.DataEventEnabled)
                return false;
            device.ScanData = data;
            device.DataEventEnabled = false;
            var handler = device.DataEvent;
            if (handler != null)
                handler(OPOS_SUCCESS);
            return true;
        }

        /// <summary>
        /// The device named fails while reading: raises ErrorEvent with the result codes.
        /// Returns whether the event was raised.
        /// </summary>
        public static bool Error(string deviceName, int resultCode, int resultCodeExtended)
        {
            var device = Active(deviceName);
            var handler = device == null ? null : device.ErrorEvent;
            if (handler == null)
                return false;
            var response = 0;
            handler(resultCode, resultCodeExtended, OPOS_EL_INPUT, ref response);
            return true;
        }
    }
}
