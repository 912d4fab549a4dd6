/*
 * Drives a 160x43 monochrome display on the HID device with VID 0x46D and PID 0xC226 by writing
 * raw reports through a Win32 file handle. Start walks the HID device paths from Hardware, opens
 * the first match and registers it with HardwareManager. SendFrame converts the one-byte-per-pixel
 * frame into the device's column-band layout and writes it. Stop closes the handle. The driver
 * needs no settings, so State is always Running and CanStart always true.
 */
using System;
using DriverCore.RawUsb;
using FastBitmap;
using Microsoft.Win32.SafeHandles;

namespace DriverCore
{
    class RawG15 : ManagedDisplay, IDriver
    {
        /// <summary>
        /// Starts invalid; Start replaces it and Stop checks it before closing.
        /// </summary>
        private IntPtr Handle = Hardware.INVALID_HANDLE;
        private static Guid _Guid = new Guid("{44AC6724-55C5-1111-BCEF-FA44D69EE178}");

        #region ManagedDisplay Members
        public static void RegisterDriver()
        {
            ConfigurationManager.RegisterItem(typeof(RawG15), _Guid, "Raw G15 Display", "This component adds support for Logitech G15 display without the logitech software installed", false);
        }

        public override void Initalize()
        {
            this.Description = "Raw G15 Driver";
            this.Width = 160;
            this.Height = 43;
            this.DisplayBPP = DriverCore.DisplayBPP.Monochrome;
            this.DisplayType = DriverCore.DisplayType.GraphicalDisplay;
          
        }

        //Logitech's data format is pretty strange, you must send a report per six vertical scanlines
        public byte[] TranslateScreen(byte[] data)
        {
            // The buffer is a 32-byte header whose first byte is 0x03, followed by 6 bands of 160
            // columns, for 992 bytes in all. Each byte holds 8 vertical pixels of one band with
            // the top pixel in bit 0. Band 5 spans rows 40 to 47, so rows 43 and below are
            // skipped. For example, a lit pixel at x = 2, y = 10 sets bit 2 of results[32 + 160 +
            // 2]. If the data is too short, the exception is printed and the partly filled buffer
            // is returned.
            byte[] results = new byte[160 * 6 + 32];
            results.Initialize();
            results[0] = 0x03;

            int idx = 32;
            try
            {
                //For each segment of 6 pixels per segment.
                for (int top = 0; top < 6; top++)
                {
                    //While scanning over screen
                    for (int x = 0; x < 160; x++)
                    {
                        //For each virtical pixel
                        int outbit = 0x00;
                        for (int y = 0; y < 8; y++)
                        {
                            int y2 = (top * 8) + y;
                           
                            if(y2 < 43 && data[(y2*160)+x] != 0x00 )
                                outbit |= (0x01 << y); 
                        }
                        
                        results[idx] = (byte)(outbit);
                        idx++;
                    }
                }

            }
            catch (Exception exc)
            {
                Console.WriteLine(exc.ToString());
            }

            return results;
        }

        public override void SendFrame(byte[] Data)
        {
            byte[] bytes = this.TranslateScreen(Data);

            int BytesWritten = 0;
            // 0x03E0 is 992, the full length returned by TranslateScreen; the write result is not
            // checked.
            Win32.WriteFile(Handle, bytes, 0x03E0, ref BytesWritten, IntPtr.Zero);
        }

        
        public XmlSettingsDictionary GetSettings()
        {
            return new XmlSettingsDictionary(); 
        }

        public DriverState State
        {
            get { return DriverState.Running; }
        }

        public bool CanStart
        {
            get { return true; }
        }

        public bool Start()
        {
            // GetVidPid opens and closes each path to read its IDs; the first matching device that
            // opens is kept, and false means none matched.
            foreach (string f in Hardware.FindHidDevices())
            {
                System.Console.WriteLine(f);
                int vid;
                int pid;
                if (Hardware.GetVidPid(f, out vid, out pid))
                {
                    if (pid == 0xC226 && vid == 0x46D)
                    {
                        Handle = Hardware.OpenDevice(f);

                        if (Handle != Hardware.INVALID_HANDLE)
                        {

                            HardwareManager.AddDisplay(this);
                            return true;
                        }
                    }
                 }
           }

            return false;
        }

        public string LastError
        {
            get { return string.Empty; }
        }

        public void Stop()
        {
            // The close and the removal are skipped when Start never opened a device.
            if (Handle != Hardware.INVALID_HANDLE)
            {
                Win32.CloseHandle(Handle);
                 HardwareManager.RemoveDisplay(this);
            }
        }
        #endregion
    }
}
