/*
 * Driver lifecycle states with implicit values from 0 for Unknown to 8 for FailedToLoad, in
 * declared order.
 */
namespace LibDriverCoreClient.Messages.Responses
{
    public enum DriverState
    {
        Unknown,
        NeedsConfiguration,
        Loading,
        Loaded,
        Starting,
        Running,
        Stopped,
        FailedToStart,
        FailedToLoad
    }
}
