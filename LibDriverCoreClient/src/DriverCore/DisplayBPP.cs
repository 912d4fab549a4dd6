namespace DriverCore
{
    /// <summary>
    /// Defines Bits Per Pixel constants
    /// </summary>
    public enum DisplayBPP
    {
        /// <summary>
        /// 1 Bits Per Pixel
        /// </summary>
        Monochrome = 0x01,
        /// <summary>
        /// 8 Bits, 8 Bit Gray Scale
        /// </summary>
        Grayscale = 0x08,
        /// <summary>
        /// 24 Bit True Color - RGB
        /// </summary>
        RGB = 0x18,
        /// <summary>
        /// Special - Text (Characters from Character Generator, or "PC Character Set")
        /// </summary>
        Text = 0xFF,
    }

    /// <summary>
    /// Defines Display Types, Graphical/Alphanumeric
    /// </summary>
    public enum DisplayType
    {
        /// <summary>
        /// Graphical Display
        /// </summary>
        GraphicalDisplay = 1,
        /// <summary>
        /// Alphanumeric Display
        /// </summary>
        AlphanumericDisplay = 2,
    }

}
