/*
 * Shows the last update text from one location's current conditions, read from the shared
 * WeatherReports each time Text is read.
 */
namespace WeatherRegions
{
	using System.Xml;
	using LayoutEngine;

	public class WeatherReportCurrentConditionsLastUpdate : TextRegion
	{
		public new const string Tag = "currentconditions-lastupdate";

		protected int _Location;

		public WeatherReportCurrentConditionsLastUpdate(Display display)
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
			get { return LcdInfo.WeatherReports.Instance[_Location].CurrentConditions.LastUpdate; }
		}
	}
}
