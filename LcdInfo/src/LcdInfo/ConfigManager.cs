using System;
using System.Collections.Generic;
using System.Runtime.Remoting;
using LcdInfoConfiguration;
using log4net;

namespace LcdInfo
{
	/// <summary>
	/// The applets LcdInfo can run, and its side of the remote PluginConfiguration ("PluginConfig"):
	/// listing the applets and switching them on or off. Created on first use, it registers the
	/// remoting channel of LcdInfo's configuration file, on which WeatherConfig is served too.
	/// </summary>
	internal class ConfigManager
	{
		private static readonly ILog log = LogManager.GetLogger(typeof(ConfigManager));
		private static ConfigManager _Instance;

		private Dictionary<string, AppletRegistration> _RegisteredApplets = new Dictionary<string, AppletRegistration>();

		public delegate void AppletStateChange();
		public event AppletStateChange OnAppletStateChange;

		public static ConfigManager Instance
		{
			get
			{
				if (_Instance == null)
					_Instance = new ConfigManager();
				return _Instance;
			}
		}

		private ConfigManager()
		{
			RemotingConfiguration.Configure(AppDomain.CurrentDomain.SetupInformation.ConfigurationFile, false);
			RemotingConfiguration.RegisterWellKnownServiceType(typeof(PluginConfiguration), "PluginConfig", WellKnownObjectMode.Singleton);
			PluginConfiguration.Instance.OnListApplets += new PluginConfigurationInstance.ListAppletsDelegate(ListApplets);
			PluginConfiguration.Instance.OnListSetState += new PluginConfigurationInstance.SetAppletsState(SetAppletState);
		}

		public Dictionary<string, AppletRegistration> RegisteredApplets
		{
			get { return _RegisteredApplets; }
		}

		public void RegisterApplet(string description, Type type)
		{
			_RegisteredApplets[description] = new AppletRegistration(description, type);
		}

		List<AppletDescription> ListApplets()
		{
			List<AppletDescription> result = new List<AppletDescription>();
			foreach (AppletRegistration registration in _RegisteredApplets.Values)
				result.Add(new AppletDescription(registration.Description, registration.Description, registration.Enabled));
			return result;
		}

		void SetAppletState(string id, bool enabled)
		{
			log.InfoFormat("Applet {0} {1}", id, enabled ? "enabled" : "disabled");
			_RegisteredApplets[id].Enabled = enabled;
			if (OnAppletStateChange != null)
				OnAppletStateChange();
		}
	}
}
