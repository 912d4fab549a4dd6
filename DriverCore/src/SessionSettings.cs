namespace DriverCore
{
    /// <summary>
    /// Per display and session name options, kept in SessionSettings.xml.
    /// </summary>
    class SessionSettings
    {
        public bool Enabled = true;
        public bool Inverted = false;
    }
}
