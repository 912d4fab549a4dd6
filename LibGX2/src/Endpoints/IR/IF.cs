/*
 * Builds a request packet addressed to the IR endpoint's IF command.
 */
namespace LibGX2.Endpoints.IR {
    public class IF : GXPacket 
    {
        public IF() : base()
        {
            EndPoint = (ushort)eEndpoints.IR;
            Command = (ushort)eIRCommand.IF;
        }
    }
}
