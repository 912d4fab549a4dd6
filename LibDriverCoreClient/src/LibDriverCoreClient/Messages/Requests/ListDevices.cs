/*
 * Builds a session-endpoint request to enumerate displays; it sets only the header and carries no
 * payload.
 */
using LibGX2;
using DriverCore;

namespace LibDriverCoreClient.Messages.Requests
{
    class ListDevices : GXPacket
    {
        public ListDevices()
        { }
        
        public override void PrepareData()
        {
            EndPoint  = MessageIDs.EndPoints.Session      ;
            Command = MessageIDs.Session.Requests.EnumerateDisplays  ; 
        }
    }
}
