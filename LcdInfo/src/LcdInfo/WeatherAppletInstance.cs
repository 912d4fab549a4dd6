/*
 * Drives one weather screen: the worker thread opens a session, builds a WeatherDisplay and a
 * WeatherLayoutManager, loads one template into a Layout, then ticks that layout until Running is
 * cleared. A null location key makes a global screen that is not tied to one place. InitSession
 * must run before the loop, because the loop reads _LayoutManager and the finally block ends sess.
 */
using System.Windows.Forms;
using System.Drawing;
using System;

using LayoutEngine;
using LibDriverCoreClient;

namespace LcdInfo
{
    public class WeatherAppletInstance : BaseApplet
    {
        private DCCSession sess;
        private Bitmap b;
        private Graphics g;
        private Font f;

        private WeatherDisplay _Display;
        private WeatherLayoutManager _LayoutManager;

        String _TemplateName;
        String _Location;

        

        Random R = new Random();
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(WeatherAppletInstance));


        // Public API
        
        public WeatherAppletInstance(DCCClientDevice device, String location, String templateName)
            : base(device)
        {
            // May be null, in which case InitSession takes the global branch when it names the
            // session.
            _Location = location;
            _TemplateName = templateName;
            log.Info("constructor templatename:" + _TemplateName);

        }
        


        // Main processing thread
        // this thread handles the scrolling of text on the display

        protected override void MainLoop()
        {
            int Count = 0;
            InitSession();

            try
            {
                while (Running)
                {
                    // Each pass sleeps one second, and the layout ticks only when Count is a
                    // multiple of 10. So it ticks on the first pass and then about every ten
                    // seconds (passes 0, 10, 20 and so on), provided a layout is loaded.
                    if (Count % 10 == 0)
                    {                  
                       if(_LayoutManager.Layout!=null) {
                      _LayoutManager.OnTick();
                    }
                    }
                    Application.DoEvents();
                    System.Threading.Thread.Sleep(1000);
                    Count++;
                }
            }
            finally
            {
                // The session is ended only after Running is cleared, or when Stop aborts the
                // thread (its one-second wait can end while this loop sleeps), so the panel is
                // released when this thread leaves its loop.
                sess.End();
            }
        }

        protected override void InitSession()
        {
            if (_Location != null)
            {
                log.Info("--------------------------------------------Creating Session for " + WeatherReports.Instance[_Location].Location.DisplayName);
                // The session name joins the template name and the place's display name with no
                // separator between them.
                sess = _dev.CreateSession("Weather " + _TemplateName + WeatherReports.Instance[_Location].Location.DisplayName);
            }
            else
            {
                log.Info("--------------------------------------------Creating Global Session for " + _TemplateName);
                sess = _dev.CreateSession("Weather " + _TemplateName);    
            }
            log.Info("New session : " + sess.ID);
            _Display = new WeatherDisplay(_Location,sess);
            _Display.Size = new System.Drawing.Size(_dev.Width, _dev.Height);

            // The display and the manager point at each other, because the display's Update reads
            // LayoutManager.Layout to get the frame buffer.
            _LayoutManager = new WeatherLayoutManager(_Display);
            _Display.LayoutManager = _LayoutManager;

             log.Info("templatename:" + _TemplateName);
            // The region Load methods in this program cast Display to WeatherDisplay to read
            // LocationID, so the layout is built on _Display.
            Layout l = new Layout(_TemplateName, _Display);
            l.Load();
            _LayoutManager.Layout = l;
            // Setting all three channels to 255 gives a full white backlight.
            sess.SetRGBBacklight(255, 255, 255);
        }
        
    }
}
