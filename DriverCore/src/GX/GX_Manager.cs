using System;
using System.Collections.Generic;
using WinUsbSharp;

namespace DriverCore.GX
{
    /// <summary>
    /// Driver for GX2 panels on USB: watches the GX device interface and brings up a GX2Display for
    /// each panel that arrives, taking it down again when the panel goes.
    /// </summary>
    class GX_Manager : IDriver
    {
        private static Guid _Guid = new Guid("{60520DDA-FBD0-4C4D-97AE-1E6431DDA05A}");
        /// <summary>The device interface class that the GX2 panels register.</summary>
        public static readonly Guid DeviceInterface = new Guid("{043C4A48-B728-408A-A6F9-F559497D4E07}");

        private UsbDeviceMonitor _Monitor;
        private Dictionary<UsbDevice, GX2Display> _Displays = new Dictionary<UsbDevice, GX2Display>();

        public static void RegisterDriver()
        {
            ConfigurationManager.RegisterItem(typeof(GX_Manager), _Guid, "GX2 USB Display driver", "This component adds support for the GX2 graphic displays connected over USB", false);
        }

        public GX_Manager()
        {
        }

        void OnDeviceAdd(UsbDevice device)
        {
            GX2Display display = new GX2Display(device);
            lock (_Displays) _Displays[device] = display;
            HardwareManager.AddDisplay(display);
        }

        void OnDeviceRemove(UsbDevice device)
        {
            GX2Display display;
            lock (_Displays)
            {
                if (!_Displays.TryGetValue(device, out display)) return;
                _Displays.Remove(device);
            }
            HardwareManager.RemoveDisplay(display);
        }

        public DriverState State
        {
            get { return _Monitor != null ? DriverState.Running : DriverState.Stopped; }
        }

        public bool CanStart
        {
            get { return true; }
        }

        public bool Start()
        {
            _Monitor = new UsbDeviceMonitor(DeviceInterface);
            _Monitor.OnDeviceAdd += new DeviceEventDelegate(OnDeviceAdd);
            _Monitor.OnDeviceRemove += new DeviceEventDelegate(OnDeviceRemove);
            _Monitor.Start();
            return true;
        }

        public string LastError
        {
            get { return string.Empty; }
        }

        public void Stop()
        {
            if (_Monitor != null)
            {
                _Monitor.Stop();
                _Monitor = null;
            }
            List<GX2Display> displays;
            lock (_Displays)
            {
                displays = new List<GX2Display>(_Displays.Values);
                _Displays.Clear();
            }
            foreach (GX2Display display in displays)
                HardwareManager.RemoveDisplay(display);
        }
    }
}
