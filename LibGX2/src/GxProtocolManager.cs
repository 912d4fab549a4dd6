/*
 * Runs a background reader over a GXProtocol link and dispatches each received packet. Start
 * launches the thread, which reads until Stop clears the running flag or the protocol reports a
 * disconnect. Each packet goes to the handler subscribed for its endpoint and command, or
 * otherwise to ProcessMessage and the OnReceive event. All handlers run on the reader thread,
 * which also fires OnDisconnect when the link drops.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace LibGX2
{
    public class GxProtocolManager
    {
        GXProtocol _Protocol;

        Thread _ReaderThread = null;

        Dictionary<uint, PacketHandler> _Subscriptions = new Dictionary<uint, PacketHandler>();

        public event PacketHandler OnReceive;
        public event EventHandler OnDisconnect;

        /// <summary>
        /// Is the manager still running
        /// </summary>
        private volatile bool _Running = true;

        public GxProtocolManager(GXProtocol protocol)
        {
            _Protocol = protocol;
        }

        public GxProtocolManager( Stream stream)
        {
            _Protocol = new GXProtocol(stream); 
        }

        private void FireOnReceive(GXPacket packet)
        {
            // Copies the delegate to a local so an unsubscribe on another thread between the null
            // check and the call cannot leave it null; null packets are not raised.
            PacketHandler handler = OnReceive;

            if((handler != null) && (packet != null))
            {
                handler(packet, this);
            }           
        }

        private void FireOnDisconnect()
        {
            EventHandler handler = OnDisconnect;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        public void SubscribeToEvent(UInt16 endPoint, UInt16 command, PacketHandler handler)
        {
            // The endpoint fills the high 16 bits and the command the low 16, so endpoint 0x0003
            // with command 0x0010 gives key 0x00030010; a second handler for the same key is
            // chained onto the first.
            uint key = ((UInt32)endPoint << 16) | command;

            lock (_Subscriptions)
            if (_Subscriptions.ContainsKey(key))
            {
                _Subscriptions[key] += handler;
            }
            else
            {
                _Subscriptions[key] = handler; 
            }
        }

        private bool CheckSubscription(GXPacket packet)
        {
            if ((packet.EndPoint != null) && (packet.Command != null))
            {
                uint key = (UInt32)(packet.EndPoint.Value << 16 | packet.Command.Value);

                // The handler runs while the lock is held, so a subscription from another thread
                // waits until it returns.
                lock (_Subscriptions)
                if (_Subscriptions.ContainsKey(key))
                {
                    _Subscriptions[key](packet, this);
                    return true;
                }
                else
                {
                    return false;
                }
            }

            return false;
        }

        private void ReaderThread()
        {      
            while (_Running && !_Protocol.Disconnected)
            {
                GXPacket packet;
                try
                {
                    packet = _Protocol.ReadPacket();
                }
                catch (GXDeserialisationException)
                {
                    // A frame too long or rejected by the serializer is dropped; an overlong one
                    // has marked the link as dropped.
                    continue;
                }
                if(packet != null)
                {
                    if(!CheckSubscription(packet))
                    {
                        ProcessMessage(packet);
                    }
                }
            }
            // Fires only for a dropped link; a loop ended by Stop alone raises no event.
            if (_Protocol.Disconnected)
            {
                FireOnDisconnect();          
                Console.WriteLine("Disconnected...");
            }


            Console.WriteLine("End of reader thread");
        }

        public string Name
        {
            // Only usable after Start, since the thread object is created there.
            get { return _ReaderThread.Name; }
            set { _ReaderThread.Name = value;  }
        }

        public void Start()
        {
            _ReaderThread = new Thread(ReaderThread); 
            _ReaderThread.Start();
        }

        public void Stop()
        {
            _Running = false;

            // Wait for thread to stop. 

            if (!_ReaderThread.Join(2500))
            {
                _ReaderThread.Abort();
            }
        }

        public void WritePacket(GXPacket packet)
        {
            _Protocol.WritePacket(packet);
        }

        protected virtual void ProcessMessage(GXPacket packet)
        {            
            FireOnReceive(packet); 
        }



        public delegate void PacketHandler(GXPacket packet, GxProtocolManager manager);



    }
}
