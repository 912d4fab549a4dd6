/*
 * Builds an LC DB request carrying a one-byte brightness, or wraps a received packet after
 * confirming it has the LC endpoint and DB command.
 */
namespace LibGX2.Endpoints.LC
{
    public class DB : GXPacket
    {
        private byte _Brightness;

        public DB(byte Brightness)
        {
            EndPoint = (ushort)eEndpoints.LC;
            Command = (ushort)eLCCommand.DB;
            _Brightness = Brightness;
        }

        public DB(GXPacket packet)
        {
            packet.CheckID((ushort)eEndpoints.LC, (ushort)eLCCommand.DB);
            packet.Copy(this);
        }

        public override void PrepareData()
        {
            Data = new byte[1];
            Data[0] = _Brightness;
        }
    }
}
