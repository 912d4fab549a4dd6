// Read Brightness

namespace LibGX2.Endpoints.LC
{
    public class RB : GXPacket
    {
        /// <summary>
        /// Carries no payload, only the endpoint and command identifiers.
        /// </summary>
        public RB()
        {
            EndPoint = (ushort)eEndpoints.LC;
            Command = (ushort)eLCCommand.RB;
        }
        /// <summary>
        /// Identifiers are checked before the received packet's contents are copied into this
        /// instance.
        /// </summary>
        public RB(GXPacket packet)
        {
            packet.CheckID((ushort)eEndpoints.LC, (ushort)eLCCommand.RB);
            packet.Copy(this);
        }
    }
}
