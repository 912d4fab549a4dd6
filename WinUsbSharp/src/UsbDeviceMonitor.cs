/*
 * Watches for devices of one interface class on a separate thread. That thread creates a hidden
 * window, opens every device already present, registers the window for device notifications and
 * then pumps messages once a second. FireDeviceAdd and FireDeviceRemove take device paths, open or
 * close the UsbDevice objects kept in _Devices, and raise the events. While a global named mutex
 * exists, every tracked device is reported removed and is closed; when the mutex goes away, the
 * devices are reopened and reported added.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Threading;

namespace WinUsbSharp
{
	public delegate void DeviceEventDelegate(UsbDevice device);

	public class UsbDeviceMonitor
	{
		UsbDeviceMonitorWindow _MonitorWindow;
		public event DeviceEventDelegate OnDeviceAdd;
		public event DeviceEventDelegate OnDeviceRemove;
		Guid _GuidToMonitor;
		IntPtr _hDevNotification;
		Thread _MonitorThread;
		volatile bool _Running;
		bool _Suspended=false;
		bool _IgnoreMutex=false;
		public bool IgnoreMutex { get { return _IgnoreMutex;} set { _IgnoreMutex=value;} }

		/// <summary>
		/// Nothing is tracked when no OnDeviceAdd handler is attached. A device that fails to open
		/// is dropped. While suspended, new devices are stored unopened, and RestoreAll opens them
		/// later.
		/// </summary>
		internal void FireDeviceAdd(string DevicePath)
		{
			if (OnDeviceAdd != null)
			{
				UsbDevice d=new UsbDevice(DevicePath, _GuidToMonitor);
				if (!_Suspended)
				{
					if (d.Open())
					{
						_Devices.Add(d);
						OnDeviceAdd(d);
					}
				}
				else
				{
					_Devices.Add(d);
				}
			}
		}
		/// <summary>
		/// Devices stay in _Devices after they are closed, so RestoreAll can reopen them by their
		/// stored paths.
		/// </summary>
		void SuspendAll()
		{
			foreach (UsbDevice d in _Devices)
			{
				if (OnDeviceRemove != null)
				{
					OnDeviceRemove(d);
				}
				d.Close();
			}
		}
		/// <summary>
		/// A device that fails to reopen stays in the list but is not reported.
		/// </summary>
		void RestoreAll()
		{
			foreach (UsbDevice d in _Devices)
			{
				if (OnDeviceAdd != null)
				{
					if (d.Open())
					{
						OnDeviceAdd(d);
					}
				}
			}
		}

		internal void FireDeviceRemove(string DevicePath)
		{
			if (OnDeviceRemove != null)
			{
				Console.WriteLine("R:{0}", DevicePath);
				foreach (UsbDevice d in _Devices)
				{
					Console.WriteLine("D:{0}",d.DevicePath);
					if (d.DevicePath.ToLower() == DevicePath.ToLower())
					{
						// A suspended monitor has reported every device removed already.
						if (!_Suspended) OnDeviceRemove(d);
						// The break right after Remove is needed, because continuing the foreach
						// over the changed list would throw InvalidOperationException.
						_Devices.Remove(d);
						d.Close();
						break;
					}
				}
			}
		}
		void CreateMonitorWindow()
		{
			_MonitorWindow = new UsbDeviceMonitorWindow(this);
			CreateParams cp = new CreateParams();
			_MonitorWindow.CreateHandle(cp);
		}
		List<UsbDevice> _Devices=new List<UsbDevice>();
		public UsbDeviceMonitor(Guid deviceInterfaceClass)
		{
			_GuidToMonitor = deviceInterfaceClass;
		}
		private static object MutexLock=new object();
		/// <summary>
		/// The window must exist before its handle can be registered for notifications.
		/// </summary>
		void MonitorThreadFunc()
		{
			CreateMonitorWindow();

			// Register to receive device notifications.
			Native.NotificationFilter NotificationFilter = new Native.NotificationFilter();
			NotificationFilter.dbcc_size = (uint)Marshal.SizeOf(typeof(Native.NotificationFilter));
			NotificationFilter.dbcc_classguid = _GuidToMonitor;
			NotificationFilter.dbcc_devicetype = (uint)Native.DBTDeviceType.DEVTYP_DEVICEINTERFACE;
			//Scan existing devices
			List<string> ToAdd = ListDevices(_GuidToMonitor);
			//Fire device added event
			foreach (string d in ToAdd) FireDeviceAdd(d);

			// Notifications will be sent to the window handle.
			_hDevNotification = Native.RegisterDeviceNotification(_MonitorWindow.Handle, ref NotificationFilter, (uint)Native.DEVICE_NOTIFY.DEVICE_NOTIFY_WINDOW_HANDLE);

			while (_Running)
			{
				// DoEvents lets the window handle notification messages queued on this thread.
				Application.DoEvents();
				Thread.Sleep (1000);
				CheckForMutex();
				
			}
			
		}
		/// <summary>
		/// OpenExisting throws when the mutex is absent, and any exception, including denied
		/// access, counts as not found. The handle is closed at once so this process does not keep
		/// the mutex alive. The static lock serialises the checks across all monitors.
		/// </summary>
		bool MutexFound()
		{
			lock(MutexLock)
			{
				Mutex m;
				try
				{
				    m=Mutex.OpenExisting(@"Global\WinUsbSharpReleaseAllDevices",System.Security.AccessControl.MutexRights.ReadPermissions);
				}
				catch(Exception) {
				    m=null;
				}
				if (m==null) return false;
				m.Close();
				return true;
			}
		}
		void CheckForMutex()
		{
			if (_IgnoreMutex) return;
			{
				if (MutexFound()) 
				{
					Console.WriteLine("Release All Devices");
					SuspendAll();
					_Suspended=true;
					// The monitor thread stays here for the whole suspension, still pumping
					// messages every 500 ms, so arrivals and removals are handled in suspended
					// mode. If Stop clears _Running, the devices are not restored.
					while (_Running && MutexFound())
					{
						Application.DoEvents();
						Thread.Sleep (500);
					}
					_Suspended=false;
					if (_Running) RestoreAll();
					Console.WriteLine("All systems go again!");
				}
			}
		}
		List<string> ListDevices(Guid guidToScan)
		{
			List<string> ret=new List<string>();
			// Get handle for scanning
			IntPtr sh = Native.SetupDiGetClassDevs (ref guidToScan, IntPtr.Zero, IntPtr.Zero,
                        Native.DigcFlags.IsPresent | Native.DigcFlags.DeviceInterface);

			// A return of -1 from SetupDiGetClassDevs means failure and gives an empty list.
			// Interfaces are enumerated by index until the enumeration call returns false.
			if (sh != new IntPtr(-1))
			{
				UInt32 niter = 0;
				bool hasNext;

				do
				{
					// Get data for next device.
					Native.SP_DEVICE_INTERFACE_DATA dat = new Native.SP_DEVICE_INTERFACE_DATA();
					dat.cbSize = Marshal.SizeOf(dat);

					hasNext = Native.SetupDiEnumDeviceInterfaces(sh, IntPtr.Zero, ref guidToScan, niter, ref dat);
					if (hasNext)
					{
						// Get its name.

						Native.SP_DEVICE_INTERFACE_DETAIL_DATA didd = new Native.SP_DEVICE_INTERFACE_DETAIL_DATA();

						if (IntPtr.Size == 4) didd.cbSize = 6;	// 32-bit systems
						else didd.cbSize = 8;	// 64-bit systems
						// The detail struct has a fixed size, which is passed as its buffer
						// length. Paths that fail are logged and skipped.
						if (Native.SetupDiGetDeviceInterfaceDetail(sh, ref dat, ref didd, (uint)Marshal.SizeOf (didd), IntPtr.Zero, IntPtr.Zero))
						{
							ret.Add(didd.DevicePath);
						}
						else Console.WriteLine("Bah {0:x}",Marshal.GetLastWin32Error());
					}

					niter++;
				} while (hasNext);

				Native.SetupDiDestroyDeviceInfoList(sh);
			}
			return ret;
		}


		public void Start()
		{
			// Running from here on, so a Stop right after Start ends the thread's loop.
			_Running = true;
			_MonitorThread = new Thread(MonitorThreadFunc);
			_MonitorThread.Start();
		}

		public void Stop()
		{
			if (_Running)
			{
				_Running = false;
				Native.UnregisterDeviceNotification(_hDevNotification); 
				// The thread gets one second to leave its loop before it is aborted.
				if (!_MonitorThread.Join(1000)) _MonitorThread.Abort();
				// A thread stopped before it made its window leaves none to destroy.
				if (_MonitorWindow != null) _MonitorWindow.DestroyHandle();
			}
		}
	}
}
