using System.Collections;
using System.Collections.Generic;
using LibGX2;
using System.Net.Sockets;
using DriverCore;
using log4net;

 namespace LibDriverCoreClient
{
	/// <summary>
	/// Implements the lower level protocol for the drivercore client
	/// </summary>
	public class ClientProtocolHandler
	{
		private TcpClient _client;
		private NetworkStream _stream;
        private static readonly ILog log = LogManager.GetLogger(typeof(ClientProtocolHandler));
		private GxProtocolManager _man;
		private Hashtable _Handlers = new Hashtable();

		/// <summary>
		/// Raised when a message has been received
		/// </summary>
		public event ProcessMessageDelegate OnProcessMessage;


		/// <summary>
		/// True if the the deriver is connected to the host
		/// </summary>
		public bool IsConnected
		{
			get
			{
				try
				{
					// A socket that polls as readable with zero bytes available has been closed by
					// the peer, so it is closed here too and Connected then reports false.
					if (_client != null)
					{
						// If the socket is readable but no bytes are available the
						// connection has been lost.
						if (_client.Client.Poll(10, SelectMode.SelectRead) && _client.Client.Available == 0)
						{
							_client.Close();
						}
						return _client.Connected;
					}
				}
				catch
				{
				}
				// Any exception while probing the socket counts as disconnected.
				return false;
			}
		}

		/// <summary>
		/// Disconnect from the host
		/// </summary>
		public void Disconnect()
		{
			// Closing an already closed client does nothing; asking a closed one Connected throws.
			if ( _client != null)
			{
				_client.Close();
			}
			if (_stream != null)
			{
				_stream.Close();
			}
		}

		/// <summary>
		/// Run it
		/// </summary>
		/// <param name="server">Host name</param>
		/// <param name="port">IP port</param>
		public bool Run(string server, int port)
		{
			// A second Run stops the old protocol manager before dropping its socket, so the old
			// reader does not keep using a closed stream.
			if ( _client != null )
			{
				if (_man != null)
				{
					_man.Stop();
				}
				Disconnect();
			}
			
			try
			{
				// Any failure to connect or start the manager is swallowed and reported only as
				// false.
				_client = new TcpClient();
				_client.Connect(server, port);
				_stream = _client.GetStream();
				_man = new GxProtocolManager(_stream);
				// Received packets are handed on to OnProcessMessage.
				_man.OnReceive += new GxProtocolManager.PacketHandler(_man_OnReceive);
				_man.Start();
			}
			catch
			{
				_client.Close();
				return false;
			}
			return true;
		}

        void _man_OnReceive(GXPacket packet, GxProtocolManager manager)
        {
 			this.ProcessMessage(packet, manager);
       }
        /// <summary>
        /// Write a message to the network
        /// </summary>
        /// <param name="message">Message to send</param>
        public void SendMessage(GXPacket message)
        {
            _man.WritePacket(message);
        }

		/// <summary>
		/// Add a new handler for a given mayor-minor pair
		/// </summary>
		public void AddHandler(ushort mayor, ushort minor, GxProtocolManager handler)
		{
			// The key puts the major value in the upper 16 bits and the minor in the lower; major
			// 0xDC03 with minor 1 gives 0xDC030001.
			uint key = ((uint)mayor << 16) | minor;
			// Hashtable.Add throws if a handler already exists for the same pair.
			_Handlers.Add(key, handler);
		}

		/// <summary>
		/// Remove a handler for a given mayor-minor key
		/// </summary>
		public void RemoveHandler(ushort mayor, ushort minor)
		{
			uint key = (uint)((uint)mayor << 16) | minor;
			_Handlers.Remove(key);
		}

		/// <summary>
		/// Process a message
		/// </summary>
		protected GXPacket ProcessMessage(GXPacket _CurrentMessage, GxProtocolManager manager)
		{
            if (log.IsDebugEnabled)
            {
				log.Debug("Processing client message.....");
				log.Debug(_CurrentMessage.ToString());
            }
				int key = (int)(_CurrentMessage.EndPoint << 16 | _CurrentMessage.Command);

				GXPacket msg;
                lock (_CurrentMessage)
                {
					msg = _CurrentMessage;
                }
                // Subscribers run on whatever thread raises the receive event.
                if (OnProcessMessage != null) OnProcessMessage(msg, manager);

                log.Debug("Done Processing client message.....");
            // Always returns null.
            return null;
		}
	}
}
