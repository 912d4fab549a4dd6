/*
 * Parses a settings document into name/value string pairs and keeps the parsed XML for ToString.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace DriverCore
{
    class XmlSettingsDictionary : Dictionary<string, string>
    {
        XmlDocument dom;

        /// <summary>
        /// Returns the XML as it was loaded; later edits to the dictionary do not show up in it.
        /// </summary>
        public override string ToString()
        {
            if (dom != null)
                return dom.OuterXml;
            else
                return String.Empty;
        }

        public XmlSettingsDictionary()
        {
        }

        /// <summary>
        /// Reads Item elements directly under an XmlSettings root. An Item without Name is skipped,
        /// one without Value maps to an empty string, and a repeated Name throws from Add.
        /// </summary>
        public XmlSettingsDictionary(string settings)
        {
            dom = new XmlDocument();
            dom.XmlResolver = null;
            dom.LoadXml(settings);
            XmlNodeList nl = dom.SelectNodes("XmlSettings/Item");
            foreach (XmlNode itemNode in nl)
            {
                XmlAttribute name = itemNode.Attributes["Name"];
                XmlAttribute value = itemNode.Attributes["Value"];
                if (name != null)
                {
                    if (value != null)
                        Add(name.Value, value.Value);
                    else
                        Add(name.Value, "");
                }
            }
        }
    }
}
