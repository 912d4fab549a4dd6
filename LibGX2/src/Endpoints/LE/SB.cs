/*
 * Builds an LE SB request with a two-byte payload: the LED number first, then its brightness, both
 * set once in the constructor.
 */
namespace LibGX2.Endpoints.LE
{
    public class SB : GXPacket
    {
        private byte _Led;
        private byte _Brightness;


        public SB(byte led, byte brightness)
        {
            EndPoint = (ushort)eEndpoints.LE;
            Command = (ushort)eLECommand.SB;
            _Led = led;
            _Brightness = brightness;
        }

        public override void PrepareData()
        {
            Data = new byte[2];

            Data[0] = _Led;
            Data[1] = _Brightness;
        }
    }
}
