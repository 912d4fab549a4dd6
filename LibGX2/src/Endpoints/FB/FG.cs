/*
 * Builds a request packet addressed to the FB endpoint's FG command.
 */
namespace LibGX2.Endpoints.FB
{
    public class FG : GXPacket
    {
        public FG() : base()
        {
            EndPoint = (ushort)eEndpoints.FB;
            Command = (ushort)eFBCommand.FG;
        }
    }
}
