using System.Net.Sockets;
using System.Threading;
using LibGX2;

namespace DriverCore
{
    /// <summary>
    /// A client connected over TCP, served on a thread of its own.
    /// </summary>
    class TcpProtocolHandler : ServerProtocolHandler
    {
        private TcpClient _Client;
        private Thread _Thread;
        private volatile bool _Running;

        public TcpProtocolHandler(TcpClient client)
        {
            _Client = client;
            _Client.NoDelay = true;
            _Protocol = new GXProtocol(_Client.GetStream());
        }

        public bool Running
        {
            get { return _Running; }
        }

        public void Run(int clientID)
        {
            _Running = true;
            _Thread = new Thread(delegate()
            {
                ProcessPackets();
                _Client.Close();
                _Running = false;
            });
            _Thread.Name = "Client " + clientID;
            _Thread.IsBackground = true;
            _Thread.Start();
        }

        public void Stop()
        {
            _Client.Close();
            _Thread.Join(1000);
        }
    }
}
