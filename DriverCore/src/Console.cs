/*
 * Shared display types: screen coordinates, pixel depth and display kind, a packet-handler
 * callback signature, and flash modes.
 */
using GlkDriver;
using LibGX2;

using FastBitmap;

using log4net;

using System.Windows.Forms;

namespace DriverCore
{
    public struct Coord
    {
        public short X;
        public short Y;
    }

    public enum DisplayBPP
    {
        Monochrome = 1,
        Grayscale = 8,
        RGB = 24,
        /// <summary>
        /// Text uses 255 rather than a bit depth, so it stands apart from the pixel formats.
        /// </summary>
        Text = 255
    }

    public enum DisplayType
    {
        GraphicalDisplay = 1,
        AlphanumericDisplay = 2
    }

    public delegate void ProtocolHandlerDelegate(GXPacket input, GXProtocol handler);

    public enum ConsoleFlashMode
    {
        NoFlashing,
        FlashOnce,
        FlashUntilResponse
    }
}
