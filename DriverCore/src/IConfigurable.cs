/*
 * Settings contract: supply a config panel, test or apply a config string, and return the current
 * settings.
 */
namespace DriverCore
{
    interface IConfigurable
    {
        string GetConfigPanel();
        bool TestSettings(string ConfigString);
        bool SetSettings(string ConfigString);
        XmlSettingsDictionary GetSettings();
    }
}
