/*
 * Packs integers into byte arrays most significant byte first, reads them back, and decodes UTF-8
 * text; the enumeration reply, display records and frame parsing use these.
 */
using System.Text;

namespace DriverCore
{
    static class Tools
    {
        public static void Int32toArray(int value, byte[] array, int offset)
        {
            array[offset] = (byte)((value & 0xFF000000) >> 24);
            array[offset + 1] = (byte)((value & 0xFF0000) >> 16);
            array[offset + 2] = (byte)((value & 0xFF00) >> 8);
            array[offset + 3] = (byte)(value & 0xFF);
        }

        public static void Int16toArray(int value, byte[] array, int offset)
        {
            // Only the low 16 bits are written, e.g. 0x11170 gives 0x11, 0x70.
            array[offset] = (byte)((value & 0xFF00) >> 8);
            array[offset + 1] = (byte)(value & 0xFF);
        }

        public static int ArrayToInt16(byte[] array, int offset)
        {
            return array[offset] << 8 | array[offset + 1];
        }

        public static int ArrayToInt32(byte[] array, int offset)
        {
            // A first byte of 0x80 or more yields a negative result.
            return array[offset] << 24 | array[offset + 1] << 16 | array[offset + 2] << 8 | array[offset + 3];
        }

        public static string ArrayToString(byte[] array, int offset, int length)
        {
            return Encoding.UTF8.GetString(array, offset, length);
        }
    }
}
