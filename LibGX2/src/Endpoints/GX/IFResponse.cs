/*
 * Carries the list of command codes an endpoint supports, encoded as a UInt16 count followed by
 * that many UInt16 codes.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace LibGX2.Endpoints.GX
{
    public class IFResponse : GXPacket
    {
        public List<UInt16> SupportedCommands = new List<UInt16>();


        public IFResponse()
        {
            ReturnStatus = eReturnStatus.StatusOK;
        }

        public override void PrepareData()
        {
            List<byte> d = new List<byte>();
            // The count goes first so that the receiver can check the total length against it.
            d.AddRange(BitTools.UInt16ToArray((UInt16)this.SupportedCommands.Count));
            for (int i = 0; i < this.SupportedCommands.Count; i++)
            {
                d.AddRange(BitTools.UInt16ToArray(this.SupportedCommands[i]));
            }
            this.Data = d.ToArray();
        }

        public IFResponse(GXPacket data)
        {
            int i;
            Int32 count;
            if (data.ReturnStatus != eReturnStatus.StatusOK)
                throw new Exception("Woops?");

            // Parsing requires StatusOK and a length of exactly 2 + 2×count; for a count of 3 that
            // is 8 bytes. Any mismatch throws before anything is copied.
            if (data.DataLength >= 2) 
            { 
                count = BitTools.ArrayToUInt16(data.Data, 0);
                if (data.DataLength == count * 2 + 2)
                {
                    data.Copy(this);
                    for (i = 0; i < count; i++)
                    {
                        // Code i starts at offset 2 + 2i, just after the count.
                        this.SupportedCommands.Add(BitTools.ArrayToUInt16(data.Data, 2 + (i * 2)));
                    }
                } else
                {
                    throw new Exception("Whoops?");
                }
            } else
            {
                throw new Exception("Whoops?");
            }           

        }
    }
}
