using LibGX2;
/// <summary>
/// Specialised callback for processing non-matched messages while waiting for exact command
/// </summary>
namespace LibDriverCoreClient
{
    /// <summary>
    /// Receives a packet that did not match the awaited command, along with the manager that
    /// received it.
    /// </summary>
    public delegate void ProcessMessageDelegate(GXPacket message, GxProtocolManager manager);

    public delegate void InvalidSessionDelegate(int SessionID);
}
