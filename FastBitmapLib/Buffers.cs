using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace FastBitmap
{
    /// <summary>
    /// Turns bitmaps into the one-byte-per-pixel buffers that the displays take.
    /// </summary>
    public static class Buffers
    {
        /// <summary>
        /// Width*Height bytes, row by row: 0xFF for a dark (lit) pixel, 0x00 for a light one.
        /// </summary>
        public static byte[] GetMonochromeBuffer(Bitmap bitmap)
        {
            byte[] luminance = GetLuminance(bitmap, bitmap.Size);
            byte[] mono = new byte[luminance.Length];
            for (int i = 0; i < mono.Length; i++)
                mono[i] = luminance[i] < 128 ? (byte)0xFF : (byte)0x00;
            return mono;
        }

        /// <summary>
        /// The bitmap drawn at the given size over white, as one luminance byte (0 dark, 255 light)
        /// per pixel; any pixel format goes in.
        /// </summary>
        internal static byte[] GetLuminance(Image source, Size size)
        {
            using (Bitmap copy = new Bitmap(size.Width, size.Height, PixelFormat.Format32bppArgb))
            {
                using (Graphics g = Graphics.FromImage(copy))
                {
                    g.Clear(Color.White);
                    g.DrawImage(source, 0, 0, size.Width, size.Height);
                }
                BitmapData data = copy.LockBits(new Rectangle(Point.Empty, size), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
                byte[] raw = new byte[data.Stride * size.Height];
                Marshal.Copy(data.Scan0, raw, 0, raw.Length);
                copy.UnlockBits(data);

                byte[] luminance = new byte[size.Width * size.Height];
                for (int y = 0; y < size.Height; y++)
                {
                    for (int x = 0; x < size.Width; x++)
                    {
                        int p = y * data.Stride + x * 4; // B, G, R, A
                        luminance[y * size.Width + x] = (byte)((raw[p + 2] * 299 + raw[p + 1] * 587 + raw[p] * 114) / 1000);
                    }
                }
                return luminance;
            }
        }
    }
}
