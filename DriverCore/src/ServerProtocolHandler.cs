using System;
using System.Collections.Generic;
using LibGX2;

namespace DriverCore
{
    /// <summary>
    /// One client connection: reads packets until the peer disconnects and hands each to the
    /// handler registered for its endpoint and command. The sessions it created end with it.
    /// </summary>
    class ServerProtocolHandler
    {
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(ServerProtocolHandler));

        private static Dictionary<uint, ProtocolHandlerDelegate> _Handlers = new Dictionary<uint, ProtocolHandlerDelegate>();

        private List<Session> _Sessions = new List<Session>();
        protected GXProtocol _Protocol;

        private static uint Key(ushort endPoint, ushort command)
        {
            return (uint)endPoint << 16 | command;
        }

        public static void AddHandler(ushort endPoint, ushort command, ProtocolHandlerDelegate handler)
        {
            lock (_Handlers)
            {
                _Handlers[Key(endPoint, command)] = handler;
            }
        }

        public void AddSession(Session session)
        {
            lock (_Sessions)
            {
                _Sessions.Add(session);
            }
        }

        /// <summary>
        /// The connection's read loop; returns when the peer disconnects.
        /// </summary>
        protected void ProcessPackets()
        {
            _Protocol.Parent = this;
            while (!_Protocol.Disconnected)
            {
                try
                {
                    GXPacket packet = _Protocol.ReadPacket();
                    if (packet == null || packet.EndPoint == null || packet.Command == null)
                        continue;
                    ProtocolHandlerDelegate handler;
                    lock (_Handlers)
                    {
                        _Handlers.TryGetValue(Key(packet.EndPoint.Value, packet.Command.Value), out handler);
                    }
                    if (handler != null)
                        handler(packet, _Protocol);
                    else
                        log.WarnFormat("No handler for {0:x4}/{1:x4}", packet.EndPoint, packet.Command);
                }
                catch (Exception ex)
                {
                    log.Error("Error handling packet", ex);
                }
            }
            EndSessions();
        }

        private void EndSessions()
        {
            lock (_Sessions)
            {
                foreach (Session session in _Sessions)
                {
                    session.Display.RemoveSession(session);
                    SessionHandlers.RemoveSession(session);
                }
                _Sessions.Clear();
            }
        }
    }
}
