using System;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

namespace LayoutEngine
{
	/// <summary>
	/// A line of text, the element's content unless a subclass supplies Text; it is moved left by
	/// OffsetX and drawn with Opacity.
	/// </summary>
	public class TextRegion : Region
	{
		public new const string Tag = "text";

		protected string text = string.Empty;
		TextTrimming trimming = TextTrimming.None;

		public TextRegion(Display display) : base(display)
		{
		}

		public virtual string Text
		{
			get { return text; }
			set { text = value; Invalidate(); }
		}

		public TextTrimming Trimming
		{
			get { return trimming; }
			set { trimming = value; }
		}

		/// <summary>Width of Text in the region's Font, in pixels.</summary>
		public int TextWidth
		{
			get
			{
				lock (PaintLock)
				using (Bitmap b = new Bitmap(1, 1))
				using (Graphics g = Graphics.FromImage(b))
				using (StringFormat format = Format(StringTrimming.None))
					return (int)Math.Ceiling(g.MeasureString(Text ?? string.Empty, Font, PointF.Empty, format).Width);
			}
		}

		public override void Load(XmlElement xmlElement)
		{
			base.Load(xmlElement);
			if (xmlElement.InnerText.Length > 0)
				text = xmlElement.InnerText;
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			string s = Text ?? string.Empty;
			using (Brush brush = new SolidBrush(Color.FromArgb((int)(255 * Math.Max(0f, Math.Min(1f, Opacity))), Color.Black)))
			{
				if (OffsetX != 0)
				{
					// Scrolled text is drawn whole, to be clipped by the region.
					using (StringFormat format = Format(StringTrimming.None))
						e.Graphics.DrawString(s, Font, brush, -OffsetX, 0, format);
				}
				else
				{
					using (StringFormat format = Format(Trimming))
						e.Graphics.DrawString(s, Font, brush, new RectangleF(0, 0, Width, Height), format);
				}
			}
		}

		static StringFormat Format(TextTrimming trimming)
		{
			switch (trimming)
			{
				case TextTrimming.Word: return Format(StringTrimming.Word);
				case TextTrimming.Character: return Format(StringTrimming.Character);
				case TextTrimming.EllipsisWord: return Format(StringTrimming.EllipsisWord);
				default: return Format(StringTrimming.None);
			}
		}

		static StringFormat Format(StringTrimming trimming)
		{
			StringFormat format = new StringFormat(StringFormatFlags.NoWrap);
			format.Trimming = trimming;
			return format;
		}
	}
}
