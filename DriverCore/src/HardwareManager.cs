using System.Collections.Generic;
using LibGX2;

namespace DriverCore
{
    /// <summary>
    /// The displays that the drivers have brought up. Each gets a unique ID and a worker thread,
    /// and the list is served to clients (Session/EnumerateDisplays).
    /// </summary>
    static class HardwareManager
    {
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(HardwareManager));

        private static List<ManagedDisplay> _Displays = new List<ManagedDisplay>();
        private static ushort _LastID = 0;

        public static void Initalize()
        {
            _Displays = new List<ManagedDisplay>();
            ServerProtocolHandler.AddHandler(MessageIDs.EndPoints.Session, MessageIDs.Session.Requests.EnumerateDisplays, HandleEnumerateDisplays);
        }

        public static List<ManagedDisplay> Displays
        {
            get { return _Displays; }
        }

        public static void AddDisplay(ManagedDisplay display)
        {
            lock (_Displays)
            {
                // 0xFFFF stands for "all displays" in session requests.
                if (++_LastID == 0xFFFF) _LastID = 1;
                display.ID = _LastID;
                _Displays.Add(display);
            }
            log.InfoFormat("Display {0} added: {1} {2}x{3}", display.ID, display.Description, display.Width, display.Height);
            display.Start();
        }

        /// <summary>
        /// Takes the display out and stops its worker; a display no longer listed is left alone.
        /// </summary>
        public static void RemoveDisplay(ManagedDisplay display)
        {
            lock (_Displays)
            {
                if (!_Displays.Remove(display))
                    return;
            }
            log.InfoFormat("Display {0} removed", display.ID);
            display.Stop();
        }

        public static void Stop()
        {
            foreach (ManagedDisplay display in _Displays.ToArray())
                RemoveDisplay(display);
        }

        /// <summary>
        /// Reply: [count:1], an [offset:4] per display, then each display's enumeration data.
        /// </summary>
        static void HandleEnumerateDisplays(GXPacket input, GXProtocol handler)
        {
            List<byte[]> records = new List<byte[]>();
            lock (_Displays)
            {
                foreach (ManagedDisplay display in _Displays)
                    records.Add(display.GetEnumerationData());
            }
            int offset = 1 + records.Count * 4;
            int size = offset;
            foreach (byte[] record in records)
                size += record.Length;

            byte[] data = new byte[size];
            data[0] = (byte)records.Count;
            for (int i = 0; i < records.Count; i++)
            {
                Tools.Int32toArray(offset, data, 1 + i * 4);
                records[i].CopyTo(data, offset);
                offset += records[i].Length;
            }

            GXPacket reply = new GXPacket();
            reply.TransactionID = input.TransactionID;
            reply.EndPoint = MessageIDs.EndPoints.Session;
            reply.Command = MessageIDs.Session.Responses.DeviceList;
            reply.Data = data;
            handler.WritePacket(reply);
        }
    }
}
