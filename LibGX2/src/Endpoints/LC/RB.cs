// Read Brightness

namespace LibGX2.Endpoints.LC
{
    public class RB : GXPacket
    {
        /// <summary>
        /// Endpoint 0x4C43, command 0x5242; the request has no payload.
        /// </summary>
        public RB()
        {
            EndPoint = 0x4C43;
            Command = 0x5242;
        }
        public RB(GXPacket packet)
        {
            packet.CheckID(0x4C43, 0x5242);
            packet.Copy(this);
        }
    }
}
