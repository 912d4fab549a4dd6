/*
 * Fixed byte layouts for display controller settings, with each field pinned at an explicit
 * offset.
 */
using System;

using log4net;

using System.Runtime.InteropServices;

namespace DriverCore
{
    [StructLayout(LayoutKind.Explicit)]
    public struct tagKs0108ConfigStruct
    {
        [FieldOffset(0)]
        public UInt32 BaseAddr;
    }

    [StructLayout(LayoutKind.Explicit)]
    public struct N3900ConfigStruct
    {
        [FieldOffset(0)]
        public UInt32 BaseAddr;

        [FieldOffset(4)]
        public byte Bright;

        /// <summary>
        /// There is no padding after the one-byte Bright, so Width fills bytes 5 to 8 and Height
        /// fills bytes 9 to 12.
        /// </summary>
        [FieldOffset(5)]
        public UInt32 Width;

        [FieldOffset(9)]
        public UInt32 Height;
    }
}
