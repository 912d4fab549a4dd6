// Set Contrast
namespace LibGX2.Endpoints.LC
{
    public class SC : GXPacket
    {
        /// <summary>
        /// Held until PrepareData copies it into the one-byte payload.
        /// </summary>
        byte _Contrast;

        public byte Contrast { get => _Contrast; set => _Contrast = value; }

        public SC(byte contrast)
        {
            EndPoint = (ushort)eEndpoints.LC;
            Command = (ushort)eLCCommand.SC;
            _Contrast = contrast;
        }

        public SC(GXPacket packet)
        {
            packet.CheckID((ushort)eEndpoints.LC, (ushort)eLCCommand.SC);
            packet.Copy(this);
        }
        /// <summary>
        /// Runs at serialization; the payload is rebuilt from Contrast each time, replacing any
        /// earlier Data.
        /// </summary>
        public override void PrepareData()
        {
            Data = new byte[1];
            Data[0] = Contrast;
        }
    }
}
