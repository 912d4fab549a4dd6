using System;

namespace WebWeather
{
  [Serializable]
  sealed class WeatherSettings
  {
    /// <summary>
    /// Static and not readonly, so both can be assigned at run time.
    /// </summary>
    public static string PartnerID = "YOUR_PARTNER_ID";
    public static string LicenseKey = "YOUR_LICENSE_KEY";
    /// <summary>The weather service, from the "WeatherUrl" setting of the program's configuration.</summary>
    public static string BaseUrl = System.Configuration.ConfigurationManager.AppSettings["WeatherUrl"] ?? "http://xoap.weather.com/";
  }
}
