/*
 * Pure transforms on one-byte-per-pixel monochrome buffers, each returning a new array of the
 * input's length and leaving the input untouched.
 */
namespace DriverCore
{
    public static class BufferTools
    {
        /// <summary>
        /// Reverses the order of the rows and keeps the pixels of each row. With Width 3 and Height
        /// 2, output bytes 0–2 come from input bytes 3–5.
        /// </summary>
        public static byte[] FlipYMonochrome(byte[] input, int Width, int Height)
        {
            int outputOffset = 0;
            byte[] output = new byte[input.Length];
            for (int y = 0; y < Height; y++)
            {
                int rowOffsetIn = (Height - y-1) * Width;
                for (int x = 0; x < Width; x++)
                {
                    output[outputOffset++] = input[rowOffsetIn + x];
                }
            }
            return output;
        }

        /// <summary>
        /// Output index i takes input index Width*Height-1-i, so both rows and columns come out
        /// reversed.
        /// </summary>
        public static byte[] Rotate180Monochrome(byte[] input, int Width, int Height)
        {
            int outputOffset = 0;
            byte[] output = new byte[input.Length];
            for (int y = 0; y < Height; y++)
            {
                int rowOffsetIn = (Height - y-1) * Width;
                for (int x = 0; x < Width; x++)
                {
                    output[outputOffset++] = input[rowOffsetIn + (Width - x-1)];
                }
            }
            return output;
        }

        /// <summary>
        /// Only 0xFF becomes 0; every other byte, not just 0, becomes 0xFF.
        /// </summary>
        public static byte[] InvertMonochome(byte[] input, int Width, int Height)
        {
            byte[] output = new byte[input.Length];
            for (int i = 0; i < input.Length; i++)
            {
                output[i] = (byte)(input[i] == 0xFF ? 0 : 0xFF);
            }
            return output;
        }
    }
}
