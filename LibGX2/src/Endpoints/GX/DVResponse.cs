/*
 * Holds string key/value pairs carried as a NUL-separated ASCII payload, parsing them from a
 * received packet or writing them back through PrepareData.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace LibGX2.Endpoints.GX
{

    public class DVResponse : GXPacket
    {
        public Dictionary<string, string> Fields = new Dictionary<string, string>();

        public DVResponse() {
            ReturnStatus = eReturnStatus.StatusOK;
        }

        public DVResponse(GXPacket packet)
        {
            packet.Copy(this);

            string s = Encoding.ASCII.GetString(packet.Data);
            // Splitting "a\0b\0" gives ["a","b",""], an odd count, so the pairs line up and the
            // loop bound drops the trailing empty entry.
            string[] fields = s.Split("\0".ToCharArray());

            if (fields.Length % 2 != 1) // there must be one trailing field
                throw new GXDeserialisationException();

            for (int i = 0; i < (fields.Length / 2); i++)
            {
                // Pairs with an empty key are skipped, and a repeated key keeps its last value.
                if (fields[i*2] == "") { continue; }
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
            // Every entry ends with a NUL, which gives the trailing empty field the parser
            // expects; pair order follows the dictionary's enumeration.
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
