// STAND-IN for the XOAP weather web service that LcdInfo's weather applet asks (the service itself cannot
// be reached from here). It answers the two requests LcdInfo makes, from its own data file
// (WeatherData.xml beside the program):
//   search/search?where=NAME     the locations whose name contains NAME: <search><loc id="..">name</loc></search>
//   weather/local/ID?...         the location's report: <weather> with head and loc, cc when the request
//                                has "cc", and the first N forecast days when it has "dayf=N"
// Usage: WeatherService.exe [prefix], default http://127.0.0.1:9986/ ; LcdInfo's "WeatherUrl" setting points at it.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Xml;

namespace WeatherService
{
    static class Program
    {
        static XmlDocument data = new XmlDocument();

        static void Main(string[] args)
        {
            data.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "WeatherData.xml"));
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(args.Length > 0 ? args[0] : "http://127.0.0.1:9986/");
            listener.Start();
            Console.WriteLine("Weather service stand-in on " + string.Join(" ", listener.Prefixes));
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                string path = context.Request.Url.AbsolutePath;
                string reply;
                if (path == "/search/search")
                    reply = Search(context.Request.QueryString["where"] ?? string.Empty);
                else if (path.StartsWith("/weather/local/"))
                    reply = Report(path.Substring("/weather/local/".Length), context.Request.QueryString["cc"] != null, context.Request.QueryString["dayf"]);
                else
                    reply = Error("Unknown request.");
                Console.WriteLine(context.Request.Url.PathAndQuery);
                byte[] bytes = Encoding.UTF8.GetBytes(reply);
                context.Response.ContentType = "text/xml";
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        static string Search(string name)
        {
            StringBuilder result = new StringBuilder("<?xml version='1.0' encoding='UTF-8'?><search ver='2.0'>");
            foreach (XmlElement loc in data.SelectNodes("/weatherservice/location/loc"))
            {
                string displayName = loc.SelectSingleNode("dnam").InnerText;
                if (name.Length > 0 && displayName.IndexOf(name, StringComparison.OrdinalIgnoreCase) >= 0)
                    result.AppendFormat("<loc id='{0}' type='1'>{1}</loc>", loc.GetAttribute("id"), SecurityElement(displayName));
            }
            return result.Append("</search>").ToString();
        }

        static string Report(string id, bool currentConditions, string forecastDays)
        {
            XmlElement location = null;
            foreach (XmlElement candidate in data.SelectNodes("/weatherservice/location"))
                if (((XmlElement)candidate.SelectSingleNode("loc")).GetAttribute("id") == id)
                    location = candidate;
            if (location == null)
                return Error("Invalid location provided.");

            XmlDocument report = new XmlDocument();
            XmlElement weather = report.CreateElement("weather");
            weather.SetAttribute("ver", "2.0");
            report.AppendChild(weather);
            weather.AppendChild(report.ImportNode(data.SelectSingleNode("/weatherservice/head"), true));
            weather.AppendChild(report.ImportNode(location.SelectSingleNode("loc"), true));
            if (currentConditions)
                weather.AppendChild(report.ImportNode(location.SelectSingleNode("cc"), true));
            int days;
            if (int.TryParse(forecastDays, out days))
            {
                XmlNode dayf = weather.AppendChild(report.ImportNode(location.SelectSingleNode("dayf"), true));
                foreach (XmlElement day in dayf.SelectNodes("day"))
                    if (int.Parse(day.GetAttribute("d")) >= days)
                        dayf.RemoveChild(day);
            }
            return "<?xml version='1.0' encoding='UTF-8'?>" + report.OuterXml;
        }

        static string Error(string text)
        {
            return "<?xml version='1.0' encoding='UTF-8'?><error><err type='1'>" + text + "</err></error>";
        }

        static string SecurityElement(string text)
        {
            return System.Security.SecurityElement.Escape(text);
        }
    }
}
