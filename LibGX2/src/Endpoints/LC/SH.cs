/*
 * Builds the LC endpoint's SH packet from red, green and blue values, or re-wraps a received one
 * after checking its endpoint and command. PrepareData turns the properties into the payload.
 */
namespace LibGX2.Endpoints.LC
{
    public class SH : GXPacket
    {
        byte _Red;
        public byte Red
        {
            get { return _Red; }
            set { _Red = value; }
        }

        byte _Green;
        public byte Green
        {
            get { return _Green; }
            set { _Green = value; }
        }


        byte _Blue;
        public byte Blue
        {
            get { return _Blue; }
            set { _Blue = value; }
        }

        public SH(byte red, byte green, byte blue)
            : base()
        {
            EndPoint = (ushort)eEndpoints.LC;
            Command = (ushort)eLCCommand.SH;

            _Red = red;
            _Green = green;
            _Blue = blue;
        }

        public SH(GXPacket packet)
            : base()
        {
            packet.CheckID((ushort)eEndpoints.LC, (ushort)eLCCommand.SH);
            packet.Copy(this);
        }

        public override void PrepareData()
        {
            // The payload is exactly three bytes in red, green, blue order, taken from the
            // properties at call time, so later changes need another call.
            Data = new byte[] { _Red, _Green, _Blue };
        }
    }
}
