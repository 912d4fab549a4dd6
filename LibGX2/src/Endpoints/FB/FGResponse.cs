/*
 * Wraps a received packet and exposes its whole payload as the frame bytes, without parsing or
 * copying them.
 */
namespace LibGX2.Endpoints.FB
{
    public class FGResponse : GXPacket
    {
        public FGResponse() : base()
        {
            ReturnStatus = eReturnStatus.StatusOK;
        }

        public FGResponse(GXPacket packet)
            : base()
        {
            packet.Copy(this);
        }

        public byte[] Frame
        {
            get
            {
                return Data;
            }
        }
    }
}
