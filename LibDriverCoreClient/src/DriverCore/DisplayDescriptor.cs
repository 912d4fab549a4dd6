using System;
using System.Text;

namespace DriverCore
{
	/// <summary>
	/// Describes a display
	/// </summary>
	public class DisplayDescriptor
	{
		private string _Description;
		private int _Width;
		private int _Height;
		private DisplayType _DisplayType;
		private DisplayBPP _DisplayBPP;
		private UInt16 _ID;

		private void DecodeStream(byte[] stream, int index)
		{
			this._ID = (UInt16)((stream[index] << 8) | stream[index + 1]);
			// Layout is a two-byte ID, a two-byte description length, the UTF-8 description, then
			// the display type byte, width, height and bpp.
			int DesStringLength = (stream[index + 2] << 8) | stream[index + 3];

			this._Description = Encoding.UTF8.GetString(stream, index + 4, DesStringLength);

			// Width follows the type byte, which is skipped; with a five-byte description at index 0,
			// width comes from bytes 10–11.
			this._Width =  (stream[5 + index + DesStringLength] << 8) | stream[6 + index + DesStringLength];
			this._Height = (stream[7 + index + DesStringLength] << 8) | stream[8 + index + DesStringLength];
			this._DisplayBPP = (DisplayBPP)stream[9 + index + DesStringLength];
		}
		public DisplayDescriptor(byte[] stream, int index)
		{
			DecodeStream(stream, index);
		}

		public UInt16 ID
		{
			get { return _ID; }
			set { _ID = value; }
		}


		public string Description
		{
			get { return _Description; }
			set { _Description = value; }
		}

		public int Width
		{
			get { return _Width; }
			set { _Width = value; }
		}

		public int Height
		{
			get { return _Height; }
			set { _Height = value; }
		}

		public DisplayType DisplayType
		{
			get { return _DisplayType; }
			set { _DisplayType = value; }
		}

		public DisplayBPP DisplayBPP
		{
			get { return _DisplayBPP; }
			set { _DisplayBPP = value; }
		}

	}
}
