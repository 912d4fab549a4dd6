using System;
using System.Configuration;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;

namespace LayoutEngine
{
	/// <summary>
	/// Runs the layout shown on a display: ticks it, repaints it and hands the display each buffer
	/// that differs from the last one it was given.
	/// </summary>
	public class LayoutManager
	{
		static string resourceDir;

		protected Display _Display;
		protected RegionMap regionMap;
		Layout layout;
		byte[] lastFrame;
		int refreshInterval = 100;

		public LayoutManager(Display display)
		{
			_Display = display;
			regionMap = new RegionMap();
		}

		/// <summary>
		/// Where the layouts live: the "ResourceDir" setting of the program's configuration, or
		/// the Resources folder beside the program.
		/// </summary>
		public static string ResourceDir
		{
			get
			{
				if (resourceDir == null)
				{
					string setting = ConfigurationManager.AppSettings["ResourceDir"];
					resourceDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, string.IsNullOrEmpty(setting) ? "Resources" : setting);
				}
				return resourceDir;
			}
			set { resourceDir = value; }
		}

		/// <summary>Region types by element name, for loading layouts.</summary>
		public RegionMap RegionMap { get { return regionMap; } }

		/// <summary>Milliseconds between ticks.</summary>
		public int RefreshInterval { get { return refreshInterval; } set { refreshInterval = value; } }

		public virtual void Initialize()
		{
		}

		/// <summary>
		/// The layout shown; one not loaded yet is loaded when it is set, and the one shown before
		/// is deactivated.
		/// </summary>
		public Layout Layout
		{
			get { return layout; }
			set
			{
				if (layout != null && layout != value)
					layout.Deactivate();
				if (value != null)
				{
					if (!value.Loaded) value.Load();
					value.Activate();
				}
				layout = value;
			}
		}

		public void OnTick()
		{
			Layout current = layout;
			if (current == null)
				return;
			current.OnTick();
			if (current.Update() && Changed(current.Buffer))
				_Display.Update();
		}

		bool Changed(Bitmap buffer)
		{
			BitmapData data = buffer.LockBits(new Rectangle(0, 0, buffer.Width, buffer.Height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
			byte[] frame = new byte[data.Stride * buffer.Height];
			Marshal.Copy(data.Scan0, frame, 0, frame.Length);
			buffer.UnlockBits(data);
			if (lastFrame != null && lastFrame.Length == frame.Length)
			{
				int i = 0;
				while (i < frame.Length && frame[i] == lastFrame[i]) i++;
				if (i == frame.Length) return false;
			}
			lastFrame = frame;
			return true;
		}
	}
}
