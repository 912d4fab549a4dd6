namespace LibDriverCoreClient.Enums
{
    /// <summary>
    /// Defines the Contrast type
    /// </summary>
    public enum eContrastType
    {
        /// <summary>
        /// Device has no support for contrast settings.
        /// </summary>
        None = 0x0,
        /// <summary>
        /// Mono Contrast Device
        /// </summary>
        Mono = 0x1,
    }
}
