namespace LibDriverCoreClient
{
    /// <summary>
    /// Defines the image format to use, DriverCore can convert images, but it will take longer to transfer
    /// </summary>
    public enum eImageFormat
    {
        /// <summary>
        /// Character. 0xFF
        /// </summary>
        Character = 0xFF,

        /// <summary>
        /// 8 bits per pixel, gray scale
        /// </summary>
        Grayscale_8 = 0x10,

        /// <summary>
        /// 1 bit per pixel - Target byte wise padding
        /// </summary>
        Mono_1_bit = 0x01,

        /// <summary>
        /// 1 bit per pixel - No padding between lines
        /// </summary>
        Mono_1_bit_packed = 0x02,

        /// <summary>
        /// 24 bit per pixel, RGB format.
        /// </summary>
        Rgb = 0x18
    }

} 
