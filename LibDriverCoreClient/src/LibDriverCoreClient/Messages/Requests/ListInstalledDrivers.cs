/*
 * Builds a configuration-endpoint request for the installed drivers; it sets only the header and
 * carries no payload.
 */
using LibGX2;
using DriverCore;

namespace LibDriverCoreClient.Messages.Requests
{
    class ListInstalledDrivers : GXPacket
    {
        public ListInstalledDrivers()
        { }
        
        public override void PrepareData()
        {
            EndPoint  = MessageIDs.EndPoints.Configuration    ;
            Command = MessageIDs.Configuration.Requests.EnumerateInstalledDrivers   ; 
        }
    }
}
