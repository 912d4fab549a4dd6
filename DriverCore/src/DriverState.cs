/*
 * Lifecycle states a driver reports, with separate failure states for loading and for starting.
 */
namespace DriverCore
{
    enum DriverState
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
