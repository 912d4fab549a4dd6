using System.Drawing;
using System.IO;

namespace LayoutEngine
{
	/// <summary>
	/// What a layout is shown on. Subclasses send the layout's buffer to a device in Update.
	/// </summary>
	public class Display
	{
		string appName = string.Empty;
		Size size;
		int colorDepth = 1;
		LayoutManager layoutManager;

		public Display()
		{
		}

		/// <summary>The program whose layouts the display shows: names their folder.</summary>
		public string AppName { get { return appName; } set { appName = value; } }
		public Size Size { get { return size; } set { size = value; } }
		/// <summary>Bits per pixel.</summary>
		public int ColorDepth { get { return colorDepth; } set { colorDepth = value; } }
		public LayoutManager LayoutManager { get { return layoutManager; } set { layoutManager = value; } }

		/// <summary>
		/// Where the layouts and images for this display are:
		/// {ResourceDir}/{width}x{height}x{depth}/default/{AppName}.
		/// </summary>
		public string ResourceFolder
		{
			get
			{
				return Path.Combine(LayoutManager.ResourceDir, string.Format("{0}x{1}x{2}", size.Width, size.Height, colorDepth), "default", appName);
			}
		}

		/// <summary>The layout's buffer has changed.</summary>
		public virtual void Update()
		{
		}

		public virtual void SetBacklight(int red, int green, int blue)
		{
		}

		public virtual void RestoreBacklight()
		{
		}
	}
}
