/*
 * Helpers that convert unsigned integers to and from big-endian byte arrays, print hex dumps to
 * the console, and list the values of an enum type. The nullable to-array overloads return an
 * empty array for null, so a serializer can append optional fields unconditionally and absent ones
 * take no bytes. The ArrayTo readers all go through a recursive byte accumulator and do no length
 * checks of their own, so callers must confirm enough bytes remain before reading.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace LibGX2
{
    public class BitTools
    {
        /// <summary>
        /// Prints rows of 16 bytes, each prefixed with its hex offset and followed by a text
        /// column; input of 512 bytes or more prints nothing.
        /// </summary>
        public static void HexDump(byte[] Data)
        {
            if (Data.Length < 512)
            {
                string End = "";

                for (int i = 0; i < Data.Length; i++)
                {
                    if (i % 16 == 0)
                    {
                        Console.WriteLine(End);
                        Console.Write("{0:x4}: ", i);
                        End = "";
                    }

                    Console.Write("{0:x2} ", Data[i]);
                    // Only bytes 33 to 127 appear as characters; space, control and high bytes
                    // show as dots.
                    if (Data[i] > 32 && Data[i] < 128)
                    {
                        End += (char)Data[i];
                    }
                    else
                    {
                        End += ".";
                    }

                }
                // Pads the final row so its text column lines up: 20 bytes leave a remainder of 4,
                // giving 12 blank three-character cells.
                for (int i = (Data.Length % 16); i < 16; i++)
                {
                    Console.Write("   ");
                }

                Console.WriteLine(End);
            }
        }
        /// <summary>
        /// Writes the most significant byte first; null yields an empty array rather than eight
        /// zero bytes.
        /// </summary>
        public static byte[] UInt64ToArray(UInt64? data)
        {
            byte[] Result;
            if (data == null)
            {
                Result = new byte[0];
            }
            else
            {
                Result = new byte[8];
                Result[0] = (byte)((data & 0xff00000000000000) >> 56);
                Result[1] = (byte)((data & 0x00ff000000000000) >> 48);
                Result[2] = (byte)((data & 0x0000ff0000000000) >> 40);
                Result[3] = (byte)((data & 0x000000ff00000000) >> 32);
                Result[4] = (byte)((data & 0x00000000ff000000) >> 24);
                Result[5] = (byte)((data & 0x0000000000ff0000) >> 16);
                Result[6] = (byte)((data & 0x000000000000ff00) >> 8);
                Result[7] = (byte)((data & 0x00000000000000ff) >> 0);
            }
            return Result;
        }
        /// <summary>
        /// Same big-endian layout: 0x0102030405060708 becomes 01 02 03 04 05 06 07 08.
        /// </summary>
        public static byte[] UInt64ToArray(UInt64 data)
        {
            byte[] Result = new byte[8];
            Result[0] = (byte)((data & 0xff00000000000000) >> 56);
            Result[1] = (byte)((data & 0x00ff000000000000) >> 48);
            Result[2] = (byte)((data & 0x0000ff0000000000) >> 40);
            Result[3] = (byte)((data & 0x000000ff00000000) >> 32);
            Result[4] = (byte)((data & 0x00000000ff000000) >> 24);
            Result[5] = (byte)((data & 0x0000000000ff0000) >> 16);
            Result[6] = (byte)((data & 0x000000000000ff00) >> 8);
            Result[7] = (byte)((data & 0x00000000000000ff) >> 0);
            return Result;
        }
        public static byte[] UInt32ToArray(UInt32? data)
        {
            byte[] Result;
            if (data == null)
            {
                Result = new byte[0];
            }
            else
            {
                Result = new byte[4];
                Result[0] = (byte)((data & 0xff000000) >> 24);
                Result[1] = (byte)((data & 0x00ff0000) >> 16);
                Result[2] = (byte)((data & 0x0000ff00) >> 8);
                Result[3] = (byte)((data & 0x000000ff) >> 0);
            }
            return Result;
        }
        public static byte[] UInt32ToArray(UInt32 data)
        {
            byte[] Result = new byte[4];
            Result[0] = (byte)((data & 0xff000000) >> 24);
            Result[1] = (byte)((data & 0x00ff0000) >> 16);
            Result[2] = (byte)((data & 0x0000ff00) >> 8);
            Result[3] = (byte)((data & 0x000000ff) >> 0);
            return Result;
        }
        /// <summary>
        /// Example: 0x1234 becomes {0x12, 0x34}; null yields an empty array.
        /// </summary>
        public static byte[] UInt16ToArray(UInt16? data)
        {
            byte[] Result;
            if (data == null)
            {
                Result = new byte[0];
            }
            else
            {
                Result = new byte[2];
                Result[0] = (byte)((data & 0xff00) >> 8);
                Result[1] = (byte)((data & 0x00ff) >> 0);
            }
            return Result;
        }
        public static byte[] UInt16ToArray(UInt16 data)
        {
            byte[] Result = new byte[2];
            Result[0] = (byte)((data & 0xff00) >> 8);
            Result[1] = (byte)((data & 0x00ff) >> 0);
            return Result;
        }

        /// <summary>
        /// Null gives an empty array, so an absent single-byte field adds nothing.
        /// </summary>
        public static byte[] ByteToArray(byte? data)
        {
            byte[] Result;

            if (data == null)
            {
                Result = new byte[0];
            }
            else
            {
                Result = new byte[1] { (byte)data };
            }

            return Result;
        }

        public static byte[] ByteToArray(byte data)
        {
            byte[] Result = new byte[1] { data };
            return Result;
        }

        /// <summary>
        /// Reads size bytes from index in big-endian order, shifting the running value left eight
        /// bits before OR-ing in each byte; {0x12, 0x34} gives 0x12, then 0x1234. Throws
        /// IndexOutOfRangeException if index plus size runs past the array.
        /// </summary>
        static long ReadAndShift(byte[] array, int index, int size, long input)
        {
            input <<= 8;
            input |= array[index];
            size--;
            if (size > 0)
            {
                return ReadAndShift(array, index + 1, size, input);
            }
            else
            {
                return input;
            }
        }
        static long ReadAndShift(byte[] array, int index, int size)
        {
            return ReadAndShift(array, index, size, 0);
        }
        /// <summary>
        /// Callers must check that two bytes remain at index; no length check is made here.
        /// </summary>
        static internal UInt16 ArrayToUInt16(byte[] array, int index)
        {
            UInt16 Result = (UInt16)ReadAndShift(array, index, 2);
            return Result;
        }

        /// <summary>
        /// Reads eight bytes; callers check the buffer length before calling.
        /// </summary>
        static internal UInt64 ArrayToUInt64(byte[] array, int index)
        {
            UInt64 Result = (UInt64)ReadAndShift(array, index, 8);
            return Result;
        }

        static internal UInt32 ArrayToUInt32(byte[] array, int index)
        {
            UInt32 Result = (UInt32)ReadAndShift(array, index, 4);
            return Result;
        }

        static internal byte ArrayToByte(byte[] array, int index)
        {
            byte Result = array[index];
            return Result;
        }

        /// <summary>
        /// Returns the value of each public constant of an enum type, truncated to 16 bits. The raw
        /// constant is unboxed as int, so the enum's underlying type must be int or the cast throws
        /// InvalidCastException; a value such as 0x12345 becomes 0x2345.
        /// </summary>
        public static UInt16[] EnumToUInt16Array(Type enumType)
        {
            List<UInt16> test = new List<UInt16>();

            foreach (FieldInfo fi in enumType.GetFields(BindingFlags.Static | BindingFlags.Public))
            {
                var eer = (int)fi.GetRawConstantValue();
                test.Add((UInt16)eer);
            }

            return test.ToArray();
        }
    }
}
