/*
 * Read-only view of a driver's current state and its last error message.
 */
using System;

namespace DriverCore
{
    interface IDriverState
    {
        DriverState State { get;} 
        String LastError { get;}
    }
}
