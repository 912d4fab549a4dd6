/*
 * Supplies the current conditions icon of the chosen location to the icon region base, which loads
 * the location and picks the image size.
 */
namespace WeatherRegions
{
	using System.Drawing;
	using LayoutEngine;

	public class WeatherReportCurrentConditionsIcon : WeatherReportIconRegion
	{
		public new const string Tag = "currentconditions-icon";

		public WeatherReportCurrentConditionsIcon(Display display)
			: base(display)
		{
		}

		public override WebWeather.WeatherReportIcon GetIcon()
		{
			return LcdInfo.WeatherReports.Instance[_Location].CurrentConditions.Icon;
		}
	}
}
