/*
 * Supplies a fixed theme: six pixel-sized fonts of one family and three colors, all built once in
 * the constructor and returned by read-only overrides. Because the fonts are created once and kept
 * in fields, every region asking for, say, MediumFont draws with the same Font instance.
 */
using System.Drawing;

namespace LcdInfo
{
    public class StdTheme : Theme
    {
        /// <summary>
        /// If no installed family matches this name, System.Drawing substitutes a default family
        /// rather than throwing.
        /// </summary>
        private const string FontName = "Segoe";

        private Font largestFont;
        private Font largeFont;
        private Font mediumFont;
        private Font smallFont;
        private Font smallestFont;
        private Font backgroundFont;

        private Color foreColor;
        private Color backColor;
        private Color alternateColor;

        public override Font LargestFont { get { return largestFont; } }
        public override Font LargeFont { get { return largeFont; } }
        public override Font MediumFont { get { return mediumFont; } }
        public override Font SmallFont { get { return smallFont; } }
        public override Font SmallestFont { get { return smallestFont; } }
        public override Font BackgroundFont { get { return backgroundFont; } }

        public override Color BackColor { get { return backColor; } }
        public override Color ForeColor { get { return foreColor; } }
        public override Color AlternateColor { get { return alternateColor; } }

        public StdTheme()
        {
            CreateFonts();
            CreateColors();
        }

        protected void CreateColors()
        {
            // A transparent back color leaves whatever is under the text showing. The alternate
            // color is black, like the foreground.
            backColor = Color.Transparent;
            foreColor = Color.Black;
            alternateColor = Color.Black;
        }

        protected void CreateFonts()
        {
            largestFont = new Font(FontName, 54f, FontStyle.Regular, GraphicsUnit.Pixel);
            largeFont = new Font(FontName, 30f, FontStyle.Regular, GraphicsUnit.Pixel);
            mediumFont = new Font(FontName, 18f, FontStyle.Regular, GraphicsUnit.Pixel);
            smallFont = new Font(FontName, 15f, FontStyle.Regular, GraphicsUnit.Pixel);
            smallestFont = new Font(FontName, 13f, FontStyle.Regular, GraphicsUnit.Pixel);
            backgroundFont = new Font(FontName, 54f, FontStyle.Regular, GraphicsUnit.Pixel);
        }
    }
}
