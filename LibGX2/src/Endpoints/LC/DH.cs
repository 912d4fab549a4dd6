/*
 * Builds the LC endpoint's DH packet with three colour bytes, which PrepareData writes as a
 * three-byte payload in red, green, blue order.
 */
namespace LibGX2.Endpoints.LC
{
    public class DH : GXPacket
    {
        byte _dR;
        byte _dG;
        byte _dB;

        public DH(byte red, byte green, byte blue)
            : base()
        {
            EndPoint = (ushort)eEndpoints.LC;
            Command = (ushort)eLCCommand.DH;

            _dR = red;
            _dG = green;
            _dB = blue;
        }

        public DH(GXPacket packet)
            : base()
        {
            // Throws ArgumentException before copying if the endpoint or command differ.
            packet.CheckID((ushort)eEndpoints.LC, (ushort)eLCCommand.DH);
            packet.Copy(this);
        }

        public override void PrepareData()
        {
            Data = new byte[] { _dR, _dG, _dB };
        }

    }
}
