/*
 * Builds a configuration-endpoint request for the available drivers; it sets only the header and
 * carries no payload.
 */
using LibGX2;
using DriverCore;

namespace LibDriverCoreClient.Messages.Requests
{
    class ListAvailableDrivers : GXPacket
    {
        public ListAvailableDrivers()
        { }
        
        public override void PrepareData()
        {
            EndPoint  = MessageIDs.EndPoints.Configuration    ;
            Command = MessageIDs.Configuration.Requests.EnumerateAvailableDrivers  ; 
        }
    }
}
