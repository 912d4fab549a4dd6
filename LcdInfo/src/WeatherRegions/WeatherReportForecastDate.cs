/*
 * Shows the date of one forecast day of one location's weather report, looked up afresh on each
 * Text access.
 */
namespace WeatherRegions
{
	using System.Xml;
	using LayoutEngine;

	public class WeatherReportForeCastDate : TextRegion
	{
		public new const string Tag = "forecast-date";

		int day;
		protected int _Location;	
		

		public WeatherReportForeCastDate(Display display)
			: base(display)
		{
		}

		public override void Load(XmlElement xmlElement)
		{
			base.Load(xmlElement);
			// The day value indexes ForeCast.Days and must fall inside it; a missing location
			// falls back to the WeatherDisplay's LocationID.
			LoadAttribute(xmlElement, "day", ref day);

			if (!LoadAttribute(xmlElement, "location", ref _Location))
				_Location = ((LcdInfo.WeatherDisplay)this.Display).LocationID;

		}

		public override string Text
		{
			get { return LcdInfo.WeatherReports.Instance[_Location].ForeCast.Days[day].Date; }
		}
	}
}
