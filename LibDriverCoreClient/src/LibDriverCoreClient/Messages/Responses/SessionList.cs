/*
 * Parses a session list response into an indexable, enumerable collection of SessionListItem
 * objects. The constructor checks the endpoint and command, reads a two-byte session count and a
 * table of two-byte record offsets, and decodes each record at its offset; any other packet raises
 * ArgumentException.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace LibDriverCoreClient.Messages.Responses
{
    public class SessionList
        :System.Collections.IEnumerable
    {
        private List<SessionListItem> _list = new List<SessionListItem>();

        public int Count()
        {
            return _list.Count;
        }

        public System.Collections.IEnumerator GetEnumerator()
        {
            for (int i = 0; i < _list.Count; i++)
                yield return _list[i];
        }

        /// <summary>
        /// Returns a new array on each call, but the items are shared, so setting Enabled or
        /// Inverted through it changes the list's own items.
        /// </summary>
        public SessionListItem[] Items
        {
            get
            {
                return _list.ToArray();
            }
        }        

        public SessionListItem this[int index]
        {
            get
            {
                return _list[index];
            }
        }

        internal SessionList(LibGX2.GXPacket message)
        {
            if (message.EndPoint == DriverCore.MessageIDs.EndPoints.Session && message.Command == DriverCore.MessageIDs.Session.Responses.SessionList)
            {
                // Unlike the device list, the count here is two bytes, big-endian.
                int SessionCount = message.Data[0] << 8 | message.Data[1];
                int recordOffset;

                ushort SessionID,DisplayID;
                string SessionName;
                bool Enabled,Inverted;
                int SessionNameLength;

                int Offset;
                SessionListItem ThisItem;

                _list = new List<SessionListItem>();

                for (int i = 0; i < SessionCount; i++)
                {
                    // Offset entries follow the count, two bytes each, so session 3 reads its
                    // offset from bytes 8 and 9.
                    recordOffset = 2 + i * 2;

                    // Offsets are 16-bit absolute indexes into Data, so every record must start
                    // within its first 65536 bytes.
                    Offset = (ushort)(message.Data[recordOffset] << 8 | message.Data[recordOffset + 1]);


                    // Record layout: display ID, session ID, enabled byte, inverted byte, 2-byte
                    // name length, then the UTF-8 name.
                    DisplayID = (ushort)(message.Data[Offset] << 8 | message.Data[Offset + 1]);
                    SessionID = (ushort)(message.Data[Offset + 2] << 8 | message.Data[Offset + 3]);
                    // Only a byte of exactly 1 counts as true; 0, 2 or any other value gives
                    // false.
                    Enabled = (message.Data[Offset + 4]==1);
                    Inverted = (message.Data[Offset + 5]==1);
                    SessionNameLength = message.Data[Offset + 6] << 8 | message.Data[Offset + 7];

                    SessionName = System.Text.Encoding.UTF8.GetString(message.Data, Offset + 8, SessionNameLength);

                    ThisItem = new SessionListItem(DisplayID, SessionID, SessionName,Enabled,Inverted);

                    _list.Add(ThisItem);
                }

                return;
            }

            throw new System.ArgumentException();
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("[SessionList]\nSession count :{0}\n", _list.Count);
            foreach (SessionListItem TempItem in _list)
            {
                sb.Append(TempItem.ToString());
                sb.Append("\n");
            }
            return sb.ToString();
        }
    }
}
