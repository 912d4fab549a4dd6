/*
 * Builds the GX endpoint's EL request, or re-wraps a received packet after checking that its
 * endpoint and command match.
 */
namespace LibGX2.Endpoints.GX
{
    public class EL : GXPacket
    {
        public EL() : base()
        {
            EndPoint = (ushort)eEndpoints.GX;
            Command = (ushort)eGXCommands.EL;
        }

        public EL(GXPacket packet)
            : base()
        {
            packet.CheckID((ushort)eEndpoints.GX, (ushort)eGXCommands.EL);
            packet.Copy(this);
        }
    }
}
