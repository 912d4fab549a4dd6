/*
 * Connects to a server on localhost port 9984 through a protocol handler and turns session,
 * driver, display and frame operations into packet exchanges. Fire-and-forget requests go straight
 * to the handler. Request/reply calls pick a random 16-bit transaction id and register a callback
 * under it in the wait list, then block until the handler's incoming-message event hands that
 * callback the reply, or until CancelAllPendingRequests releases it. An InvalidSessionID frame
 * reply raises OnInvalidSession with the session id read from its first two bytes. Each
 * synchronous call copies the current timeout into its callback when it is created, so changing
 * Timeout affects only later requests.
 */
using System;
using System.Collections.Generic;
using System.Text;
using LibGX2;
using DriverCore;
using DriverCore.Messages;
using LibDriverCoreClient.Messages.Requests;
using LibDriverCoreClient.Messages.Responses;
using LibDriverCoreClient.Messages.Requests.Configuration;
using LibDriverCoreClient.Messages.Responses.Configuration;


using System.Threading;
using System.Drawing.Imaging;


using System.IO;
using log4net;

namespace LibDriverCoreClient
{
    public class DriverCoreClient
    {
        static readonly ILog log = LogManager.GetLogger(typeof(DriverCoreClient));

        /// <summary>
        /// Owns the connection; its OnProcessMessage event, wired in the constructor, delivers
        /// every incoming packet to handler_OnProcessMessage.
        /// </summary>
        ClientProtocolHandler handler = new ClientProtocolHandler();
        /// <summary>
        /// Maps each outstanding transaction id to the callback of the thread blocked in
        /// SendSyncMessage. Every read and write locks the dictionary itself, because replies
        /// arrive on the handler's thread while requests add entries from callers' threads.
        /// </summary>
        Dictionary<UInt16, DrivercoreCallBack> _WaitList = new Dictionary<UInt16, DrivercoreCallBack>();
        /// <summary>
        /// Only touched inside the _WaitList lock, which matters because System.Random is not
        /// thread-safe.
        /// </summary>
        Random _rnd = new Random();

        /// <summary>
        /// Shared by the public field and the Timeout property, and handed to each new
        /// DrivercoreCallBack.
        /// </summary>
        public int _Timeout = -1;
        /// <summary>
        /// Invoked from the handler's receive path, not from the caller's thread.
        /// </summary>
        private InvalidSessionDelegate _invalidSession;

        public event InvalidSessionDelegate OnInvalidSession
        {
            // Subscription locks on this client; transaction ids are chosen under the wait list's lock.
            add { lock (this) { _invalidSession += value; } }
            remove { lock (this) { _invalidSession -= value; } }
        }

        public DriverCoreClient()
        {
            // Subscribed in the constructor, before Connect can run, so replies are routed from
            // the first incoming message on.
            handler.OnProcessMessage += new ProcessMessageDelegate(handler_OnProcessMessage);
        }

        private void SendAsyncMessage(GXPacket message)
        {
            // SendSyncMessage catches an IOException raised here; the fire-and-forget callers
            // below do not.
            handler.SendMessage(message);
        }

        public bool IsConnected
        {
            get
            {
                return handler.IsConnected;
            }
            
        }
        /// <summary>
        /// Releases every blocked SendSyncMessage: each callback gets a null message and is pulsed,
        /// so its waiter returns null. The list is cleared only after the loop, because removing
        /// entries while enumerating Keys would throw InvalidOperationException.
        /// </summary>
        internal void CancelAllPendingRequests()
        {
            DrivercoreCallBack callback;
            lock (_WaitList)
            {
                foreach (UInt16 m in _WaitList.Keys)
                {
                    Console.WriteLine("Canceling Message " + m);
                    callback = _WaitList[m];
                    callback.Message = null;
                    callback.Pulse();
                }
                _WaitList.Clear();
            }

        }
        /// <summary>
        /// Blocks the caller until the reply with the same transaction id arrives. It returns that
        /// packet, or null after a cancel or an IOException from the send.
        /// </summary>
        private GXPacket SendSyncMessage(GXPacket message)
        {
            // Find an usable transID
            UInt16 transactionId;
            DrivercoreCallBack callback;
            callback = new DrivercoreCallBack(_Timeout);
            lock (_WaitList)
            {
                do
                {
                    // Next() is never negative, and the mask keeps the low 16 bits, giving 0 to
                    // 65535. The loop draws again while the id belongs to another waiting request.
                    transactionId = (UInt16)(_rnd.Next() & 0xFFFF);
                } while (_WaitList.ContainsKey(transactionId));

                // The callback is registered under the same lock, before the packet goes out, so
                // a reply that arrives at once still finds its entry.
                _WaitList.Add(transactionId, callback);
            }

         
            // handler_OnProcessMessage matches the reply against this id, so it must be set before
            // the send.
            message.TransactionID = transactionId;

            try
            {
                SendAsyncMessage(message);
                // Wakes on the Pulse from handler_OnProcessMessage, which sets the reply, or from
                // CancelAllPendingRequests, which sets null.
                callback.Wait();
                return callback.Message;
            }
            catch (IOException)
            {
                // An IOException from the send yields null, the same as a cancelled request, so
                // callers must treat null as failure.
                return null;

            }
            finally
            {
                // A failed send or a timeout leaves no entry behind (a reply has removed it
                // already, and the id may be another request's by now).
                lock (_WaitList)
                    if (_WaitList.ContainsKey(transactionId) && _WaitList[transactionId] == callback)
                        _WaitList.Remove(transactionId);
            }
        }
 
        /// <summary>
        /// Runs for every incoming packet. A packet whose transaction id is waited on is removed
        /// from the wait list and handed to its callback. Separately, an InvalidSessionID frame
        /// packet raises OnInvalidSession, whether or not it also matched a waiter.
        /// </summary>
        void handler_OnProcessMessage(GXPacket message, GxProtocolManager manager)
        {
            DrivercoreCallBack cb;

            // Look for associated callback if there is a transid
            if (message.TransactionID != null)
            {
                // There is a transID
                log.Info("Messages on queue");
                log.Info("Incoming message : " + message.TransactionID);
                // Other threads add requests while this one reads the list.
                lock (_WaitList)
                {
                // Logs every id still waiting, to trace which request the incoming packet should
                // match.
                foreach (UInt16 key in _WaitList.Keys)
                {
                    log.Info(key.ToString ());
                }

                // See if we have an associate callback
                if (_WaitList.ContainsKey(message.TransactionID.Value))
                {
                    // Yes we do, pass back the packet
                    cb = _WaitList[message.TransactionID.Value];
                    // Locking the same object again is allowed, since Monitor locks are reentrant
                    // for the owning thread, so this does not deadlock.
                    lock (_WaitList)
                    {
                        _WaitList.Remove(message.TransactionID.Value);
                    }
                    // The reply is stored before Pulse so the woken thread reads it rather than an
                    // empty message.
                    cb.Message = message;
                    cb.Pulse();
                }
                }
            }
            // Errors
            if (message.EndPoint == MessageIDs.EndPoints.Frame &&
                message.Command == MessageIDs.Frame.Responses.InvalidSessionID)
            {
                try
                {
                    // Any exception here, from data too short to hold the id or from a subscriber,
                    // is swallowed so it does not propagate into the handler's processing.
                    int sessionID = Tools.ArrayToInt16(message.Data, 0);
                    if (_invalidSession != null)
                        _invalidSession(sessionID);
                }
                catch { }
            }
         }
   
        #region API


        public bool Connect()
        {
            // Host and port are fixed; the result reports whether the handler started.
            return handler.Run("localhost", 9984);
        }

        /// <summary>
        /// Returns true only for a Security-endpoint LoginOK reply. A null reply (timeout, cancel,
        /// send error) or any other reply gives false.
        /// </summary>
        public bool Login(string password)
        {
            LoginMessage message = new LoginMessage(password);
            GXPacket response = SendSyncMessage (message);

            // Login successfull
            if (response != null && response.EndPoint == MessageIDs.EndPoints.Security &&
                response.Command == MessageIDs.Security.Responses.LoginOK)
                return true;
            return false;
        }

        /// <summary>
        /// Retrieve a list of sessions associated with a specified device
        /// </summary>
        /// <param name="deviceID"></param>
        /// <returns></returns>
        public SessionList ListSessions(Int32 deviceID)
        {
            // The cast keeps the low 16 bits, e.g. device 70000 becomes 4464.
            ListSessions request = new ListSessions((UInt16)deviceID);
            GXPacket response = SendSyncMessage (request);
            return new SessionList(response);
        }

        /// <summary>
        /// Fire-and-forget: no reply is awaited, so nothing confirms that the session became
        /// active.
        /// </summary>
        public void SetActiveSession(Int32 sessionID)
        {
            ActivateSession request = new ActivateSession((UInt16)sessionID);
            SendAsyncMessage(request);
        }

        public void SetSessionOptions(Int32 sessionID, Boolean enabled, Boolean inverted)
        {
            SetSessionOptions request = new SetSessionOptions((UInt16)sessionID, enabled, inverted);
            SendAsyncMessage(request);
        }

        /// <summary>
        /// Retrieve a list of devices currently opened and the associated opened session
        /// </summary>
        /// <returns></returns>
        public DeviceList ListDevices()
        {
            ListDevices listAllDevicesRequest = new ListDevices();
            GXPacket response = SendSyncMessage(listAllDevicesRequest);
            return new DeviceList(response);
        }

        
        public DriverList ListDrivers()
        {
            ListAvailableDrivers listAllDriversRequest = new ListAvailableDrivers();
            GXPacket response = SendSyncMessage(listAllDriversRequest);

            return new DriverList(response);
        }

        public AddDriverResponse AddDriver(Int32 ConfigurationID)
        {
            AddDriver request = new AddDriver((UInt16)ConfigurationID);
           GXPacket response = SendSyncMessage(request);
           return new AddDriverResponse(response);
            
        }
        public Boolean RemoveDriver(Int32 DriverID)
        {
            RemoveDriver request = new RemoveDriver((UInt16)DriverID);
            GXPacket response = SendSyncMessage(request);
            // Reads the first two reply bytes as a number; only 1 counts as removed, and any other
            // value returns false.
            int value = Tools.ArrayToInt16(response.Data, 0);
            if (value == 1) return true;
            return false;
        }
        public bool DriverTestSettings (Int32 DriverID , String Settings)
        {
            TestConfigData request = new TestConfigData((UInt16)DriverID,Settings);
            GXPacket response = SendSyncMessage(request);
            // True only when the reply exists and its first data byte is 1.
            return response != null && response.Data[0] == 1;
        }
        public bool DriverSetSettings(Int32 DriverID, String Settings)
        {
            SetConfigData request = new SetConfigData((UInt16)DriverID, Settings);
            GXPacket response = SendSyncMessage(request);
            return response != null && response.Data[0] == 1;
        }
        public String GetConfigPanel(Int32 DriverID)
        {
            GetConfigPanel request = new GetConfigPanel ((UInt16)DriverID);
            GXPacket response = SendSyncMessage(request);
            if (response.Data != null)
            {
                // The whole payload is decoded as UTF-8 text; a reply with null data returns null.
                return Encoding.UTF8.GetString(response.Data);
            }
            else return null ;
        }

        public InstalledDriverList ListInstalledDrivers()
        {
            ListInstalledDrivers listInstalledDriversRequest = new ListInstalledDrivers();
            GXPacket response = SendSyncMessage(listInstalledDriversRequest);

            return new InstalledDriverList(response);
        }

        

        public int CreateSession(int displayID,  string sessionName)
        {
            CreateSession request = new CreateSession(displayID , sessionName );
            GXPacket response = SendSyncMessage(request);
            SessionCreated session = new SessionCreated(response);
            return session.SessionID;
        }

        public void SetBacklight (int sessionID, byte r, byte g, byte b)
        {
            // When not connected the request is dropped silently, with no exception.
            if (IsConnected)
            {
                SetBacklight pack = new SetBacklight(sessionID, r, g, b);
                SendAsyncMessage(pack);
            }
        }

        public void SendFrame(int sessionID, eImageFormat imageFormat, bool allowConvert, int width, int height, ePriority priority, byte[] frameData, bool sync)
        {
            SendFrame pack;
            lock (this)
            {
            }
            // SendFrameSync differs only in the command it sends. The sync path waits for the
            // reply, but the reply is not returned.
            if (!sync)
                pack = new SendFrame();
            else
                pack = new SendFrameSync();
            pack.AllowConvert = allowConvert;
            pack.ImageFormat = (byte)imageFormat;
            pack.Width = width;
            pack.Height = height;
            pack.Priority = (byte)priority;
            pack.FrameData = frameData;
            pack.SessionID = sessionID;
                    
            if (!sync)
                SendAsyncMessage(pack);
            else
                SendSyncMessage(pack);

        }

        public void EndSession (int sessionID)
        {
            EndSession request = new EndSession(sessionID);
            SendAsyncMessage(request);

        }

        public void SetContrast(int sessionID, byte contrast)
        {
            SetContrast request = new SetContrast(sessionID, contrast);
            SendAsyncMessage(request);
        }

        public byte GetDefaultContrast(int displayID)
        {
            GetDisplayDefaults request = new GetDisplayDefaults (displayID);
            GXPacket message = SendSyncMessage(request);
            // A reply is accepted only if it is a DisplayDefaults response with exactly 4 data
            // bytes: byte 0 is the contrast and bytes 1 to 3 are the backlight. Anything else
            // yields the fallback 128.
            if (message != null && message.Command == MessageIDs.Session.Responses.DisplayDefaults && message.Data != null && message.Data.Length == 4)
                return message.Data[0];
            return 128;
        }

        public int GetDefaultBacklight(int displayID)
        {
            GetDisplayDefaults request = new GetDisplayDefaults(displayID);
            GXPacket message = SendSyncMessage(request);
            if (message != null && message.Command == MessageIDs.Session.Responses.DisplayDefaults && message.Data != null && message.Data.Length == 4)
                return (message.Data[1] << 16) | (message.Data[2] << 8) | (message.Data[3]);
            return 0xFF;
        }

        #endregion

        public void Dispose()
        {
            handler.Disconnect();
        }


        /// <summary>
        /// Reads and writes the same field as the public _Timeout.
        /// </summary>
        public Int32 Timeout
        {
            get
            {
                return _Timeout;
            }
            set
            {
                _Timeout = value;
            }
        }

        UInt32 LastMsgID;

    }
}
