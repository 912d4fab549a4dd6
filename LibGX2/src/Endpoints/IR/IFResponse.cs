/*
 * Parses a payload of zero-terminated ASCII key and value pairs into Fields and derives Mode from
 * the MO field.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace LibGX2.Endpoints.IR {
    public class IFResponse : GXPacket
    {
        public Dictionary<string, string> Fields = new Dictionary<string, string>();
        IRMode _Mode;


        public IRMode Mode
        {
            get 
            {
                return _Mode; 
            }
            set { _Mode = value; }
        }

        public IFResponse(GXPacket packet)
            : base()
        {
            packet.Copy(this);
            String foo = Encoding.ASCII.GetString(packet.Data);
            
            String[] strings = foo.Split("\0".ToCharArray());
            
            // An odd split count is required because a well-formed payload ends in a zero and so
            // leaves a trailing empty string.
            if(strings.Length % 2 != 1)
            {
                throw new GXDeserialisationException();
            }
            for(int i = 0;i<(strings.Length/2);i++)
            {
                if(strings[i*2] != "")
                {
                    Fields[strings[i*2]] =  strings[i*2+1];
                }
            }
            // The MO field must be present or the dictionary lookup throws; "1" gives Vista and
            // any other value gives Disabled.
            if(Fields["MO"] == "1")
            {
                _Mode = IRMode.Vista;
            }
            else
            {
                _Mode = IRMode.Disabled;
            }
        }
    }
}
