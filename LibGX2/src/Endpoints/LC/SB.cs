namespace LibGX2.Endpoints.LC
{
    public class SB : GXPacket
    {
        /// <summary>
        /// Used only by PrepareData; the copy constructor does not set it from the payload.
        /// </summary>
        byte _Brightness;

        public byte Brightness { get => _Brightness; set => _Brightness = value; }

        // Set Brightness
        public SB(byte brightness)
        {
            EndPoint = 0x4C43;
            Command = 0x5342;
            _Brightness = brightness;
        }

        public SB(GXPacket packet)
        {
            packet.CheckID(0x4C43, 0x5342);
            packet.Copy(this);
        }
        /// <summary>
        /// Runs inside Serialize, so the current Brightness is sent as the single payload byte.
        /// </summary>
        public override void PrepareData()
        {
            Data = new byte[1];
            Data[0] = Brightness;
        }
    }
}
