/*
 * Registers each weather region type with the base layout manager under its Tag constant, so that
 * a template can name a region by that string and get the matching class. The map is filled in the
 * constructor, before any Layout is given to this manager. The regions fall into three groups:
 * place data, current conditions and per-day forecasts.
 */
using LayoutEngine;
using WeatherRegions;

namespace LcdInfo
{
    internal class WeatherLayoutManager : LayoutManager
    {
      
        /// <summary>
        /// Takes the Display that its regions draw on. WeatherAppletInstance passes a
        /// WeatherDisplay here, and the regions rely on that when they read LocationID.
        /// </summary>
        public WeatherLayoutManager(Display display) : base(display)
        {
            // Location Regions
            regionMap.Add(WeatherReportLocationNameRegion.Tag, typeof(WeatherReportLocationNameRegion));
            // The place regions read the name, sunrise and sunset from the Location part of the
            // report for their place id.
            regionMap.Add(WeatherReportLocationSunRiseRegion.Tag, typeof(WeatherReportLocationSunRiseRegion));
            regionMap.Add(WeatherReportLocationSunSetRegion.Tag, typeof(WeatherReportLocationSunSetRegion));

            // Current Conditions Regions
            regionMap.Add(WeatherReportCurrentConditionsIcon.Tag, typeof(WeatherReportCurrentConditionsIcon));
            // The current-conditions entries, icon included, follow the same pattern: each key
            // comes from the region class's own Tag field.
            regionMap.Add(WeatherReportCurrentConditionsDewPoint.Tag, typeof(WeatherReportCurrentConditionsDewPoint));
            regionMap.Add(WeatherReportCurrentConditionsHumidity.Tag, typeof(WeatherReportCurrentConditionsHumidity));
            regionMap.Add(WeatherReportCurrentConditionsLastUpdate.Tag, typeof(WeatherReportCurrentConditionsLastUpdate));
            regionMap.Add(WeatherReportCurrentConditionsMoonIcon.Tag, typeof(WeatherReportCurrentConditionsMoonIcon));
            regionMap.Add(WeatherReportCurrentConditionsMoonText.Tag, typeof(WeatherReportCurrentConditionsMoonText));
            regionMap.Add(WeatherReportCurrentConditionsObservationStation.Tag, typeof(WeatherReportCurrentConditionsObservationStation));
            regionMap.Add(WeatherReportCurrentConditionsPressureText.Tag, typeof(WeatherReportCurrentConditionsPressureText));
            regionMap.Add(WeatherReportCurrentConditionsPressureValue.Tag, typeof(WeatherReportCurrentConditionsPressureValue));
            regionMap.Add(WeatherReportCurrentConditionsTemperature.Tag, typeof(WeatherReportCurrentConditionsTemperature));
            regionMap.Add(WeatherReportCurrentConditionsTemperatureFeelsLike.Tag, typeof(WeatherReportCurrentConditionsTemperatureFeelsLike));
            regionMap.Add(WeatherReportCurrentConditionsText.Tag, typeof(WeatherReportCurrentConditionsText));
            regionMap.Add(WeatherReportCurrentConditionsUvIndex.Tag, typeof(WeatherReportCurrentConditionsUvIndex));
            regionMap.Add(WeatherReportCurrentConditionsUvText.Tag, typeof(WeatherReportCurrentConditionsUvText));
            regionMap.Add(WeatherReportCurrentConditionsVisibility.Tag, typeof(WeatherReportCurrentConditionsVisibility));
            regionMap.Add(WeatherReportCurrentConditionsWindDirectionDegrees.Tag, typeof(WeatherReportCurrentConditionsWindDirectionDegrees));
            regionMap.Add(WeatherReportCurrentConditionsWindDirectionText.Tag, typeof(WeatherReportCurrentConditionsWindDirectionText));
            regionMap.Add(WeatherReportCurrentConditionsWindSpeed.Tag, typeof(WeatherReportCurrentConditionsWindSpeed));
            regionMap.Add(WeatherReportCurrentConditionsWindSpeedGust.Tag, typeof(WeatherReportCurrentConditionsWindSpeedGust));

            // Forecast Regions
            regionMap.Add(WeatherReportForeCastDate.Tag, typeof(WeatherReportForeCastDate));
            // The forecast regions shown in this program read ForeCast.Days[day] from their
            // report, with day taken from the template's day attribute.
            regionMap.Add(WeatherReportForeCastDayHumidity.Tag, typeof(WeatherReportForeCastDayHumidity));
            regionMap.Add(WeatherReportForeCastDayName.Tag, typeof(WeatherReportForeCastDayName));
            regionMap.Add(WeatherReportForeCastDayNumber.Tag, typeof(WeatherReportForeCastDayNumber));
            regionMap.Add(WeatherReportForeCastDayText.Tag, typeof(WeatherReportForeCastDayText));
            regionMap.Add(WeatherReportForeCastDayWindDirectionDegrees.Tag, typeof(WeatherReportForeCastDayWindDirectionDegrees));
            regionMap.Add(WeatherReportForeCastDayWindDirectionText.Tag, typeof(WeatherReportForeCastDayWindDirectionText));
            regionMap.Add(WeatherReportForeCastDayWindSpeed.Tag, typeof(WeatherReportForeCastDayWindSpeed));
            regionMap.Add(WeatherReportForeCastDayWindSpeedGust.Tag, typeof(WeatherReportForeCastDayWindSpeedGust));
            regionMap.Add(WeatherReportForeCastDayHighTemp.Tag, typeof(WeatherReportForeCastDayHighTemp));
            regionMap.Add(WeatherReportForeCastDayLowTemp.Tag, typeof(WeatherReportForeCastDayLowTemp));
            // The night entries use tags that start with forecast-night, such as
            // forecast-night-text and forecast-night-wind-speed-gust, and read the Night fields of
            // the same day entry.
            regionMap.Add(WeatherReportForeCastNightText.Tag, typeof(WeatherReportForeCastNightText));
            regionMap.Add(WeatherReportForeCastNightHumidity.Tag, typeof(WeatherReportForeCastNightHumidity));
            regionMap.Add(WeatherReportForeCastNightWindDirectionDegrees.Tag, typeof(WeatherReportForeCastNightWindDirectionDegrees));
            regionMap.Add(WeatherReportForeCastNightWindDirectionText.Tag, typeof(WeatherReportForeCastNightWindDirectionText));
            regionMap.Add(WeatherReportForeCastNightWindSpeed.Tag, typeof(WeatherReportForeCastNightWindSpeed));
            regionMap.Add(WeatherReportForeCastNightWindSpeedGust.Tag, typeof(WeatherReportForeCastNightWindSpeedGust));
            // forecast-sunrise and forecast-sunset read the day entry's SunRise and SunSet. This
            // is unlike location-sunrise and location-sunset, which read the place's Location
            // fields.
            regionMap.Add(WeatherReportForeCastSunRise.Tag, typeof(WeatherReportForeCastSunRise));
            regionMap.Add(WeatherReportForeCastSunSet.Tag, typeof(WeatherReportForeCastSunSet));
            // When a template gives no width or height, the two icon regions size themselves from
            // their bitmap in Load. The report for their place must therefore hold that day's
            // icons by the time the layout loads.
            regionMap.Add(WeatherReportForeCastIcon.Tag, typeof(WeatherReportForeCastIcon));
            regionMap.Add(WeatherReportForeCastNightIcon.Tag, typeof(WeatherReportForeCastNightIcon));
        }
    }
}
