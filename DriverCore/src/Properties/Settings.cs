using System.Configuration;

namespace DriverCore.Properties
{
    /// <summary>
    /// Application settings from DriverCore.exe.config.
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        private static Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        /// <summary>Turns every frame by 180 degrees (for panels mounted upside down).</summary>
        [ApplicationScopedSetting]
        [DefaultSettingValue("False")]
        public bool Hacks_Rotate
        {
            get { return (bool)this["Hacks_Rotate"]; }
        }

        /// <summary>The password that a client's login must give.</summary>
        [ApplicationScopedSetting]
        [DefaultSettingValue("Testing")]
        public string Password
        {
            get { return (string)this["Password"]; }
        }

        /// <summary>Swaps lit and dark pixels of every frame.</summary>
        [ApplicationScopedSetting]
        [DefaultSettingValue("False")]
        public bool Hacks_Invert
        {
            get { return (bool)this["Hacks_Invert"]; }
        }
    }
}
