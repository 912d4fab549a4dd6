/*
 * Payload-free packet with fixed endpoint and command, built to send or from a received packet
 * after checking its identifiers.
 */
namespace LibGX2.Endpoints.LC
{
    public class RC : GXPacket
    {
        public RC()
        {
            EndPoint = (ushort)eEndpoints.LC;
            Command = (ushort)eLCCommand.RC;
        }

        public RC(GXPacket packet)
        {
            packet.CheckID((ushort)eEndpoints.LC, (ushort)eLCCommand.RC);
            packet.Copy(this);
        }
    }
}
