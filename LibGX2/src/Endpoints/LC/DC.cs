/*
 * Packet sending a one-byte contrast payload: the value is held in a field at construction and
 * placed into Data by PrepareData, which serialization calls first. The packet-taking constructor
 * checks identifiers before copying.
 */
namespace LibGX2.Endpoints.LC
{
    public class DC : GXPacket
    {
        byte _Contrast;

        public DC(byte Contrast)
        {
            EndPoint = (ushort)eEndpoints.LC;
            Command = (ushort)eLCCommand.DC;
            _Contrast = Contrast;
        }
        public DC(GXPacket packet)
        {
            packet.CheckID((ushort)eEndpoints.LC, (ushort)eLCCommand.DC);
            packet.Copy(this);
        }
        public override void PrepareData()
        {
            Data = new byte[1];
            Data[0] = _Contrast;
        }
    }
}
