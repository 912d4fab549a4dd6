/*
 * Defines the place regions: the place's display name, sunrise and sunset, each read from the
 * Location part of that place's report whenever Text is read. Each Load takes the place id from a
 * location attribute or, when that is absent, from the WeatherDisplay the region sits on.
 */
using System;
using System.Xml;

using LayoutEngine;
using LcdInfo;

namespace WeatherRegions
{
    /// <summary>
    /// Built on MarqueeTextRegion rather than TextRegion, so the name is drawn by that base class.
    /// </summary>
    public class WeatherReportLocationNameRegion : MarqueeTextRegion
    {
        public WeatherReportLocationNameRegion(Display display) : base(display)
        {
        }

        public const string Tag = "location-name";

        protected Int32 _Location;
        public override void Load(XmlElement xmlElement)
        {
            base.Load(xmlElement);
            // A location attribute names a place id directly, so one screen can show another
            // place's name.
            if (!LoadAttribute(xmlElement, "location", ref _Location))
            {
                _Location = ((WeatherDisplay)Display).LocationID;
            }
        }
        public override String Text
        {
            get
            {
                return LcdInfo.WeatherReports.Instance[_Location].Location.DisplayName;
            }
        }

    }

    public class WeatherReportLocationSunRiseRegion : TextRegion
    {
        public WeatherReportLocationSunRiseRegion(Display display) : base(display)
        {
        }

        public const string Tag = "location-sunrise";

        protected Int32 _Location;
        public override void Load(XmlElement xmlElement)
        {
            base.Load(xmlElement);
            if (!LoadAttribute(xmlElement, "location", ref _Location))
            {
                _Location = ((WeatherDisplay)Display).LocationID; 
            }
        }

        public override String Text
        {
            get
            {
                // Reads the place-level SunRise, not the per-day value that forecast-sunrise uses.
                return LcdInfo.WeatherReports.Instance[_Location].Location.SunRise;
            }
        }
    }

    public class WeatherReportLocationSunSetRegion : TextRegion
    {
        public WeatherReportLocationSunSetRegion(Display display) : base(display)
        {
        }

        public const string Tag = "location-sunset";

        protected Int32 _Location;
        public override void Load(XmlElement xmlElement)
        {
            base.Load(xmlElement);
            if (!LoadAttribute(xmlElement, "location", ref _Location))
            {
                _Location = ((WeatherDisplay)Display).LocationID;
            }
        }

        public override String Text
        {
            get
            {
                // Like sunrise, this is looked up on each read, so an updated report shows its new
                // value.
                return LcdInfo.WeatherReports.Instance[_Location].Location.SunSet;
            }
        }
    }

}
