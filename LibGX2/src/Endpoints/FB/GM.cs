namespace LibGX2.Endpoints.FB
{
    /// <summary>
    /// Request with no payload on endpoint 0x4642, command 0x474D.
    /// </summary>
    public class GM : GXPacket
    {
        public GM() : base()
        {
            EndPoint = 0x4642;
            Command = 0x474D;
        }
    }
}
