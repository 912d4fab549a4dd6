/*
 * Base for weather icon regions: each subclass picks an icon through GetIcon, and Bitmap fetches
 * it anew on every read and returns its small, medium or large image according to the size
 * attribute.
 */
namespace WeatherRegions
{
	using System.Xml;
	using System.Drawing;
	using LayoutEngine;

	public abstract class WeatherReportIconRegion : ImageRegion
	{
		public new const string Tag = "WeatherReportIconRegion";
		WebWeather.WeatherReportIcon _Icon;
		protected int _Location;


		public WeatherReportIconRegion(Display display)
			: base(display)
		{
		}


		public override Bitmap Bitmap
		{
			get
			{
				_Icon = GetIcon();
				// Any size other than these three names yields a null Bitmap.
				switch (Imagesize)
				{
					case "small":
						return _Icon.Small;
					case "medium":
						return _Icon.Medium;
					case "large":
						return _Icon.Large;
				}
				return null;
			}
		}


		public override void Load(XmlElement xmlElement)
		{
			base.Load(xmlElement);

			// Location must be set before the width and height fallbacks below, because those read
			// Bitmap and so call GetIcon for this location.
			if (!LoadAttribute(xmlElement, "location", ref _Location))
				_Location = ((LcdInfo.WeatherDisplay)this.Display).LocationID;

			if (!LoadAttribute(xmlElement, "size", ref Imagesize))
				Imagesize = "small";

			int temp = 0;
			// An omitted width or height takes the icon image's own pixel size, so the size value
			// must be one of the three names.
			if (LoadAttribute(xmlElement, "width", ref temp))
				size.Width = temp;
			else
				size.Width = Bitmap.Width;

			if (LoadAttribute(xmlElement, "height", ref temp))
				size.Height = temp;
			else
				size.Height = Bitmap.Height;

		}

		public abstract WebWeather.WeatherReportIcon GetIcon();

		private string Imagesize = "small";
	}
}
