namespace LibGX2.Endpoints.LC
{
    public class RC : GXPacket
    {
        /// <summary>
        /// Endpoint 0x4C43, command 0x5243, with no payload.
        /// </summary>
        public RC()
        {
            EndPoint = 0x4C43;
            Command = 0x5243;
        }

        /// <summary>
        /// CheckID is called before copying, so a packet for another endpoint or command is checked
        /// first.
        /// </summary>
        public RC(GXPacket packet)
        {
            packet.CheckID(0x4C43, 0x5243);
            packet.Copy(this);
        }
    }
}
