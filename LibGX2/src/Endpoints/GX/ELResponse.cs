/*
 * Encodes and decodes a list of endpoint entries. The payload is a two-byte count followed by one
 * record per entry, each holding a two-byte ID, a two-byte version and a zero-terminated ASCII
 * name. EndpointDefinition reads and writes a single record, and the packet constructor and
 * PrepareData loop over the list around it.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace LibGX2.Endpoints.GX
{
    public class ELResponse : GXPacket
    {
        public class EndpointDefinition
        {
            public UInt16 EndpointID;
            public UInt16 Version;
            public string EndpointName;
            /// <summary>
            /// Number of bytes this record took in the payload, including the terminator; the
            /// packet constructor advances its read position by it.
            /// </summary>
            internal int ByteLength;

            public EndpointDefinition()
            {
            }

            public EndpointDefinition(byte[] data, int idx)
            {
                this.EndpointID = BitTools.ArrayToUInt16(data, idx);
                this.Version = BitTools.ArrayToUInt16(data, idx + 2);

                // Find the length of the name

                int NameEnd = idx + 4;
                // Scans for the terminator, stopping at the array end if none is found.
                for (; NameEnd < data.Length; NameEnd++)
                {
                    if (data[NameEnd] == 0) break;
                }

                int NameLength = NameEnd - idx - 4;

                // Counts the terminator even when the scan ran off the end, so the next record
                // would then start past the array; a name "AB" gives NameLength 2 and ByteLength
                // 7.
                ByteLength = NameLength + 4 + 1;
                EndpointName = Encoding.ASCII.GetString(data, idx + 4, NameLength);
            }

            public byte[] GetByteStream()
            {
                List<byte> destlist = new List<byte>();
                
                byte[] epname;
                // A null name is written as an empty one, so every record is still at least five
                // bytes.
                if (EndpointName == null)
                {
                    epname = new byte[0];
                }
                else
                {
                    epname = Encoding.ASCII.GetBytes(EndpointName);
                }

                destlist.AddRange(BitTools.UInt16ToArray(EndpointID));
                destlist.AddRange(BitTools.UInt16ToArray(Version));
                destlist.AddRange(epname);
                destlist.Add(0);

                return destlist.ToArray();
            }

        }

        public List<EndpointDefinition> Endpoints = new List<EndpointDefinition>();

        public ELResponse() : base()
        {
            ReturnStatus = eReturnStatus.StatusOK;
        }

        public ELResponse(GXPacket Data)
            : base()
        {
            if (Data.Data.Length >= 2)
            {
                Data.Copy(this);
                int nEndpoints = BitTools.ArrayToUInt16(Data.Data, 0);
                int idx = 2;
                for (int i = 0; i < nEndpoints; i++)
                {
                    // Each record needs at least five bytes left for ID, version and terminator,
                    // so a count larger than the records present throws here.
                    if (idx <= Data.Data.Length - 5)
                    {
                        EndpointDefinition Endpoint = new EndpointDefinition(Data.Data, idx);
                        idx += Endpoint.ByteLength;
                        Endpoints.Add(Endpoint);
                    }
                    else
                    {
                        throw new GXDeserialisationException();
                    }
                }
            }
            else
            {
                throw new GXDeserialisationException();
            }
        }

        public override void PrepareData()
        {
            List<byte> destList = new List<byte>();
            destList.AddRange( BitTools.UInt16ToArray((UInt16)Endpoints.Count));
            for (int i = 0; i < Endpoints.Count; i++)
            {
                destList.AddRange(Endpoints[i].GetByteStream());
            }

            Data = destList.ToArray();
        }
    }
}
