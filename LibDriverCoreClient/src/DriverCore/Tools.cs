using System;
using System.Text;

namespace DriverCore
{
    /// <summary>
    /// Convenience class for packing and unpacking data to a byte stream
    /// </summary>
    internal static class Tools
    {
        /// <summary>
        /// Serialize an int to a byte array in Network Order
        /// </summary>
        /// <param name="value">Value to serialize</param>
        /// <param name="array">Target array of bytes</param>
        /// <param name="offset">Offset in the byte array</param>
        static public void Int32toArray(int value, byte[] array, int offset)
        {
            // The value is written high byte first; 0x01020304 becomes 01 02 03 04 at offset
            // through offset+3.
            array[offset] = (byte)((value & 0xff000000)>>24);
            array[offset + 1] = (byte)((value & 0xff0000)>>16);
            array[offset + 2] = (byte)((value & 0xff00)>>8);
            array[offset + 3] = (byte)(value & 0xff);
        }

        /// <summary>
        /// Serialize an int to a byte array in Network Order
        /// </summary>
        /// <param name="value">Value to serialize</param>
        /// <param name="array">Target array of bytes</param>
        /// <param name="offset">Offset in the byte array</param>
        static public void Int16toArray(int value, byte[] array, int offset)
        {
            // Only the low 16 bits are written, so 0x12345 is stored as 23 45.
            array[offset] = (byte)((value & 0xff00)>>8);
            array[offset + 1] = (byte)(value & 0xff);
        }

        /// <summary>
        /// Decode a 16bit int from a byte array in Network Order
        /// </summary>
        /// <param name="array">Source array of bytes</param>
        /// <param name="offset">Offset in the byte array</param>
        static public int ArrayToInt16(byte[] array, int offset)
        {
            // The result is never negative; bytes FF FF decode to 65,535.
            return array[offset] << 8 | array[offset + 1];
        }

        /// <summary>
        /// Decode a 32bit int from a byte array in Network Order
        /// </summary>
        /// <param name="array">Source array of bytes</param>
        /// <param name="offset">Offset in the byte array</param>
        static public int ArrayToInt32(byte[] array, int offset)
        {
            // A first byte of 0x80 or higher sets the sign bit, so FF FF FF FF decodes to -1.
            return array[offset] << 24 |
                   array[offset + 1] << 16 |
                   array[offset + 2] << 8 |
                   array[offset + 3];
        }

        /// <summary>
        /// Decode a utf-8 string
        /// </summary>
        /// <param name="array">Byte array</param>
        /// <param name="offset">First char to decode</param>
        /// <param name="length">Number of bytes to decode</param>
        /// <returns>The string object</returns>
        static public string ArrayToString(byte[] array, int offset, int length)
        {
            // The length counts bytes, not characters; a multi-byte character cut at the end is
            // not kept intact.
            return Encoding.UTF8.GetString(array, offset, length);
        }

    }
}
