/*
 * Declares the fonts, from largest to smallest plus a background font, and the back, fore and
 * alternate colours that each concrete theme must supply.
 */
namespace LcdInfo
{
	using System.Drawing;

	public abstract class Theme
	{
		public abstract Font LargestFont
		{ get; }
		public abstract Font LargeFont
		{ get; }
		public abstract Font MediumFont
		{ get; }
		public abstract Font SmallFont
		{ get; }
		public abstract Font SmallestFont
		{ get; }
		public abstract Font BackgroundFont
		{ get; }

		public abstract Color BackColor
		{ get; }
		public abstract Color ForeColor
		{ get; }
		public abstract Color AlternateColor
		{ get; }
	}
}
