/*
 * Serves the session and frame endpoints. Initalize registers one static handler per
 * endpoint-and-command pair with ServerProtocolHandler, and each handler decodes a GXPacket's
 * big-endian payload, acts on the shared session table and writes any reply through the GXProtocol
 * it was given. Sessions are created against a display from HardwareManager.Displays and kept in
 * _SessionList by ID. Per display-and-name options live in _SessionSettingsList, are loaded from
 * SessionSettings.xml at start and saved on each option change, and one SessionSettings object is
 * shared by the sessions created under the same key. Requests of the wrong size get a
 * NotEnoughData status, except contrast and backlight requests, whose errors are dropped without a
 * reply.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using LibGX2;
using System.Xml;
using System.Reflection;
using System.IO;
using DriverCore.Messages;
namespace DriverCore
{
    class SessionHandlers
    {
        /// <summary>
        /// Next session ID to hand out. HandleCreateSession reads and increments it only inside
        /// lock(_SessionList), so IDs start at 0 and are not reused after a session ends.
        /// </summary>
        static int _MaxSession = 0;


        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(SessionHandlers));

        /// <summary>
        /// Live sessions keyed by ID, and also the lock object for changes to the table. It stays
        /// null until Initalize runs, so every handler depends on Initalize having been called.
        /// </summary>
        private static Dictionary<int, Session> _SessionList;

        /// <summary>
        /// Saved options keyed by "D:" + display key + "S:" + session name. LoadEnableSessionList
        /// replaces the whole dictionary.
        /// </summary>
        private static Dictionary<string, SessionSettings> _SessionSettingsList = new Dictionary<string, SessionSettings>();

        /// <summary>
        /// Must run before any request arrives: it builds the session table and loads the saved
        /// options, and only then registers the handlers. Registration is by endpoint and command
        /// because the same command code means different requests on different endpoints.
        /// </summary>
        public static void Initalize()
        {
            _SessionList = new Dictionary<int, Session>();
            LoadEnableSessionList();
            ServerProtocolHandler.AddHandler(MessageIDs.EndPoints.Session, MessageIDs.Session.Requests.CreateSession, HandleCreateSession);
            ServerProtocolHandler.AddHandler(MessageIDs.EndPoints.Session, MessageIDs.Session.Requests.EndSession, HandleEndSession);
            ServerProtocolHandler.AddHandler(MessageIDs.EndPoints.Frame, MessageIDs.Frame.Requests.SendFrame, HandleSendFrame);
            ServerProtocolHandler.AddHandler(MessageIDs.EndPoints.Frame, MessageIDs.Frame.Requests.SendFrameSync, HandleSendFrameSync);
            ServerProtocolHandler.AddHandler(MessageIDs.EndPoints.Frame, MessageIDs.Frame.Requests.SetBacklight, HandleSetBacklight);
            ServerProtocolHandler.AddHandler(MessageIDs.EndPoints.Session, MessageIDs.Session.Requests.ListSessions, HandleSessionList);
            ServerProtocolHandler.AddHandler(MessageIDs.EndPoints.Session, MessageIDs.Session.Requests.ActivateSession, HandleActivateSession);
            ServerProtocolHandler.AddHandler(MessageIDs.EndPoints.Session, MessageIDs.Session.Requests.SetSessionOptions, HandleSessionOptions);
            ServerProtocolHandler.AddHandler(MessageIDs.EndPoints.Session, MessageIDs.Session.Requests.GetDisplayDefaults, HandleDisplayDefaults);
            ServerProtocolHandler.AddHandler(MessageIDs.EndPoints.Frame, MessageIDs.Frame.Requests.SetContrast, HandleSetContrast);
        }

        /// <summary>
        /// Path of the options file, in the directory of the entry assembly, joined with a
        /// backslash.
        /// </summary>
        private static string SessionSettingsFile
        {
            get
            {
                string dir = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
                return dir + "\\SessionSettings.xml";
            }
        }

        /// <summary>
        /// Rebuilds the whole document from _SessionSettingsList and overwrites the file. It writes
        /// one Session element per key, with Key, Enabled and Inverted attributes, the flags stored
        /// as "1" or "0".
        /// </summary>
        private static void SaveEnableSessionList()
        {
            XmlDocument dom = new XmlDocument();
            XmlNode root = dom.CreateNode(XmlNodeType.Element, "SessionState", "");
            foreach (String key in _SessionSettingsList.Keys)
            {
                SessionSettings ss = _SessionSettingsList[key];
                XmlNode session = dom.CreateNode(XmlNodeType.Element, "Session", "");
                XmlAttribute akey = dom.CreateAttribute("Key");
                XmlAttribute aEnabled = dom.CreateAttribute("Enabled");
                XmlAttribute aInverted = dom.CreateAttribute("Inverted");
                akey.Value = key;
                aEnabled.Value = (ss.Enabled ? "1" : "0");
                aInverted.Value = (ss.Inverted ? "1" : "0");
                session.Attributes.Append(akey);
                session.Attributes.Append(aEnabled);
                session.Attributes.Append(aInverted);
                root.AppendChild(session);
            }
            dom.AppendChild(root);
            dom.Save(SessionSettingsFile);
        }

        /// <summary>
        /// Starts from an empty table, so a missing or unreadable file leaves no saved options.
        /// Each Session element anywhere in the file becomes one entry, and a later element with
        /// the same Key replaces an earlier one.
        /// </summary>
        private static void LoadEnableSessionList()
        {
            _SessionSettingsList = new Dictionary<string, SessionSettings>();
            XmlDocument dom = new XmlDocument();
            // With no resolver, loading fetches no external DTDs or entities that the file refers
            // to.
            dom.XmlResolver = null;
            if (File.Exists(SessionSettingsFile))
            {
                try
                {
                    dom.Load(SessionSettingsFile);
                    XmlNodeList nl = dom.SelectNodes("//Session");
                    foreach (XmlNode node in nl)
                    {
                        XmlAttribute akey = node.Attributes["Key"];
                        XmlAttribute aEnabled = node.Attributes["Enabled"];
                        XmlAttribute aInverted = node.Attributes["Inverted"];
                        SessionSettings ss = new SessionSettings();
                        // Only the exact text "1" counts as true. A Session element that lacks any
                        // of the three attributes throws here, and the empty catch then ends
                        // loading while keeping the entries already read.
                        ss.Enabled = (aEnabled.Value == "1");
                        ss.Inverted = (aInverted.Value == "1");
                        _SessionSettingsList[akey.Value] = ss;
                    }
                }
                catch { }
            }
        }

        /// <summary>
        /// Builds the same key as HandleCreateSession, so a live session's entry already exists.
        /// Enabled is written on that entry. Both flags are then written on each matching session's
        /// Settings, which for sessions built by HandleCreateSession is that same object, and then
        /// the table is saved.
        /// </summary>
        private static void SetSessionOptions(string displayKey, string sessionName, bool enable, bool inverted)
        {
            string sskey = "D:" + displayKey + "S:" + sessionName;
            _SessionSettingsList[sskey].Enabled = enable;
            // Under the lock that adds and removes sessions: another client's change during the loop
            // would end it with an exception.
            lock (_SessionList)
            foreach (Session ss in _SessionList.Values)
            {
                if (ss.Display.DisplayKey == displayKey && ss.SessionName == sessionName)
                {
                    ss.Settings.Enabled = enable;
                    ss.Settings.Inverted = inverted;
                }
            }
            SaveEnableSessionList();
        }

        private static bool GetSessionEnable(string displayKey, string sessionName)
        {
            return true;
        }

        /// <summary>
        /// The request is two bytes, a big-endian display ID; 0x00 0x05 gives display 5. The reply
        /// carries four bytes: the default contrast, then the default backlight bytes, copied only
        /// when there are exactly three of them and left zero otherwise.
        /// </summary>
        private static void HandleDisplayDefaults(GXPacket input, GXProtocol handler)
        {
            if (input.Data.Length != 2)
            {
                FireNotEnoughData(input, handler);
                return;
            }
            int DisplayID = input.Data[0] << 8 | input.Data[1];
            for (int index = 0; index < HardwareManager.Displays.Count; index++)
            {
                if (HardwareManager.Displays[index].ID == DisplayID)
                {
                    GXPacket output = new GXPacket();
                    output.EndPoint = MessageIDs.EndPoints.Session;
                    output.Command = MessageIDs.Session.Responses.DisplayDefaults;
                    output.TransactionID = input.TransactionID;
                    output.Data = new byte[4];
                    output.Data[0] = HardwareManager.Displays[index].GetDefaultContrast();
                    byte[] backlightData = HardwareManager.Displays[index].GetDefaultBacklight();
                    if (backlightData.Length == 3)
                    {
                        output.Data[1] = backlightData[0];
                        output.Data[2] = backlightData[1];
                        output.Data[3] = backlightData[2];
                    }
                    handler.WritePacket(output);
                    return;
                }

            }

            // No display had that ID, so the Session endpoint's InvalidSessionID reply echoes the
            // requested ID in two bytes.
            GXPacket packet = new GXPacket();
            packet.EndPoint = MessageIDs.EndPoints.Session;
            packet.Command = MessageIDs.Session.Responses.InvalidSessionID;
            packet.TransactionID = input.TransactionID;
            packet.Data = new byte[2];
            packet.Data[0] = (byte)(DisplayID >> 8);
            packet.Data[1] = (byte)(DisplayID & 0xFF);
            handler.WritePacket(packet);
        }

        /// <summary>
        /// Takes a two-byte big-endian session ID. The display drops the session first, and then
        /// the session leaves the table. An unknown ID is logged and otherwise ignored, with no
        /// reply.
        /// </summary>
        private static void HandleEndSession(GXPacket input, GXProtocol handler)
        {
            if (input.Data.Length != 2)
            {
                FireNotEnoughData(input, handler);
                return;
            }
            ushort psid = (ushort)(input.Data[0] << 8 | input.Data[1]);
            log.Info("Destroying session " + psid);
            // Under the lock that adds and removes sessions, as another client may end it too.
            lock (_SessionList)
            if (_SessionList.ContainsKey(psid))
            {
                Session ss = _SessionList[psid];
                ss.Display.RemoveSession(ss);
                // Monitor locks are reentrant, so taking a lock this thread already holds does not
                // block.
                lock (_SessionList)
                {
                    RemoveSession(ss);
                }
            }
        }

        /// <summary>
        /// Four bytes: the session ID, then the enable and inverted flags, each true only for the
        /// value 1. So 00 02 01 00 enables session 2 without inversion. Nothing is sent back on
        /// success; an unknown ID gets the Frame endpoint's InvalidSessionID reply with the ID
        /// echoed.
        /// </summary>
        private static void HandleSessionOptions(GXPacket input, GXProtocol handler)
        {
            if (input.Data.Length != 4)
            {
                FireNotEnoughData(input, handler);
                return;
            }
            ushort psid = (ushort)(input.Data[0] << 8 | input.Data[1]);
            if (_SessionList.ContainsKey(psid))
            {
                Session ss = _SessionList[psid];
                SetSessionOptions(ss.Display.DisplayKey, ss.SessionName, input.Data[2] == 1, input.Data[3] == 1);
            }
            else
            {
                GXPacket packet = new GXPacket();
                packet.EndPoint = MessageIDs.EndPoints.Frame;
                packet.Command = MessageIDs.Frame.Responses.InvalidSessionID;
                packet.TransactionID = input.TransactionID;
                packet.Data = new byte[2];
                packet.Data[0] = (byte)(psid >> 8);
                packet.Data[1] = (byte)(psid & 0xFF);
                handler.WritePacket(packet);
            }
        }

        /// <summary>
        /// Takes a two-byte session ID and tells that session's display to make it active. No reply
        /// follows on success.
        /// </summary>
        private static void HandleActivateSession(GXPacket input, GXProtocol handler)
        {
            if (input.Data.Length != 2)
            {
                FireNotEnoughData(input, handler);
                return;
            }
            ushort psid = (ushort)(input.Data[0] << 8 | input.Data[1]);
            if (_SessionList.ContainsKey(psid))
            {
                Session ss = _SessionList[psid];
                ss.Display.SetActiveSession(ss.ID);
            }
            else
            {
                GXPacket packet = new GXPacket();
                packet.EndPoint = MessageIDs.EndPoints.Frame;
                packet.Command = MessageIDs.Frame.Responses.InvalidSessionID;
                packet.TransactionID = input.TransactionID;
                packet.Data = new byte[2];
                packet.Data[0] = (byte)(psid >> 8);
                packet.Data[1] = (byte)(psid & 0xFF);
                handler.WritePacket(packet);
            }
        }

        /// <summary>
        /// Status-only reply, addressed back to the sender under the same transaction ID; it sets
        /// no endpoint, command or data.
        /// </summary>
        private static void FireNotEnoughData(GXPacket input, GXProtocol handler)
        {
            GXPacket packet = new GXPacket();
            packet.TransactionID = input.TransactionID;
            packet.DestinationAddress = input.SourceAddress;
            packet.ReturnStatus = eReturnStatus.NotEnoughData;
            handler.WritePacket(packet);
        }

        /// <summary>
        /// The two-byte request names a display, or 0xFFFF for all displays. The reply holds a
        /// two-byte count, then one two-byte offset per session counted from the start of the
        /// payload, then the data blocks. For two sessions of sizes 10 and 12, packetSize is 2 + 12
        /// + 14 = 28, the offsets are 6 and 16, and the blocks fill bytes 6–15 and 16–27.
        /// </summary>
        private static void HandleSessionList(GXPacket input, GXProtocol handler)
        {
            if (input.Data.Length != 2)
            {
                FireNotEnoughData(input, handler);
                return;
            }
            List<SessionListSessionData> sessionList = new List<SessionListSessionData>();
            int displayID = input.Data[0] << 8 | input.Data[1];
            int packetSize = 2;
            // Under the lock, as above: the list would otherwise go unanswered.
            lock (_SessionList)
            foreach (Session ss in _SessionList.Values)
            {
                if (ss.Display.ID == displayID || displayID == 0xFFFF)
                {
                    SessionListSessionData ssd = new SessionListSessionData();
                    ssd.SessionID = ss.ID;
                    ssd.SessionName = ss.SessionName;
                    ssd.DisplayID = ss.Display.ID;
                    ssd.Enabled = ss.Settings.Enabled;
                    ssd.Inverted = ss.Settings.Inverted;
                    sessionList.Add(ssd);
                    packetSize = packetSize + 2 + ssd.Size;
                }
            }
            byte[] Data = new byte[packetSize];
            Data[0] = (byte)((sessionList.Count & 0xFF00) >> 8);
            Data[1] = (byte)(sessionList.Count & 0xFF);
            int offset = 2;
            int sDataOffset = 2 + (sessionList.Count * 2);
            // The first pass writes each offset, advancing by the size of the block before it. The
            // second pass copies the blocks to those same offsets, so both passes must walk the
            // list in the same order.
            for (int index = 0; index < sessionList.Count; index++)
            {

                Data[offset] = (byte)((sDataOffset & 0xFF00) >> 8);

                Data[offset + 1] = (byte)((sDataOffset & 0xFF));
                sDataOffset += sessionList[index].Size;
                offset += 2;
            }
            sDataOffset = 2 + (sessionList.Count * 2);
            for (int index = 0; index < sessionList.Count; index++)
            {
                sessionList[index].GetData().CopyTo(Data, sDataOffset);
                sDataOffset += sessionList[index].Size;
            }
            GXPacket packet = new GXPacket();
            packet.TransactionID = input.TransactionID;
            packet.EndPoint = MessageIDs.EndPoints.Session;
            packet.Command = MessageIDs.Session.Responses.SessionList;
            packet.Data = Data;
            handler.WritePacket(packet);
        }

        /// <summary>
        /// Takes the table lock itself, so callers need not hold it. Dictionary.Remove ignores an
        /// ID that is not in the table.
        /// </summary>
        public static void RemoveSession(Session session)
        {
            lock (_SessionList)
                _SessionList.Remove(session.ID);
        }

        /// <summary>
        /// Payload: a two-byte display ID, a two-byte name length, then that many bytes of UTF-8
        /// name. For example, 00 01 00 03 61 62 63 asks for a session named "abc" on display 1. A
        /// length larger than the bytes that follow is refused with NotEnoughData; bytes after the
        /// name are ignored.
        /// </summary>
        private static void HandleCreateSession(GXPacket input, GXProtocol handler)
        {
            if (input.Data == null || input.Data.Length < 4)
            {
                FireNotEnoughData(input, handler);
                return;
            }
            int DisplayID = input.Data[0] << 8 | input.Data[1];
            int SessionNameLen = input.Data[2] << 8 | input.Data[3];
            if (SessionNameLen > input.Data.Length - 4)
            {
                FireNotEnoughData(input, handler);
                return;
            }
            string SessionName = System.Text.Encoding.UTF8.GetString(input.Data, 4, SessionNameLen);
            GXPacket packet = null;
            // If no display has the ID, packet stays null and the request gets no reply.
            for (int index = 0; index < HardwareManager.Displays.Count; index++)
            {

                if (HardwareManager.Displays[index].ID == DisplayID)
                {
                    lock (_SessionList)
                    {
                        Session ss = new Session();
                        ss.SessionName = SessionName;
                        // The ID is assigned under the lock, so concurrent creates each get a
                        // distinct number. Only its low 16 bits go into the reply.
                        ss.ID = _MaxSession++;
                        ss.Display = HardwareManager.Displays[index];
                        ss.BacklightData = ss.Display.GetDefaultBacklight();
                        ss.Contrast = ss.Display.GetDefaultContrast();
                        _SessionList.Add(ss.ID, ss);
                        packet = new GXPacket();
                        packet.TransactionID = input.TransactionID;
                        packet.EndPoint = MessageIDs.EndPoints.Session;
                        packet.Command = MessageIDs.Session.Responses.SessionCreated;
                        packet.Data = new byte[2];
                        packet.Data[0] = (byte)(ss.ID >> 8);
                        packet.Data[1] = (byte)(ss.ID & 0xFF);
                        string ssKey = "D:" + ss.Display.DisplayKey + "S:" + ss.SessionName;
                        // A name already known for this display, from this run or from the saved
                        // file, reuses that settings object, so its saved flags apply at once. A
                        // new name gets default settings, which are registered for the next save.
                        if (_SessionSettingsList.ContainsKey(ssKey))
                        {
                            ss.Settings = _SessionSettingsList[ssKey];
                        }
                        else
                        {
                            ss.Settings = new SessionSettings();
                            _SessionSettingsList[ssKey] = ss.Settings;
                        }
                        ss.Display.AddSession(ss);
                        // When the connection's owner is a ServerProtocolHandler, the session is
                        // handed to it as well.
                        ServerProtocolHandler handling = handler.Parent as ServerProtocolHandler;
                        if (handling != null)
                        {
                            handling.AddSession(ss);
                        }
                        log.InfoFormat("Create Session {2} for display {0} appname: {1}!", DisplayID, SessionName, ss.ID);
                    }
                }
            }
            // The reply is written only after the lock is released.
            if (packet != null)
                handler.WritePacket(packet);
        }

        /// <summary>
        /// The payload starts with the two-byte session ID, followed by what Session.HandleFrame
        /// reads. The frame data carries the request's transaction ID and connection, and this
        /// handler writes no reply of its own on success.
        /// </summary>
        private static void HandleSendFrameSync(GXPacket input, GXProtocol handler)
        {
            try
            {
                ushort psid = (ushort)(input.Data[0] << 8 | input.Data[1]);
                if (_SessionList.ContainsKey(psid))
                {
                    Session ss = _SessionList[psid];
                    log.DebugFormat("Handle Frame Sync session {0}", ss.SessionName);
                    Session.FrameData fd = new Session.FrameData();
                    fd.data = input.Data;
                    fd.ep = handler;
                    fd.TransactionID = input.TransactionID;
                    ss.HandleFrame(fd);
                }
                else
                {
                    GXPacket packet = new GXPacket();
                    packet.EndPoint = MessageIDs.EndPoints.Frame;
                    packet.Command = MessageIDs.Frame.Responses.InvalidSessionID;
                    packet.TransactionID = input.TransactionID;
                    packet.Data = new byte[2];
                    packet.Data[0] = (byte)(psid >> 8);
                    packet.Data[1] = (byte)(psid & 0xFF);
                    handler.WritePacket(packet);
                }
            }
            catch
            {
                // Too little data, or a frame the session could not take: the sender hears of it.
                FireNotEnoughData(input, handler);
            }
        }

        /// <summary>
        /// Unlike the sync form, the session gets a null transaction ID. This handler acknowledges
        /// with FrameDisplayed after HandleFrame returns, only when the request had a transaction
        /// ID, and addresses that reply back to the sender.
        /// </summary>
        private static void HandleSendFrame(GXPacket input, GXProtocol handler)
        {
            try
            {
                ushort psid = (ushort)(input.Data[0] << 8 | input.Data[1]);
                if (_SessionList.ContainsKey(psid))
                {
                    Session ss = _SessionList[psid];
                    Session.FrameData fd = new Session.FrameData();
                    fd.data = input.Data;
                    fd.ep = handler;
                    fd.TransactionID = null;
                    ss.HandleFrame(fd);
                    if (input.TransactionID != null)
                    {
                        GXPacket packet = new GXPacket();
                        packet.DestinationAddress = input.SourceAddress;
                        packet.EndPoint = MessageIDs.EndPoints.Frame;
                        packet.Command = MessageIDs.Frame.Responses.FrameDisplayed;
                        packet.TransactionID = input.TransactionID;
                        handler.WritePacket(packet);
                    }
                }
                else
                {
                    GXPacket packet = new GXPacket();
                    packet.EndPoint = MessageIDs.EndPoints.Frame;
                    packet.Command = MessageIDs.Frame.Responses.InvalidSessionID;
                    packet.TransactionID = input.TransactionID;
                    packet.Data = new byte[2];
                    packet.Data[0] = (byte)(psid >> 8);
                    packet.Data[1] = (byte)(psid & 0xFF);
                    handler.WritePacket(packet);
                }
            }
            catch
            {
                // Too little data, or a frame the session could not take: the sender hears of it.
                FireNotEnoughData(input, handler);
            }
        }

        /// <summary>
        /// HandleContrast receives the whole payload, session ID bytes included. Any exception,
        /// including one from a payload under two bytes, is dropped with no reply.
        /// </summary>
        private static void HandleSetContrast(GXPacket input, GXProtocol handler)
        {
            try
            {
                ushort psid = (ushort)(input.Data[0] << 8 | input.Data[1]);
                if (_SessionList.ContainsKey(psid))
                {
                    Session ss = _SessionList[psid];
                    ss.HandleContrast(input.Data);
                }
                else
                {
                    GXPacket packet = new GXPacket();
                    packet.EndPoint = MessageIDs.EndPoints.Frame;
                    packet.Command = MessageIDs.Frame.Responses.InvalidSessionID;
                    packet.TransactionID = input.TransactionID;
                    packet.Data = new byte[2];
                    packet.Data[0] = (byte)(psid >> 8);
                    packet.Data[1] = (byte)(psid & 0xFF);
                    handler.WritePacket(packet);
                }
            }
            catch { }
        }

        /// <summary>
        /// Same shape as HandleSetContrast, except that a null payload is ignored outright.
        /// </summary>
        private static void HandleSetBacklight(GXPacket input, GXProtocol handler)
        {
            try
            {
                if (input.Data != null)
                {
                    ushort psid = (ushort)(input.Data[0] << 8 | input.Data[1]);
                    if (_SessionList.ContainsKey(psid))
                    {
                        Session ss = _SessionList[psid];
                        ss.HandleBacklight(input.Data);
                    }
                    else
                    {
                        GXPacket packet = new GXPacket();
                        packet.EndPoint = MessageIDs.EndPoints.Frame;
                        packet.Command = MessageIDs.Frame.Responses.InvalidSessionID;
                        packet.TransactionID = input.TransactionID;
                        packet.Data = new byte[2];
                        packet.Data[0] = (byte)(psid >> 8);
                        packet.Data[1] = (byte)(psid & 0xFF);
                        handler.WritePacket(packet);
                    }
                }
            }
            catch { }
        }
    }
}
