/*
 * Holds an LC IF reply as string key/value pairs, stored in the payload as ASCII text with a NUL
 * after every key and every value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace LibGX2.Endpoints.LC
{

    public class IFResponse : GXPacket
    {
        public Dictionary<string, string> Fields = new Dictionary<string, string>();


        /// <summary>
        /// Automatically prepares the correct header for a return packet.
        /// </summary>
        public IFResponse()
        {
            ReturnStatus = eReturnStatus.StatusOK;
        }

        public IFResponse(GXPacket packet)
        {
            packet.Copy(this);

            string s = Encoding.ASCII.GetString(packet.Data);
            string[] fields = s.Split("\0".ToCharArray());

            // A well-formed payload ends with a NUL, so splitting leaves an odd count: "k\0v\0"
            // gives three parts, which is one pair plus the empty tail.
            if (fields.Length % 2 != 1) // there must be one trailing field
                throw new GXDeserialisationException();

            for (int i = 0; i < (fields.Length / 2); i++)
            {
                // Empty keys are skipped and a repeated key keeps its last value; an empty payload
                // splits into one part and yields no fields.
                if (fields[i * 2] == "") { continue; }
                Fields[fields[i * 2]] = fields[i * 2 + 1];
            }
        }

        private byte[] GetAsciiString(string value)
        {
            return Encoding.ASCII.GetBytes(value);
        }

        public override void PrepareData()
        {
            List<byte> result = new List<byte>();
            // Pairs are written in the dictionary's enumeration order.
            foreach (string field in Fields.Keys)
            {
                result.AddRange(GetAsciiString(field));
                result.Add(0x00);
                result.AddRange(GetAsciiString(Fields[field]));
                result.Add(0x00);
            }
            Data = result.ToArray();
        }
    }
}
