/*
 * Runs a background loop that keeps a connection to the display server open and starts or stops
 * applets as displays appear and disappear. StartInfo registers the four applet types, subscribes
 * to configuration changes and starts the core thread. That thread connects, reconnects after a
 * drop and, at most every three seconds, compares the server's device list with the previous one.
 * New devices get one instance of each enabled applet, and vanished devices have their applets
 * stopped. The running-applet list is guarded by its own lock, and a configuration change clears
 * both the applets and the stored list, so the next scan starts them all afresh.
 */
using System;
using System.Collections.Generic;
using System.ServiceProcess;
using System.Threading;
using System.Windows.Forms;
using LibDriverCoreClient;
using LibDriverCoreClient.Messages.Responses;
using Microsoft.MediaCenter.Samples.MediaState;
using log4net;

namespace LcdInfo
{
    internal static class Program
    {
        /// <summary>
        /// Created and connected at the start of the core thread, so it stays null until that
        /// thread runs.
        /// </summary>
        public static MediaState MediaState;

        /// <summary>
        /// Cleared only by StopInfo; both the core loop and OnNewDisplay check it.
        /// </summary>
        private static bool _Running = true;

        /// <summary>
        /// Records that a connection existed, so a later loss triggers one cleanup rather than one
        /// per retry.
        /// </summary>
        private static bool _Connected = false;
        
        private static Thread _CoreThread;

        private static readonly ILog _log = LogManager.GetLogger(typeof(Program));

        /// <summary>
        /// MinValue makes the first scan run at once after connecting.
        /// </summary>
        private static DateTime LastScan = DateTime.MinValue;

        /// <summary>
        /// Devices seen in the last scan; null means none are known, so every device in the next
        /// scan counts as new.
        /// </summary>
        private static DCCClientDeviceList _PrevDevicesList = null;

        private static List<BaseApplet> _RunningApplets = new List<BaseApplet>();

        /// <summary>
        /// The loop is told to end before the applets are stopped, so a scan still running starts
        /// no more; the thread gets at most 500 ms to finish before this returns.
        /// </summary>
        public static void StopInfo()
        {
            _Running = false;
            TearDownAllApplets();
            _CoreThread.Join(500);
        }

        /// <summary>
        /// Each description becomes a key in RegisteredApplets, which OnNewDisplay iterates. Each
        /// type is created with the device as its one constructor argument.
        /// </summary>
        private static void RegisterApplets()
        {
            ConfigManager.Instance.RegisterApplet("Media Center", typeof(MCE));
            ConfigManager.Instance.RegisterApplet("Digital Clock", typeof(DigitalClock));
            ConfigManager.Instance.RegisterApplet("CPU Load", typeof(CpuLoad));
            ConfigManager.Instance.RegisterApplet("Weather", typeof(WeatherApplet));
        }

        public static void TearDownAllApplets()
        {
            // The core thread, a configuration change and StopInfo change the list, under its lock.
            lock (_RunningApplets)
            {
            for (int i = 0; i < _RunningApplets.Count; i++)
            {
                _log.InfoFormat("Stopping  Applet {0} for {1}", _RunningApplets[i].GetType().Name, _RunningApplets[i].Device);
                _RunningApplets[i].Stop();
            }
            _RunningApplets.Clear();
            }
        }

        private static void CoreThread()
        {
            DCClient client = new DCClient();
            client.TimeOut = 5000; //5 sec
            MediaState = new MediaState();
            MediaState.Connect();
            while (_Running)
            {
                // Pumps pending Windows messages for this thread on every pass of the loop.
                Application.DoEvents();
                if (!client.IsConnected)
                {
                    // Cleanup after a dropped connection: pending requests are cancelled, applets
                    // are stopped, and the device list is forgotten, so after reconnecting every
                    // display is treated as new.
                    if (_Connected)
                    {
                        client.CancelAllPendingRequests();
                        TearDownAllApplets();
                        _PrevDevicesList = null;
                        _Connected = false;
                    }

                    if (!client.Connect())
                    {
                        _log.Info("Unable to connect Sleeping 1 sec...");
                        Thread.Sleep(1000);
                    }
                    else
                    {
                        _Connected = true;
                        _log.Info("Connected to server");
                    }
                }
                else
                {
                    try
                    {
                        // LastScan is set after the scan returns, so the three seconds are counted
                        // from the end of the previous scan.
                        if (DateTime.Now.Subtract(LastScan).TotalSeconds > 3.0)
                        {
                            _log.Info("Connected, Scanning for new displays");
                            ScanForDisplays(client);
                            LastScan = DateTime.Now;
                        }
                    }
                    catch (System.TimeoutException)
                    {
                        _log.Info("Timeout, did our connection die?");
                    }
                    // The short sleep keeps the loop from spinning while connected.
                    Thread.Sleep(50);
                }
            }
            // Reached only after StopInfo has cleared _Running.
            client.Disconnect();
        }

        private static void ScanForDisplays(DCClient dcc)
        {
            _log.Info("Scan for displays...");
            try
            {
                // Any failure is only logged. If reading the list itself throws, the stored list
                // stays as it was.
                DCCClientDeviceList devices = dcc.Devices;
                _log.InfoFormat("Found {0} devices", devices.Count());

                try
                {
                    foreach (DCCClientDevice device in devices)
                    {
                        if (_PrevDevicesList != null)
                        {
                            if (!_PrevDevicesList.Contains(device))
                            {
                                OnNewDisplay(device);
                            }
                        }
                        else
                        {
                            _log.Info("Prevlist is null");
                            OnNewDisplay(device);
                        }
                    }

                    // Removals are found by checking the old list against the new one; with no old
                    // list, nothing can have gone.
                    if (_PrevDevicesList != null)
                    {
                        foreach (DCCClientDevice device in _PrevDevicesList)
                        {
                            if (!devices.Contains(device))
                            {
                                OnRemovedDisplay(device);
                            }
                        }
                    }
                }
                finally
                {
                    _log.Info("Storing devlist");
                    // Stored in finally, so the next scan compares against this list even when
                    // starting or stopping an applet throws.
                    _PrevDevicesList = devices;
                }
            }
            catch (Exception ex)
            {
                _log.Info(ex.ToString());
            }
        }

        private static void OnRemovedDisplay(DCCClientDevice dev)
        {
            lock (_RunningApplets)
            {
            if (_RunningApplets.Count == 0)
            {
                return;
            }
            
            
            // Walks backward so that RemoveAt does not shift entries not yet checked. Displays are
            // matched by DisplayID, with both device objects cast to DeviceListItem.
            for (int i = _RunningApplets.Count - 1; i >= 0;i--)
            {
                if (((DeviceListItem)_RunningApplets[i].Device).DisplayID == ((DeviceListItem)dev).DisplayID)
                {
                    _log.InfoFormat("Stopping  Applet {0} for {1}", _RunningApplets[i].GetType().Name, dev);
                    _RunningApplets[i].Stop();
                    _RunningApplets.RemoveAt(i);

                }
            }
            for (int i = 0; i < _RunningApplets.Count; i++)
            {
                _log.InfoFormat("Alive Applet {0} for {1}", _RunningApplets[i].GetType().Name, _RunningApplets[i].Device);
            }
            _log.Info("Removed Display : " + dev);
            }
        }

        private static void OnNewDisplay(DCCClientDevice dev)
        {
            _log.Info("New Display : " + dev);
            // The lock covers the whole loop, so a teardown cannot run between creating an applet
            // and adding it to the list.
            lock (_RunningApplets)
            foreach (string name in ConfigManager.Instance.RegisteredApplets.Keys)
            {
                // Once StopInfo has begun, no applet starts.
                if (_Running && AppletAllowedToRun(dev, name))
                {
                    _log.Info("Starting applet : " + name);
                    object[] args = new object[1] { dev };
                    // The registered type must have a public constructor that takes the device as
                    // its only argument.
                    BaseApplet applet = (BaseApplet)Activator.CreateInstance(ConfigManager.Instance.RegisteredApplets[name].Type, args);
                    _RunningApplets.Add(applet);
                }
            }
        }

        /// <summary>
        /// The result depends only on the registration's Enabled flag.
        /// </summary>
        private static bool AppletAllowedToRun(DCCClientDevice dev, string key)
        {
            return ConfigManager.Instance.RegisteredApplets[key].Enabled;
        }

        public static void StartInfo()
        {
            try
            {
                // Logging is configured first so the messages below are written.
                log4net.Config.XmlConfigurator.Configure();

                _log.Info("Start");
                _log.Info("Registering Channel");
                ConfigManager.Instance.OnAppletStateChange += Instance_OnAppletStateChange;
                // Must run before the core thread starts, because OnNewDisplay looks applets up in
                // RegisteredApplets.
                RegisterApplets();
                _CoreThread = new Thread(CoreThread);
                _CoreThread.Start();
            }
            catch (Exception ex)
            {
                _log.Error("Startup error", ex);
            }
        }
        
        [STAThread]
        private static void Main()
        {
            StartInfo();
            _log.Info("press a key");
            // Keeps the process alive while the work runs on the core thread; this loop has no
            // exit.
            while (true)
            {
                Thread.Sleep(500);
            }
        }

        static void Instance_OnAppletStateChange()
        {
            _log.Info("STATE CHANGE!!!");
            // Stops the applets for each known display, then clears whatever remains. Nulling the
            // list makes the next scan start the enabled applets on every display again, which
            // picks up the new settings.
            if (_PrevDevicesList != null)
            {
                foreach (DCCClientDevice dev in _PrevDevicesList)
                {
                    OnRemovedDisplay(dev);
                }
                TearDownAllApplets();
                _PrevDevicesList = null;
            }
        }
    }
}
