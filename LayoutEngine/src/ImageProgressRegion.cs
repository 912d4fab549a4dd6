using System;
using System.Drawing;
using System.Windows.Forms;

namespace LayoutEngine
{
	/// <summary>
	/// A progress bar: an outline filled from the left by (Value - Minimum) / (Maximum - Minimum).
	/// </summary>
	public class ImageProgressRegion : ImageRegion
	{
		public new const string Tag = "image-progress";

		public ImageProgressRegion(Display display) : base(display)
		{
		}

		public virtual int Minimum { get { return 0; } }
		public virtual int Maximum { get { return 100; } }
		public virtual int Value { get { return 0; } }

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			int range = Maximum - Minimum;
			double fraction = range <= 0 ? 0 : Math.Max(0, Math.Min(1, (double)(Value - Minimum) / range));
			e.Graphics.DrawRectangle(Pens.Black, 0, 0, Width - 1, Height - 1);
			e.Graphics.FillRectangle(Brushes.Black, 0, 0, (int)Math.Round(Width * fraction), Height);
		}
	}
}
