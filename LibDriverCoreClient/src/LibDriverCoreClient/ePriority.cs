namespace LibDriverCoreClient
{
    /// <summary>
    /// Message Priority Class
    /// </summary>
    public enum ePriority
    {
        /// <summary>
        /// Highest Priority
        /// </summary>
        Alert = 0x30,
        /// <summary>
        /// Above Normal Priority
        /// </summary>
        AboveNormal = 0x20,
        /// <summary>
        /// Zero Priority
        /// </summary>
        Idle = 0x00,
        /// <summary>
        /// Normal Priority. Default.
        /// </summary>
        Normal = 0x10,
    }
}
