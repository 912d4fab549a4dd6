using System.Collections.Generic;
using System.Threading;
using System.IO;
using System;

using LayoutEngine;

using LibDriverCoreClient;

namespace LcdInfo
{
    /// <summary>
    /// Top applet that owns one WeatherAppletInstance per template and place, and drives the
    /// periodic refresh of the weather data.
    /// </summary>
    public class WeatherApplet : BaseApplet
    {

        List<WeatherAppletInstance> _Clients = new List<WeatherAppletInstance>();


        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(WeatherApplet));

        public WeatherApplet(DCCClientDevice device)
            : base(device)
        {
             WeatherReports.Instance.OnListChanged += new WeatherReports.OnLocationListChanged(Instance_OnListChanged);
        }

        /// <summary>
        /// Any change to the place list rebuilds every screen, so places that were removed lose
        /// their sessions and new places get theirs. This runs on whatever thread raises the event,
        /// so _Clients is locked; an applet that is not running makes no screens.
        /// </summary>
        void Instance_OnListChanged()
        {
            lock (_Clients)
            {
                DestroySessions();
                if (Running)
                    CreateSessions();
            }
        }

        protected override void MainLoop()
        {
            // To avoid killing the weather site the main thread is the time handler.
            DateTime t = DateTime.Now;
            try
            {
                InitSession();

                while (Running)
                {
                    // A refresh happens only once more than 5 minutes have passed, so the first one
                    // comes about 5 minutes after start. Checking every 100 ms lets Running being
                    // cleared end the loop within about 0.1 s.
                    if (DateTime.Now.Subtract(t).TotalMinutes > 5)
                    {
                        // Fetch new Weather Data
                        log.Info("Updating Weather");
                        WeatherReports.Instance.Update();
                        t = DateTime.Now;
                    }
                    Thread.Sleep(100);
                }
            }
            finally
            {
                // Kill all the sessions, also when Stop aborts the thread (for one that started
                // while the screens were being made).
                WeatherReports.Instance.OnListChanged -= Instance_OnListChanged;
                lock (_Clients)
                    DestroySessions();
            }
        }

        private void DestroySessions()
        {
            // Stop is called on each instance before the list is cleared, so no session is left
            // running without an owner.
            foreach (WeatherAppletInstance c in _Clients)
            {
                c.Stop();
            }
            _Clients.Clear();
        }



        protected override void InitSession()
        {
            // Rebuilt, so that screens made by a list change while starting are not doubled.
            Instance_OnListChanged();
        }

        private void CreateSessions()
        {
            // Templates are chosen by panel geometry, for example
            // ResourceDir\160x43x1\default\weather\.
            string baseResourceDir = String.Format(@"{0}\{1}x{2}x{3}\default\weather\", LayoutManager.ResourceDir, Device.Width, Device.Height, Device.Bpp);

            string resourceDir = baseResourceDir + "\\Location";
            try
            {
                String[] files = Directory.GetFiles(resourceDir, "*.xml");
                // Every place gets every Location template, so n places and t templates give n × t
                // screens.
                foreach (String location in WeatherReports.Instance.Keys)
                {
                    log.Info(WeatherReports.Instance[location].Location.DisplayName);

                    foreach (string filename in files)
                    {
                        log.Info("Creating Instance for " + filename);

                        // weather.location.dat needs the full filename for layoutmanager
                        FileInfo fi = new FileInfo(filename);
                        // Drops the 4-character ".xml" extension. The layout loader expects a name
                        // relative to the weather folder, such as "Location\forecast".
                        string templateName = "Location\\" + fi.Name.Substring(0, fi.Name.Length - 4);
                        log.Info(templateName);

                        WeatherAppletInstance ch = new WeatherAppletInstance(_dev, location, templateName);
                        _Clients.Add(ch);
                    }
                }
            }
            // if directory doesn't exist, just keep trying
            // needed for when there's only one, global, layout
            catch { }

            // Now generate the global ones
            string globalResourceDir = baseResourceDir + "\\Global";
            try
            {
                String[] files = Directory.GetFiles(globalResourceDir, "*.xml");

                foreach (string filename in files)
                {
                    log.Info("Creating Instance for " + filename);

                    FileInfo fi = new FileInfo(filename);
                    string templateName = "Global\\" + fi.Name.Substring(0, fi.Name.Length - 4);
                    // A null location marks a global screen, which is not bound to any place.
                    WeatherAppletInstance ch = new WeatherAppletInstance(_dev, null, templateName);
                    _Clients.Add(ch);
                }
            }
            // if directory doesn't exist, just keep trying
            // needed for when there's no Global layouts
             catch { }
        }


    }
}
