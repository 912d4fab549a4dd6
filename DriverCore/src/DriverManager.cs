/*
 * Owns the running driver instances: AddDriver builds one from a registered configuration item,
 * and RemoveDriver stops and drops one, each rewriting the saved state file afterwards. That file
 * sits next to the entry assembly and lists each installed driver's Guid and settings text.
 * LoadDriverStates replays it through AddDriver, while _Loading keeps those adds from rewriting
 * the file during the read. Instance IDs come from a counter separate from configuration IDs, and
 * Initalize must run before the other members because _Drivers starts null.
 */
using System;
using System.Collections.Generic;

using System.IO;
using log4net;
using System.Xml;

namespace DriverCore
{
    static class DriverManager
    {
        private static List<DriverManagerItem>  _Drivers;
        private static int                      _CurrentID = 0;
        /// <summary>
        /// Guards only the ID counter; the driver list itself is not locked.
        /// </summary>
        private static object                   _IdLock = new object();
        /// <summary>
        /// True while LoadDriverStates runs; SaveDriverStates returns early while it is set.
        /// </summary>
        private static bool                     _Loading=false;

        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(DriverManager));

        /// <summary>
        /// Writes a DriversState root with one Driver element per installed instance, holding the
        /// type's Guid and the instance's settings text. The text is empty when the driver is not
        /// IConfigurable or has no settings yet. The file is overwritten on each call.
        /// </summary>
        public static void SaveDriverStates()
        {
            if (_Loading)
                return;

            XmlDocument xmlDoc = new XmlDocument();
            XmlNode root = xmlDoc.CreateNode(XmlNodeType.Element, "DriversState", "");
            foreach (DriverManagerItem itm in _Drivers)
            {
                XmlNode node = xmlDoc.CreateNode(XmlNodeType.Element, "Driver", "");
                XmlAttribute driverGuid = xmlDoc.CreateAttribute("Guid");
                XmlAttribute configuration = xmlDoc.CreateAttribute("Configuration");

                driverGuid.Value = itm.ConfigurationItem.Guid.ToString();
                configuration.Value = "";

                IConfigurable cfgItem = itm.Instance as IConfigurable;
                if (cfgItem != null)
                {
                    XmlSettingsDictionary settings = cfgItem.GetSettings();
                    if (settings == null)
                        configuration.Value = string.Empty;
                    else
                        configuration.Value = cfgItem.GetSettings().ToString();
                }

                node.Attributes.Append(driverGuid);
                node.Attributes.Append(configuration);
                        
                root.AppendChild(node);
            }
            xmlDoc.AppendChild(root);
            xmlDoc.Save(DriverSettingsFile);

        }

        public static string DriverSettingsFile
        {
            get
            {
                string p = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetEntryAssembly().Location);
                // Joined with a literal backslash, giving DriverSettings.xml in the entry
                // assembly's folder.
                return p + "\\DriverSettings.xml";
            }
        }
        /// <summary>
        /// Re-creates the drivers listed in the settings file. A missing file does nothing, and
        /// entries whose Guid is not registered are skipped. Settings are applied after AddDriver
        /// has already tried to start the driver, and their result is ignored. Any exception, such
        /// as a malformed Guid, is logged and ends the loop, keeping the drivers added before it.
        /// </summary>
        public static void LoadDriverStates()
        {
            _Loading = true;

            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                if (File.Exists(DriverSettingsFile))
                {
                    try
                    {
                        xmlDoc.Load(DriverSettingsFile);
                        XmlNodeList driverlist = xmlDoc.SelectNodes("//Driver");
                        foreach (XmlNode drv in driverlist)
                        {
                            XmlAttribute driverGuid = drv.Attributes["Guid"];
                            XmlAttribute configuration = drv.Attributes["Configuration"];

                            if (driverGuid != null)
                            {
                                Guid driverG = new Guid(driverGuid.Value);
                                ConfigurationItem ci = ConfigurationManager.GetConfigurationItem(driverG);
                                if (ci != null)
                                {
                                    DriverManagerItem itm = AddDriver(ci.ID);

                                    // Set Configuration data
                                    // A single-instance driver listed twice is not added again.
                                    if (itm != null && configuration != null)
                                    {
                                        IConfigurable configurableDriver = itm.Instance as IConfigurable;
                                        
                                        if (configurableDriver != null)
                                        {
                                            configurableDriver.SetSettings(configuration.Value);
                                        }
                                    }
                                }

                            }
                        }


                    }
                    catch (Exception ex)
                    {
                        log.Error("Error loading settings", ex);
                    }

                    
                }
            }
            finally
            {
                // Reset in finally so later saves work even after a failure.
                _Loading = false;
            }
        }

        public static System.Collections.ObjectModel.ReadOnlyCollection<DriverManagerItem> InstalledDrivers
        {
            get { return _Drivers.AsReadOnly(); }
        }

        public static void Initalize()
        {
            _Drivers = new List<DriverManagerItem>();
        }

        /// <summary>
        /// Looks up by instance ID; returns null when no instance has that ID.
        /// </summary>
        public static IDriver GetDriver(int DriverID)
        {
            foreach (DriverManagerItem mgi in _Drivers)
            {
                if (mgi.ID == DriverID)
                    return mgi.Instance;
            }

            return null;
        }
        /// <summary>
        /// Compares the exact Type, so a subclass counts as a different driver.
        /// </summary>
        private static bool IsLoaded(Type T)
        {
            foreach (DriverManagerItem mgi in _Drivers)
            {
                if (mgi.DriverType == T)
                    return true;
            }

            return false;
        }

        private static int GetNextID()
        {
            lock (_IdLock)
            {
                // Increment the counter
                ++_CurrentID;
                return _CurrentID;
            }
        }
        /// <summary>
        /// Takes a configuration ID. Returns null when the ID is unknown, or when the type is
        /// single-instance and already installed. Otherwise it returns the new item even when Load
        /// failed, but only a successful load joins the list and triggers a save; the instance ID
        /// is used up either way.
        /// </summary>
        public static DriverManagerItem AddDriver(int DriverID)
        {
            ConfigurationItem cfg = ConfigurationManager.GetConfigurationItem(DriverID);
            if (cfg != null)
            {

                if (cfg.MultiInstance == false && IsLoaded(cfg.ItemType))
                {
                    // Return an error stating this driver does not support multiple instances at once
                    return null;
                }

                DriverManagerItem itm = new DriverManagerItem(GetNextID(), cfg);
                if (itm.Load(cfg.ItemType))
                {
                    _Drivers.Add(itm);
                    SaveDriverStates();
                }
                return itm;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Stops the instance before dropping it, then returns at once so the foreach never
        /// advances over the changed list.
        /// </summary>
        public static bool RemoveDriver(int InstanceID)
        {
            foreach (DriverManagerItem mgi in _Drivers)
            {
                if (mgi.ID == InstanceID)
                {
                    // kill it, kill it!!!
                    mgi.Instance.Stop();
                    _Drivers.Remove(mgi);
                    SaveDriverStates();
                    return true;
                }

            }
            return false;
        }

        public static void StartDriver(int instanceID)
        {
        }

        public static void StopDriver(int instanceID)
        {
        }

        /// <summary>
        /// Stops every instance but keeps them all listed and leaves the file untouched.
        /// </summary>
        public static void Stop()
        {
            foreach (DriverManagerItem mgi in _Drivers)
            {
                mgi.Instance.Stop();
            }
        }
    }
}
