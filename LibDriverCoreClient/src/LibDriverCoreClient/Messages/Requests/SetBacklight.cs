/*
 * Builds a frame-endpoint packet setting a session's backlight colour. The constructor sets the
 * header, and PrepareData builds the six-byte payload from the stored values.
 */
using System;
using LibGX2;
using DriverCore;

namespace LibDriverCoreClient.Messages.Requests
{
    class SetBacklight : GXPacket
    {
        int _SessionId;
        Byte _R;
        Byte _G;
        Byte _B;

        public SetBacklight(int sessionID, byte r, byte g, byte b)
        {
            _R = r;
            _G = g;
            _B = b;
            _SessionId = sessionID;
            EndPoint = MessageIDs.EndPoints.Frame;
            Command = MessageIDs.Frame.Requests.SetBacklight;

        }
          public override void PrepareData()
        {
            Data = new Byte[6];
            // Layout: session id high byte first, a zero byte, then R, G and B. Session 5 with
            // (255, 128, 0) gives 00 05 00 FF 80 00.
            Data[0] = (Byte)((_SessionId &  0xFF00) >> 8);
            Data[1] = (Byte)((_SessionId &  0x00FF) >> 0);
            Data[2] = (Byte)0;
            Data[3] = (Byte)((_R  &  0xFF));
            Data[4] = (Byte)((_G  &  0xFF));
            Data[5] = (Byte)((_B  &  0xFF));
            base.PrepareData();
           
        }  
    }
}
