using System;
using System.Drawing;
using System.Drawing.Text;
using System.Windows.Forms;
using System.Xml;

namespace LayoutEngine
{
	/// <summary>
	/// A rectangle of a layout that paints itself into its own buffer. Its place, size and duration
	/// come from the attributes x, y, width, height and duration (milliseconds) of its element.
	/// </summary>
	public abstract class Region
	{
		public const string Tag = "region";
		protected const string RepeatTag = "repeat";
		protected const string DurationTag = "duration";
		internal static readonly object PaintLock = new object();


		#region Fields
		protected Display _display;
		protected Bitmap buffer;
		protected Size size;
		bool invalid = true;
		int x;
		int y;
		int duration;
		float opacity = 1.0f;
		int offsetX;
		Font defaultFont;
		#endregion

		#region Properties
		public Display Display { get { return _display; } }
		public virtual Bitmap Buffer { get { return buffer; } }
		public int X { get { return x; } }
		public int Y { get { return y; } }
		public int Width { get { return size.Width; } }
		public int Height { get { return size.Height; } }
		/// <summary>How long a sequence shows this region, in milliseconds; 0 for the sequence's own.</summary>
		public int Duration { get { return duration; } }
		public float Opacity { get { return opacity; } set { opacity = value; } }
		public int OffsetX { get { return offsetX; } set { offsetX = value; } }

		/// <summary>
		/// True until the region has painted what it was last told has changed.
		/// </summary>
		public virtual bool Invalid { get { return invalid; } }

		/// <summary>Each region has a font of its own: fonts are not shared between drawing threads.</summary>
		protected virtual Font Font
		{
			get
			{
				if (defaultFont == null)
					defaultFont = new Font("Arial", 12f, FontStyle.Regular, GraphicsUnit.Pixel);
				return defaultFont;
			}
		}
		#endregion

		public Region(Display display)
		{
			_display = display;
		}

		/// <summary>For the root of a layout, which has the display's size.</summary>
		internal void SetSize(Size value)
		{
			size = value;
		}

		#region Invalidate/Load/Activate/Update
		public virtual void Invalidate()
		{
			invalid = true;
		}

		/// <summary>
		/// Called when the layout holding the region is shown.
		/// </summary>
		public virtual void Activate()
		{
			Invalidate();
		}

		/// <summary>
		/// Called when the layout holding the region is no longer shown: what the region
		/// subscribed to lets go of it.
		/// </summary>
		public virtual void Deactivate()
		{
		}

		public virtual void Load(XmlElement xmlElement)
		{
			LoadAttribute(xmlElement, "x", ref x);
			LoadAttribute(xmlElement, "y", ref y);
			int value = 0;
			if (LoadAttribute(xmlElement, "width", ref value)) size.Width = value;
			if (LoadAttribute(xmlElement, "height", ref value)) size.Height = value;
			LoadAttribute(xmlElement, DurationTag, ref duration);
		}

		/// <summary>
		/// Time has passed: what the region shows may have changed, so it paints again.
		/// </summary>
		public virtual void OnTick()
		{
			Invalidate();
		}

		/// <summary>
		/// Paints the region into its buffer when it is invalid; true when it painted.
		/// </summary>
		public virtual bool Update()
		{
			if (!Invalid)
				return false;
			invalid = false;
			int width = Math.Max(1, Width), height = Math.Max(1, Height);
			if (buffer == null || buffer.Width != width || buffer.Height != height)
				buffer = new Bitmap(width, height);
			// Mono's GDI+ breaks its fonts when several threads draw text at once: the layouts of
			// all displays and applets paint one at a time.
			lock (PaintLock)
			using (Graphics g = Graphics.FromImage(buffer))
			{
				g.TextRenderingHint = TextRenderingHint.SingleBitPerPixelGridFit;
				OnPaint(new PaintEventArgs(g, new Rectangle(0, 0, width, height)));
			}
			return true;
		}

		/// <summary>
		/// Paints the background; subclasses paint their content over it.
		/// </summary>
		protected virtual void OnPaint(PaintEventArgs e)
		{
			e.Graphics.Clear(Color.White);
		}
		#endregion

		#region Attribute helpers
		protected bool LoadAttribute(XmlElement xmlElement, string name, ref int value)
		{
			string text = null;
			if (!LoadAttribute(xmlElement, name, ref text))
				return false;
			value = int.Parse(text);
			return true;
		}

		protected bool LoadAttribute(XmlElement xmlElement, string name, ref string value)
		{
			if (!xmlElement.HasAttribute(name))
				return false;
			value = xmlElement.GetAttribute(name);
			return true;
		}

		/// <summary>
		/// A count or duration: a number, or "infinite".
		/// </summary>
		protected bool LoadCount(XmlElement xmlElement, string name, ref int value)
		{
			string text = null;
			if (!LoadAttribute(xmlElement, name, ref text))
				return false;
			value = text == "infinite" ? int.MaxValue : int.Parse(text);
			return true;
		}
		#endregion
	}
}
