/*
 * Keeps a weather report both as an XML document and as typed objects built from its head, loc, cc
 * and dayf sections, and refreshes each section on its own timer. The WeatherReport constructor
 * parses the XML and hands each section node to the matching class. It then restores the
 * last-fetch times and calls Update. Update asks Weather.GetReport for the sections whose time is
 * up, passes each returned section to that object's Update method, replaces the same element in
 * the held document, and writes the document with its times to a per-location cache file. The
 * section classes keep element texts as strings, and the icon class turns an icon ID into images
 * loaded from resource folders.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.IO;
using System.Drawing;
using LayoutEngine;
using System.Globalization;

namespace WebWeather
{
  /// <summary>
  /// The XmlDocument and the parsed section objects are kept in step: each section change in Update
  /// is applied to both the object and the document, so the file written by SaveCache matches what
  /// the properties return.
  /// </summary>
  public class WeatherReport
  {
    /// <summary>
    /// Static logger shared by all reports; Update writes the section ages and the resulting due
    /// flags at Info level.
    /// </summary>
    private static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(WeatherReport));
    /// <summary>
    /// The report's full XML, kept after construction so that refreshed sections can replace their
    /// elements and the LastUpdate times can be written back before saving.
    /// </summary>
    private XmlDocument doc = new XmlDocument();
    private WeatherReportHeader _Header;
    private WeatherReportLocation _Location;
    private WeatherReportCurrentConditions _CurrentConditions;
    private WeatherReportForeCast _ForeCast;

    /// <summary>
    /// Local times of the last successful fetch of each section. They are read from
    /// weather/LastUpdate on construction and compared against DateTime.Now in Update. The head
    /// section has no time of its own and is refreshed only when some other section is requested.
    /// </summary>
    private DateTime _LastUpdateLoc;
    private DateTime _LastUpdateCC;
    private DateTime _LastUpdateForeCast;




    /// <summary>
    /// Shared placeholder report whose sections hold N/A texts and whose location ID is empty. The
    /// empty ID makes its Update return at once, so building it neither calls Weather.GetReport nor
    /// writes a cache file.
    /// </summary>
    public static WeatherReport Empty
    {
      get
      {
        return _Empty;
      }
    }

    public WeatherReportForeCast ForeCast
    {
      get
      {
        return _ForeCast;
      }
    }
    public WeatherReportLocation Location
    {
      get
      {
        return _Location;
      }
    }

    public WeatherReportHeader Header
    {
      get
      {
        return _Header;
      }
    }

    public WeatherReportCurrentConditions CurrentConditions
    {
      get
      {
        return _CurrentConditions;
      }
    }



    /// <summary>
    /// Writes the three fetch times into weather/LastUpdate, creating that element and its Loc, CC
    /// and ForeCast children on first use, then saves the whole document as
    /// ResourceDir\Weather\Cache\&lt;location ID&gt;.xml. Existing child elements are reused rather
    /// than added again, so repeated calls keep one element per time. The constructor reads the
    /// same three paths back.
    /// </summary>
    private void SaveCache()
    {
      // The same fixed culture is used here and in the constructor, so the written date text
      // parses back with the same format whatever the machine's current culture is. Formatting
      // with the default pattern keeps whole seconds only.
      CultureInfo provider = new CultureInfo("nl-NL");
      XmlNode node_LastUpdate = doc.SelectSingleNode("weather/LastUpdate");
      if (node_LastUpdate == null)
      {
        node_LastUpdate = doc.CreateNode(XmlNodeType.Element, "LastUpdate", "");
        doc.SelectSingleNode("weather").AppendChild(node_LastUpdate);
      }


      XmlNode node_Loc = node_LastUpdate.SelectSingleNode("Loc");
      if (node_Loc == null)
      {
        node_Loc = doc.CreateNode(XmlNodeType.Element, "Loc", "");
        node_LastUpdate.AppendChild(node_Loc);
      }
      node_Loc.InnerText = _LastUpdateLoc.ToString(provider);


      XmlNode node_Cc = node_LastUpdate.SelectSingleNode("CC");
      if (node_Cc == null)
      {
        node_Cc = doc.CreateNode(XmlNodeType.Element, "CC", "");
        node_LastUpdate.AppendChild(node_Cc);
      }
      node_Cc.InnerText = _LastUpdateCC.ToString(provider);

      XmlNode node_ForeCast = node_LastUpdate.SelectSingleNode("ForeCast");
      if (node_ForeCast == null)
      {
        node_ForeCast = doc.CreateNode(XmlNodeType.Element, "ForeCast", "");
        node_LastUpdate.AppendChild(node_ForeCast);
      }
      node_ForeCast.InnerText = _LastUpdateForeCast.ToString(provider);

      // With an empty location ID the save is skipped and the new times stay in memory only.
      if (Location.ID != "")
      {
        doc.Save(LayoutManager.ResourceDir + "\\Weather\\Cache\\" + Location.ID + ".xml");
      }
    }

    /// <summary>
    /// Fetches only the sections whose age has reached its interval (location 15 minutes, current
    /// conditions 30, forecast 120) and merges whatever the response contains. Example: with all
    /// three sections 20 minutes old, only mustLoc is true, so GetReport gets (id, true, false,
    /// false, true) and only loc, plus head if returned, is replaced. A section's time moves to now
    /// only when its element is in the response, so a requested but absent section stays due and is
    /// asked for again on the next call.
    /// </summary>
    public void Update()
    {
      // A report without a location ID, such as Empty, is never refreshed or saved.
      if (_Location.ID == "")
      {
        return;
      }

      bool mustLoc = false;
      bool mustCC = false;
      bool mustForeCast = false;



      int DeltaMinutesLoc;
      int DeltaMinutesForeCast;
      int DeltaMinutesCC;
      // The int cast truncates, so 14.9 minutes counts as 14 and the location is not yet due; a
      // stored time in the future gives a negative age, which is never due.
      DeltaMinutesLoc = (int)(DateTime.Now.Subtract(_LastUpdateLoc).TotalMinutes);

      DeltaMinutesForeCast = (int)(DateTime.Now.Subtract(_LastUpdateForeCast).TotalMinutes);

      DeltaMinutesCC = (int)(DateTime.Now.Subtract(_LastUpdateCC).TotalMinutes);


      log.Info("Minutes since Last LOC : " + DeltaMinutesLoc);
      log.Info("Minutes since Last Forecast : " + DeltaMinutesForeCast);
      log.Info("Minutes since Last CC : " + DeltaMinutesCC);

      mustLoc = DeltaMinutesLoc >= 15; //update every 15 min
      mustCC = DeltaMinutesCC >= 30; //update every 30 min
      mustForeCast = DeltaMinutesForeCast >= 120; //update every 2 hour (120 min)

      log.Info("mustloc : " + mustLoc);
      log.Info("mustcc : " + mustCC);
      log.Info("mustforecast : " + mustForeCast);



      // When no section is due no request is made, but SaveCache still runs below.
      if (mustCC || mustLoc || mustForeCast)
      {
        XmlDocument newdoc = new XmlDocument();
        // The response is parsed into a separate document first, so if LoadXml throws on text that
        // is not well-formed XML, nothing in this report has been changed yet. Any section the
        // response lacks is left as it was in both the objects and the held document.
        newdoc.LoadXml(Weather.GetReport(_Location.ID, mustLoc, mustCC, mustForeCast, true));

        // Each block below follows the same order: update the typed object from the new node,
        // remove the old element from the held document, then append an imported copy. The held
        // document is expected to contain the old element, as any document accepted by the
        // constructor does, since the section constructors read the same paths.
        XmlNode node_head = newdoc.SelectSingleNode("weather/head");
        if (node_head != null)
        {
          _Header.Update(node_head);
          XmlNode oh = doc.SelectSingleNode("weather/head");
          doc.SelectSingleNode("weather").RemoveChild(oh);
          // ImportNode is needed because node_head belongs to newdoc, and XmlNode.AppendChild
          // rejects a node created by a different document. The copy goes to the end of weather,
          // so element order changes, which does not affect the path-based lookups used here.
          doc.SelectSingleNode("weather").AppendChild(doc.ImportNode(node_head, true));
        }

        XmlNode node_loc = newdoc.SelectSingleNode("weather/loc");
        if (node_loc != null)
        {
          _Location.Update(node_loc);

          XmlNode ol = doc.SelectSingleNode("weather/loc");
          doc.SelectSingleNode("weather").RemoveChild(ol);
          doc.SelectSingleNode("weather").AppendChild(doc.ImportNode(node_loc, true));
          // Set only after the new loc has been applied, so the interval counts from the last
          // fetch that actually returned a location.
          _LastUpdateLoc = DateTime.Now;
        }

        XmlNode node_cc = newdoc.SelectSingleNode("weather/cc");
        if (node_cc != null)
        {
          _CurrentConditions.Update(node_cc);
          XmlNode occ = doc.SelectSingleNode("weather/cc");
          doc.SelectSingleNode("weather").RemoveChild(occ);
          doc.SelectSingleNode("weather").AppendChild(doc.ImportNode(node_cc, true));
          _LastUpdateCC = DateTime.Now;
        }

        XmlNode node_dayf = newdoc.SelectSingleNode("weather/dayf");
        if (node_dayf != null)
        {
          // _ForeCast.Update reuses its day objects by position rather than rebuilding the list;
          // see WeatherReportForeCastDays.Update.
          _ForeCast.Update(node_dayf);
          XmlNode odayf = doc.SelectSingleNode("weather/dayf");
          doc.SelectSingleNode("weather").RemoveChild(odayf);
          doc.SelectSingleNode("weather").AppendChild(doc.ImportNode(node_dayf, true));
          _LastUpdateForeCast = DateTime.Now;
        }
      }
      // Saving here also stores the LastUpdate times, which the constructor reads back when it is
      // given the cached file's contents.
      SaveCache();


    }


    /// <summary>
    /// Parses xmlData and builds the four section objects from weather/head, weather/loc,
    /// weather/cc and weather/dayf. Each of these must be present, because the section constructors
    /// read child elements straight away. A missing LastUpdate time is taken as now, so data
    /// without saved times counts as freshly fetched: the Update at the end finds every age near
    /// zero and makes no request, though it still saves the cache when the ID is non-empty. Data
    /// saved by SaveCache carries its times, so a location time 15 or more minutes old triggers a
    /// request during construction.
    /// </summary>
    public WeatherReport(string xmlData)
    {
      // Must match the culture SaveCache writes with; DateTime.Parse throws FormatException on
      // text it cannot read in this culture.
      CultureInfo provider = new CultureInfo("nl-NL");
      doc.LoadXml(xmlData);

      _Header = new WeatherReportHeader(doc.SelectSingleNode("weather/head"));
      _Location = new WeatherReportLocation(doc.SelectSingleNode("weather/loc"));
      _CurrentConditions = new WeatherReportCurrentConditions(doc.SelectSingleNode("weather/cc"));
      _ForeCast = new WeatherReportForeCast(doc.SelectSingleNode("weather/dayf"));


      XmlNode node_last_loc = doc.SelectSingleNode("weather/LastUpdate/Loc");
      if (node_last_loc != null)
      {
        _LastUpdateLoc = DateTime.Parse(node_last_loc.InnerText, provider);
      }
      else
      {
        // Defaulting to now, rather than leaving DateTime.MinValue, keeps the age small so the
        // section is not requested immediately.
        _LastUpdateLoc = DateTime.Now; 
      }

      XmlNode node_last_cc = doc.SelectSingleNode("weather/LastUpdate/CC");
      if (node_last_cc != null)
      {
        _LastUpdateCC = DateTime.Parse(node_last_cc.InnerText, provider);
      }
      else
      {
        _LastUpdateCC = DateTime.Now;
      }

      XmlNode node_last_foreCast = doc.SelectSingleNode("weather/LastUpdate/ForeCast");
      if (node_last_foreCast != null)
      {
        _LastUpdateForeCast = DateTime.Parse(node_last_foreCast.InnerText, provider);
      }
      else
      {
        _LastUpdateForeCast = DateTime.Now;
      }


      // Runs the refresh check as the last constructor step, after every field is set, so
      // construction can call Weather.GetReport and write the cache file before it returns.
      Update();
    }

    /// <summary>
    /// Built during static initialization. The dayf part lists days 0 to 7, so the Empty forecast
    /// holds eight day objects, and its forecast icons use ID 0.
    /// </summary>
    private static WeatherReport _Empty =
      new WeatherReport(@"<?xml version='1.0' encoding='ISO-8859-1'?>
            <weather ver='2.0'>
              <head>
                <locale>en_US</locale>
                <form>MEDIUM</form>
                <ut>C</ut>
                <ud>km</ud>
                <us>km/h</us>
                <up>mb</up>
                <ur>mm</ur>
              </head>
              <loc id=''>
                <dnam>N/A</dnam>
                <tm>N/A</tm>
                <lat>N/A</lat>
                <lon>N/A</lon>
                <sunr>N/A</sunr>
                <suns>N/A</suns>
                <zone>N/A</zone>
              </loc>
              <cc>
                <lsup>N/A</lsup>
                <obst>N/A</obst>
                <tmp>N/A</tmp>
                <flik>N/A</flik>
                <t>N/A</t>
                <icon>N/A</icon>
                <bar>
                  <r>N/A</r>
                  <d>N/A</d>
                </bar>
                <wind>
                  <s>N/A</s>
                  <gust>N/A</gust>
                  <d>N/A</d>
                  <t>N/A</t>
                </wind>
                <hmid>N/A</hmid>
                <vis>N/A</vis>
                <uv>
                  <i>N/A</i>
                  <t>N/A</t>
                </uv>
                <dewp>N/A</dewp>
                <moon>
                  <icon>N/A</icon>
                  <t>N/A</t>
                </moon>
              </cc>
              <dayf>
                <lsup>N/A</lsup>
                <day d='0' t='N/A' dt='N/A'>
                  <hi>N/A</hi>
                  <low>N/A</low>
                  <sunr>N/A</sunr>
                  <suns>N/A</suns>
                  <part p='d'>
                    <icon>0</icon>
                    <t>N/A</t>
                    <wind>
                      <s>N/A</s>
                      <gust>N/A</gust>
                      <d>N/A</d>
                      <t>N/A</t>
                    </wind>
                    <bt>N/A</bt>
                    <ppcp>N/A</ppcp>
                    <hmid>N/A</hmid>
                  </part>
                  <part p='n'>
                    <icon>0</icon>
                    <t>N/A</t>
                    <wind>
                      <s>N/A</s>
                      <gust>N/A</gust>
                      <d>N/A</d>
                      <t>N/A</t>
                    </wind>
                    <bt>N/A</bt>
                    <ppcp>N/A</ppcp>
                    <hmid>N/A</hmid>
                  </part>
                </day>
                <day d='1' t='N/A' dt='N/A'>
                  <hi>N/A</hi>
                  <low>N/A</low>
                  <sunr>N/A</sunr>
                  <suns>N/A</suns>
                  <part p='d'>
                    <icon>0</icon>
                    <t>N/A</t>
                    <wind>
                      <s>N/A</s>
                      <gust>N/A</gust>
                      <d>N/A</d>
                      <t>N/A</t>
                    </wind>
                    <bt>N/A</bt>
                    <ppcp>N/A</ppcp>
                    <hmid>N/A</hmid>
                  </part>
                  <part p='n'>
                    <icon>0</icon>
                    <t>N/A</t>
                    <wind>
                      <s>N/A</s>
                      <gust>N/A</gust>
                      <d>N/A</d>
                      <t>N/A</t>
                    </wind>
                    <bt>N/A</bt>
                    <ppcp>N/A</ppcp>
                    <hmid>N/A</hmid>
                  </part>
                </day>
                <day d='2' t='N/A' dt='N/A'>
                  <hi>N/A</hi>
                  <low>N/A</low>
                  <sunr>N/A</sunr>
                  <suns>N/A</suns>
                  <part p='d'>
                    <icon>0</icon>
                    <t>N/A</t>
                    <wind>
                      <s>N/A</s>
                      <gust>N/A</gust>
                      <d>N/A</d>
                      <t>N/A</t>
                    </wind>
                    <bt>N/A</bt>
                    <ppcp>N/A</ppcp>
                    <hmid>N/A</hmid>
                  </part>
                  <part p='n'>
                    <icon>0</icon>
                    <t>N/A</t>
                    <wind>
                      <s>N/A</s>
                      <gust>N/A</gust>
                      <d>N/A</d>
                      <t>N/A</t>
                    </wind>
                    <bt>N/A</bt>
                    <ppcp>N/A</ppcp>
                    <hmid>N/A</hmid>
                  </part>
                </day>
                <day d='3' t='N/A' dt='N/A'>
                  <hi>N/A</hi>
                  <low>N/A</low>
                  <sunr>N/A</sunr>
                  <suns>N/A</suns>
                  <part p='d'>
                    <icon>0</icon>
                    <t>N/A</t>
                    <wind>
                      <s>N/A</s>
                      <gust>N/A</gust>
                      <d>N/A</d>
                      <t>N/A</t>
                    </wind>
                    <bt>N/A</bt>
                    <ppcp>N/A</ppcp>
                    <hmid>N/A</hmid>
                  </part>
                  <part p='n'>
                    <icon>0</icon>
                    <t>N/A</t>
                    <wind>
                      <s>N/A</s>
                      <gust>N/A</gust>
                      <d>N/A</d>
                      <t>N/A</t>
                    </wind>
                    <bt>N/A</bt>
                    <ppcp>N/A</ppcp>
                    <hmid>N/A</hmid>
                  </part>
                </day>
                <day d='4' t='N/A' dt='N/A'>
                  <hi>N/A</hi>
                  <low>N/A</low>
                  <sunr>N/A</sunr>
                  <suns>N/A</suns>
                  <part p='d'>
                    <icon>0</icon>
                    <t>N/A</t>
                    <wind>
                      <s>N/A</s>
                      <gust>N/A</gust>
                      <d>N/A</d>
                      <t>N/A</t>
                    </wind>
                    <bt>N/A</bt>
                    <ppcp>N/A</ppcp>
                    <hmid>N/A</hmid>
                  </part>
                  <part p='n'>
                    <icon>0</icon>
                    <t>N/A</t>
                    <wind>
                      <s>N/A</s>
                      <gust>N/A</gust>
                      <d>N/A</d>
                      <t>N/A</t>
                    </wind>
                    <bt>N/A</bt>
                    <ppcp>N/A</ppcp>
                    <hmid>N/A</hmid>
                  </part>
                </day>
                <day d='5' t='N/A' dt='N/A'>
                  <hi>N/A</hi>
                  <low>N/A</low>
                  <sunr>N/A</sunr>
                  <suns>N/A</suns>
                  <part p='d'>
                    <icon>0</icon>
                    <t>N/A</t>
                    <wind>
                      <s>N/A</s>
                      <gust>N/A</gust>
                      <d>N/A</d>
                      <t>N/A</t>
                    </wind>
                    <bt>N/A</bt>
                    <ppcp>N/A</ppcp>
                    <hmid>N/A</hmid>
                  </part>
                  <part p='n'>
                    <icon>0</icon>
                    <t>N/A</t>
                    <wind>
                      <s>N/A</s>
                      <gust>N/A</gust>
                      <d>N/A</d>
                      <t>N/A</t>
                    </wind>
                    <bt>N/A</bt>
                    <ppcp>N/A</ppcp>
                    <hmid>N/A</hmid>
                  </part>
                </day>
                <day d='6' t='N/A' dt='N/A'>
                  <hi>N/A</hi>
                  <low>N/A</low>
                  <sunr>N/A</sunr>
                  <suns>N/A</suns>
                  <part p='d'>
                    <icon>0</icon>
                    <t>N/A</t>
                    <wind>
                      <s>N/A</s>
                      <gust>N/A</gust>
                      <d>N/A</d>
                      <t>N/A</t>
                    </wind>
                    <bt>N/A</bt>
                    <ppcp>N/A</ppcp>
                    <hmid>N/A</hmid>
                  </part>
                  <part p='n'>
                    <icon>0</icon>
                    <t>N/A</t>
                    <wind>
                      <s>N/A</s>
                      <gust>N/A</gust>
                      <d>N/A</d>
                      <t>N/A</t>
                    </wind>
                    <bt>N/A</bt>
                    <ppcp>N/A</ppcp>
                    <hmid>N/A</hmid>
                  </part>
                </day>
                <day d='7' t='N/A' dt='N/A'>
                  <hi>N/A</hi>
                  <low>N/A</low>
                  <sunr>N/A</sunr>
                  <suns>N/A</suns>
                  <part p='d'>
                    <icon>0</icon>
                    <t>N/A</t>
                    <wind>
                      <s>N/A</s>
                      <gust>N/A</gust>
                      <d>N/A</d>
                      <t>N/A</t>
                    </wind>
                    <bt>N/A</bt>
                    <ppcp>N/A</ppcp>
                    <hmid>N/A</hmid>
                  </part>
                  <part p='n'>
                    <icon>0</icon>
                    <t>N/A</t>
                    <wind>
                      <s>N/A</s>
                      <gust>N/A</gust>
                      <d>N/A</d>
                      <t>N/A</t>
                    </wind>
                    <bt>N/A</bt>
                    <ppcp>N/A</ppcp>
                    <hmid>N/A</hmid>
                  </part>
                </day>
              </dayf>
            </weather>");
  }
  /// <summary>
  /// Current conditions from the cc element, stored as the raw element texts without parsing, so a
  /// value such as the temperature stays a string like N/A in the Empty report.
  /// </summary>
  [Serializable]
  public class WeatherReportCurrentConditions
  {
    private string _LastUpdate;

    private string _ObservationStation;

    private string _Temperature;

    private string _TemperatureFeelsLike;

    private string _TextDescription;

    private WeatherReportIcon _Icon;

    private string _PressureValue;

    private string _PressureText;

    private string _WindDirectionDegrees;

    private string _WindDirectionText;

    private string _WindSpeed;

    private string _WindSpeedGust;

    private string _Humidity;

    private string _Visibility;

    private string _UVIndex;

    private string _UVText;

    private string _DewPoint;

    private WeatherReportIcon _MoonIcon;

    private string _MoonText;



    public string LastUpdate
    {
      get
      {
        return _LastUpdate;
      }
    }
    public string ObservationStation
    {
      get
      {
        return _ObservationStation;
      }
    }

    public string Temperature
    {
      get
      {
        return _Temperature;
      }
    }
    public string TemperatureFeelsLike
    {
      get
      {
        return _TemperatureFeelsLike;
      }
    }
    public string TextDescription
    {
      get
      {
        return _TextDescription;
      }
    }


    public WeatherReportIcon Icon
    {
      get
      {
        return _Icon;
      }
    }



    public string PressureValue
    {
      get
      {
        return _PressureValue;
      }
    }
    public string PressureText
    {
      get
      {
        return _PressureText;
      }
    }


    public string WindDirectionDegrees
    {
      get
      {
        return _WindDirectionDegrees;
      }
    }
    public string WindDirectionText
    {
      get
      {
        return _WindDirectionText;
      }
    }
    public string WindSpeed
    {
      get
      {
        return _WindSpeed;
      }
    }
    public string WindSpeedGust
    {
      get
      {
        return _WindSpeedGust;
      }
    }



    public string Humidity
    {
      get
      {
        return _Humidity;
      }
    }
    public string Visibility
    {
      get
      {
        return _Visibility;
      }
    }




    public string UVIndex
    {
      get
      {
        return _UVIndex;
      }
    }
    public string UVText
    {
      get
      {
        return _UVText;
      }
    }

    public string DewPoint
    {
      get
      {
        return _DewPoint;
      }
    }

    public WeatherReportIcon MoonIcon
    {
      get
      {
        return _MoonIcon;
      }
    }

    public string MoonText
    {
      get
      {
        return _MoonText;
      }
    }

    /// <summary>
    /// Reads every field from the cc node's children by relative path. Each listed child is
    /// required: a missing one makes SelectSingleNode return null, and the InnerText access throws
    /// NullReferenceException. Fields assigned before the failing element keep their new values.
    /// </summary>
    public void Update(XmlNode node)
    {
      _LastUpdate = node.SelectSingleNode("lsup").InnerText;
      _ObservationStation = node.SelectSingleNode("obst").InnerText;
      _Temperature = node.SelectSingleNode("tmp").InnerText;
      _TemperatureFeelsLike = node.SelectSingleNode("flik").InnerText;
      _TextDescription = node.SelectSingleNode("t").InnerText;

      // The icon object is created once, and later updates only change its ID, so code that holds
      // the Icon reference sees the new ID after an update.
      if (_Icon == null)
      {
        _Icon = new WeatherReportIcon(node.SelectSingleNode("icon").InnerText);
      }
      else
      {
        _Icon.Update(node.SelectSingleNode("icon").InnerText);
      }


      _Humidity = node.SelectSingleNode("hmid").InnerText;
      _Visibility = node.SelectSingleNode("vis").InnerText;
      _DewPoint = node.SelectSingleNode("dewp").InnerText;

      // Pressure, wind, UV and moon values come from nested elements, for example bar/r and bar/d
      // under the cc node.
      _PressureValue = node.SelectSingleNode("bar/r").InnerText;
      _PressureText = node.SelectSingleNode("bar/d").InnerText;

      _WindDirectionDegrees = node.SelectSingleNode("wind/d").InnerText;
      _WindDirectionText = node.SelectSingleNode("wind/t").InnerText;
      _WindSpeed = node.SelectSingleNode("wind/s").InnerText;
      _WindSpeedGust = node.SelectSingleNode("wind/gust").InnerText;

      _UVIndex = node.SelectSingleNode("uv/i").InnerText;
      _UVText = node.SelectSingleNode("uv/t").InnerText;

      if (_MoonIcon == null)
      {
        _MoonIcon = new WeatherReportIcon(node.SelectSingleNode("moon/icon").InnerText);
      }
      else
      {
        _MoonIcon.Update(node.SelectSingleNode("moon/icon").InnerText);
      }
      _MoonText = node.SelectSingleNode("moon/t").InnerText;







    }

    /// <summary>
    /// Construction is one full Update, so a new object either has every field set or the
    /// constructor throws.
    /// </summary>
    public WeatherReportCurrentConditions(XmlNode node)
    {
      Update(node);
    }
  }
  /// <summary>
  /// Wraps the forecast's day list so the report can refresh it in place through Update.
  /// </summary>
  [Serializable]
  public class WeatherReportForeCast
  {
    private WeatherReportForeCastDays _Days;


    public WeatherReportForeCastDays Days
    {
      get
      {
        return _Days;
      }
    }

    /// <summary>
    /// Delegates to the list, which updates existing days by position and appends any extra ones.
    /// </summary>
    public void Update(XmlNode node)
    {
      _Days.Update(node);
    }

    public WeatherReportForeCast(XmlNode node)
    {
      _Days = new WeatherReportForeCastDays(node);
    }
  }
  /// <summary>
  /// One forecast day. Its number, name and date come from the d, t and dt attributes of a day
  /// element, and the rest from its child elements, with separate day and night values taken from
  /// the part elements whose p attribute is d or n.
  /// </summary>
  [Serializable]
  public class WeatherReportForeCastDay
  {
    private string _DayNumber;

    private string _DayName;

    private string _Date;

    private string _HighTemp;

    private string _LowTemp;

    private string _SunRise;

    private string _SunSet;

    private WeatherReportIcon _DayIcon;

    private string _DayText;

    private string _DayWindDirectionDegrees;

    private string _DayWindDirectionText;

    private string _DayWindSpeed;

    private string _DayWindSpeedGust;

    private string _DayHumidity;

    private WeatherReportIcon _NightIcon;

    private string _NightText;

    private string _NightWindDirectionDegrees;

    private string _NightWindDirectionText;

    private string _NightWindSpeed;

    private string _NightWindSpeedGust;

    private string _NightHumidity;


    public string DayNumber
    {
      get
      {
        return _DayNumber;
      }
    }
    public string DayName
    {
      get
      {
        return _DayName;
      }
    }

    public string Date
    {
      get
      {
        return _Date;
      }
    }

    public string HighTemp
    {
      get
      {
        return _HighTemp;
      }
    }
    public string LowTemp
    {
      get
      {
        return _LowTemp;
      }
    }

    public string SunRise
    {
      get
      {
        return _SunRise;
      }
    }
    public string SunSet
    {
      get
      {
        return _SunSet;
      }
    }

    public WeatherReportIcon DayIcon
    {
      get
      {
        return _DayIcon;
      }
    }
    public string DayText
    {
      get
      {
        return _DayText;
      }
    }

    public string DayWindDirectionDegrees
    {
      get
      {
        return _DayWindDirectionDegrees;
      }
    }
    public string DayWindDirectionText
    {
      get
      {
        return _DayWindDirectionText;
      }
    }
    public string DayWindSpeed
    {
      get
      {
        return _DayWindSpeed;
      }
    }
    public string DayWindSpeedGust
    {
      get
      {
        return _DayWindSpeedGust;
      }
    }

    public string DayHumidity
    {
      get
      {
        return _DayHumidity;
      }
    }


    public WeatherReportIcon NightIcon
    {
      get
      {
        return _NightIcon;
      }
    }
    public string NightText
    {
      get
      {
        return _NightText;
      }
    }

    public string NightWindDirectionDegrees
    {
      get
      {
        return _NightWindDirectionDegrees;
      }
    }
    public string NightWindDirectionText
    {
      get
      {
        return _NightWindDirectionText;
      }
    }
    public string NightWindSpeed
    {
      get
      {
        return _NightWindSpeed;
      }
    }
    public string NightWindSpeedGust
    {
      get
      {
        return _NightWindSpeedGust;
      }
    }

    public string NightHumidity
    {
      get
      {
        return _NightHumidity;
      }
    }


    /// <summary>
    /// The three attributes and every child path read here are required; a missing one leads to a
    /// NullReferenceException. Only the first part element with each p value is read.
    /// </summary>
    public void Update(XmlNode node)
    {
      _DayNumber = node.Attributes["d"].InnerText;
      _DayName = node.Attributes["t"].InnerText;
      _Date = node.Attributes["dt"].InnerText;



      _HighTemp = node.SelectSingleNode("hi").InnerText;
      _LowTemp = node.SelectSingleNode("low").InnerText;
      _SunRise = node.SelectSingleNode("sunr").InnerText;
      _SunSet = node.SelectSingleNode("suns").InnerText;

      // As in the current conditions, both icons are kept as objects, and later updates only
      // change their IDs.
      if (_DayIcon == null)
      {
        _DayIcon = new WeatherReportIcon(node.SelectSingleNode("part[@p='d']/icon").InnerText);
      }
      else
      {
        _DayIcon.Update(node.SelectSingleNode("part[@p='d']/icon").InnerText);
      }

      _DayText = node.SelectSingleNode("part[@p='d']/t").InnerText;

      _DayWindDirectionDegrees = node.SelectSingleNode("part[@p='d']/wind/d").InnerText;
      _DayWindDirectionText = node.SelectSingleNode("part[@p='d']/wind/t").InnerText;
      _DayWindSpeed = node.SelectSingleNode("part[@p='d']/wind/s").InnerText;
      _DayWindSpeedGust = node.SelectSingleNode("part[@p='d']/wind/gust").InnerText;

      _DayHumidity = node.SelectSingleNode("part[@p='d']/hmid").InnerText;

      if (_NightIcon == null)
      {
        _NightIcon = new WeatherReportIcon(node.SelectSingleNode("part[@p='n']/icon").InnerText);
      }
      else
      {
        _NightIcon.Update(node.SelectSingleNode("part[@p='n']/icon").InnerText);
      }


      _NightText = node.SelectSingleNode("part[@p='n']/t").InnerText;

      _NightWindDirectionDegrees = node.SelectSingleNode("part[@p='n']/wind/d").InnerText;
      _NightWindDirectionText = node.SelectSingleNode("part[@p='n']/wind/t").InnerText;
      _NightWindSpeed = node.SelectSingleNode("part[@p='n']/wind/s").InnerText;
      _NightWindSpeedGust = node.SelectSingleNode("part[@p='n']/wind/gust").InnerText;

      _NightHumidity = node.SelectSingleNode("part[@p='n']/hmid").InnerText;

    }
    public WeatherReportForeCastDay(XmlNode node)
    {
      Update(node);
    }
  }
  /// <summary>
  /// The forecast days, in the document order of the day elements.
  /// </summary>
  [Serializable]
  public class WeatherReportForeCastDays : List<WeatherReportForeCastDay>
  {
    public WeatherReportForeCastDays()
    {
    }

    /// <summary>
    /// Matches new day elements to existing entries by index: entry i is updated in place from the
    /// i-th day, and days beyond the current count are appended. Entries past the number of new
    /// days are kept unchanged. For example, an eight-day list updated from five days updates
    /// entries 0 to 4 and leaves 5 to 7 with their earlier values.
    /// </summary>
    public void Update(XmlNode Data)
    {
      // The path starts with //, so it searches the whole document that owns Data rather than only
      // Data's children, and it selects every day element found anywhere in that document.
      XmlNodeList days = Data.SelectNodes("//day");
      int i = 0;
      foreach (XmlNode n in days)
      {
        if (i < this.Count)
        {
          this[i].Update(n);
        }
        else
        {
          this.Add(new WeatherReportForeCastDay(n));
        }
        i++;
      }

    }
    /// <summary>
    /// Builds one day object per day element found, in document order, using the same document-wide
    /// search as Update.
    /// </summary>
    public WeatherReportForeCastDays(XmlNode Data)
    {
      XmlNodeList days = Data.SelectNodes("//day");

      foreach (XmlNode n in days)
      {
        this.Add(new WeatherReportForeCastDay(n));
      }



    }
  }
  /// <summary>
  /// Unit and locale settings from the head element, exposed both as public fields and through
  /// read-only properties that return the same values.
  /// </summary>
  [Serializable]
  public class WeatherReportHeader
  {
    public string _Locale;
    public string _UnitsTemperature;
    public string _UnitsDistance;
    public string _UnitsSpeed;
    public string _UnitsPressure;
    public string _UnitsRain;


    /// <summary>
    /// Each of the six child elements must be present; a missing one throws NullReferenceException.
    /// Other head children, such as form, are not read.
    /// </summary>
    public void Update(XmlNode node)
    {
      _Locale = node.SelectSingleNode("locale").InnerText;
      _UnitsTemperature = node.SelectSingleNode("ut").InnerText;
      _UnitsDistance = node.SelectSingleNode("ud").InnerText;
      _UnitsSpeed = node.SelectSingleNode("us").InnerText;
      _UnitsPressure = node.SelectSingleNode("up").InnerText;
      _UnitsRain = node.SelectSingleNode("ur").InnerText;

    }
    public WeatherReportHeader(XmlNode node)
    {

      Update(node);

    }

    public string Locale
    {
      get
      {
        return _Locale;
      }
    }
    public string UnitsTemperature
    {
      get
      {
        return _UnitsTemperature;
      }
    }
    public string UnitsDistance
    {
      get
      {
        return _UnitsDistance;
      }
    }
    public string UnitsSpeed
    {
      get
      {
        return _UnitsSpeed;
      }
    }
    public string UnitsPressure
    {
      get
      {
        return _UnitsPressure;
      }
    }
    public string UnitsRain
    {
      get
      {
        return _UnitsRain;
      }
    }
  }
  /// <summary>
  /// An icon ID plus loaders for its image at three sizes. The ID is only stored, and files are
  /// read only when an image property is accessed.
  /// </summary>
  [Serializable]
  public class WeatherReportIcon
  {
    private string _ID;


    /// <summary>
    /// Replaces the ID in place, so the size properties load the new image on their next read.
    /// </summary>
    public void Update(string ID)
    {
      _ID = ID;

    }
    public WeatherReportIcon(string ID)
    {
      Update(ID);
    }
    /// <summary>
    /// Reads the whole file before decoding, so the file handle is already closed while the image
    /// exists; the memory stream stays open with the image, which reads from it for as long as it
    /// lives. A missing file throws from File.ReadAllBytes.
    /// </summary>
    private Image LoadImage(string filename)
    {
      Image img;
      byte[] jpgByteArray = File.ReadAllBytes(filename);
      MemoryStream mstream = new MemoryStream();
      mstream.Write(jpgByteArray, 0, jpgByteArray.Length);

      mstream.Seek(0, SeekOrigin.Begin);
      img = Image.FromStream(mstream);
      return img;
    }
    public string ID
    {
      get
      {
        return _ID;
      }
    }
    /// <summary>
    /// Each read loads the file again and returns a new Bitmap, which this class neither keeps nor
    /// disposes. The path is ResourceDir\Weather\32x32\&lt;ID&gt;.png, and Medium and Large use the
    /// 64x64 and 128x128 folders.
    /// </summary>
    public Bitmap Small
    {
      get
      {

        // The cast succeeds when Image.FromStream yields a Bitmap, as it does for PNG data.
        return (Bitmap)LoadImage(LayoutManager.ResourceDir + @"\Weather\32x32\" + _ID + ".png");
      }
    }
    public Bitmap Medium
    {
      get
      {

        return (Bitmap)LoadImage(LayoutManager.ResourceDir + @"\Weather\64x64\" + _ID + ".png");
      }
    }
    public Bitmap Large
    {
      get
      {

        return (Bitmap)LoadImage(LayoutManager.ResourceDir + @"\Weather\128x128\" + _ID + ".png");
      }
    }


  }
  /// <summary>
  /// Location details from the loc element, kept as raw strings. The id attribute is the key
  /// WeatherReport uses both for requests and for the cache file name.
  /// </summary>
  [Serializable]
  public class WeatherReportLocation
  {
    private string _ID;

    private string _DisplayName;

    private string _LocalTime;

    private string _Latitude;

    private string _Longitude;

    private string _SunRise;

    private string _SunSet;

    private string _Zone;

    /// <summary>
    /// The id attribute and all seven child elements are required; a missing one throws
    /// NullReferenceException. An empty id, as in the Empty report, stops WeatherReport.Update from
    /// refreshing or saving.
    /// </summary>
    public void Update(XmlNode node)
    {
      _ID = node.Attributes["id"].InnerText;
      _DisplayName = node.SelectSingleNode("dnam").InnerText;
      _LocalTime = node.SelectSingleNode("tm").InnerText;
      _Latitude = node.SelectSingleNode("lat").InnerText;
      _Longitude = node.SelectSingleNode("lon").InnerText;
      _SunRise = node.SelectSingleNode("sunr").InnerText;
      _SunSet = node.SelectSingleNode("suns").InnerText;
      _Zone = node.SelectSingleNode("zone").InnerText;

    }


    public WeatherReportLocation(XmlNode node)
    {
      Update(node);
    }

    public string ID
    {
      get
      {
        return _ID;
      }
    }

    public string DisplayName
    {
      get
      {
        return _DisplayName;
      }
    }
    public string LocalTime
    {
      get
      {
        return _LocalTime;
      }
    }
    public string Latitude
    {
      get
      {
        return _Latitude;
      }
    }
    public string Longitude
    {
      get
      {
        return _Longitude;
      }
    }
    public string SunRise
    {
      get
      {
        return _SunRise;
      }
    }
    public string SunSet
    {
      get
      {
        return _SunSet;
      }
    }
    public string Zone
    {
      get
      {
        return _Zone;
      }
    }
  }
}
