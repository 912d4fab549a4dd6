/*
 * Supplies the current conditions moon icon of the chosen location to the icon region base, which
 * loads the location and picks the image size.
 */
namespace WeatherRegions
{
	using LayoutEngine;

	public class WeatherReportCurrentConditionsMoonIcon : WeatherReportIconRegion
	{
		public new const string Tag = "currentconditions-moonicon";

		public WeatherReportCurrentConditionsMoonIcon(Display display)
			: base(display)
		{
		}


		public override WebWeather.WeatherReportIcon GetIcon()
		{
			return LcdInfo.WeatherReports.Instance[_Location].CurrentConditions.MoonIcon;
		}
	}
}
