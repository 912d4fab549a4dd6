/*
 * Holds one screen's place key and session, and turns the loaded layout's buffer into a dithered
 * black-and-white frame that it sends to the device.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using LayoutEngine;
using LibDriverCoreClient;

namespace LcdInfo
{

    public class WeatherDisplay : Display
    {
        private String _Location;
        public String Location
        {
            get
            {
                return _Location;
            }
        }

        public Int32 LocationID
        {
            get
            {
                // Converts the string key into the integer id that the weather regions use to
                // index WeatherReports.
                return WeatherReports.Instance.FindIdForKey(_Location);
            }
        }

        public WebWeather.WeatherReport ActiveLocation
        {
            get
            {
                return WeatherReports.Instance[_Location];
            }
        }

        private DCCSession _sess;


        public WeatherDisplay(String location, DCCSession sess) : base()
        {
            _Location = location;
            _sess = sess;
            AppName = "weather";
        }

        public override void Update()
        {
          
            if (LayoutManager.Layout != null)
            {
                // Any exception from dithering or sending is dropped, so that frame is lost and
                // the caller carries on.
                try
                {
                    _sess.SendAsyncFrame(FastBitmap.BitmapDithers.Floyd(LayoutManager.Layout.Buffer, this.Size, Color.White, Color.Black, false));

                    Application.DoEvents();
                }
                catch { }
            }
       }
    }
}
