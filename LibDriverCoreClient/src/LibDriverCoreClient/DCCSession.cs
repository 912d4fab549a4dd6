using DriverCore;
using System.Drawing;

namespace LibDriverCoreClient
{
	/// <summary>
	/// Higher level functions to manage a session from a client application's point of view
	/// </summary>
	public class DCCSession
	{
		private DriverCoreClient _dcc;
		private DCCClientDevice _Device;
		private int _SessionID;

		/// <summary>
		/// The session id
		/// </summary>
		public int ID
		{
			get { return this._SessionID; }
		}

		/// <summary>
		/// The device this session belongs to
		/// </summary>
		public DCCClientDevice Device
		{
			get { return this._Device; }
		}
		private bool _Valid = true;
		/// <summary>
		/// An invalid session id has been returned
		/// </summary>
		public event InvalidSessionDelegate OnInvalidSessionID;
		internal DCCSession(DriverCoreClient dcc, DCCClientDevice Device, int SessionID)
		{
			this._Device = Device;
			this._SessionID = SessionID;
			this._dcc = dcc;
			// Each session subscribes to the client-wide event and keeps only notices matching its
			// own ID.
			this._dcc.OnInvalidSession += new InvalidSessionDelegate(_dcc_OnInvalidSession);
		}

		void _dcc_OnInvalidSession(int SessionID)
		{
            if (SessionID == this._SessionID)
            {
				// Once cleared, the flag is never set again for this session.
				_Valid = false;
                if (OnInvalidSessionID != null)
                    OnInvalidSessionID(SessionID);
            }
			
		}

		/// <summary>
		/// Set the session options
		/// </summary>
		public void SetOptions(bool enabled, bool inverted)
		{
			_dcc.SetSessionOptions(this._SessionID, enabled, inverted);
		}

		/// <summary>
		/// Sends a frame (bitmap) to the device
		/// </summary>
		/// <param name="b"></param>
		public void SendFrame(Bitmap b)
		{
			// The bitmap is reduced to a 1-bit buffer and sent using the bitmap's own size, so it
			// should match the display.
			_dcc.SendFrame(_SessionID, eImageFormat.Mono_1_bit, false, b.Width, b.Height, ePriority.Normal, FastBitmap.Buffers.GetMonochromeBuffer(b),true);			
		}

		/// <summary>
		/// Sends a frame (bitmap) to the device
		/// </summary>
		public void SendAsyncFrame(Bitmap b)
		{
			_dcc.SendFrame(_SessionID, eImageFormat.Mono_1_bit, false, b.Width, b.Height, ePriority.Normal, FastBitmap.Buffers.GetMonochromeBuffer(b), false);
		}

		/// <summary>
		/// Sends a frame (bitmap) to the device with a given priority setting (For dcc and lcd lib)
		/// </summary>
		public void SendAsyncFrame(Bitmap b, ePriority priority)
		{
			_dcc.SendFrame(_SessionID, eImageFormat.Mono_1_bit, false, b.Width, b.Height, priority, FastBitmap.Buffers.GetMonochromeBuffer(b), false);
		}

		/// <summary>
		/// Sends a frame (bitmap) to the device
		/// </summary>
		public void SendFrame(byte[] data)
		{
			// Raw data is sent with the device's size, so it must already be 1-bit packed for that
			// display.
			_dcc.SendFrame(_SessionID, eImageFormat.Mono_1_bit, false, _Device.Width, _Device.Height, ePriority.Normal, data, true);
		}

		/// <summary>
		/// Sends an asynchronous frame (bitmap) to the device
		/// </summary>
		public void SendAsyncFrame(byte[] data)
		{
			_dcc.SendFrame(_SessionID, eImageFormat.Mono_1_bit, false, _Device.Width, _Device.Height, ePriority.Normal, data, false);
		}
		/// <summary>
		/// Sends an asynchronous frame (bitmap) to the device
		/// </summary>
		public void SendAsyncFrame(byte[] data, ePriority priority)
		{
			_dcc.SendFrame(_SessionID, eImageFormat.Mono_1_bit, false, _Device.Width, _Device.Height, priority, data, false);
		}

		/// <summary>
		/// End the session
		/// </summary>
		public void End()
		{
			_dcc.EndSession(this._SessionID);
		}

		/// <summary>
		/// Create a graphics object on a bitmap the size of the device
		/// </summary>
		public Graphics CreateGraphics(out Bitmap b)
		{
			// The bitmap always matches the device size; the caller owns and disposes both the
			// bitmap and the graphics object.
			b = new Bitmap(_Device.Width, _Device.Height, System.Drawing.Imaging.PixelFormat.Format32bppPArgb);
			Graphics g = Graphics.FromImage(b);
			
			// Antialiasing and smoothing are turned off so drawn pixels stay hard on or off for
			// the monochrome conversion.
			g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.None;
			g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.SingleBitPerPixelGridFit;
			g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.NearestNeighbor;
			g.CompositingQuality =System.Drawing.Drawing2D.CompositingQuality.HighSpeed;			
			return g;
		}

		public void SetContrast(byte contrast)
		{
			_dcc.SetContrast(_SessionID, contrast);
		}

		public void SetRGBBacklight (byte r, byte g, byte b)
		{
			_dcc.SetBacklight(this._SessionID, r,g,b);
		}


		public void GetDefaultBackLight(out byte red, out byte green, out byte blue)
		{
			int value = _dcc.GetDefaultBacklight(_Device.DisplayID);
			// The packed value holds red in bits 16–23, green in 8–15 and blue in 0–7; 0x00FF8000
			// gives 255, 128, 0.
			red = (byte)((value & 0xff0000)>>16);
			green = (byte)((value & 0xff00)>>8);
			blue = (byte)(value & 0xff);
				

		}
	}
}
