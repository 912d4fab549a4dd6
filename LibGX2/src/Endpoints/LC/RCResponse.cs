/*
 * Reads an LC RC reply whose first payload byte is the contrast; a shorter payload throws before
 * copying, and extra bytes are ignored.
 */
namespace LibGX2.Endpoints.LC
{
    public class RCResponse:GXPacket
    {
        private byte _Contrast;

        public byte Contrast { get { return _Contrast; } set { _Contrast = value; } }

        public RCResponse()
        {
            ReturnStatus = eReturnStatus.StatusOK;
        }
        public RCResponse(GXPacket Data)
        {
            if (Data.Data.Length >= 1)
            {
                Data.Copy(this);
                _Contrast = Data.Data[0];

            }
            else
                throw new GXDeserialisationException();
        }
    }
}
