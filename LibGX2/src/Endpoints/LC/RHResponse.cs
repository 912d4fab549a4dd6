/*
 * Reads red, green and blue from the first three payload bytes of a received packet; the empty
 * constructor only marks the status as OK.
 */
namespace LibGX2.Endpoints.LC
{
    public class RHResponse : GXPacket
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

        public RHResponse() : base()
        {
            ReturnStatus = eReturnStatus.StatusOK;
        }


        public RHResponse(GXPacket Data) : base()
        {
            // Payloads shorter than three bytes throw before anything is copied; bytes past the
            // third stay in Data but are not read.
            if (Data.Data.Length >= 3)
            {
                Data.Copy(this);
                _Red = Data.Data[0];
                _Green = Data.Data[1];
                _Blue = Data.Data[2];
            }
            else
            {
                throw new GXDeserialisationException();
            }
        }
    }
}
