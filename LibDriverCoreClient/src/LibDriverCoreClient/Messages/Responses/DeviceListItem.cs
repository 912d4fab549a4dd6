/*
 * Holds one display's ID, size, colour depth, backlight and contrast capabilities and key as
 * read-only values fixed at construction. The full constructor takes each value on its own, and
 * the copy constructor lets a subclass such as DCCClientDevice start from an existing item.
 */
using LibGX2;
using LibDriverCoreClient.Enums;

namespace LibDriverCoreClient.Messages.Responses
{
	/// <summary>
	/// Reprecents a single item in a list of devices
	/// </summary>
	public class DeviceListItem
	{
		private int _DisplayID;
		private int _Width;
		private int _Height;
		private DeviceType _DeviceType;
		private eBacklightType _BacklightType;
		private eContrastType _ContrastType;
		private byte _BacklightSteps;
		private byte _ContrastSteps;

		private int _bpp;

		private string _Description;

		private string _DisplayKey;
		/// <param name="item">Source device list item</param>
		internal DeviceListItem(DeviceListItem item)
		{
			// Copies every field through the source's getters, so a derived item keeps the same
			// DisplayID, which DCCClientDevice uses for both its hash and its equality check.
			this._DisplayID = item.DisplayID;
			this._Description = item.Description;
			this._Width = item.Width;
			this._Height = item.Height;
			this._DeviceType = item.DeviceType;
			this._bpp = item.Bpp;
			this._BacklightSteps = item.BacklightSteps;
			this._BacklightType = item.BacklightType;
			this._ContrastType = item.ContrastType;
			this._ContrastSteps = item.ContrastSteps;
			this._DisplayKey = item.DisplayKey;
		}

		internal DeviceListItem(int displayID, string description, int width, int height, DeviceType deviceType, int bpp, eBacklightType backlightType, byte backlightSteps, eContrastType contrastType, byte contrastSteps, string key)
		{
			this._DisplayID = displayID;
			this._Description = description;
			this._Width = width;
			this._Height = height;
			this._DeviceType = deviceType;
			this._bpp = bpp;

			this._BacklightSteps = backlightSteps;
			this._BacklightType = backlightType;
			this._ContrastType = contrastType;
			this._ContrastSteps = contrastSteps;
			this._DisplayKey = key;
		}

		public string DisplayKey
		{
			get { return _DisplayKey; }
		}

		public byte ContrastSteps
		{
			get { return _ContrastSteps; }
		}

		public byte BacklightSteps
		{
			get { return _BacklightSteps; }
		}

		public eContrastType ContrastType
		{
			get { return _ContrastType; }
		}

		public eBacklightType BacklightType
		{
			get { return _BacklightType; }
		}

		/// <summary>
		/// DCCClientDevice passes this ID to CreateSession, and DCCSession passes it when asking
		/// for the default backlight.
		/// </summary>
		public int DisplayID
		{
			get { return _DisplayID; }
		}

		public int Width
		{
			get { return _Width; }
		}

		public int Height
		{
			get { return _Height; }
		}

		public int Bpp
		{
			get { return _bpp; }
		}

		public DeviceType DeviceType
		{
			get { return _DeviceType; }
		}

		public string Description
		{
			get { return _Description; }
		}

		public override string ToString()
		{
			// The display ID prints as four lowercase hex digits, so ID 42 on a 128×64 display
			// described as LCD gives "D:002a W:128 H:64 LCD".
			return string.Format("D:{0:x4} W:{1} H:{2} {3}", _DisplayID, _Width, _Height, _Description);
		}
	}
}
