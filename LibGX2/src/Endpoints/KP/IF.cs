/*
 * Builds a bodiless IF query addressed to the KP endpoint.
 */
namespace LibGX2.Endpoints.KP
{
    public class IF : GXPacket
    {
        public IF()
        {
            EndPoint = (ushort)eEndpoints.KP;
            Command = (ushort)eKPCommand.IF;
        }
    }
}
