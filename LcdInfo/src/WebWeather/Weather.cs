/*
 * Fetches weather data over HTTP. A location search returns parsed location results. A report
 * request serves an XML file from a per-location cache under the layout resource directory, or
 * downloads it and writes it there. The one-argument GetReport asks for current conditions and a
 * seven-day forecast, reading the cache when it is present.
 */
using System;
using System.IO;
using System.Net;
using LayoutEngine;

namespace WebWeather
{
    internal static class Weather
    {
        public static WeatherLocations SearchLocation(string locationName)
        {
            WebClient webClient = new WebClient();
            byte[] bytes = webClient.DownloadData(WeatherSettings.BaseUrl + "search/search?where=" + locationName);
            string input = System.Text.Encoding.UTF8.GetString(bytes);
            return new WeatherLocations(input);
        }

        public static WeatherReport GetReport(string location)
        {
            return new WeatherReport(GetReport(location, true, true, true, false));
        }

        public static string GetReport(string location, bool loc, bool cc, bool forecast, bool forceUpdate)
        {
            string output;
            // Both paths are resolved to full form, and the file must still lie under the cache
            // directory. A location that leads outside it, for example through "..", throws
            // ArgumentException before any file or network access.
            string cacheDir = Path.GetFullPath(LayoutManager.ResourceDir + "\\Weather\\Cache\\");
            string cacheFile = Path.GetFullPath(cacheDir + location + ".xml");
            if (!cacheFile.StartsWith(cacheDir, StringComparison.OrdinalIgnoreCase))
            {
                throw new ArgumentException("Invalid location.", "location");
            }

            // A cached file is returned whatever its age unless forceUpdate is set. Only cc and
            // forecast add parameters to the request.
            if (File.Exists(cacheFile) && !forceUpdate)
            {
                output = File.ReadAllText(cacheFile);
            }
            else
            {
                string url = string.Format(WeatherSettings.BaseUrl + "weather/local/{0}?prod=xoap&par={1}&key={2}&unit=m", location, WeatherSettings.PartnerID, WeatherSettings.LicenseKey);
                if (cc)
                {
                    url += "&cc=*";
                }
                if (forecast)
                {
                    url += "&dayf=7";
                }

                WebClient webClient = new WebClient();
                byte[] bytes = webClient.DownloadData(url);
                output = System.Text.Encoding.UTF8.GetString(bytes);
                // The download overwrites the cache file, so the next call without forceUpdate
                // reads it back.
                File.WriteAllText(cacheFile, output);
            }

            return output;
        }
    }
}
