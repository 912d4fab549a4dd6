/*
 * Builds a KP SB request whose payload is always the single byte 1.
 */
namespace LibGX2.Endpoints.KP
{
    public class SB:GXPacket
    {

        public SB()
        {
            EndPoint = (ushort)eEndpoints.KP;
            Command = (ushort)eKPCommand.SB;
        }

        public override void PrepareData()
        {
            Data = new byte[1];
            Data[0] = 1;
        }
    }
}
