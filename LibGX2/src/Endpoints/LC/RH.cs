/*
 * Builds the LC endpoint's RH request, or re-wraps a received packet after checking its endpoint
 * and command.
 */
namespace LibGX2.Endpoints.LC {
    public class RH : GXPacket {
        public RH() : base() {
            EndPoint = (ushort)eEndpoints.LC;
            Command = (ushort)eLCCommand.RH;
        }

        public RH(GXPacket packet) : base() {
            packet.CheckID((ushort)eEndpoints.LC, (ushort)eLCCommand.RH);
            packet.Copy(this);
        }

    }
}
