/*
 * Drives a monochrome display that speaks the GX protocol over a WinUSB device. The constructor
 * runs Initalize, which takes the first interface's two pipes, wraps them in a GXProtocol, flushes
 * the device and syncs with an echo exchange. It then starts a reader thread and queries the
 * device and the framebuffer for a description and a size. Requests that need a reply go through
 * WriteSync, which registers a random transaction ID in _PacketList and blocks until ReaderThread
 * hands over the packet with that ID. Contrast, backlight and frame writes go straight to the
 * protocol without waiting, and Stop clears _Running, ends the reader and closes the device.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WinUsbSharp;
using LibGX2;
using Endpoints = LibGX2.Endpoints;
using System.Threading;
using log4net;

namespace DriverCore.GX
{
    class GX2Display : GXBaseDisplay
    {
        /// <summary>
        /// Pairs a wait handle with the slot the reader fills; result is volatile so the waiting
        /// thread sees the reader's write.
        /// </summary>
        class SyncPacket
        {
            public ManualResetEvent evt;
            public volatile GXPacket result;
        }

        static readonly ILog _log = LogManager.GetLogger(typeof(GX2Display));

        private UsbDevice _Device;
        private UsbPipe _PipeOut;
        private UsbPipe _PipeIn;
        private UsbPipeStream _UsbStream;
        /// <summary>
        /// Read by the reader loop and cleared by Stop from another thread, hence volatile.
        /// </summary>
        private volatile bool _Running = false;
        private Thread _ReaderThread;
        /// <summary>
        /// Holds only the requests that are still waiting for a reply, keyed by transaction ID.
        /// </summary>
        Dictionary<ushort?, SyncPacket> _PacketList = new Dictionary<ushort?, SyncPacket>();
        GXProtocol _prot;


        private byte _DefaultContrast; 
        private byte _DefaultBrightness;
        private byte _DefaultRed;
        private byte _DefaultGreen;
        private byte _DefaultBlue;
        
        #region Helper Functions

       /// <summary>
       /// Picks a random ID that is not pending, holding the lock so two callers cannot take the
       /// same one. r.Next(ushort.MaxValue) yields 0 to 65534, so the 0xFFFF that SendFrame uses is
       /// never chosen. The wait has no timeout, so the reader thread must already be running; this
       /// is why Initalize calls WriteSync only after StartReaderThread.
       /// </summary>
       GXPacket WriteSync(GXPacket packet)
        {

            _log.Debug("Sending sync packet..");

            Random r = new Random();
            SyncPacket pending = new SyncPacket();
            pending.evt = new ManualResetEvent(false);

            // Callers on several threads and the reader share the list, under its lock.
            lock (_PacketList)
            {
            do
            {
                packet.TransactionID = (ushort?)r.Next(ushort.MaxValue);

            } while (_PacketList.ContainsKey(packet.TransactionID));

            _PacketList[packet.TransactionID] = pending;
            }


            _log.DebugFormat("Writng packet with transaction ID {0}", packet.TransactionID); 
            _prot.WritePacket(packet);

            _log.DebugFormat("Waiting for return of transaction {0}", packet.TransactionID); 
            pending.evt.WaitOne();

            GXPacket ret = pending.result;

            // The entry is removed after waking so the ID can be reused, and the event is closed
            // only once it is out of the list.
            lock (_PacketList) _PacketList.Remove(packet.TransactionID);
            pending.evt.Close();
            _log.Debug("Sending sync packet  -Done");
            return ret;
        }

        #endregion

        #region ManagedDisplay Members

        public GX2Display(UsbDevice device)
        {
            _Device = device;
            _DisplayKey = _Device.DevicePath;

           this.Initalize();
        }

        /// <summary>
        /// Writes the packet without waiting for any reply.
        /// </summary>
        public override void SetContrast(byte contrast)
        {
            Endpoints.LC.SC packet = new Endpoints.LC.SC(contrast);
            _prot.WritePacket(packet);
        }

        /// <summary>
        /// Any failure, including a reply that does not parse, falls back to 240.
        /// </summary>
        public override byte GetDefaultContrast()
        {
            try
            {
                Endpoints.LC.RC packet = new Endpoints.LC.RC();
                Endpoints.LC.RCResponse response = new Endpoints.LC.RCResponse(WriteSync(packet));

                return response.Contrast;

            }
            catch (Exception exc)
            {
                _log.Debug("Error reading default contrast.", exc);
                return 240;
            }
        }
        //Make it return an array to conform to the some RGB thing...
        public override byte[] GetDefaultBacklight()
        {
            // Filled in red, green, blue order; on failure all three stay 0.
            byte[] Results = new byte[3];
            
            try
            {
                Endpoints.LC.RH packet = new Endpoints.LC.RH();
                Endpoints.LC.RHResponse response = new Endpoints.LC.RHResponse(WriteSync(packet));
                
                Results[0] = response.Red;
                Results[1] = response.Green;
                Results[2] = response.Blue;
            }
            catch (Exception exc)
            {
                _log.Debug("Error reading default contrast.", exc);
            }

            return Results;
        }

        /// <summary>
        /// Every colour change is followed by an SB packet carrying 255.
        /// </summary>
        public override void SetBacklight(byte r, byte g, byte b)
        {
            Endpoints.LC.SH packet = new Endpoints.LC.SH(r, g, b);
            _prot.WritePacket(packet);

            Endpoints.LC.SB packet2 = new Endpoints.LC.SB(255);
            _prot.WritePacket(packet2);
        }

        #endregion
        
        /// <summary>
        /// Pipe 0 of interface 0 is used for input and pipe 1 for output. The method returns true
        /// in every case, even when there is no device.
        /// </summary>
        bool LocatePipe()
        {
            if (_Device != null)
            {
                _PipeIn = _Device.Interfaces[0].Pipes[0];
                _PipeOut = _Device.Interfaces[0].Pipes[1];
                _UsbStream = new UsbPipeStream(_PipeIn, _PipeOut);
                _prot = new GXProtocol(_UsbStream);
            }

            return true;
        }

        /// <summary>
        /// Writes four 0xC0 bytes directly to the out pipe, bypassing GXProtocol, so LocatePipe
        /// must run first.
        /// </summary>
        void FlushDevice()
        {
            byte[] b = new byte[4];
            for (int i = 0; i < b.Length; i++)
                b[i] = 0xC0;

            _PipeOut.Write(b);
            _PipeOut.Flush();
        }

        /// <summary>
        /// The buffer size comes from the Width and Height read in Initalize; for example 128x64
        /// gives 64 * 16 = 1024 bytes. Pixels are packed 8 per byte with the first pixel in bit 7.
        /// Transaction ID 0xFFFF is never pending in _PacketList, so any reply to a frame is
        /// dropped by the reader.
        /// </summary>
        public override void SendFrame(byte[] Data)
        {
            int BufferSize = (this.Height * (this.Width / 8));
            byte[] bData = new byte[BufferSize];

            for (int i = 0; i < Data.Length; i++)
            {
                int bidx = i / 8;
                int bit = i % 8;

                if (Data[i] != 0)
                    bData[bidx] |= (byte)(1 << (7 - bit));
            }

            Endpoints.FB.FP packet = new Endpoints.FB.FP(bData);
            packet.TransactionID = 0xFFFF;
            _prot.WritePacket(packet);
        }

        /// <summary>
        /// Runs until Stop clears _Running or the protocol reports a disconnect. A null read sleeps
        /// 100 ms, and exceptions are logged before the loop continues. The lookup happens under
        /// the lock; result is stored before Set so the woken caller reads it.
        /// </summary>
        public void ReaderThread()
        {
            while (_Running && !_prot.Disconnected)
            {
                try
                {
                    _log.Debug("Start ReadPacket");
                    GXPacket packet = _prot.ReadPacket();
                    if (packet != null)
                    {
                        _log.DebugFormat("Got Packet Transaction ID : {0}", packet.TransactionID);
                        SyncPacket t = null;
                        lock (_PacketList)
                            if (packet.TransactionID != null && _PacketList.ContainsKey(packet.TransactionID))
                                t = _PacketList[packet.TransactionID];
                        if (t != null)
                        {
                            t.result = packet;
                            t.evt.Set();
                        }
                    }
                    else
                    {
                        Thread.Sleep(100);
                    }
                }
                catch (Exception exc)
                {
                    _log.Error("Error reading packet.", exc);
                }
            }
        }

        /// <summary>
        /// Runs before the reader thread exists, so it reads packets itself. It resends the EC
        /// packet until a reply with StatusOK arrives; a null read is replaced by an empty GXPacket
        /// so the loop condition can still be checked. It then keeps reading until a packet with
        /// the EC's transaction ID echoes the same value, logging any others. Neither loop has a
        /// timeout.
        /// </summary>
        void SyncDevice()
        {
            Random r = new Random();
            _log.Debug("Syncing GX2");
          
            Endpoints.GX.EC ec = new Endpoints.GX.EC((uint)r.Next());
            // r.Next() is at most 2^31 - 1, so shifting by 16 gives an ID from 0 to 32767.
            ec.TransactionID = (ushort)(r.Next() >> 16);

            GXPacket packet;
            do
            {
                _prot.WritePacket(ec);
                packet = _prot.ReadPacket();
                if(packet == null)
                    packet= new GXPacket();
            } while (packet.ReturnStatus != eReturnStatus.StatusOK  || packet.ReturnStatus == null);

            while(!_prot.Disconnected)
            {
          
                if (packet != null && (packet.TransactionID == ec.TransactionID))
                {
                    Endpoints.GX.ECResponse response = new Endpoints.GX.ECResponse(packet);
                    if (response.Value == ec.Value)
                    {
                        _log.Debug("Success");
                        break;
                    }
                }
                else if (packet != null)
                {
                    _log.Debug(packet);
                }

                packet = _prot.ReadPacket();
            }

            _log.Debug("Done");
        }

        #region ManagedDisplay Members

        /// <summary>
        /// This is a big ugly ball of mud, not sure how to clean it up or properly organize it.
        /// </summary>
        public override void Initalize()
        {
            // The order matters. Pipes are found before flushing, and the sync finishes before the
            // reader starts so the two do not compete for ReadPacket. The reader runs before
            // WriteSync. Any exception is logged and swallowed, leaving the earlier properties and
            // the DevicePath key in place.
            if (_Device != null)
            {
                try
                {
                    LocatePipe();
                    _Running = true;
                    FlushDevice();
                    SyncDevice();

                    StartReaderThread();

                    Endpoints.GX.DV dv = new Endpoints.GX.DV();
                    GXPacket p = this.WriteSync(dv);
                    Endpoints.GX.DVResponse dvr = new Endpoints.GX.DVResponse(p);

                    Endpoints.FB.GM gm = new Endpoints.FB.GM();
                    GXPacket gp = this.WriteSync(gm);
                    Endpoints.FB.GMResponse gmr = new Endpoints.FB.GMResponse(gp);

                    // A missing field, or a W or H value that is not numeric, throws into the
                    // catch below.
                    this.Description = dvr.Fields["MA"] + " " + dvr.Fields["PR"];
                    this.Width = int.Parse(gmr.Fields["W"]);
                    this.Height = int.Parse(gmr.Fields["H"]);
                    this.DisplayBPP = DriverCore.DisplayBPP.Monochrome;
                    this.DisplayType = DriverCore.DisplayType.GraphicalDisplay;
                    _BacklightType = eBacklightType.RGB;
                    _BacklightSteps = 255;
                    _ContrastSteps = 255;
                    _ContrastType = eContrastType.Mono;
                    _DisplayKey = _Device.SerialNumber;
                }
                catch (Exception exc)
                {
                    _log.Error("GxDisplay Init", exc);
                }
            }
        }

        /// <summary>
        /// A new Thread is a foreground thread by default, so it keeps the process alive until Stop
        /// ends it.
        /// </summary>
        private void StartReaderThread()
        {
            _ReaderThread = new Thread(this.ReaderThread);
            _ReaderThread.Start();
        }

        public override void Stop()
        {
            base.Stop();

            _Running = false;
            // Gives the reader 1.5 s to leave its loop before aborting it, because ReadPacket may
            // block.
            // An init that failed before the reader started, or no device, leaves nothing to end.
            if(_ReaderThread != null && !_ReaderThread.Join(1500))
            {
                _ReaderThread.Abort();
            }

            // The device is closed only after the reader has left its loop or been aborted.
            if (_Device != null)
                _Device.Close();

        }
        #endregion
    }
}
