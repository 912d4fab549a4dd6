/*
 * Drives a 128x64 monochrome panel with a ks0108 controller on the parallel port through native
 * functions. Initalize sets the default base address and calls the native Initialize. SetSettings
 * parses a hexadecimal PORT into the config, runs the native Setup and registers the display, and
 * Start brings the display back after Stop. SendFrame skips frames identical to the last one sent;
 * any other frame is packed into 8 pages of 128 column bytes. _Configured and _Running together
 * drive State and CanStart.
 */
using System;
using System.Configuration.Install;
using FastBitmap;
using log4net;

namespace DriverCore
{
    class ks0108 : ManagedDisplay, IDriver, IConfigurable
    {
        /// <summary>
        /// Passed by reference to the native Setup; BaseAddr is the only field set here.
        /// </summary>
        private tagKs0108ConfigStruct _Config;
        private bool _Running;
        private XmlSettingsDictionary _LastSettings;
        private bool _Configured;

        [System.Runtime.InteropServices.DllImport("ks0108Native.dll", CharSet = System.Runtime.InteropServices.CharSet.Ansi, ExactSpelling = false)]
        public static extern bool Initialize();

        [System.Runtime.InteropServices.DllImport("ks0108Native.dll", CharSet = System.Runtime.InteropServices.CharSet.Ansi, ExactSpelling = false)]
        public static extern bool Setup(ref tagKs0108ConfigStruct Settings);

        [System.Runtime.InteropServices.DllImport("ks0108Native.dll", CharSet = System.Runtime.InteropServices.CharSet.Ansi, ExactSpelling = false)]
        public static extern void SetScreen(byte[] data);

        [System.Runtime.InteropServices.DllImport("ks0108Native.dll", EntryPoint = "Shutdown", CharSet = System.Runtime.InteropServices.CharSet.Ansi, ExactSpelling = false)]
        public static extern void ShutDown();


        public static void RegisterDriver()
        {
            ConfigurationManager.RegisterItem(typeof(ks0108), _Guid, "KS0108 based display", "This component adds support for ks0108 type controller connected to the parallel port", false);
        }

        public override void Initalize()
        {
            this.Description = "ks0108 Driver";
            this.Width = 128;
            this.Height = 64;
            this.DisplayBPP = DriverCore.DisplayBPP.Monochrome;
            this.DisplayType = DriverCore.DisplayType.GraphicalDisplay;

            _Config = new tagKs0108ConfigStruct();
            // The default shown in the panel until SetSettings parses a new address.
            _Config.BaseAddr = 0x378;

            Initialize();
        }

        /// <summary>
        /// Indexed [x, y]; it holds the last frame sent and starts all zero, so a blank first frame
        /// is never sent.
        /// </summary>
        byte[,] OldFrame = new byte[128, 64];
        #region ManagedDisplay

        /// <summary>
        /// Removes the display and shuts the panel down whether or not it was running; _Configured
        /// is kept so Start can restart it.
        /// </summary>
        public void Stop()
        {
            HardwareManager.RemoveDisplay(this);
            ShutDown();
            _Running = false;
        }

        public override void SendFrame(byte[] Data)
        {
            byte[] Buffer = new byte[1024];
            int Idx = 0;
            bool ChangeFound = false;

            byte[,] cData = new byte[128, 64];

            for (int y = 0; y < 64; y++)
            {
                for (int x = 0; x < 128; x++)
                {
                    if (Data[y * 128 + x] != 0)
                        cData[x, y] = 1;

                    // The first difference sets the flag, but the scan continues so cData is still
                    // filled completely.
                    if (!ChangeFound && cData[x, y] != OldFrame[x, y])
                        ChangeFound = true;
                }
            }

            if (!ChangeFound)
                return;

            // Page b covers rows b*8 to b*8 + 7. Each step shifts right and ORs in 128, so after
            // eight steps the top row ends in bit 0. For example, only row b*8 lit gives 1 and
            // only row b*8 + 7 lit gives 128. The byte lands at b*128 + x, filling 1024 bytes in
            // all.
            for (int b = 0; b < 8; b++)
            {
                for (int x = 0; x < 128; x++)
                {
                    int i = 0;
                    for (int y = b * 8; y < (b + 1) * 8; y++)
                    {
                        i >>= 1;
                        if (cData[x, y] == 1)
                            i |= 128;

                        // OldFrame is updated only here, so it changes only for frames that are
                        // actually sent.
                        OldFrame[x, y] = cData[x, y];
                    }
                
                    Buffer[Idx++] = (byte)i;
                }
            }
                SetScreen(Buffer);
        }

        #endregion

        #region IDriver Members


        /// <summary>
        /// Reports Running while a configured display is up (Stopped after Stop). It does not
        /// check the hardware.
        /// </summary>
        public DriverState State
        {
            get
            {
                if (!_Configured)
                    return DriverState.NeedsConfiguration;

                return _Running ? DriverState.Running : DriverState.Stopped;
            }
        }

        public bool CanStart
        {
            get
            {
                if (_Configured)
                    return true;

                return false;
            }
        }

        /// <summary>
        /// Returns true without calling native code when the display is already running.
        /// </summary>
        public bool Start()
        {
            if (_Configured)
            {
                // A stopped driver sets its panel up again and brings its display back.
                if (!_Running && Initialize() && Setup(ref _Config))
                {
                    HardwareManager.AddDisplay(this);
                    _Running = true;
                }
                return _Running;
            }

            return false;
        }

        public string LastError
        {
            get
            {
                return string.Empty;
            }
        }

        #endregion

        #region IConfigurable Members

        public string GetConfigPanel()
        {
            // Only the PORT value is offered, shown as hexadecimal; SetSettings reads it back into
            // _Config.
            string config = "<?xml version='1.0' encoding='utf-8' ?>" +
                    "<ConfigPanel Width='250' Height='165' Title='KS0108 Configuration'>" +
                      "<Label x='5' y='5' Width='75' Height='20'  ID='IO'   Text='IO Adress (hex)' />" +
                      "<TextBox x='80' y='5' Width='150' Height='33' ID='PORT' Value='" + _Config.BaseAddr.ToString("x") + "'/>" +
                      "<Label x='5' y='30' Width='75' Height='20'  ID=''   Text='Width' />" +
                      "<Button x='190' y='55' Width='40' Height='22' ID='Ok' Text='Ok'/>" +
                    "</ConfigPanel>";

            return config;
        }

        public bool TestSettings(string ConfigString)
        {
            // Reads the port as SetSettings does, without touching the display.
            try
            {
                XmlSettingsDictionary config = new XmlSettingsDictionary(ConfigString);
                uint.Parse(config["PORT"], System.Globalization.NumberStyles.AllowHexSpecifier);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// False when the settings do not parse or the native setup refuses them; the display is
        /// then left out.
        /// </summary>
        public bool SetSettings(string ConfigString)
        {
            try
            {
                XmlSettingsDictionary config = new XmlSettingsDictionary(ConfigString);
                // The display is taken out before reconfiguring so it is not used while Setup
                // runs.
                if (_Running)
                    HardwareManager.RemoveDisplay(this);

                _LastSettings = config;
                // "378" parses to 0x378. AllowHexSpecifier rejects a "0x" prefix, so "0x378"
                // throws and the method returns false.
                _Config.BaseAddr = uint.Parse(config["PORT"], System.Globalization.NumberStyles.AllowHexSpecifier);

                if (!Setup(ref _Config))
                {
                    _Running = false;
                    _Configured = false;
                    return false;
                }
                
                HardwareManager.AddDisplay(this);
                _Running = true;
                _Configured = true;
                
            }
            catch
            {
                return false;
            }
         
            return true;
        }

        public XmlSettingsDictionary GetSettings()
        {
            return _LastSettings;
        }

        #endregion

        /// <summary>
        /// Identifies this driver in RegisterDriver.
        /// </summary>
        static Guid _Guid = new Guid("{44AC3244-4121-47D1-5346-765765753453}");
    }
}
