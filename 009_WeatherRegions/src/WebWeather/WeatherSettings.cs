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
  }
}
