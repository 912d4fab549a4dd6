/*
 * Keeps the list of installable driver types and answers requests sent to the configuration
 * endpoint. Initalize creates the list and binds each request ID to a handler; driver modules then
 * call RegisterItem, which throws until Initalize has run. Each handler reads 16-bit IDs from the
 * request data, passes the work to DriverManager or to the running driver's IConfigurable, and
 * writes a reply packet carrying the request's transaction ID. Both enumeration replies share one
 * layout: a count byte, a table of 32-bit offsets, then one serialized record per item, built by
 * ConfigurationItem.GetData or InstalledDriverItem.GetData.
 */
using System;
using System.Collections.Generic;
using System.Text;
using LibGX2;

namespace DriverCore
{
    /*
     * ConfigurationManager.cs
     *  This file provides registration services for configuration of modules
     */ 
    internal static class ConfigurationManager
    {
        /// <summary>
        /// Registered driver types in registration order; null until Initalize, so registration,
        /// lookups and enumeration all need Initalize to have run first.
        /// </summary>
        private static List<ConfigurationItem> _ConfigurationItems;
        /// <summary>
        /// Last configuration ID handed out; GetNextID pre-increments it, so the first registered
        /// item gets 1 and IDs are not reused while the process runs.
        /// </summary>
        private static int _CurrentID = 0;

        /// <summary>
        /// Replaces the list outright, so calling it again drops every item registered so far; the
        /// handlers bound below are what route configuration-endpoint packets into this class.
        /// </summary>
        public static void Initalize()
        {
            _ConfigurationItems = new List<ConfigurationItem>();

            // Register protocol handlers
            ServerProtocolHandler.AddHandler(MessageIDs.EndPoints.Configuration, MessageIDs.Configuration.Requests.EnumerateAvailableDrivers, new ProtocolHandlerDelegate(HandleEnumerateAvailable));
            ServerProtocolHandler.AddHandler(MessageIDs.EndPoints.Configuration, MessageIDs.Configuration.Requests.EnumerateInstalledDrivers, new ProtocolHandlerDelegate(HandleEnumerateInstalled));

            // Configuration related
            ServerProtocolHandler.AddHandler(MessageIDs.EndPoints.Configuration, MessageIDs.Configuration.Requests.DriverGetConfigPanel, new ProtocolHandlerDelegate(HandleGetConfigPanel));
            ServerProtocolHandler.AddHandler(MessageIDs.EndPoints.Configuration, MessageIDs.Configuration.Requests.DriverSetSettings, new ProtocolHandlerDelegate(HandleSetSettings));
            ServerProtocolHandler.AddHandler(MessageIDs.EndPoints.Configuration, MessageIDs.Configuration.Requests.DriverTestSettings, new ProtocolHandlerDelegate(HandleTestSettings));
            ServerProtocolHandler.AddHandler(MessageIDs.EndPoints.Configuration, MessageIDs.Configuration.Requests.AddDriver, new ProtocolHandlerDelegate(HandleAddDriver));
            ServerProtocolHandler.AddHandler(MessageIDs.EndPoints.Configuration, MessageIDs.Configuration.Requests.RemoveDriver, new ProtocolHandlerDelegate(HandleRemoveDriver));
            
        }

        /// <summary>
        /// Linear scan by configuration ID that returns the first match, or null when none matches.
        /// </summary>
        private static ConfigurationItem FindDriver(int configurationID)
        {
            foreach (ConfigurationItem cfg in _ConfigurationItems)
            {
                if (cfg.ID == configurationID)
                    return cfg;
            }
            return null;
        }

        /// <summary>
        /// Removes one running instance and replies with a 16-bit 1 on success, or 0 when no
        /// installed instance has that ID. A request shorter than two bytes gets no reply at all.
        /// </summary>
        private static void HandleRemoveDriver(GXPacket input, GXProtocol handler)
        {
            if (input.Data.Length < 2)
                return;

            // DriverManager.RemoveDriver matches this value against DriverManagerItem.ID, so it is
            // an instance ID as listed in the installed-driver reply, not a configuration ID.
            int cfgID = Tools.ArrayToInt16(input.Data, 0);

            byte[] output = new byte[2];

            if (DriverManager.RemoveDriver(cfgID))
            {
                Tools.Int16toArray(1, output, 0);
            }
            else
            {
                Tools.Int16toArray(0, output, 0);
            }

            GXPacket pkt = new GXPacket();
            pkt.TransactionID = input.TransactionID;
            pkt.EndPoint = MessageIDs.EndPoints.Configuration;
            pkt.Command = MessageIDs.Configuration.Responses.RemoveDriverResponse;
            pkt.Data = output;
            handler.WritePacket(pkt);
        }

        /// <summary>
        /// Installs a new instance of a registered driver type. The request carries a configuration
        /// ID, and the 4-byte reply holds a status word followed by the new instance ID. Status 0
        /// means the instance is running and 1 means it exists in some other state. Status 0x8000
        /// with instance ID 0xffff means the type is unknown or DriverManager refused it, as it
        /// does for a second instance of a single-instance driver. A request shorter than two bytes
        /// gets no reply.
        /// </summary>
        private static void HandleAddDriver(GXPacket input, GXProtocol handler)
        {
            if (input.Data.Length < 2)
                return;

            int cfgID = Tools.ArrayToInt16(input.Data, 0);

            byte[] output = new byte[4];
           
            // Pass it along to the driver manager
            GXPacket pkt = new GXPacket();
            pkt.TransactionID = input.TransactionID;
            pkt.EndPoint = MessageIDs.EndPoints.Configuration;
            pkt.Command = MessageIDs.Configuration.Responses.AddDriverResponse;
            pkt.Data = output;            

            ConfigurationItem cfg = FindDriver(cfgID);
            if (cfg != null)
            {
                // DriverManager returns the item even when its Load failed; that item reports
                // FailedToLoad, so it takes the status-1 branch below.
                DriverManagerItem item = DriverManager.AddDriver(cfg.ID);
                if (item != null)
                {
                    // Once loaded, State defers to the driver's own State, so a driver still
                    // waiting for settings reports NeedsConfiguration and gets status 1.
                    if (item.State == DriverState.Running)
                        Tools.Int16toArray(0, output, 0);
                    else
                        Tools.Int16toArray(1, output, 0);

                    // Get the ID
                    Tools.Int16toArray(item.ID, output, 2);
                }
                else
                {
                    // Load failed
                    Tools.Int16toArray(0x8000, output, 0);
                    Tools.Int16toArray(0xffff, output, 2);
                }   
            }
            else
            {
                // Request failed
                Tools.Int16toArray(0x8000, output, 0);
                Tools.Int16toArray(0xffff, output, 2);
            }
            
            handler.WritePacket(pkt);
            
        }

        /// <summary>
        /// Replies with every installed instance: byte 0 is the count, then one 32-bit offset per
        /// instance, then the records those offsets point at. For example, two records of 20 and 30
        /// bytes give a 9-byte header, offsets 9 and 29, and 59 bytes in all.
        /// </summary>
        private static void HandleEnumerateInstalled(GXPacket input, GXProtocol handler)
        {
            List<byte[]> pktList = new List<byte[]>();

            // The header is the count byte plus four bytes per offset; each record's length is
            // added as it is built.
            int finalSize = 1 + DriverManager.InstalledDrivers.Count * 4;
            for (int i = 0; i < DriverManager.InstalledDrivers.Count; i++)
            {
                DriverManagerItem dmItem = DriverManager.InstalledDrivers[i]; 
                // Flags go out as 0 for every instance.
                InstalledDriverItem item = new InstalledDriverItem(dmItem.ID, dmItem.ConfigurationItem.ShortDescription, dmItem.ConfigurationItem.LongDescription,dmItem.State, 0);
                byte[] data = item.GetData();
                pktList.Add(data);
                finalSize += data.Length;
                                
            }
            
            byte[] output = new byte[finalSize];
            // The cast keeps only the low eight bits of the count.
            output[0] = (byte)DriverManager.InstalledDrivers.Count;

            // Build the packet with all the data in it
            int outOff = 1;
            // Records start right after the offset table, and each offset written below counts
            // from the start of the reply data.
            int dataOff = 1 + DriverManager.InstalledDrivers.Count * 4;

            for (int i = 0; i < pktList.Count; i++)
            {
                Tools.Int32toArray(dataOff, output, outOff);
                pktList[i].CopyTo(output, dataOff);
                dataOff += pktList[i].Length;
                outOff += 4;
            }

            GXPacket pkt = new GXPacket();
            pkt.TransactionID = input.TransactionID;
            pkt.EndPoint = MessageIDs.EndPoints.Configuration;
            pkt.Command = MessageIDs.Configuration.Responses.InstaleldDriverList;
            pkt.Data = output;
            
            handler.WritePacket(pkt);
        }

        /// <summary>
        /// Applies new settings to a running configurable driver. The request holds an instance ID
        /// (2 bytes), a string length (2 bytes), then that many bytes of UTF-8 settings text. The
        /// 1-byte reply is 1 when the driver accepted the settings, and 0 when it refused them or
        /// the instance is missing or not configurable.
        /// </summary>
        private static void HandleSetSettings(GXPacket input, GXProtocol handler)
        {
            // Only the 4-byte header is checked; a length that reaches past the data makes
            // Encoding.GetString throw.
            if (input.Data.Length < 4)
                return;

            byte[] result = new byte[1];

            // Get the driver ID
            int id = Tools.ArrayToInt16(input.Data, 0);
            // Get the string length
            int strLen = Tools.ArrayToInt16(input.Data, 2);
            
            // Extract the settings
            string requestString = Encoding.UTF8.GetString(input.Data, 4, strLen);

            // See if he driver is running still
            IDriver drv = DriverManager.GetDriver(id);
            result[0] = 0;
            if (drv != null)
            {
                // Okay its running
                // See if it is configurable
                IConfigurable cfg = drv as IConfigurable;

                if (cfg != null)
                {
                    // Kewwel!
                    // Pass it off
                    if (cfg.SetSettings(requestString))
                        result[0] = 1;
                    else
                        result[0] = 0;
                        
                }
            }

            // Only accepted settings are persisted; SaveDriverStates rewrites the whole file from
            // every installed driver's GetSettings.
            if (result[0] == 1)
                DriverManager.SaveDriverStates();   // Save State for next time

            // Return 1 for okay
            GXPacket pkt = new GXPacket();
           
            pkt.TransactionID = input.TransactionID;
            pkt.EndPoint = MessageIDs.EndPoints.Configuration;
            // This is the same response command HandleTestSettings uses, so only the transaction
            // ID tells the two replies apart.
            pkt.Command = MessageIDs.Configuration.Responses.ConfigPanelSettingsResult;
            pkt.Data = result;

            handler.WritePacket(pkt);
        }

        /// <summary>
        /// Asks a running configurable driver whether settings text would be accepted. It uses the
        /// same request layout and reply byte as HandleSetSettings, but nothing is applied or saved
        /// here.
        /// </summary>
        private static void HandleTestSettings(GXPacket input, GXProtocol handler)
        {
            if (input.Data.Length < 4)
                return;

            // A new array is zero-filled, so the reply is 0 when the instance is missing or not
            // configurable.
            byte[] result = new byte[1];

            // Get the driver ID
            int id = Tools.ArrayToInt16(input.Data, 0);
            // Get the string length
            int strLen = Tools.ArrayToInt16(input.Data, 2);
            
            // Extract the settings
            string requestString = Encoding.UTF8.GetString(input.Data, 4, strLen);

            // See if he driver is running still
            IDriver drv = DriverManager.GetDriver(id);
            if (drv != null)
            {
                // Okay its running
                // See if it is configurable
                IConfigurable cfg = drv as IConfigurable;

                if (cfg != null)
                {
                    // Kewwel!
                    // Pass it off

                    if (cfg.TestSettings(requestString))
                        result[0] = 1;
                    else
                        result[0] = 0;
                        
                }
            }

            GXPacket pkt = new GXPacket();
            
            pkt.TransactionID = input.TransactionID;
            pkt.EndPoint = MessageIDs.EndPoints.Configuration;
            pkt.Command = MessageIDs.Configuration.Responses.ConfigPanelSettingsResult;
            pkt.Data = result;           
            handler.WritePacket(pkt);
        }

        /// <summary>
        /// Returns a running instance's configuration panel XML as UTF-8 bytes. When the instance
        /// ID is unknown or the driver is not IConfigurable, the reply is still sent, with its data
        /// left null.
        /// </summary>
        private static void HandleGetConfigPanel(GXPacket input, GXProtocol handler)
        {
            if (input.Data.Length < 2)
                return;

            byte[] configString = null;

            // Get the driver ID
            int id = Tools.ArrayToInt16(input.Data, 0);

            // Look it up
            IDriver drv = DriverManager.GetDriver(id);
            if (drv != null)
            {
                // Kewwel!
                // Check
                IConfigurable cfg = drv as IConfigurable;

                if (cfg != null)
                {
                    // We can get ready the configuration panel
                    configString = Encoding.UTF8.GetBytes(cfg.GetConfigPanel());
                }
            }

            GXPacket pkt = new GXPacket();
            pkt.TransactionID = input.TransactionID;
            pkt.EndPoint = MessageIDs.EndPoints.Configuration;
            pkt.Command = MessageIDs.Configuration.Responses.ConfigPanelData;
            pkt.Data = configString;
            
            handler.WritePacket(pkt);

        }
        /// <summary>
        /// Replies with every registered driver type, in registration order, using the same count
        /// byte, offset table and records layout as HandleEnumerateInstalled.
        /// </summary>
        private static void HandleEnumerateAvailable(GXPacket input, GXProtocol handler)
        {
            // Send out the packet that describes all of the drivers this system supports
            // Buld a pkt list
            List<byte[]> pktList = new List<byte[]>();
            
            int finalSize = 1 + _ConfigurationItems.Count * 4;
            for (int i = 0; i < _ConfigurationItems.Count; i++)
            {
                byte[] data = _ConfigurationItems[i].GetData();
                pktList.Add(data);
                finalSize += data.Length;
                
            }

            // Get the offset + length thingy setup
          
            byte[] output  = new byte[finalSize];
            output[0] = (byte)_ConfigurationItems.Count;
            
            // Build the packet with all the data in it
            int outOff = 1;
            int dataOff = 1 + _ConfigurationItems.Count * 4;

            for (int i = 0; i < pktList.Count; i++)
            {
                Tools.Int32toArray(dataOff, output, outOff);
                pktList[i].CopyTo(output, dataOff);
                dataOff += pktList[i].Length;
                outOff += 4;
            }

            GXPacket pkt = new GXPacket();
            pkt.TransactionID = input.TransactionID;
            pkt.EndPoint = MessageIDs.EndPoints.Configuration;
            pkt.Command = MessageIDs.Configuration.Responses.AvailableDriverList;
            pkt.Data = output;
            
            handler.WritePacket(pkt);
            
        }

        /// <summary>
        /// Only the two RegisterItem overloads call this; it turns a missing list into an
        /// ApplicationException.
        /// </summary>
        private static void ValidateState()
        {
            if (_ConfigurationItems == null)
            {
                throw new ApplicationException("ConfigurationManager not Initalized yet!");
            }
        }

        /// <summary>
        /// Pre-increment, so successive calls return 1, 2, 3 and so on.
        /// </summary>
        private static int GetNextID()
        {
            return ++_CurrentID;
        }

        /// <summary>
        /// Wraps the arguments in a ConfigurationItem under the next ID; with multiInstance false,
        /// DriverManager.AddDriver refuses a second instance of the same type.
        /// </summary>
        public static void RegisterItem(Type type, Guid guid, string shortDescription, string longDescription,bool multiInstance)
        {
            ValidateState();
            ConfigurationItem c = new ConfigurationItem(GetNextID(), type, guid, shortDescription, longDescription,multiInstance);

            RegisterItem(c);
        }

        /// <summary>
        /// Adds the item as given, with no check for an ID or Guid already present; lookups return
        /// the first match in registration order.
        /// </summary>
        public static void RegisterItem(ConfigurationItem configurationItem)
        {
            ValidateState();
            _ConfigurationItems.Add(configurationItem);
        }

        /// <summary>
        /// Finds a type by the Guid stored in the saved driver-states file; returns null when no
        /// registered type has it.
        /// </summary>
        public static ConfigurationItem GetConfigurationItem(Guid guid)
        {
            foreach (ConfigurationItem cfg in _ConfigurationItems)
            {
                if (cfg.Guid == guid)
                    return cfg;
            }
            return null;
        }

        public static ConfigurationItem GetConfigurationItem(int ID)
        {
            foreach (ConfigurationItem cfg in _ConfigurationItems)
            {
                if (cfg.ID == ID)
                    return cfg;
            }
            return null;
        }

        /// <summary>
        /// A read-only view over the live list, so later registrations show through it.
        /// </summary>
        public static System.Collections.ObjectModel.ReadOnlyCollection<ConfigurationItem> ConfigurationItems
        {
            get { return _ConfigurationItems.AsReadOnly(); }
        }
    }
/// <summary>
/// Stores a representation of an installed driver for use in a pkt response
/// </summary>
    class InstalledDriverItem
    {
        private int _ID;
        private DriverState _State;
        private int _Flags;
        private string _ShortDescription = System.String.Empty;
        private string _LongDescription = string.Empty;

        public InstalledDriverItem(int id, string shortDescirption, string longDescription, DriverState state, int flags)
        {

	        this._ID = id;
	        this._ShortDescription = shortDescirption;
	        this._LongDescription = longDescription;
	        this._State = state;
	        this._Flags = flags;

        }

        /// <summary>
        /// Serializes the instance as ID (2 bytes), state (1), flags (4), long description length
        /// (2) and bytes, then short description length (2) and bytes, which gives the fixed 11.
        /// For example, long text "ab" and short text "x" give 14 bytes: the long length at 7, its
        /// bytes at 9 and 10, the short length at 11 and its byte at 13.
        /// </summary>
        public byte[] GetData()
        {
            int size = 11;
            byte[] shortDescBytes = System.Text.Encoding.UTF8.GetBytes(_ShortDescription);
            byte[] longDescBytes = System.Text.Encoding.UTF8.GetBytes(_LongDescription);
            size += shortDescBytes.Length + longDescBytes.Length;

            byte[] output = new byte[size];
            // Fill it
            Tools.Int16toArray(_ID, output, 0);
            output[2] = (byte)_State;
            Tools.Int32toArray(_Flags, output, 3);

            Tools.Int16toArray(longDescBytes.Length, output, 7);
            Tools.Int16toArray(shortDescBytes.Length, output, 9 + longDescBytes.Length);
            longDescBytes.CopyTo(output, 9);
            shortDescBytes.CopyTo(output, 11 + longDescBytes.Length);
            
            return output;
        }
    };
}
