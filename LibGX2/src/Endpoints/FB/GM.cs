/*
 * Builds a request packet addressed to the FB endpoint's GM command.
 */
namespace LibGX2.Endpoints.FB
{
    public class GM : GXPacket
    {
        public GM() : base()
        {
            EndPoint = (ushort)eEndpoints.FB;
            Command = (ushort)eFBCommand.GM;
        }
    }
}
