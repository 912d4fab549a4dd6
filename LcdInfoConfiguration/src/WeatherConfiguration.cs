/*
 * Keeps a single WeatherConfigurationInstance, built on first access, and returns it through both
 * the static property and the GetInstance method.
 */
using System;

namespace LcdInfoConfiguration
{
    public class WeatherConfiguration : MarshalByRefObject
    {
        private static WeatherConfigurationInstance _Instance;
        public static WeatherConfigurationInstance Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new WeatherConfigurationInstance();
                }

                return _Instance;
            }
        }

        /// <summary>
        /// This is an instance method so that a proxy to this MarshalByRefObject can fetch the
        /// static object.
        /// </summary>
        public WeatherConfigurationInstance GetInstance()
        {
            return Instance;
        }
    }
}
