/*
 * Shows the dew point from one location's current conditions, read from the shared WeatherReports
 * on every Text access.
 */
namespace WeatherRegions
{
	using System.Xml;
	using LayoutEngine;

	public class WeatherReportCurrentConditionsDewPoint : TextRegion
	{
		public new const string Tag = "currentconditions-dewpoint";

		protected int _Location;

		public WeatherReportCurrentConditionsDewPoint(Display display)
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
			get { return LcdInfo.WeatherReports.Instance[_Location].CurrentConditions.DewPoint; }
		}
	}
}
