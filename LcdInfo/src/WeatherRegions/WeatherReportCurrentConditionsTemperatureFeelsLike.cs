/*
 * Shows the feels-like temperature from one location's current conditions, read from the shared
 * WeatherReports each time Text is read.
 */
namespace WeatherRegions
{
	using System.Xml;
	using LayoutEngine;

	public class WeatherReportCurrentConditionsTemperatureFeelsLike : TextRegion
	{
		public new const string Tag = "currentconditions-temperature-feelslike";

		protected int _Location;

		public WeatherReportCurrentConditionsTemperatureFeelsLike(Display display)
			: base(display)
		{
		}

		public override void Load(XmlElement xmlElement)
		{
			base.Load(xmlElement);

			// With no location attribute, the owning WeatherDisplay's own LocationID is used; the
			// display must be a WeatherDisplay.
			if (!LoadAttribute(xmlElement, "location", ref _Location))
				_Location = ((LcdInfo.WeatherDisplay)this.Display).LocationID;

		}

		public override string Text
		{
			get { return LcdInfo.WeatherReports.Instance[_Location].CurrentConditions.TemperatureFeelsLike; }
		}
	}
}
