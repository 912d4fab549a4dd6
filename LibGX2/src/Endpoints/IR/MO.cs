/*
 * Builds an IR MO request whose payload is a single byte holding the chosen IRMode.
 */
namespace LibGX2.Endpoints.IR
{
    public class MO : GXPacket
    {
        private IRMode _Mode;

        public MO(IRMode mode)
        {
            EndPoint = (ushort)eEndpoints.IR;
            Command = (ushort)eIRCommand.MO;
            _Mode = mode;
        }

        public override void PrepareData()
        {
            Data = new byte[1];
            Data[0] = (byte)_Mode;
        }
    }
}
