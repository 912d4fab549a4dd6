namespace LibGX2.Endpoints.GX
{
    /// <summary>
    /// Request on endpoint 0x4758, command 0x454C.
    /// </summary>
    public class EL : GXPacket
    {
        public EL() : base()
        {
            EndPoint = 0x4758;
            Command = 0x454c;
        }

        public EL(GXPacket packet)
            : base()
        {
            // Throws if the endpoint or command does not match.
            packet.CheckID(0x4758, 0x454c);
            packet.Copy(this);
        }
    }
}
