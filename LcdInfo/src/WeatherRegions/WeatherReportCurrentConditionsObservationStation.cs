/*
 * Shows the observation station name from one location's current conditions in a marquee text
 * region, read from the shared WeatherReports on every Text access.
 */
namespace WeatherRegions
{
	using System.Xml;
	using LayoutEngine;

	public class WeatherReportCurrentConditionsObservationStation : MarqueeTextRegion
	{
		public new const string Tag = "currentconditions-observationstation";

		protected int _Location;

		public WeatherReportCurrentConditionsObservationStation(Display display)
			: base(display)
		{
		}

		public override void Load(XmlElement xmlElement)
		{
			base.Load(xmlElement);

			// With no location attribute, the owning WeatherDisplay's own LocationID is used.
			if (!LoadAttribute(xmlElement, "location", ref _Location))
				_Location = ((LcdInfo.WeatherDisplay)this.Display).LocationID;

		}

		public override string Text
		{
			get { return LcdInfo.WeatherReports.Instance[_Location].CurrentConditions.ObservationStation; }
		}
	}
}
