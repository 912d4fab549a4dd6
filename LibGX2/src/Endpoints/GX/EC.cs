/*
 * Builds a GX EC request carrying one UInt32 value, which PrepareData encodes into the payload
 * through BitTools just before sending.
 */
using System;

namespace LibGX2.Endpoints.GX
{
    public class EC:GXPacket
    {
        private UInt32 _Value;


        public UInt32 Value { get { return _Value; } set { _Value = value; } }


        public EC(UInt32 value)
        {
            EndPoint = (ushort)eEndpoints.GX;
            Command = (ushort)eGXCommands.EC;
            _Value = value;
        }

        public override void PrepareData()
        {
            Data = BitTools.UInt32ToArray(_Value);
        }
    }
}
