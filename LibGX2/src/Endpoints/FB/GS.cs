/*
 * Builds a bodiless GS request addressed to the FB endpoint.
 */
namespace LibGX2.Endpoints.FB
{
    public class GS : GXPacket
    {

        public GS()
        {
            EndPoint = (ushort)eEndpoints.FB;
            Command = (ushort)eFBCommand.GS;
        }
    }
}
