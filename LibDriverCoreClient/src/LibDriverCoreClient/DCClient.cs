namespace LibDriverCoreClient
{
    /// <summary>
    /// Does not actually check the network connectivity, but it can tell if we are connected
    /// </summary>
    public class DCClient
    {
        /// <summary>
        /// Session has been closed or ended for some reason
        /// </summary>
        public event InvalidSessionDelegate OnInvalidSessionID;

        /// <summary>
        /// This flag is set by Connect succeeding and cleared by Disconnect; it does not follow the
        /// socket, so Devices can still query after the link drops.
        /// </summary>
        private bool _IsConnected;

        public int TimeOut
        {
            get { return dcc.Timeout; }
            set { dcc.Timeout = value; }
        }

        DriverCoreClient dcc = new DriverCoreClient();

        public DCClient()
        {
            dcc.OnInvalidSession += new InvalidSessionDelegate(dcc_OnInvalidSession);
        }

        void dcc_OnInvalidSession(int SessionID)
        {
            // Invalid-session notices from the client are passed on unchanged.
            if (OnInvalidSessionID != null) OnInvalidSessionID(SessionID); 
        }


        /// <summary>
        /// true if this device is connected to the DCC network
        /// </summary>
        public bool IsConnected
        {
            get { 
                try
                {
                    return dcc.IsConnected;
                }
                catch
                {
                    return false;
                }
                
            }
        }

        /// <summary>
        /// Returns a list of connected devices
        /// </summary>
        public DCCClientDeviceList Devices
        {
            get 
            {
                // Not being logged in gives an empty list rather than an error.
                if (_IsConnected)
                    return new DCCClientDeviceList(dcc, dcc.ListDevices());
                return new DCCClientDeviceList();
            }
        }

        /// <summary>
        /// Disconnect from the drivercore network
        /// </summary>
        public void Disconnect()
        {
            if (dcc.IsConnected)
                dcc.Dispose();
            _IsConnected = false;
        }

        /// <summary>
        /// Connect to the drivercore lan
        /// </summary>
        /// <returns>returns true if it successfully connected</returns>
        public bool Connect()
        {
            // Calling Connect while already connected returns false and clears the flag.
            if ( !_IsConnected)
            {
                if (dcc.Connect())
                {
                    // Connected now log in
                    if (dcc.Login("Testing"))
                    {
                        _IsConnected = true;
                        return true;
                    }
                }
            }
            _IsConnected = false;
            return false;
        }

        public void CancelAllPendingRequests()
        {
            dcc.CancelAllPendingRequests();
        }
    }
}
