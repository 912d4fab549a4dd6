/*
 * Holds place entries, each an id paired with a description, and builds a list of them from an XML
 * string.
 */
using System;
using System.Xml;
using System.Collections.Generic;

namespace WebWeather
{
    [Serializable]
    public class WeatherLocation
    {
        private String _LocationID;
        public String LocationID
        {
            get
            {
                return _LocationID;
            }
        }

        private String _Description;
        public String Description
        {
            get
            {
                return _Description;
            }
        }

        public WeatherLocation(XmlNode node)
        {
            // A node without an id attribute makes Attributes["id"] null, and this line then
            // throws a NullReferenceException.
            _LocationID = node.Attributes["id"].Value;
            _Description = node.InnerText;
        }

        public WeatherLocation(String locationID, String description)
        {
            _LocationID = locationID;
            _Description = description;
        }

        public override String ToString()
        {
            // For example, id X with description Y prints as X, a tab, a colon, a tab and then Y.
            return String.Format("{0}\t:\t{1}", _LocationID, _Description);
        }
    }

    [Serializable]
    public class WeatherLocations : List<WeatherLocation>
    {

        public WeatherLocations()
        {
            
        }

        public WeatherLocations(String xmlData)
        {
            XmlDocument doc = new XmlDocument();
            // With no resolver, external entities and DTDs named in the data are not fetched.
            doc.XmlResolver = null;
            doc.LoadXml(xmlData);
            // //loc selects loc elements at any depth, in document order; if there are none, the
            // list stays empty.
            XmlNodeList nodes = doc.SelectNodes("//loc");
            foreach (XmlNode node in nodes)
            {
                this.Add(new WeatherLocation(node));
            }
        }
    }
}
