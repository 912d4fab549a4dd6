/*
 * Runs a tray icon with no main window and drives the DriverCore service through its client. The
 * menu is rebuilt from the service each time it opens, and Tray keeps one shared client for every
 * menu action. That client is made or reused by Connect before each rebuild. Each action ends in
 * Report, which shows a balloon with the outcome and passes the success flag on.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using LibDriverCoreClient;
using LibDriverCoreClient.Messages.Responses;
using LibDriverCoreClient.Messages.Responses.Configuration;

namespace DriverCoreTray
{
	static class Program
	{
		[STAThread]
		static void Main()
		{
			// Application.Run has no main form, so it returns only after Application.Exit runs
			// from the menu; the using block then disposes the tray, removing its icon and the
			// client.
			using (Tray tray = new Tray())
				Application.Run();
		}
	}

	// ==============================================================
	/// <summary>
	/// The tray icon: its menu lists the installed drivers (Configure, Remove), the drivers that can
	/// be added, and Exit. The menu is built anew each time it opens.
	/// </summary>
	internal class Tray : IDisposable
	{
		DriverCoreClient _Client;
		NotifyIcon _Icon;
		ContextMenu _Menu = new ContextMenu();

		public Tray()
		{
			// Rebuilding on every Popup keeps the driver lists current and reconnects if the
			// service was unreachable before.
			_Menu.Popup += delegate { BuildMenu(); };
			_Icon = new NotifyIcon();
			_Icon.Icon = SystemIcons.Application;
			_Icon.Text = "DriverCore";
			_Icon.ContextMenu = _Menu;
			_Icon.Visible = true;
			BuildMenu();
		}

		internal ContextMenu Menu { get { return _Menu; } }

		bool Connect()
		{
			// A connected client is reused; otherwise a new one replaces it, so a failed attempt
			// is retried on the next menu open.
			if (_Client != null && _Client.IsConnected)
				return true;
			_Client = new DriverCoreClient();
			_Client.Timeout = 10000;
			return _Client.Connect() && _Client.Login("Testing");
		}

		internal void BuildMenu()
		{
			_Menu.MenuItems.Clear();
			if (Connect())
			{
				foreach (InstalledDriverListItem driver in _Client.ListInstalledDrivers())
				{
					// Copied into a local so each delegate keeps the ID of its own driver.
					int id = driver.DriverID;
					MenuItem item = _Menu.MenuItems.Add(driver.ShortDescription);
					item.MenuItems.Add("Configure", delegate { Configure(id); });
					item.MenuItems.Add("Remove", delegate { Report(_Client.RemoveDriver(id), "Driver removed", "The driver could not be removed"); });
				}
				MenuItem add = _Menu.MenuItems.Add("Add driver");
				foreach (DriverListItem driver in _Client.ListDrivers())
				{
					int id = driver.DriverID;
					// Any response other than InvalidID counts as success.
					add.MenuItems.Add(driver.ShortDescription, delegate { Report(_Client.AddDriver(id).ResponseType != AddDriverResponseType.InvalidID, "Driver added", "The driver could not be added"); });
				}
			}
			else
			{
				_Menu.MenuItems.Add("DriverCore is not running").Enabled = false;
			}
			// The separator and Exit are added in both branches, so the tray can always be closed.
			_Menu.MenuItems.Add("-");
			_Menu.MenuItems.Add("Exit", delegate { Application.Exit(); });
		}

		/// <summary>
		/// Opens the driver's settings dialog; OK and Test send its settings to the driver.
		/// </summary>
		void Configure(int driverID)
		{
			string xml = _Client.GetConfigPanel(driverID);
			if (xml == null)
			{
				Report(false, null, "This driver has nothing to configure");
				return;
			}
			XmlFormInstance form = XmlFormBuilder.BuildForm(new XmlConfigPanel(xml));
			form.OnOk += delegate(string data) { return Report(_Client.DriverSetSettings(driverID, data), "Settings applied", "The driver refused the settings"); };
			form.OnTest += delegate(string data) { return Report(_Client.DriverTestSettings(driverID, data), "The settings work", "The settings do not work"); };
			form.Show();
		}

		/// <summary>
		/// Returns success unchanged so it can serve as the result of the form's OK and Test
		/// handlers.
		/// </summary>
		bool Report(bool success, string good, string bad)
		{
			_Icon.ShowBalloonTip(3000, "DriverCore", success ? good : bad, success ? ToolTipIcon.Info : ToolTipIcon.Warning);
			return success;
		}

		public void Dispose()
		{
			_Icon.Dispose();
			if (_Client != null)
				_Client.Dispose();
		}
	}
}
