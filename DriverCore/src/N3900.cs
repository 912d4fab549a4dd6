/*
 * Drives a monochrome graphical display through the native n3900Native.dll, acting both as a
 * ManagedDisplay that receives frames and as an IDriver and IConfigurable that DriverManager
 * manages. Initalize fills _Config with defaults and calls the native Initialize, but the driver
 * stays unconfigured until SetSettings passes the native Setup and adds it to HardwareManager.
 * Stop removes it and shuts the native side down while keeping it configured, so Start can bring
 * it back. Each frame arrives with one byte per pixel, and TranslateScreen packs it before
 * SetScreen sends it.
 */
using System;
using System.Runtime.InteropServices;
using System.Drawing.Imaging;


namespace DriverCore
{
    class N3900 : ManagedDisplay, IDriver,IConfigurable
    {
        private int[] _Widths = { 128, 140, 256, 320, 384, 512 };
        private int[] _Heights = { 8, 16, 32, 64, 128 };

        
        private int _Width = 256;
        private int _Height = 64;        
        private int _Bright = 1;

        // Importing native driver
        [DllImport("n3900Native.dll")]
        public static extern bool Initialize();

        [DllImport("n3900Native.dll")]
        public static extern bool SetScreen(byte[] data,int size);

        [DllImport("n3900Native.dll")]
        public static extern bool Setup(ref N3900ConfigStruct Settings);

        [DllImport("n3900Native.dll", EntryPoint = "Shutdown")]
        public static extern void ShutDown();

        /// <summary>
        /// Registers the type as single-instance, so DriverManager refuses a second copy; the Guid
        /// identifies this type in the saved states file.
        /// </summary>
        public static void RegisterDriver()
        {
            ConfigurationManager.RegisterItem(typeof(N3900), _Guid, "Noritake 3900 series display", "This component adds support for Noritake 3900 series connected to the parallel port",false);
        }

        public override void DoLogo()
        {

        }

        /// <summary>
        /// Removes the display before the native shutdown; _Configured stays set, so Start can run
        /// again.
        /// </summary>
        public void Stop()
        {
            HardwareManager.RemoveDisplay(this);
            ShutDown();
            _Running = false;
        }

        public override void Initalize()
        {
            // setup defaults
            this.Description = "N3900 Driver";
            Width = _Width;
            Height = _Height;

            this.DisplayBPP = DriverCore.DisplayBPP.Monochrome;
            this.DisplayType = DriverCore.DisplayType.GraphicalDisplay;

            // Make Settings
            _Config = new N3900ConfigStruct();
            _Config.BaseAddr = 0x378;
            _Config.Width = (uint)_Width;
            _Config.Height = (uint)_Height;
            _Config.Bright = 1;
            
            Initialize();
        }
        // Converts the 8bpp screen format into a monochrome 
        public byte[] TranslateScreen(byte[] data)
        {
            // Input is row-major, Width x Height bytes, with nonzero meaning lit. Output runs
            // column by column, Height/8 bytes per column from top to bottom, with bit 7 as the
            // top pixel of each 8-row band; rows past a multiple of 8 are dropped. At 256x64,
            // pixel x=3, y=10 is input byte 2563 and lands in output byte 25 as 0x20. An input
            // that is too short is caught and printed, and the partly filled buffer is still
            // returned.
            byte[] outputData = new byte[_Config.Width * (_Config.Height / 8)];
            int outputOffset = 0;
            try
            {
                for (int x = 0; x < _Config.Width; x++)
                {
                    for (int y = 0; y < _Config.Height / 8; y++)
                    {
                        int bits = 0;
                        for (int i = 0; i < 8; i++)
                        {
                            int tx = y * 8 + i;
                            if (data[x + tx * _Config.Width] != 0)
                            {
                                // Pixel is on
                                bits |= (1 << 7-i);
                            }
                        }
                        outputData[outputOffset++] = (byte)bits;
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }

            return outputData;
        }
        public override void SendFrame(byte[] Data)
        {
            // The length sent comes from the packed buffer, whose size follows _Config rather than
            // the incoming frame.
            byte[] outputData = TranslateScreen(Data);
            SetScreen(outputData, outputData.Length);
        }

        /// <summary>
        /// Unconfigured takes priority over running; otherwise _Running selects Running or Stopped.
        /// </summary>
        public DriverState State
        {
            get
            {
                if (!_Configured)
                {
                    return DriverState.NeedsConfiguration;
                }

                return _Running ? DriverState.Running : DriverState.Stopped;
            }
        }

        public bool CanStart
        {
            get 
            {
                if (_Configured)
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Returns false until settings have been applied once. A running driver returns true
        /// without touching the hardware; a stopped one re-runs the native Initialize and, only if
        /// that succeeds, Setup.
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

        /// <summary>
        /// Always empty, so DriverManagerItem copies an empty LastError.
        /// </summary>
        public string LastError
        {
            get { return string.Empty; }
        }

        /// <summary>
        /// Builds the panel XML whose control IDs PORT, WIDTH, HEIGHT and Bright are the keys
        /// SetSettings reads. The port is written as bare lowercase hex to match its hex parse, and
        /// the current width, height and brightness are marked Selected. Brightness offers 0 to 8.
        /// </summary>
        public string GetConfigPanel()
        {
            
            string Panel = "<?xml version='1.0' encoding='utf-8' ?>\r\n                    <ConfigPanel Width='250' Height='165' Title='Noritake 3900 Configuration'>\r\n                      <Label x='5' y='5' Width='75' Height='20'  ID='IO'   Text='IO Adress (hex)' />\r\n                      <TextBox x='80' y='5' Width='150' Height='33' ID='PORT' Value='" + _Config.BaseAddr.ToString("x") + "'/>       \r\n                      <Label x='5' y='30' Width='75' Height='20'  ID=''   Text='Width' />\r\n                     <ComboBox x='80' y='30' Width='150' Height='22'  ID='WIDTH'>";

            foreach (int i in _Widths)
            {
                Panel += string.Format("<Item Key='{0}' Value='{0}' Selected='{1}' />", i.ToString(),(i==_Width) ? "true" : "false");    
            }
            
            Panel += "</ComboBox>\r\n                    <Label x='5' y='55' Width='75' Height='20'  ID=''   Text='Height' />\r\n                    <ComboBox x='80' y='55' Width='150' Height='22'  ID='HEIGHT'>";

             

            foreach (int i in _Heights)
            {
                Panel += string.Format("<Item Key='{0}' Value='{0}' Selected='{1}' />", i.ToString(),(i==_Height) ? "true" : "false");
            }
             Panel += "</ComboBox>\r\n                    <Label x='5' y='85' Width='75' Height='20'  ID=''   Text='Brightness' />\r\n                    <ComboBox x='80' y='85' Width='150' Height='22'  ID='Bright'>";


            for (int i = 0; i < 9; i++)
            {
                Panel += string.Format("<Item Key='{0}' Value='{0}' Selected='{1}' />", i.ToString(), (i == _Bright) ? "true" : "false");
            }

            Panel += "</ComboBox>\r\n                      \r\n\r\n                        <Button x='190' y='110' Width='40' Height='22' ID='Ok' Text='Ok'/>\r\n                    </ConfigPanel>";

            



            return Panel;
        }

        public bool TestSettings(string ConfigString)
        {
            // Reads what SetSettings reads, without touching the display; a PORT that does not
            // parse falls back to 888 there, so only the sizes and brightness can fail.
            try
            {
                XmlSettingsDictionary settings = new XmlSettingsDictionary(ConfigString);
                int.Parse(settings["WIDTH"]);
                int.Parse(settings["HEIGHT"]);
                int.Parse(settings["Bright"]);
                return true;
            }
            catch
            {
                return false;
            }
        }

        bool _Running = false;
        XmlSettingsDictionary _LastSettings;
        /// <summary>
        /// The order matters: the display is removed first, and the settings are stored before
        /// parsing, so GetSettings returns them even if parsing then fails. Every value is copied
        /// into _Config and the size fields before Setup runs. Returns false on a parse error or
        /// when Setup refuses.
        /// </summary>
        public bool SetSettings(string ConfigString)
        {
            try
            {
                XmlSettingsDictionary settings = new XmlSettingsDictionary(ConfigString);
                
                if (_Running)
                {
                    HardwareManager.RemoveDisplay(this);
                }
                _LastSettings = settings;
                int Width = int.Parse(settings["WIDTH"]);
                int Height = int.Parse(settings["HEIGHT"]);
                int bright = int.Parse(settings["Bright"]);

                int port;
                try
                {
                    // AllowHexSpecifier takes bare digits only: "378" reads as 0x378, while
                    // "0x378" fails and falls back to 888, which equals 0x378, the default from
                    // Initalize.
                    port = int.Parse(settings["PORT"], System.Globalization.NumberStyles.AllowHexSpecifier);
                }
                catch
                {
                    port = 888;
                }
                
                _Config.Bright = (byte)bright;
                _Config.Width = (uint)Width;
                _Config.Height = (uint)Height;
                _Config.BaseAddr = (uint)port;
                this.Width = Width;
                this.Height = Height;

                _Width = Width;
                _Height = Height;
                _Bright = bright;

                // Hardware that is absent or a port that cannot be reached refuses the setup.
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

        /// <summary>
        /// Null until the first SetSettings call; SaveDriverStates then writes an empty
        /// configuration.
        /// </summary>
        public XmlSettingsDictionary GetSettings()
        {
            return _LastSettings;
        }
        private bool _Configured = false;
        N3900ConfigStruct _Config;

        private static Guid _Guid = new Guid("{44AC6724-55C5-47d1-BCEF-FA44D69EE178}");
        
        
         
    }
}
