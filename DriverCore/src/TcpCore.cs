using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Net;
using System.Threading;
namespace DriverCore
{
    /// <summary>
    /// Accepts TCP connections on the loopback address only, port 9984, and runs one protocol
    /// handler per client.
    /// </summary>
    class TcpCore : IDisposable
    {
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(TcpCore));

        private TcpListener _Server;
        private Thread _CoreThread;

        /// <summary>
        /// Ended clients are dropped from the list only when a new client connects.
        /// </summary>
        private List<TcpProtocolHandler> _Clients = new List<TcpProtocolHandler>();

        private volatile bool _Running = false;
        private int _Port = 9984;

        public TcpCore()
        {
            _Server = new TcpListener(IPAddress.Loopback, _Port); //Switch to 0.0.0.0 for public server
        }

        public void Stop()
        {
            if (_Running)
            {
                log.Info("Stop listening...");
                _Running = false;
                // Stopping the listener makes the blocked AcceptTcpClient throw. Because _Running
                // is already false, the loop then ends.
                _Server.Stop();
                // The thread gets one second to finish before it is aborted.
                if (!_CoreThread.Join(1000))
                    _CoreThread.Abort();

                log.Info("Stopping clients");

                foreach (TcpProtocolHandler ph in _Clients)
                {
                    if (ph.Running)
                        ph.Stop();
                }

                log.Info("CoreThread Stopped");
            }
        }
        private void TcpCoreThreadFunc()
        {
            try
            {
                // Up to 40 connections can wait in the queue before being accepted.
                _Server.Start(40);
                int clientID = 0;
                log.InfoFormat("Waiting for clients on port {0}", _Port);
                while (_Running)
                {
                    try
                    {
                        TcpClient cl = _Server.AcceptTcpClient();
                        TcpProtocolHandler tcpProto = new TcpProtocolHandler(cl);
                        // Client IDs start at 1 and are counted only on this thread.
                        clientID++;
                        log.InfoFormat("Starting client : " + clientID.ToString());
                        tcpProto.Run(clientID);
                        // Handlers of ended connections are let go.
                        _Clients.RemoveAll(c => !c.Running);
                        _Clients.Add(tcpProto);
                    }
                    catch (SocketException)
                    {
                        //Thrown when the server is stopped by the user, safe to throw away
                    }
                }
                // A Stop that came before the listener started leaves it to be stopped here.
                _Server.Stop();
            }
            catch (Exception ex)
            {
                // Covers Start failing, for example when the port is taken. Run has already
                // returned by then, so this log is the only trace.
                log.FatalFormat( "Unable to start TCP Server : {0}",ex.ToString());
            }
            log.Info("CoreThread End");
        }

        public void Run()
        {
            // Running from here on, so a Stop right after Run is not undone by the thread.
            _Running = true;
            _CoreThread = new Thread(TcpCoreThreadFunc);
            _CoreThread.Name = "TcpCoreThreadFunc";
            _CoreThread.Start();
        }

        public void Dispose()
        {
            Stop();
        }
    }
}
