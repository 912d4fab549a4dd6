using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace FastBitmap
{
    /// <summary>
    /// Reduces a bitmap to two colours at a given size. Pixels darker than the threshold take
    /// <c>colorA</c> when <c>flag</c> is set and <c>colorB</c> when it is not; the others take the other colour.
    /// </summary>
    public static class BitmapDithers
    {
        public static Bitmap Level(int threshold, Bitmap source, Size size, Color colorA, Color colorB, bool flag)
        {
            byte[] luminance = Buffers.GetLuminance(source, size);
            bool[] dark = new bool[luminance.Length];
            for (int i = 0; i < dark.Length; i++)
                dark[i] = luminance[i] < threshold;
            return Paint(dark, size, colorA, colorB, flag);
        }

        /// <summary>
        /// Floyd-Steinberg error diffusion around the middle grey.
        /// </summary>
        public static Bitmap Floyd(Bitmap source, Size size, Color colorA, Color colorB, bool flag)
        {
            byte[] luminance = Buffers.GetLuminance(source, size);
            int w = size.Width, h = size.Height;
            int[] value = new int[luminance.Length];
            for (int i = 0; i < value.Length; i++)
                value[i] = luminance[i];

            bool[] dark = new bool[value.Length];
            for (int y = 0; y < h; y++)
            {
                for (int x = 0; x < w; x++)
                {
                    int i = y * w + x;
                    dark[i] = value[i] < 128;
                    int error = value[i] - (dark[i] ? 0 : 255);
                    if (x + 1 < w) value[i + 1] += error * 7 / 16;
                    if (y + 1 < h)
                    {
                        if (x > 0) value[i + w - 1] += error * 3 / 16;
                        value[i + w] += error * 5 / 16;
                        if (x + 1 < w) value[i + w + 1] += error / 16;
                    }
                }
            }
            return Paint(dark, size, colorA, colorB, flag);
        }

        private static Bitmap Paint(bool[] dark, Size size, Color colorA, Color colorB, bool flag)
        {
            int under = (flag ? colorA : colorB).ToArgb();
            int over = (flag ? colorB : colorA).ToArgb();
            int[] pixels = new int[dark.Length];
            for (int i = 0; i < pixels.Length; i++)
                pixels[i] = dark[i] ? under : over;

            Bitmap result = new Bitmap(size.Width, size.Height, PixelFormat.Format32bppArgb);
            BitmapData data = result.LockBits(new Rectangle(Point.Empty, size), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
            for (int y = 0; y < size.Height; y++)
                Marshal.Copy(pixels, y * size.Width, data.Scan0 + y * data.Stride, size.Width);
            result.UnlockBits(data);
            return result;
        }
    }
}
