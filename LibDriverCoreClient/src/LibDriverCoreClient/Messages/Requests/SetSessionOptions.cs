/*
 * Builds a session-endpoint packet that sets two flags, enabled and inverted, for a session. The
 * values come from the constructor or the properties and are only read when PrepareData runs, so
 * changes made before then are sent. DriverCoreClient sends it fire-and-forget, so no reply
 * confirms the change.
 */
using System;
using LibGX2;
using DriverCore;

namespace LibDriverCoreClient.Messages.Requests
{
    class SetSessionOptions : GXPacket
    {
        UInt16 _SessionID;
        Boolean _Enabled;
        Boolean _Inverted;

        public SetSessionOptions()
        {
            // Without arguments the packet targets session 0xFFFF with both flags off.
            _SessionID = 0xFFFF;
            _Enabled = false;
            _Inverted = false;
        }

        public SetSessionOptions(UInt16 sessionID, Boolean enabled, Boolean inverted)
        {
            _SessionID = sessionID;
            _Inverted = inverted;
            _Enabled = enabled;
        }

        public UInt16 SessionID
        {
            get
            {
                return _SessionID;
            }
            set
            {
                _SessionID = value;
            }
        }

        public Boolean Enabled
        {
            get
            {
                return _Enabled;
            }
            set
            {
                _Enabled = value;
            }
        }

        public Boolean Inverted
        {
            get
            {
                return _Inverted;
            }
            set
            {
                _Inverted = value;
            }
        }

        /// <summary>
        /// Payload: the two-byte session id, then one byte per flag (1 for true, 0 for false),
        /// enabled before inverted. A session that is enabled and not inverted ends in 01 00.
        /// </summary>
        public override void PrepareData()
        {
            Byte[] payload = new Byte[4];
            Tools.Int16toArray(_SessionID, payload, 0);
            payload[2] = _Enabled ? (Byte)0x01 : (Byte)0x00;
            payload[3] = _Inverted ? (Byte)0x01: (Byte)0x00;
            
            this.EndPoint = MessageIDs.EndPoints.Session;
            this.Command = MessageIDs.Session.Requests.SetSessionOptions;
            this.Data = payload;
        }
    }
}
