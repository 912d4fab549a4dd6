using System.Collections.Generic;


namespace DriverCore.Server.GpioManager
{
    /// <summary>
    /// Implements a layer of abstraction over theGPIO system
    /// </summary>
    static class GPIOManager
    {
        private static Dictionary<int, BaseGPIO> _GPIOs = new Dictionary<int, BaseGPIO>();
        // Provides a single interface writing to the gpo layer
        private static int _MaxKey = 0;
        /// <summary>
        /// Post-increment, so keys start at 0, only grow, and never repeat, which keeps
        /// Dictionary.Add from meeting a duplicate key.
        /// </summary>
        private static int GetNextKey()
        {
            return _MaxKey++;
        }

        public static int AddGPIO(BaseGPIO gpo)
        {
            int newKey = GetNextKey();
            _GPIOs.Add(newKey, gpo);
            return newKey;
        }

        
        
    }
}
