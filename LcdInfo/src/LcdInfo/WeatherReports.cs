/*
 * Keeps one process-wide set of weather reports keyed by location ID and persists those IDs to a
 * Locations.cfg file, one per line. The private constructor loads the saved IDs, adds a fixed
 * default location, and then exposes a remoting singleton whose add, remove, list and find events
 * are answered from this set. Each successful add or remove raises OnListChanged and rewrites the
 * file. While the file is being read, the _Loading flag stops each re-added report from rewriting
 * the file it is reading.
 */
using System.Collections.Generic;
using WebWeather;
using System.Runtime.Remoting;
using LcdInfoConfiguration;
using LayoutEngine;
using System.IO;
using WeatherLocation = LcdInfoConfiguration.WeatherLocation;

namespace LcdInfo
{
  public class WeatherReports
  {
    private static WeatherReports _Instance = null;
    private Dictionary<string, WeatherReport> _Reports;
    public delegate void OnLocationListChanged();

    public static WeatherReports Instance
    {
      get
      {
        // The weather applet's constructor and its thread both ask for it at start; one instance
        // must serve both (the second would register WeatherConfig again).
        lock (typeof(WeatherReports))
        {
          if (_Instance == null)
            _Instance = new WeatherReports();
          return _Instance;
        }
      }
    }

    public event OnLocationListChanged OnListChanged;

    /// <summary>
    /// Duplicate IDs are ignored without raising the event or saving. The ID is returned either
    /// way.
    /// </summary>
    private string AddReport(WeatherReport report)
    {
      if (!_Reports.ContainsKey(report.Location.ID))
      {
        _Reports.Add(report.Location.ID, report);

        if (OnListChanged != null)
          OnListChanged();
        SaveLocations();
      }
      return report.Location.ID;
    }

    public bool RemoveReport(string location)
    {
      // The event fires only when a key was removed, but the file is rewritten in both cases.
      bool result = _Reports.Remove(location);
      if (result && OnListChanged != null)
        OnListChanged();
      SaveLocations();
      return result;
    }

    /// <summary>
    /// Retrieve the list of all location keys
    /// </summary>
    public Dictionary<string, WeatherReport>.KeyCollection Keys
    {
      get
      {
        return _Reports.Keys;
      }
    }

    /// <summary>
    /// Retrieve the report, based on a key from Keys 
    /// </summary>
    public WeatherReport this[string ID]
    {
      get
      {
        // An unknown ID throws KeyNotFoundException from the dictionary.
        return _Reports[ID];
      }
    }

    /// <summary>
    /// Find an ID (0-n) for a location, based on it's key
    /// </summary>
    /// <param name="locationKey">The key to search for</param>
    /// <returns>an ID ( -1 = not found)</returns>
    public int FindIdForKey(string locationKey)
    {
      // The index is the key's position in the dictionary's enumeration order, the same order
      // this[int] walks. With keys A, B, C, the call FindIdForKey("C") returns 2 and this[2]
      // returns C's report.
      var enu = _Reports.GetEnumerator();
      int i = 0;
      while (enu.MoveNext())
      {
        if (locationKey == enu.Current.Key)
          return i;
        i++;
      }
      return -1;
    }


    /// <summary>
    /// Retrieve the report, based on an ID (0-n)
    /// </summary>
    public WeatherReport this[int ID]
    {
      get
      {
        var enu = _Reports.GetEnumerator();
        int i = 0;
        while (enu.MoveNext())
        {
          if (i == ID)
            return enu.Current.Value;
          i++;
        }
        // An index past the end or a negative index gives WeatherReport.Empty rather than an
        // exception.
        return WeatherReport.Empty; 
      }
    }

    private void RegisterRemoting()
    {
      RemotingConfiguration.RegisterWellKnownServiceType(typeof(WeatherConfiguration), "WeatherConfig", WellKnownObjectMode.Singleton);
      WeatherConfiguration.Instance.OnAddLocation += new WeatherConfigurationInstance.OnAddLocationDelegate(Instance_OnAddLocation);
      WeatherConfiguration.Instance.OnRemoveLocation += new WeatherConfigurationInstance.OnRemoveLocationDelegate(Instance_OnRemoveLocation);
      WeatherConfiguration.Instance.OnListLocation += new WeatherConfigurationInstance.OnListLocationDelegate(Instance_OnListLocation);
      WeatherConfiguration.Instance.OnFindLocation += new WeatherConfigurationInstance.OnFindLocationDelegate(Instance_OnFindLocation);
      WeatherConfiguration.Instance.SomeValue = "123";
    }

    List<WeatherLocation> Instance_OnFindLocation(string location)
    {
      List<WeatherLocation> result = new List<WeatherLocation>();
      // Converts search results from the weather service into the configuration's own
      // WeatherLocation type for the remote caller.
      foreach (WebWeather.WeatherLocation l in Weather.SearchLocation(location))
        result.Add(new WeatherLocation(l.LocationID, l.Description));

      return result;
    }


    List<WeatherLocation> Instance_OnListLocation()
    {
      List<WeatherLocation> result = new List<WeatherLocation>();
      foreach (string key in _Reports.Keys)
        result.Add(new WeatherLocation(key, _Reports[key].Location.DisplayName));

      return result;
    }

    bool Instance_OnAddLocation(string location)
    {
      // Returns false for an ID that is already present or that Weather.GetReport cannot resolve
      // to a report.
      if (_Reports.ContainsKey(location))
        return false;
      WeatherReport report = Weather.GetReport(location);
      if (report != null)
      {
        AddReport(report);
        return true;
      }
      return false;
    }

    bool Instance_OnRemoveLocation(string location)
    {
      if (!_Reports.ContainsKey(location))
        return false;
      return RemoveReport(location);
    }


    string SettingsFileName
    {
      get
      {
        return LayoutManager.ResourceDir + @"\Weather\Locations.cfg";
      }
    }

    void SaveLocations()
    {
      if (_Loading)
        return;
      // CreateText replaces the whole file, so it always holds exactly the current keys.
      StreamWriter sw = File.CreateText(SettingsFileName);
      foreach (string key in _Reports.Keys)
        sw.WriteLine(key);
      sw.Close();
    }

    bool _Loading = false;
    void LoadLocations()
    {
      try
      {
        // Set before reading so AddReport's SaveLocations call returns early. The finally block
        // clears it even if a read or lookup throws.
        _Loading = true;
        if (File.Exists(SettingsFileName))
        {
          using (StreamReader sr = File.OpenText(SettingsFileName))
          {
          string l;
          while ((l = sr.ReadLine()) != null)
          {
            // Lines that give no report are dropped, so they vanish from the file at the next
            // save.
            WeatherReport report = Weather.GetReport(l);
            if (report != null)
              AddReport(report);
          }
          sr.Close();
          }
        }
      }
      finally
      {
        _Loading = false;
      }
    }

    private WeatherReports()
    {
      // The dictionary must exist before LoadLocations fills it.
      _Reports = new Dictionary<string, WeatherReport>();
      LoadLocations();
      // Added after loading, with _Loading already cleared, so if this ID is new the file is saved
      // with it included.
      WeatherReport report = Weather.GetReport("NLXX0019");      
      if (report != null)
        AddReport(report);
      // Registration comes last, so remote requests only arrive once the saved locations are in
      // place.
      RegisterRemoting();
    }

    internal void Update()
    {
      var enu = _Reports.GetEnumerator();
      while (enu.MoveNext())
      {
        // Refreshes every report in place. The set of keys itself is not changed here.
        enu.Current.Value.Update();
      }
    }
  }
}
