/*
 * Request packet that only fixes its endpoint and command identifiers and carries no payload.
 */
namespace LibGX2.Endpoints.DV
{
    public class XX : GXPacket
    {
        public XX()
        {
            EndPoint = (ushort)eEndpoints.DV;
            Command = (ushort)eDVCommand.XX;
        }
    }
}
