/*
 * Packet with fixed endpoint and command, built empty to send or from a received packet after its
 * identifiers are checked.
 */
namespace LibGX2.Endpoints.GX
{
    public class DV : GXPacket
    {
        public DV()
        {
            EndPoint = (ushort)eEndpoints.GX;
            Command = (ushort)eGXCommands.DV;
        }
        public DV(GXPacket packet)
        {
            packet.CheckID((ushort)eEndpoints.GX, (ushort)eGXCommands.DV);
            packet.Copy(this);
        }
    }
}
