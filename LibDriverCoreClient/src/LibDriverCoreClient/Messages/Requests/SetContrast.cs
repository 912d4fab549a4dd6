/*
 * Builds a frame-endpoint packet setting a session's contrast. The header is set at construction
 * and the four-byte payload in PrepareData.
 */
using System;
using LibGX2;
using DriverCore;

namespace LibDriverCoreClient.Messages.Requests
{
    class SetContrast : GXPacket
    {
        int _SessionId;
        byte _Contrast;

        public SetContrast(int sessionID, byte contrast)
        {
            _Contrast = contrast;
            _SessionId = sessionID;
            EndPoint = MessageIDs.EndPoints.Frame;
            Command = MessageIDs.Frame.Requests.SetContrast;

        }
          public override void PrepareData()
        {
            // Layout: session id high byte first, a zero byte, then the contrast. Session 0x0203
            // with contrast 200 gives 02 03 00 C8.
            Data = new Byte[4];
            Data[0] = (Byte)((_SessionId &  0xFF00) >> 8);
            Data[1] = (Byte)((_SessionId &  0x00FF) >> 0);
            Data[2] = (Byte)0;
            Data[3] = _Contrast;
            base.PrepareData();
           
        }  
    }
}
