using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace DriverCore
{
    /// <summary>
    /// The display to use without hardware: a 240x64 monochrome panel shown in a small window, lit
    /// pixels dark over the backlight colour.
    /// </summary>
    class VirtualDisplay : ManagedDisplay, IDriver
    {
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(VirtualDisplay));
        private static Guid _Guid = new Guid("{F8AF354B-676D-49FC-8B22-6E03048A029A}");

        const int Scale = 2;

        private Form _Window;
        private volatile byte[] _LastFrame;
        private Color _Backlight;
        private byte _Contrast;
        private bool _Started;

        public static void RegisterDriver()
        {
            ConfigurationManager.RegisterItem(typeof(VirtualDisplay), _Guid, "Virtual Display", "A 240x64 monochrome display shown in a window, for use without hardware", true);
        }

        public VirtualDisplay()
        {
            byte[] backlight = GetDefaultBacklight();
            _Backlight = Color.FromArgb(backlight[0], backlight[1], backlight[2]);
            _Contrast = GetDefaultContrast();
        }

        public override void Initalize()
        {
            this.Description = "Virtual Display";
            this.Width = 240;
            this.Height = 64;
            this.DisplayBPP = DriverCore.DisplayBPP.Monochrome;
            this.DisplayType = DriverCore.DisplayType.GraphicalDisplay;
            this.DisplayKey = "VirtualDisplay";
            _BacklightType = eBacklightType.RGB;
            _ContrastType = eContrastType.Mono;
        }

        /// <summary>The last frame shown: Width*Height bytes, nonzero = lit.</summary>
        public byte[] LastFrame { get { return _LastFrame; } }
        public Color Backlight { get { return _Backlight; } }
        public byte Contrast { get { return _Contrast; } }

        public override void SendFrame(byte[] Data)
        {
            if (Data == null) return;
            _LastFrame = (byte[])Data.Clone();
            Repaint();
        }

        public override void SetBacklight(byte r, byte g, byte b)
        {
            _Backlight = Color.FromArgb(r, g, b);
            Repaint();
        }

        public override void SetContrast(byte contrast)
        {
            _Contrast = contrast;
            Repaint();
        }

        public override byte GetDefaultContrast()
        {
            return 230;
        }

        public override byte[] GetDefaultBacklight()
        {
            return new byte[] { 120, 200, 255 };
        }

        #region IDriver

        public DriverState State
        {
            get { return _Started ? DriverState.Running : DriverState.Loaded; }
        }

        public bool CanStart
        {
            get { return true; }
        }

        public string LastError
        {
            get { return string.Empty; }
        }

        /// <summary>
        /// Opens the window on a thread of its own and brings the display up.
        /// </summary>
        public new bool Start()
        {
            ManualResetEvent shown = new ManualResetEvent(false);
            Thread ui = new Thread(delegate()
            {
                try
                {
                    _Window = new Form();
                    _Window.Text = Description;
                    _Window.FormBorderStyle = FormBorderStyle.FixedSingle;
                    _Window.MaximizeBox = false;
                    _Window.ClientSize = new Size(Width * Scale + 16, Height * Scale + 16);
                    _Window.Paint += new PaintEventHandler(PaintWindow);
                    _Window.Load += delegate { shown.Set(); };
                    Application.Run(_Window);
                }
                catch (Exception ex)
                {
                    // Without a display server the panel still runs, unseen.
                    log.Error("Virtual display window", ex);
                    _Window = null;
                    shown.Set();
                }
            });
            ui.Name = "Virtual Display Window";
            ui.IsBackground = true;
            ui.SetApartmentState(ApartmentState.STA);
            ui.Start();
            shown.WaitOne(5000);

            HardwareManager.AddDisplay(this);
            _Started = true;
            return true;
        }

        public override void Stop()
        {
            base.Stop();
            HardwareManager.RemoveDisplay(this);
            _Started = false;
            Form window = _Window;
            _Window = null;
            if (window != null)
                window.BeginInvoke(new MethodInvoker(window.Close));
        }

        #endregion

        private void Repaint()
        {
            Form window = _Window;
            if (window != null && window.IsHandleCreated)
                window.BeginInvoke(new MethodInvoker(window.Invalidate));
        }

        private void PaintWindow(object sender, PaintEventArgs e)
        {
            e.Graphics.Clear(Color.DimGray);
            using (Brush back = new SolidBrush(_Backlight))
                e.Graphics.FillRectangle(back, 8, 8, Width * Scale, Height * Scale);
            byte[] frame = _LastFrame;
            if (frame == null) return;
            using (Brush lit = new SolidBrush(Color.FromArgb(_Contrast, 0, 0, 0)))
            {
                for (int y = 0; y < Height; y++)
                    for (int x = 0; x < Width; x++)
                        if (frame[y * Width + x] != 0)
                            e.Graphics.FillRectangle(lit, 8 + x * Scale, 8 + y * Scale, Scale, Scale);
            }
        }
    }
}
