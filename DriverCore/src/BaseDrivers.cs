/*
 * Calls RegisterDriver on six driver classes in a fixed order; MainApp.Run does this before
 * DriverManager.LoadDriverStates.
 */
using DriverCore.GX;

namespace DriverCore
{
    static class BaseDrivers
    {
        public static void Initalize ()
        {
            VirtualDisplay.RegisterDriver();
            GX_Manager.RegisterDriver();
            GLC.RegisterDriver();
            N3900.RegisterDriver();
            ks0108.RegisterDriver();
            RawG15.RegisterDriver();
        }
    }
}
