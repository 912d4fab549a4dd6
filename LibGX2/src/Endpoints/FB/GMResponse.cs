/*
 * Parses and builds a payload of zero-terminated ASCII key and value strings held in a dictionary.
 * The packet constructor splits the payload into pairs, and PrepareData writes the dictionary back
 * in the same layout.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace LibGX2.Endpoints.FB
{
    public class GMResponse : GXPacket
    {
        public Dictionary<string, string> Fields = new Dictionary<string, string>();

        public GMResponse() : base()
        {
            ReturnStatus = eReturnStatus.StatusOK;
        }

        public GMResponse(GXPacket packet)
            : base()
        {
            packet.Copy(this);
            String foo = Encoding.ASCII.GetString(packet.Data);

            String[] strings = foo.Split("\0".ToCharArray());

            // A well-formed payload ends in a zero, so splitting gives an odd count ending in an
            // empty string; "A\0B\0" splits into A, B and an empty string, giving one pair.
            if (strings.Length % 2 != 1)
            {
                throw new GXDeserialisationException();
            }

            for (int i = 0; i < (strings.Length / 2); i++)
            {
                // Pairs with an empty key are skipped, and a repeated key keeps its last value.
                if (strings[i * 2] != "")
                {
                    Fields[strings[i * 2]] =  strings[i * 2 + 1];
                }
            }       
        }

        private byte[] GetAsciiString(String value)
        {
            return Encoding.ASCII.GetBytes(value);
        }

        public override void PrepareData()
        {
            List<Byte> data = new List<byte>();
            foreach(string Key in Fields.Keys)
            {
                data.AddRange(GetAsciiString(Key));
                data.Add(0);
                data.AddRange(GetAsciiString(Fields[Key]));
                data.Add(0);
            }

            Data = data.ToArray();
        }

    }
}
