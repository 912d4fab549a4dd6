/*
 * Lazily creates one shared PluginConfigurationInstance and hands it out; deriving from
 * MarshalByRefObject lets callers in another application domain reach it through GetInstance.
 */
using System;

namespace LcdInfoConfiguration
{
    public class PluginConfiguration : MarshalByRefObject
    {
        private static PluginConfigurationInstance _Instance;
        public static PluginConfigurationInstance Instance
        {
            get
            {
                // The first read creates the object, and every later read returns that same one.
                if (_Instance == null)
                {
                    _Instance = new PluginConfigurationInstance();
                }
                return _Instance;
            }
        }

        public PluginConfigurationInstance GetInstance()
        {
            return Instance;
        }
    }
}
