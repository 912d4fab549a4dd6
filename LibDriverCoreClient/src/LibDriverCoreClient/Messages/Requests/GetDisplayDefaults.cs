/*
 * Builds a session-endpoint request for a display's default contrast and backlight, with the
 * display id in a two-byte payload.
 */
using System;
using LibGX2;
using DriverCore;

namespace LibDriverCoreClient.Messages.Requests
{
    class GetDisplayDefaults : GXPacket
    {
        int _DisplayID;

        public GetDisplayDefaults(int displayID)
        {
                _DisplayID = displayID;
        }
        
        public override void PrepareData()
        {
            EndPoint  = MessageIDs.EndPoints.Session      ;
            Command = MessageIDs.Session.Requests.GetDisplayDefaults ; 
            Data = new Byte[2];
            // The high byte goes first: display 0x0102 gives bytes 0x01, 0x02, and bits above the
            // low 16 are dropped.
            Data[0] = (Byte)((_DisplayID &  0xFF00) >> 8);
            Data[1] = (Byte)((_DisplayID &  0x00FF) >> 0);
        }  
    }
}
