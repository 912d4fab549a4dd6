/*
 * Builds a bodiless IF query addressed to the LC endpoint.
 */
using LibGX2.Endpoints.GX;

namespace LibGX2.Endpoints.LC
{
    public class IF : GXPacket
    {

        public IF()
        {
            EndPoint = (ushort)eEndpoints.LC;
            Command = (ushort)eLCCommand.IF;
        }

       
    }
}
