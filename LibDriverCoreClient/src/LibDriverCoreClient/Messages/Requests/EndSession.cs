/*
 * Builds a fire-and-forget session-endpoint EndSession packet whose two-byte payload holds the
 * session id given to the constructor.
 */
using System;
using LibGX2;
using DriverCore;

namespace LibDriverCoreClient.Messages.Requests
{
    class EndSession : GXPacket
    {
        private int _SessionID;

        /// <summary>
        /// Despite its name, this property reads and writes the session id placed in the payload.
        /// </summary>
        public int DisplayID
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

        public EndSession(int sessionID)
        {
            _SessionID = sessionID;
        }

        public override void PrepareData()
        {
            EndPoint  = MessageIDs.EndPoints.Session      ;
            Command = MessageIDs.Session.Requests.EndSession      ; 
            Data = new Byte[2];
            Tools.Int16toArray(_SessionID, Data, 0);
        }
    }
}
