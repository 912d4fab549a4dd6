namespace LibGX2.Endpoints.GX
{
    public class DV : GXPacket
    {
        /// <summary>
        /// Built by GxEndPointCaster when the endpoint is 0x4758 and the command is 0x4456.
        /// </summary>
        public DV()
        {
            EndPoint = 0x4758;
            Command = 0x4456;
        }
        public DV(GXPacket packet)
        {
            packet.CheckID(0x4758, 0x4456);
            packet.Copy(this);
        }
    }
}
