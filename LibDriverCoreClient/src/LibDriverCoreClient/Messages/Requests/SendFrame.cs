/*
 * Builds a Frame endpoint SendFrame request whose payload puts session, format, size and priority
 * ahead of the raw frame bytes. Callers set the properties first, then PrepareData serializes them
 * into Data before base.PrepareData runs.
 */
using System;
using LibGX2;
using DriverCore;

namespace LibDriverCoreClient.Messages.Requests
{
	/// <summary>
	/// Request to update the LCD display
	/// </summary>
	public class SendFrame : GXPacket
	{
		private int _SessionID;
		private byte _ImageFormat;
		private bool _AllowConvert;
		private int _Width;
		private int _Height;
		private byte[] _FrameData;
		private byte _Priority;

		public byte Priority
		{
			get { return _Priority; }
			set { _Priority = value; }
		}

		public byte[] FrameData
		{
			get { return _FrameData; }
			set { _FrameData = value; }
		}

		public int Height
		{
			get { return _Height; }
			set { _Height = value; }
		}

		public int Width
		{
			get { return _Width; }
			set { _Width = value; }
		}

		public bool AllowConvert
		{
			get { return _AllowConvert; }
			set { _AllowConvert = value; }
		}

		public int SessionID
		{
			get { return _SessionID; }
			set { _SessionID = value; }
		}

		public byte ImageFormat
		{
			get { return _ImageFormat; }
			set { _ImageFormat = value; }
		}

		public SendFrame()
		{
			_Endpoint = MessageIDs.EndPoints.Frame;
            _Command = MessageIDs.Frame.Requests.SendFrame;
		
		}

		public override void PrepareData()
		{
			// FrameData must be set before this call. Nine header bytes come first: a big-endian
			// 16-bit session ID, the image format, 0xFF or 0 for AllowConvert, 16-bit width and
			// height, then priority. Values above 0xFFFF lose their high bits, and a 128×64 frame
			// gives bytes 00 80 00 40 at offsets 4–7.
			base.Data = new byte[_FrameData.Length + 9];
			base.Data[0] = (byte)((_SessionID & 0xff00) >> 8);
			base.Data[1] = (byte)(_SessionID & 0xff);
			base.Data[2] = this._ImageFormat;
			base.Data[3] = (byte)(_AllowConvert ? 0xff : 0);
			base.Data[4] = (byte)((_Width & 0xff00) >> 8);
			base.Data[5] = (byte)(_Width & 0xff);
			base.Data[6] = (byte)((_Height & 0xff00) >> 8);
			base.Data[7] = (byte)(_Height & 0xff);
			base.Data[8] = (byte)_Priority;
			Array.Copy(_FrameData, 0, Data, 9, _FrameData.Length);
			base.PrepareData();
		}
	}
}
