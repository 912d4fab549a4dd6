/*
 * A request packet that carries one image for a session to the frame endpoint. Callers set the
 * properties, then PrepareData packs them into Data behind a nine-byte header and hands over to
 * the base PrepareData.
 */
using System;

using LibGX2;

namespace LibDriverCoreClient.Messages.Requests
{
    public class SendFrame : GXPacket
    {
        int _SessionID;
        public int SessionID
        {
            get { return _SessionID; }
            set { _SessionID = value; }
        }
        byte _ImageFormat;
        public byte ImageFormat
        {
            get { return _ImageFormat; }
            set { _ImageFormat = value; }
        }
        bool _AllowConvert;
        public bool AllowConvert
        {
            get { return _AllowConvert; }
            set { _AllowConvert = value; }
        }
        int _Width;
        public int Width
        {
            get { return _Width; }
            set { _Width = value; }
        }
        int _Height;
        public int Height
        {
            get { return _Height; }
            set { _Height = value; }
        }
        byte[] _FrameData;
        public byte[] FrameData
        {
            get { return _FrameData; }
            set { _FrameData = value; }
        }
        byte _Priority;
        public byte Priority
        {
            get { return _Priority; }
            set { _Priority = value; }
        }

        /// <summary>
        /// Fixes the endpoint and command to the SendFrame request of the frame endpoint, so
        /// callers only fill in the frame fields.
        /// </summary>
        public SendFrame()
        {
            _Endpoint = DriverCore.MessageIDs.EndPoints.Frame;
            _Command = DriverCore.MessageIDs.Frame.Requests.SendFrame;
        }

        public override void PrepareData()
        {
            // The header is session ID (2 bytes, high first), image format, convert flag (0xff or
            // 0x00), width (2), height (2) and priority, followed by the frame bytes. FrameData
            // must be set first, because its Length is read here and a null array throws.
            Data = new byte[_FrameData.Length + 9];
            // Only the low 16 bits of the session ID, width and height are sent. For example,
            // SessionID 0x12345 becomes the bytes 0x23 and 0x45.
            Data[0] = (byte)((_SessionID & 0xff00) >> 8);
            Data[1] = (byte)(_SessionID & 0xff);
            Data[2] = _ImageFormat;
            Data[3] = 
                _AllowConvert ? (byte)0xff : (byte)0x00;
            Data[4] = (byte)((_Width & 0xff00) >> 8);
            Data[5] = (byte)(_Width & 0xff);
            Data[6] = (byte)((_Height & 0xff00) >> 8);
            Data[7] = (byte)(_Height & 0xff);
            Data[8] = _Priority;
            Array.Copy(_FrameData, 0, Data, 9, _FrameData.Length);
            // Data is complete before the base call, so the base step works on the final payload.
            base.PrepareData();
        }

    }
}
