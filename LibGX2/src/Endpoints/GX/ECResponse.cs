/*
 * Decodes a GX EC reply whose payload must be exactly four bytes into a UInt32 value; the
 * parameterless form builds an outgoing reply already marked StatusOK.
 */
using System;

namespace LibGX2.Endpoints.GX
{
    public class ECResponse : GXPacket
    {
        private UInt32 _Value;


        public UInt32 Value { get { return _Value; } set { _Value = value; } }


        public ECResponse()
        {
            ReturnStatus = eReturnStatus.StatusOK;
        }

        public ECResponse(GXPacket packet)
        {
            packet.Copy(this);
             
            if (this.Data.Length == 4)
            {
                _Value = BitTools.ArrayToUInt32(Data, 0);
            }
            else
            {
                throw new GXDeserialisationException();
            }
        }
    }
}
