/*
 * Reads the session ID from a session-created response packet, throwing ArgumentException for any
 * other endpoint or command.
 */
using System;

namespace LibDriverCoreClient.Messages.Responses
{
    class SessionCreated
    {
        private int _sessionID;

        public int SessionID
        {
            get
            {
                return _sessionID;
            }
        }

        internal SessionCreated(LibGX2.GXPacket message)
        {

            if (message.EndPoint == DriverCore.MessageIDs.EndPoints.Session && message.Command == DriverCore.MessageIDs.Session.Responses.SessionCreated)
            {
                // The ID is the first two data bytes, big-endian, giving a range of 0 to 65535.
                _sessionID = (ushort)((message.Data[0] << 8) | (message.Data[1]));
                return;
                
            }

            throw new System.ArgumentException();
        }
    }
}
