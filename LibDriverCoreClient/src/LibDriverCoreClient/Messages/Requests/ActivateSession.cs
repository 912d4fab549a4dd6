/*
 * Builds a packet asking the session endpoint to activate a session, with the 16-bit session id as
 * a two-byte payload.
 */
using System;
using LibGX2;

namespace LibDriverCoreClient.Messages.Requests
{
    class ActivateSession : GXPacket
    {
        UInt16 _SessionID;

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
        public ActivateSession()
        {
            // Unless SessionID is set afterwards, 0xFFFF is what gets sent.
            _SessionID = 0xFFFF;
        }

        public ActivateSession(UInt16 sessionID)
        {
            _SessionID = sessionID;
        }

        /// <summary>
        /// Rebuilds the header and payload from the current SessionID each time it runs, so a value
        /// changed after construction is picked up.
        /// </summary>
        public override void PrepareData()
        {
            Byte[] payload = new Byte[2];
            DriverCore.Tools.Int16toArray(_SessionID, payload, 0);

            this.EndPoint = DriverCore.MessageIDs.EndPoints.Session;
            this.Command = DriverCore.MessageIDs.Session.Requests.ActivateSession;
            this.Data = payload;
        }
    }
}
