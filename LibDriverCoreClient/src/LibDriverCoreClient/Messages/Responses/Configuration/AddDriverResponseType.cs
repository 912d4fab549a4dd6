namespace LibDriverCoreClient.Messages.Responses.Configuration
{
    /// <summary>
    /// Indicates OK, NeedsConfig or Invalid
    /// </summary>
    public enum AddDriverResponseType
    {
        /// <summary>
        /// OK
        /// </summary>
        AddOK = 0x0000,
        /// <summary>
        /// Driver Needs Configuration
        /// </summary>
        NeedsConfig = 0x0001,
        /// <summary>
        /// Invalid/unknown Driver ID received
        /// </summary>
        InvalidID = 0x8000
    }
}
