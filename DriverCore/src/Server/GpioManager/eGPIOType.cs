/*
 * GPIO pin direction, where InputOutput (3) equals Input (1) | Output (2).
 */
using log4net;

namespace DriverCore.Server.GpioManager
{
    enum eGPIOType
    {
        Input = 1,
        Output = 2,
        InputOutput = 3
    }
}
