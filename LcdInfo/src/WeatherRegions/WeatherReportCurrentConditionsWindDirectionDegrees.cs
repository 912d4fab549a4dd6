/*
 * Shows the wind direction in degrees from one location's current conditions, read from the shared
 * WeatherReports each time Text is read.
 */
namespace WeatherRegions
{
	using System.Xml;
	using LayoutEngine;

	public class WeatherReportCurrentConditionsWindDirectionDegrees : TextRegion
	{
		public new const string Tag = "currentconditions-wind-degrees";

		protected int _Location;

		public WeatherReportCurrentConditionsWindDirectionDegrees(Display display)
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
			get { return LcdInfo.WeatherReports.Instance[_Location].CurrentConditions.WindDirectionDegrees; }
		}
	}
}
