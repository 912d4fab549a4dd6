namespace LibGX2.Endpoints.LC
{
    public class SB : GXPacket
    {
        /// <summary>
        /// Held until PrepareData copies it into the one-byte payload.
        /// </summary>
        byte _Brightness;

        public byte Brightness { get => _Brightness; set => _Brightness = value; }

        // Set Brightness
        public SB(byte brightness)
        {
            EndPoint = (ushort)eEndpoints.LC;
            Command = (ushort)eLCCommand.SB;
            _Brightness = brightness;
        }

        public SB(GXPacket packet)
        {
            packet.CheckID((ushort)eEndpoints.LC, (ushort)eLCCommand.SB);
            packet.Copy(this);
        }
        /// <summary>
        /// Serialize calls this before writing, so a Brightness changed after construction still
        /// reaches the output bytes.
        /// </summary>
        public override void PrepareData()
        {
            Data = new byte[1];
            Data[0] = Brightness;
        }
    }
}
