using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace WinUsbSharp
{
	/// <summary>
	/// Hidden window that receives WM_DEVICECHANGE and reports the arrival and removal of a device
	/// interface to its monitor by the interface's path.
	/// </summary>
	class UsbDeviceMonitorWindow : NativeWindow
	{
		const int WM_DEVICECHANGE = 0x0219;
		const int DBT_DEVICEARRIVAL = 0x8000;
		const int DBT_DEVICEREMOVECOMPLETE = 0x8004;
		/// <summary>Offset of dbcc_name in DEV_BROADCAST_DEVICEINTERFACE: size, type, reserved, class guid.</summary>
		const int NameOffset = 28;

		UsbDeviceMonitor _Monitor;

		public UsbDeviceMonitorWindow(UsbDeviceMonitor monitor)
		{
			_Monitor = monitor;
		}

		public override void CreateHandle(CreateParams cp)
		{
			// Mono refuses a window without a caption.
			if (cp.Caption == null) cp.Caption = string.Empty;
			base.CreateHandle(cp);
		}

		public override void DestroyHandle()
		{
			try
			{
				base.DestroyHandle();
			}
			catch (InvalidCastException)
			{
				// Mono's X11 driver takes every window for a control's and fails on this one:
				// the window is let go instead.
				ReleaseHandle();
			}
		}

		protected override void WndProc(ref Message m)
		{
			if (m.Msg == WM_DEVICECHANGE && m.LParam != IntPtr.Zero)
			{
				int evt = m.WParam.ToInt32();
				if ((evt == DBT_DEVICEARRIVAL || evt == DBT_DEVICEREMOVECOMPLETE) &&
					Marshal.ReadInt32(m.LParam, 4) == (int)Native.DBTDeviceType.DEVTYP_DEVICEINTERFACE)
				{
					string path = Marshal.PtrToStringAuto(IntPtr.Add(m.LParam, NameOffset));
					if (evt == DBT_DEVICEARRIVAL) _Monitor.FireDeviceAdd(path);
					else _Monitor.FireDeviceRemove(path);
				}
			}
			base.WndProc(ref m);
		}
	}
}
