/*
 * Draws the screen saver for GX displays. For monochrome it renders a ready message at a random
 * spot on a white bitmap with anti-aliasing off and converts the bitmap to a monochrome buffer;
 * any other depth returns null.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using FastBitmap;


namespace DriverCore.GX
{
    class GXBaseDisplay : ManagedDisplay
    {
        protected override byte[] DoScreenSaver()
        {
            System.Random r = new System.Random();

            if (_DisplayBPP == DriverCore.DisplayBPP.Monochrome)
            {
                Bitmap b = new Bitmap(this.Width, this.Height);
                Graphics g = Graphics.FromImage(b);

                g.Clear(Color.White);

                g.CompositingQuality = CompositingQuality.HighSpeed;
                g.InterpolationMode = InterpolationMode.NearestNeighbor;
                g.SmoothingMode = SmoothingMode.None;
                g.TextRenderingHint = TextRenderingHint.SingleBitPerPixelGridFit;

                // X falls in 0 to Width/2 - 1 and Y in 0 to Height - 11, so a 64-pixel display
                // gives Y from 0 to 53. A Height below 10 makes the argument negative, and r.Next
                // throws.
                g.DrawString("Display is Ready!...\nWaiting for Applications.", new Font("Arial", 8), Brushes.Black, r.Next(this.Width / 2), r.Next(this.Height - 10));
                g.Dispose();

                return (Buffers.GetMonochromeBuffer(b));

            }

            return null;
        }

    }
}
