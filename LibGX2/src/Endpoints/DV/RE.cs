/*
 * Builds a request packet addressed to the DV endpoint's RE command.
 */
namespace LibGX2.Endpoints.DV
{
    public class RE : GXPacket
    {
        public RE() : base()
        {
            EndPoint = (ushort)eEndpoints.DV;
            Command = (ushort)eDVCommand.RE;
        }
    }
}
