using System;
using System.Drawing;
using Microsoft.MediaCenter.Samples.MediaState;
using LayoutEngine;

namespace LcdInfo {
    /// <summary>
    /// Applet that renders Media Center state to the device through the layout manager.
    /// </summary>
    public class MCE : BaseApplet {

        LibDriverCoreClient.DCCSession sess;
        Bitmap b;
        Graphics g;
        Font f;

        MceDisplay _Display;
        MceStdLayoutManager _LayoutManager;

       System.Random R = new Random();

        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(BaseApplet));

        public MCE(LibDriverCoreClient.DCCClientDevice device)
            : base(device) { }

        protected override void MainLoop() {

            // As the weather applet does, a panel with no Media Center layouts of its size gets no
            // session and no layout manager.
            Display panel = new Display();
            panel.AppName = "mce";
            panel.Size = new Size(_dev.Width, _dev.Height);
            if (!System.IO.Directory.Exists(panel.ResourceFolder)) {
                log.Info("No Media Center layouts in " + panel.ResourceFolder);
                return;
            }

            InitSession();

            try {
                while (Running) {
                    try {
                        // Pumps pending Windows messages before a tick so media state events and
                        // timers are handled first.
                        System.Windows.Forms.Application.DoEvents();
                        System.Windows.Forms.Application.DoEvents();
                        System.Windows.Forms.Application.DoEvents();

                        // No layout is active until the manager selects one; ticking without it is
                        // skipped.
                        if (_LayoutManager.Layout != null) {
                            _LayoutManager.OnTick();
                        }

                        System.Windows.Forms.Application.DoEvents();

                        System.Threading.Thread.Sleep(_LayoutManager.RefreshInterval);
                    } catch (Exception e) {
                        log.Info("Error",e);
                        System.Threading.Thread.Sleep(500);
                    }
                }
            } finally {
                // The session is ended only after Running turns false, or when Stop aborts the
                // thread, so that it does not outlive the applet; nor do its media state handlers.
                if (_LayoutManager != null)
                    _LayoutManager.RemoveEventHandlers();
                sess.End();
            }
        }

        void SendFrame() {
            g.Clear(Color.White);
            sess.SendAsyncFrame(b);
        }

        protected override void InitSession() {
            this.sess = _dev.CreateSession("Media Center");

            // The graphics object draws into the bitmap b that is created along with it.
            this.g = sess.CreateGraphics(out this.b);
            _Display = new MceDisplay(sess);
            // The display takes the device's pixel size so layouts match the panel.
            _Display.Size = new Size(_dev.Width, _dev.Height);
            _LayoutManager = new MceStdLayoutManager(_Display);
        }
    }
}
