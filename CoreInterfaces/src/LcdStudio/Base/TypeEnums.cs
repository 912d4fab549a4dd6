/*
 * Declares the core's shared contracts: run modes, callback delegates for data changes, dispatches
 * and events, and the service interfaces for configuration, data, dispatch, events, GUI, keypad,
 * licensing and plugins, plus the key and license enums. Only declarations appear here. A caller
 * finds an implementation by passing an interface type to ServiceManager.GetService, which returns
 * the first registered service whose own type or any implemented interface matches.
 */
using System;

namespace LcdStudio.Base 
{
	/// <summary>
	/// The current mode of the playlist, if it is Playlist, it inspects the ID,
	/// the integer is used to switch by the current designer, eg the playlist
	/// </summary>
	public enum RunMode 
	{
		Design, // When a user selects a design instead of the playing the playlist
		Playlist
	}
}


namespace LcdStudio.CoreInterfaces
{
	using System;

	public delegate void DataChanged(LcdDataItem item);

	/// <summary>
	/// Signature of the work a Dispatch runs; it receives the state object given to the Dispatch
	/// constructor, or null when the constructor took no state.
	/// </summary>
	public delegate void DispatchCallback(object o);

	/// <summary>
	/// States a Dispatch moves through: Waiting is the default value a new Dispatch holds,
	/// Executing is set by SetExecuteFlag, and Finished is set once Execute has run the callback,
	/// even when the callback throws.
	/// </summary>
	public enum DispatchState
	{
		Waiting,
		Executing,
		Finished
	}

	public delegate void EventCallback(CoreEvent e);

	public interface IConfigurationService
	{
		System.Xml.XmlDocument Settings
		{
			get; // returns an xmldoc
		}

		System.Xml.XmlNode Serialize(object value, System.Xml.Serialization.XmlSerializer _xs);
	}

	public interface ICoreService
	{
		void Stop();

		void Run();
	}

	public interface IDataService
	{
		System.Collections.ICollection Keys

		{get;}

		LcdDataItem GetItem(string key);

		/// <summary>
		/// Returns a group id that the grouped RegisterVariable overloads and UnRegisterGroup take
		/// as their group argument.
		/// </summary>
		int RegisterGroup();

		void UnRegisterGroup(int GroupID);

		void UnregisterVariable(string key);

		void RegisterVariable(string key, string treeNode);

		void RegisterVariable(string key, string treeNode,System.Type preferredRenderer);

		void RegisterVariable(string key, string treeNode, double min, double max);		

		void RegisterVariable(int group, string key, string treeNode);

		void RegisterVariable(int group, string key, string treeNode, System.Type preferredRenderer);

		void RegisterVariable(int group, string key, string treeNode, double min, double max);		

		void RegisterItem(LcdDataItem item);

		LcdDataItem GetValue(string key);

		void SetValue(string key, object value);

		System.DateTime LastUsed(string key);
	}

	public interface IDispatchService
	{
		// To add a dispatch 
		void Add(Dispatch dispatch);
	}

	public interface IEventService
	{
		void PostEvent(CoreEvent data);

		void SubscribeEvent(Type messageType, EventCallback callback);

		void UnsubscribeEvent(Type messageType, EventCallback callback);
	}

	public interface IGuiService
	{
		void UnregisterDockPanel(RegisteredDock d);

		void RegisterDockPanel(RegisteredDock d);

		void ShowMainApp();

		void DoTrayIcon();

		System.Windows.Forms.ContextMenu TrayMenu
		{get;}
	}

	public interface IKeypadService 
	{
		event KeypressDelegate OnKeyPress;
		void SendKey(LcdStudioKeys key);
	}

	/// <summary>
	/// Every service held by ServiceManager implements this: AddService calls Initialize before
	/// storing the service, RemoveService and UnloadAllServices call Unload before dropping it, and
	/// UnloadAllServices prints Description as it goes.
	/// </summary>
	public interface ILcdService
	{
		void Unload();

		void Initialize();

		string Description

		{get;}
	}

	/// <summary>
	/// At startup ServiceManager calls Load and, while Load fails, calls Browse, stopping if Browse
	/// fails. It then requires Loaded, Verified and not Expired before it adds the other core
	/// services, and it deletes the license file when Expired is true.
	/// </summary>
	public interface ILicenseService
	{
		bool Verified
		{get;}

		bool Loaded
		{get;}

		string Email
		{get;}

		LicenseType LicenseType
		{get;}

		string LicenseId
		{get;}

		bool Translator
		{get;}

		bool Expired
		{get;}

		DateTime ExpireDate
		{get;}


		bool Developer
		{get;}

		string InstallationId
		{get;}

		bool Load(string filename);

		bool Browse(string filename);
	}

	public interface IPlugin
	{
		System.Windows.Forms.Control ConfigPanel
		{get;}

		bool Serializable
		{get;}

		void Initialize(System.Xml.XmlNode configNode);

		void Unload(System.Xml.XmlNode configNode);
	}

	public interface IPlugin2 : IPlugin
	{
		void SerializeSettings(System.Xml.XmlNode configNode);
	}

	/// <summary>
	/// UnloadAllServices looks up the service implementing this and unloads it before any other,
	/// then unloads the rest from the most recently added backwards.
	/// </summary>
	public interface IPluginService
	{
		void Unload(PluginItem item);

		void SerializeAll();
		void UnloadAll();

		IPlugin Load(System.Type pluginType, string ID);

		IPlugin Load(System.Type pluginType, System.Xml.XmlNode configNode, string ID);

		System.Collections.Hashtable Registry
		{get;}
	}

	public interface IToolboxView
	{
		int AddIcon(System.Drawing.Image ic);

		int AddItem(string TabName, string ItemName, int iconID, System.Type Type);

		int RemoveItem(int Id);
		System.Collections.ArrayList Items
		{get;}
		System.Windows.Forms.ImageList ImageList
		{get;}
	}

	public delegate void KeypressDelegate(LcdStudioKeys key);
		

	public enum LcdStudioKeys
	{
		NextDesign,
		PreviousDesign,
		LockRotation,
		UnlockRotation,
		Button1,
		Button2,
		Button3,
		Button4
	}

	public enum LicenseType
	{
		Demo,
		Retail,
		Beta,
		Alpha
	}
}
