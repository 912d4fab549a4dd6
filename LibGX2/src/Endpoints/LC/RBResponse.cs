/*
 * Reply carrying a brightness byte. Built from a received packet, it needs at least one payload
 * byte, takes brightness from the first one and throws GXDeserialisationException otherwise; the
 * default constructor marks the status OK.
 */
namespace LibGX2.Endpoints.LC
{
    public class RBResponse : GXPacket
    {
        byte _Brightness;

        public byte Brightness { get => _Brightness; set => _Brightness = value; }

        public RBResponse()
        {
            ReturnStatus = eReturnStatus.StatusOK;
        }

        public RBResponse(GXPacket Data)
        {
            if (Data.Data.Length >= 1)
            {
                Data.Copy(this);
                _Brightness = Data.Data[0];
            }
            else
            {
                throw new GXDeserialisationException();
            }
        }
    }
}
