namespace LibDriverCoreClient.Enums
{
    /// <summary>
    /// Backlight type, Can be used to alter the color of the shown backlight, or to show an RGB backlight, with ADDR_COMMAND_TEST backlights
    /// </summary>
    public enum eBacklightType
    {
        /// <summary>
        /// Device has no support for backlight settings.
        /// </summary>
        None = 0x0,
        
        /// <summary>
        /// Mono Backlight Device
        /// </summary>
        Mono = 0x1,

        /// <summary>
        /// RGB backlight device
        /// </summary>
        RGB = 24

    }
}
