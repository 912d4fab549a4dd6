/*
 * Drives a 240x64 monochrome graphical display on a serial port through the Glk driver. Settings
 * arrive as an XML string with the keys COM and baud. SetSettings closes any open connection,
 * opens the chosen port, enables flow control and registers the display with HardwareManager,
 * which lets State report Running. SendFrame packs the one-byte-per-pixel frame into one bit per
 * pixel and writes the whole bitmap, but only while the port is open. Stop removes the display and
 * closes the port, and GetConfigPanel builds the XML panel that feeds SetSettings.
 */
using System;
using System.IO.Ports;
using FastBitmap;
using GlkDriver;

namespace DriverCore
{
    class GLC : ManagedDisplay, IDriver, IConfigurable
    {
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(GLC));

        /// <summary>
        /// One Glk instance serves the whole lifetime; SetSettings closes and reopens it rather
        /// than replacing it.
        /// </summary>
        private Glk _driver = new Glk();
        /// <summary>
        /// Set only after a port has actually opened in SetSettings; State and CanStart both depend
        /// on it.
        /// </summary>
        private bool _HasConfig;
        /// <summary>
        /// Port and baud defaults only decide which panel items are preselected until SetSettings
        /// replaces them.
        /// </summary>
        private string _Port = "com1";
        private int _Baud = 115200;
        private static Guid _Guid = new Guid("{9B334F8D-6F0B-489e-BB9D-24616D3D128A}");
        /// <summary>
        /// Null until the first successful open; GetSettings returns it as is.
        /// </summary>
        private XmlSettingsDictionary _LastSettings;

        /// <summary>
        /// The baud choices offered in the panel; the entry equal to _Baud is marked Selected.
        /// </summary>
        static int[] BaudRates = { 2400, 4800, 9600, 19200, 38400, 57600, 115200};

        #region ManagedDisplay 

        public static void RegisterDriver()
        {
            ConfigurationManager.RegisterItem(typeof(GLC), _Guid, "Matrix Orbital GLK/GLC Display driver", "This component adds support for the Matrix Orbital GLC/GLK Series display connected to the serial port", true);
        }

        /// <summary>
        /// Sets fixed geometry only; the port is opened later by SetSettings.
        /// </summary>
        public override void Initalize()
        {
            this.Description = "GLK Driver";
            this.Width = 240;
            this.Height = 64;
            this.DisplayBPP = DriverCore.DisplayBPP.Monochrome;
            this.DisplayType = DriverCore.DisplayType.GraphicalDisplay;
           
        }

        /// <summary>
        /// Each input byte is one pixel, nonzero meaning lit, and every 8 pixels fill one output
        /// byte with the first pixel in bit 7. For example, lit pixels 0 and 9 give bData[0] = 0x80
        /// and bData[1] = 0x40, and a 240x64 frame of 15360 pixels packs into 1920 bytes. Frames
        /// are dropped without notice while the port is closed.
        /// </summary>
        public override void SendFrame(byte[] Data) {
            if (_driver.IsOpen)
            {
                byte[] bData = new byte[Data.Length/8];

                for (int i = 0; i < Data.Length; i++)
                {
                    if (Data[i] != 0)
                        bData[i / 8] |= (byte)(1 << (7 - (i % 8)));
                }

                // The bitmap size is passed as constants that match Initalize, not read from Width
                // and Height.
                _driver.DirectWriteBitmap(0, 0, 240, 64, bData);
            }
        }

        /// <summary>
        /// Running needs both a stored configuration and an open port; every other case reports
        /// NeedsConfiguration.
        /// </summary>
        public DriverState State
        {
            get
            {
                if (_HasConfig)
                {
                    if (_driver.IsOpen)
                        return DriverState.Running; 

                    return DriverState.NeedsConfiguration;
                }

                return DriverState.NeedsConfiguration;
            }
        }

        public bool CanStart
        {
            get
            {
                if (_HasConfig)
                    return true;

                return false;
            }
        }

        /// <summary>
        /// Opens nothing; the connection is made by SetSettings.
        /// </summary>
        public bool Start()
        {
            return true;
        }

        public string LastError
        {
            get
            {
                return string.Empty;
            }
        }

        public string GetConfigPanel()
        {
            string _Config = "<?xml version='1.0' encoding='utf-8' ?>" +
                    "<ConfigPanel Width='250' Height='120' Title='Matrix Orbital GLK/GLC Configuration'>" +
                      "<Label x='5' y='5' Width='75' Height='20'  ID=''   Text='Com Port' />" +
                      "<ComboBox x='80' y='5' Width='150' Height='22'  ID='COM'>";

            // Port names are compared case-insensitively, so "COM3" selects the saved "com3".
            foreach (string c in SerialPort.GetPortNames())
            {
                _Config += string.Format("<Item Key='{0}' Value='{0}' Selected='{1}' />", c, ((c.ToLower() == _Port.ToLower()) ? "true" : "false"));
            }

            _Config += "</ComboBox>" +
                      "<Label x='5' y='30' Width='75' Height='20'  ID=''   Text='Baudrate' />" +
                      "<ComboBox x='80' y='35' Width='150' Height='22'  ID='baud'>";
                        
                        foreach (int b in BaudRates)
                        {
                _Config += string.Format("<Item Key='{0}' Value='{0}' Selected='{1}' />", b, ((b == _Baud) ? "true" : "false"));
                        }

                _Config += "</ComboBox>" +
                      "<Button x='190' y='60' Width='40' Height='22' ID='Ok' Text='Ok'/>" +
                    "</ConfigPanel>";

            return _Config;
        }

        /// <summary>
        /// Prints the two values to the console and returns true; it neither opens the port nor
        /// checks the values.
        /// </summary>
        public bool TestSettings(string ConfigString)
        {
            XmlSettingsDictionary config = new XmlSettingsDictionary(ConfigString);

            System.Console.WriteLine("Port = {0}", config["COM"]);
            System.Console.WriteLine("Baud = {0}", config["baud"]);

            return true;
        }

        public override void Stop()
        {
            base.Stop();

            // The display is removed only while the port is open, which is exactly when
            // SetSettings registered it.
            if (_driver != null && _driver.IsOpen)
            {
                HardwareManager.RemoveDisplay(this);
                _driver.Close();
            }
        }

        /// <summary>
        /// The panel keys are "COM" and "baud". A bad baud string or a port that does not open
        /// throws inside the try, which clears _HasConfig and returns false.
        /// </summary>
        public bool SetSettings(string ConfigString)
        {
            try
            {
                XmlSettingsDictionary config = new XmlSettingsDictionary(ConfigString);

                // The old connection is closed and the display removed first, so the new port and
                // baud take effect and HardwareManager does not hold a closed display.
                if (_driver.IsOpen)
               {
                   HardwareManager.RemoveDisplay(this);
                   _driver.Close();
               }

               _Port = config["COM"];
               _Baud = int.Parse(config["baud"]);
               _driver.Open(_Port, (uint)_Baud);

               // Only an open port sets _HasConfig and records the settings; if Open returns
               // without opening, both keep their earlier values and the method still returns
               // true.
               if(_driver.IsOpen)
               {
                   _driver.EnableFlowControl = true;

                   HardwareManager.AddDisplay(this);
                   _HasConfig = true;
                   _LastSettings = config;
               }
                
               log.Debug("Set Settings : " + ConfigString);
           }
            catch
           {
                _HasConfig = false;
                return false;
           }

            return true;
        }

        public XmlSettingsDictionary GetSettings()
        {
            return _LastSettings;
        }

        #endregion
    }
}
