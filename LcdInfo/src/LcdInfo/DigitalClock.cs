/*
 * Shows the time as HH:mm centred on the device, refreshed every 500 ms, with a bar along the
 * bottom that fills as the minute passes. On devices with an RGB backlight, it fades the backlight
 * through ColorList, moving to the next pair of colours every 30 seconds and updating the colour
 * once per second. InitSession picks the font and must run before SendFrame.
 */
namespace LcdInfo
{
	using System;
	using System.Drawing;
	using LibDriverCoreClient;
	using LibDriverCoreClient.Enums;

	public class DigitalClock : BaseApplet
	{
		int LastSecond;
		DCCSession sess;
		Bitmap b;
		Graphics g;
		Font f;
		Random R;
		Color[] ColorList;

		public DigitalClock(DCCClientDevice device)
			: base(device)
		{
			LastSecond = System.DateTime.Now.Second;
			R = new Random();
			ColorList = new Color[]{Color.FromArgb(0, 0, 255),
									   Color.FromArgb(0, 255, 255),
									   Color.FromArgb(0, 255, 0),
									   Color.FromArgb(255, 255, 0),
									   Color.FromArgb(255, 0, 0),
									   Color.FromArgb(255, 0, 255),
									   Color.FromArgb(0, 255, 255) ,
									   Color.FromArgb(255, 255, 255),
									   Color.FromArgb(255, 255, 0),
									   Color.FromArgb(0, 255, 255)};
		}

		protected override void MainLoop()
		{
			this.InitSession();
			try
			{
				while (Running)
				{

					this.SendFrame();
					System.Threading.Thread.Sleep(500);
				}
			}
			finally
			{
				// Also when Stop aborts the thread, so that the session does not outlive the applet.
				sess.End();
			}
		}

		DateTime StartFade;
		int CurIDX;

		private void SendFrame()
		{
			g.Clear(Color.White);
			string ClockText = DateTime.Now.ToString("HH:mm");

			SizeF sz = g.MeasureString(ClockText, f);
			int upperLeftX = (int)((_dev.Width / 2) - (sz.Width / 2));
			int upperLeftY = (int)((_dev.Height / 2) - (sz.Height / 2));
			g.DrawString(ClockText, f, Brushes.Black, upperLeftX, upperLeftY);
			g.DrawRectangle(Pens.Black, 0, _dev.Height - 4, _dev.Width-1, 3);
			// The bar grows with the second. For example, second 30 on a 122 px wide device gives
			// 0.5 * 121 = 60 px.
			g.FillRectangle(Brushes.Black, 0, _dev.Height - 4, (int)((DateTime.Now.Second / 60.0) * (_dev.Width-1)), 3);
			sess.SendAsyncFrame(b);

			if (LastSecond != System.DateTime.Now.Second)
			{
				LastSecond = System.DateTime.Now.Second;
				if (sess.Device.BacklightType == eBacklightType.RGB)
				{
					TimeSpan ts = System.DateTime.Now.Subtract(StartFade);
					// After 30 s the fade moves on to the next pair, wrapping to index 0 after the
					// last entry, and starts again from its first colour.
					if (ts.TotalSeconds >= 30)
					{
						CurIDX = (CurIDX + 1) % ColorList.Length;
						ts = new TimeSpan();
						StartFade = System.DateTime.Now;
					}
					int NextIDX = (CurIDX + 1) % ColorList.Length;
					
					// Blends linearly from ColorList[CurIDX] to the next entry. For example, at 12
					// s mix1 is 0.6 and mix2 0.4, so blending (0,0,255) into (0,255,255) gives
					// (0,102,255).
					double mix1 = 1.0 - ((1.0 / 30.0) * ts.TotalSeconds);
					double mix2 = 1.0 - mix1;

					int n_r = (int)((ColorList[CurIDX].R * mix1)+(ColorList[NextIDX].R * mix2));
					int n_g = (int)((ColorList[CurIDX].G * mix1)+(ColorList[NextIDX].G * mix2));
					int n_b = (int)((ColorList[CurIDX].B * mix1)+(ColorList[NextIDX].B * mix2));

					sess.SetRGBBacklight((byte)n_r, (byte)n_g, (byte)n_b);
				}
			}
		}

		protected override void InitSession()
		{
			sess = _dev.CreateSession("Clock");
			sess.SetRGBBacklight(255, 255, 255);
			g = sess.CreateGraphics(out b);
			StartFade = DateTime.Now;
			float fSize = _dev.Height;

			// Starts at the device height in pixels and shrinks by 0.5 px until "99:99" fits the
			// device width, keeping the first size tried that fits.
			while (true)
			{
				f = new Font("Arial Black", fSize, GraphicsUnit.Pixel);
				if (g.MeasureString("99:99", f).Width <= _dev.Width)
				{
					break;
				}
				f.Dispose();
				fSize = fSize - 0.5f;
			}
		}
	}
}
