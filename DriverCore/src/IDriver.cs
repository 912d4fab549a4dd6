/*
 * Driver lifecycle contract: report state and last error, check CanStart, then start or stop.
 */
using System;

namespace DriverCore
{
    interface IDriver
    {
        DriverState State { get; }
        bool CanStart { get; }
        bool Start();
        String LastError { get; }
        void Stop();
    }
}
