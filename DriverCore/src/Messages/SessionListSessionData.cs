/*
 * One session's entry in a session list, serialized as display ID and session ID (low 16 bits,
 * high byte first), enabled and inverted flags as 1 or 0, a two-byte name length and the UTF-8
 * name.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace DriverCore.Messages
{
    class SessionListSessionData
    {
        public int SessionID;
        public int DisplayID;
        public string SessionName;
        public bool Enabled;
        public bool Inverted;

        /// <summary>
        /// Encodes the name again on each call. For example, "Clock" gives 5 + 8 = 13 bytes, and a
        /// null SessionName throws here.
        /// </summary>
        public int Size { get {
            byte[] sname = Encoding.UTF8.GetBytes(SessionName);
            return sname.Length + 8;
        } }

        public byte[] GetData ()
        {
            byte[] sname = Encoding.UTF8.GetBytes(SessionName);
            byte[] data = new byte[Size];
            data[0] = (byte)((DisplayID & 0xff00) >> 8);
            data[1] = (byte)(DisplayID & 0xff);
            data[2] = (byte)((SessionID & 0xff00) >> 8);
            data[3] = (byte)(SessionID & 0xff);
            data[4] = Enabled ? (byte)1 : (byte)0;
            data[5] = Inverted ? (byte)1 : (byte)0;
            data[6] = (byte)((sname.Length & 0xff00) >> 8);
            data[7] = (byte)(sname.Length & 0xff);
            sname.CopyTo(data, 8);
            return data;
        }
    }
}
