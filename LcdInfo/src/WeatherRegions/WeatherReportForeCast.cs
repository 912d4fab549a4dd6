/*
 * Defines the forecast regions a weather layout can place; each one shows a single field of one
 * forecast day for one place, as text or as an icon. Load first lets the base region read its
 * common attributes. It then takes the day index and the place id from the element, and falls back
 * to the display's place when the element has no location attribute. Text and Bitmap look the data
 * up in WeatherReports on every read, so fresh reports show without a reload; only an icon's size
 * is fixed at load.
 */
using System;
using System.Xml;

using LayoutEngine;
using LcdInfo;

namespace WeatherRegions
{
    /// <summary>
    /// Shows the night text of the chosen day and keeps no copy of it.
    /// </summary>
    public class WeatherReportForeCastNightText : TextRegion
    {
        public const string Tag = @"forecast-night-text";
        private Int32 day;
        protected Int32 _Location;
        public WeatherReportForeCastNightText(Display display) : base(display)
        {

        }


        public override string Text
        {
            get
            {
                // Indexes first by the integer place id, then by day. For example, day 2 reads
                // Days[2], the third entry.
                return LcdInfo.WeatherReports.Instance[_Location].ForeCast.Days[day].NightText;
            }
        }

        public override void Load(XmlElement xmlElement)
        {
            base.Load(xmlElement);
            // Unlike location, day has no fallback here; the field starts at 0.
            LoadAttribute(xmlElement, "day", ref day);
            // An explicit location attribute pins the region to that place id, even on a screen
            // made for another place. Without it, the region follows its screen.
            if (!LoadAttribute(xmlElement, "location", ref _Location))
            {
                // This cast requires the region's Display to be a WeatherDisplay.
                _Location = ((WeatherDisplay)Display).LocationID;
            }

        }
    }

    public class WeatherReportForeCastNightWindDirectionDegrees : TextRegion
    {
        public const string Tag = @"forecast-night-wind-direction-degrees";
        private Int32 day;
        protected Int32 _Location;

        public WeatherReportForeCastNightWindDirectionDegrees(Display display)
            : base(display)
        {

        }


        public override string Text
        {
            get
            {
                // Returns the value as the report stores it; no unit or formatting is added here.
                return LcdInfo.WeatherReports.Instance[_Location].ForeCast.Days[day].NightWindDirectionDegrees;
            }
        }

        public override void Load(XmlElement xmlElement)
        {
            base.Load(xmlElement);
            LoadAttribute(xmlElement, "day", ref day);
            if (!LoadAttribute(xmlElement, "location", ref _Location))
            {
                _Location = ((WeatherDisplay)Display).LocationID;
            }

        }
    }

    public class WeatherReportForeCastNightWindDirectionText : TextRegion
    {
        public const string Tag = @"forecast-night-wind-direction-text";
        private Int32 day;
        protected Int32 _Location;
        public WeatherReportForeCastNightWindDirectionText(Display display)
            : base(display)
        {

        }

        /// <summary>
        /// Gives the direction as text, alongside the degrees read by
        /// forecast-night-wind-direction-degrees.
        /// </summary>
        public override string Text
        {
            get
            {
                return LcdInfo.WeatherReports.Instance[_Location].ForeCast.Days[day].NightWindDirectionText;
            }
        }

        public override void Load(XmlElement xmlElement)
        {
            base.Load(xmlElement);
            LoadAttribute(xmlElement, "day", ref day);
            if (!LoadAttribute(xmlElement, "location", ref _Location))
            {
                _Location = ((WeatherDisplay)Display).LocationID;
            }

        }
    }

    public class WeatherReportForeCastNightWindSpeed : TextRegion
    {
        public const string Tag = @"forecast-night-wind-speed";
        private Int32 day;
        protected Int32 _Location;
        public WeatherReportForeCastNightWindSpeed(Display display)
            : base(display)
        {

        }


        public override string Text
        {
            get
            {
                return LcdInfo.WeatherReports.Instance[_Location].ForeCast.Days[day].NightWindSpeed;
            }
        }

        public override void Load(XmlElement xmlElement)
        {
            base.Load(xmlElement);
            LoadAttribute(xmlElement, "day", ref day);
            if (!LoadAttribute(xmlElement, "location", ref _Location))
            {
                _Location = ((WeatherDisplay)Display).LocationID;
            }

        }
    }

    public class WeatherReportForeCastNightWindSpeedGust : TextRegion
    {
        public const string Tag = @"forecast-night-wind-speed-gust";
        private Int32 day;
        protected Int32 _Location;
        public WeatherReportForeCastNightWindSpeedGust(Display display)
            : base(display)
        {

        }


        /// <summary>
        /// Gust speed has its own field, so a template can show it separately from NightWindSpeed.
        /// </summary>
        public override string Text
        {
            get
            {
                return LcdInfo.WeatherReports.Instance[_Location].ForeCast.Days[day].NightWindSpeedGust;
            }
        }
        public override void Load(XmlElement xmlElement)
        {
            base.Load(xmlElement);
            LoadAttribute(xmlElement, "day", ref day);
            if (!LoadAttribute(xmlElement, "location", ref _Location))
            {
                _Location = ((WeatherDisplay)Display).LocationID;
            }

        }
    }

    public class WeatherReportForeCastSunRise : TextRegion
    {
        public const string Tag = @"forecast-sunrise";
        private Int32 day;
        protected Int32 _Location;
        public WeatherReportForeCastSunRise(Display display)
            : base(display)
        {

        }


        public override string Text
        {
            get
            {
                // Reads the day entry's SunRise, not the place's Location.SunRise that
                // location-sunrise uses.
                return LcdInfo.WeatherReports.Instance[_Location].ForeCast.Days[day].SunRise;
            }
        }

        public override void Load(XmlElement xmlElement)
        {
            base.Load(xmlElement);
            LoadAttribute(xmlElement, "day", ref day);
            if (!LoadAttribute(xmlElement, "location", ref _Location))
            {
                _Location = ((WeatherDisplay)Display).LocationID;
            }

        }
    }

    public class WeatherReportForeCastSunSet : TextRegion
    {
        public const string Tag = @"forecast-sunset";
        private Int32 day;
        protected Int32 _Location;
        public WeatherReportForeCastSunSet(Display display)
            : base(display)
        {

        }


        public override string Text
        {
            get
            {
                // Reads the day entry's SunSet, the counterpart of forecast-sunrise.
                return LcdInfo.WeatherReports.Instance[_Location].ForeCast.Days[day].SunSet;
            }
        }

        public override void Load(XmlElement xmlElement)
        {
            base.Load(xmlElement);
            LoadAttribute(xmlElement, "day", ref day);
            if (!LoadAttribute(xmlElement, "location", ref _Location))
            {
                _Location = ((WeatherDisplay)Display).LocationID;
            }

        }
    }

    public class WeatherReportForeCastIcon : ImageRegion
    {
        /// <summary>
        /// The tag is forecast-day-icon while the class name leaves out Day; templates must use the
        /// tag string.
        /// </summary>
        public const string Tag = @"forecast-day-icon";
        private Int32 day;
        protected Int32 _Location;
        /// <summary>
        /// Starts as small and is set again in Load. Only small, medium and large match a case in
        /// Bitmap.
        /// </summary>
        private String Imagesize = "small";

        public WeatherReportForeCastIcon(Display display)
            : base(display)
        {
        }

        public override System.Drawing.Bitmap Bitmap
        {
            get
            {
                // Matching is exact and case-sensitive, so a template size of Medium or big falls
                // through to the null return.
                switch (Imagesize)
                {
                    case "small":
                        return LcdInfo.WeatherReports.Instance[_Location].ForeCast.Days[day].DayIcon.Small;
                    case "medium":
                        return LcdInfo.WeatherReports.Instance[_Location].ForeCast.Days[day].DayIcon.Medium;
                    case "large":
                        return LcdInfo.WeatherReports.Instance[_Location].ForeCast.Days[day].DayIcon.Large;
                }
                return null;
            }
        }

        public override void Load(XmlElement xmlElement)
        {
            base.Load(xmlElement);

            if (!LoadAttribute(xmlElement, "size", ref Imagesize))
            {
                Imagesize = "small";
            }
            // day and _Location are set before the size, so the bitmap measured is the one drawn.
            LoadAttribute(xmlElement, "day", ref day);
            if (!LoadAttribute(xmlElement, "location", ref _Location))
            {
                _Location = ((WeatherDisplay)Display).LocationID;
            }
            // Note: By default the with and height will take on the value of the image
            Int32 tmp = 0;
            // Each axis is settled on its own. For example, a width of 20 with no height yields a
            // width of 20 and the bitmap's own height.
            if (LoadAttribute(xmlElement, "width", ref tmp))
            {
                size.Width = tmp;
            }
            else
            {
                // With no width given, the bitmap's own width is used. An unknown size makes
                // Bitmap null and this line throws.
                size.Width = Bitmap.Width;
            }
            if (LoadAttribute(xmlElement, "height", ref tmp))
            {
                size.Height = tmp;
            }
            else
            {
                // Size is measured once, from the bitmap present when Load runs, and is not set
                // again afterwards.
                size.Height = Bitmap.Height;
            }


        }
    }

    /// <summary>
    /// Works like the day icon, but reads the chosen day's NightIcon.
    /// </summary>
    public class WeatherReportForeCastNightIcon : ImageRegion
    {
        public const string Tag = @"forecast-night-icon";
        private Int32 day;
        protected Int32 _Location;
        private String Imagesize = "small";

        public WeatherReportForeCastNightIcon(Display display)
            : base(display)
        {

        }

        public override System.Drawing.Bitmap Bitmap
        {
            get
            {
                switch (Imagesize)
                {
                    case "small":
                        // Each case reads the report afresh, so the icon follows the latest data
                        // for the same day and place.
                        return LcdInfo.WeatherReports.Instance[_Location].ForeCast.Days[day].NightIcon.Small;
                    case "medium":
                        return LcdInfo.WeatherReports.Instance[_Location].ForeCast.Days[day].NightIcon.Medium;
                    case "large":
                        return LcdInfo.WeatherReports.Instance[_Location].ForeCast.Days[day].NightIcon.Large;
                }
                return null;
            }
        }

        public override void Load(XmlElement xmlElement)
        {
            base.Load(xmlElement);

            if (!LoadAttribute(xmlElement, "size", ref Imagesize))
            {
                Imagesize = "small";
            }
            LoadAttribute(xmlElement, "day", ref day);
            if (!LoadAttribute(xmlElement, "location", ref _Location))
            {
                _Location = ((WeatherDisplay)Display).LocationID;
            }
            // Note: By default the with and height will take on the value of the image
            Int32 tmp = 0;
            // For example, size medium with a height of 16 and no width takes its width from the
            // medium night bitmap and uses 16 as its height.
            if (LoadAttribute(xmlElement, "width", ref tmp))
            {
                size.Width = tmp;
            }
            else
            {
                // Sizing reads the night bitmap of the region's own day and location.
                size.Width = Bitmap.Width;
            }
            if (LoadAttribute(xmlElement, "height", ref tmp))
            {
                size.Height = tmp;
            }
            else
            {
                size.Height = Bitmap.Height;
            }


        }
    }
}
