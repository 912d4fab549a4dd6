/*
 * Wraps one WinUSB device. Open gets a WinUSB handle, either from a device path through CreateFile
 * and WinUsb_Initialize or from a handle the caller passes in. It then reads the device
 * descriptor, the string descriptors, the configuration descriptor and the interfaces, and each
 * step relies on the one before it. The UsbInterface and UsbPipe objects built during Open keep a
 * reference to this device and make their calls through its WinUsbHandle. Close releases both
 * handles and can be called more than once.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;
using System;
using System.Collections.ObjectModel;
using System.IO;

namespace WinUsbSharp
{
	/// <summary>
	/// Bit masks over a 16-bit value: Major is bits 11-15, Minor is bits 6-10 and Revision is bits
	/// 0-5. For 0x0841, masking and then shifting right by 11 and by 6 gives 1, 1 and 1.
	/// </summary>
	public enum VersionBits
	{
		Major=0xF800,
		Minor=0x07C0,
		Revision=0x003f
	}
	public class UsbDevice:IDisposable
	{
		SafeFileHandle _FileHandle;
		IntPtr _WinUsbHandle=IntPtr.Zero;
		UsbDeviceDescriptor _DeviceDescriptor;
		Native.UsbConfigurationDescriptor _ConfigurationDescriptor;
		string _Manufacturer;
		string _Product;
		string _SerialNumber;
		Guid _DeviceInterfaceGUID;
		List<UsbInterface> _Interfaces=new List<UsbInterface>();
		string _DevicePath=string.Empty;
		/// <summary>
		/// Shown only until Open runs. After Open it holds string 6, or an empty string if that
		/// read fails.
		/// </summary>
		string _FWRev="??.??";

		#region Properties
		public string FWRev{get{return _FWRev;}}
		public UsbDeviceDescriptor Descriptor { get {return _DeviceDescriptor;}}
		public Guid DeviceInterfaceGUID { get { return _DeviceInterfaceGUID;}}
		/// <summary>
		/// Lower-cased so that paths compare equal whatever case the system reports them in. The
		/// stored field keeps its original case.
		/// </summary>
		public string DevicePath { get { return _DevicePath.ToLower();}}
		public string Manufacturer { get {return _Manufacturer;}}
		public string Product { get { return _Product;} }
		public string SerialNumber { get { return _SerialNumber;} }
		public ReadOnlyCollection<UsbInterface> Interfaces { get {return _Interfaces.AsReadOnly();}}

		internal IntPtr WinUsbHandle{ get {return _WinUsbHandle;}}
		#endregion
		
		public UsbDevice()
		{
		}

		public UsbDevice(string devicePath, Guid deviceInterfaceGUID)
		{
			_DevicePath=devicePath;
			_DeviceInterfaceGUID = deviceInterfaceGUID;
		}

		/// <summary>
		/// Uses a 1024-byte unmanaged buffer, which is freed on both paths. On failure
		/// _DeviceDescriptor keeps its previous value.
		/// </summary>
		bool ReadDeviceDescriptor()
		{
			uint BytesRead;
			IntPtr buffer=Marshal.AllocHGlobal(1024);
			bool ret=false;
			if (Native.WinUsb_GetDescriptor(_WinUsbHandle, Native.UsbDescriptorType.DESC_DEVICE, 0, 0, 
				buffer, 1024, out BytesRead))
			{
				_DeviceDescriptor = (UsbDeviceDescriptor)Marshal.PtrToStructure (buffer, typeof(UsbDeviceDescriptor));
				ret=true;
				
			}
			Marshal.FreeHGlobal (buffer);
			return ret;
		}
		bool ReadConfigurationDescriptor()
		{
			uint BytesRead;
			IntPtr buffer=Marshal.AllocHGlobal(1024);
			bool ret=false;
			if (Native.WinUsb_GetDescriptor(_WinUsbHandle, Native.UsbDescriptorType.DESC_CONFIGURATION, 0, 0, 
				buffer, 1024, out BytesRead))
			{
				_ConfigurationDescriptor = (Native.UsbConfigurationDescriptor)Marshal.PtrToStructure (buffer, typeof(Native.UsbConfigurationDescriptor));
				ret=true;
				
			}
			Marshal.FreeHGlobal (buffer);
			return ret;
		}
		bool ReadInterfaces()
		{
			IntPtr buffer=Marshal.AllocHGlobal(1024);
			bool ret=false;
			// The loop count comes from the configuration descriptor, so
			// ReadConfigurationDescriptor must run first. Each UsbInterface queries its own pipes
			// in its constructor.
			for (int i=0;i<_ConfigurationDescriptor.bNumInterfaces;i++)
			{
				_Interfaces.Clear();
				Native.UsbInterfaceDescriptor UsbAltInterfaceSetting;
				if (Native.WinUsb_QueryInterfaceSettings(_WinUsbHandle, 0, out UsbAltInterfaceSetting))
				{
					_Interfaces.Add(new UsbInterface(this, UsbAltInterfaceSetting));
				}

			}
			Marshal.FreeHGlobal (buffer);
			return ret;
		}
		internal string ReadStringDescriptor(byte index)
		{
			uint BytesRead;
			IntPtr buffer=Marshal.AllocHGlobal(1024);
			string ret=string.Empty;
			// Index 0 means the device has no such string (string 0 is its language table).
			if (index != 0 && Native.WinUsb_GetDescriptor(_WinUsbHandle, Native.UsbDescriptorType.DESC_STRING, index, 0, 
				buffer, 1024, out BytesRead))
			{
				// bLength counts the 2-byte header plus the UTF-16 text, so a length of 10 gives
				// (10-2)/2 = 4 characters.
				byte Length=Marshal.ReadByte (buffer);
				ret=Marshal.PtrToStringUni(IntPtr.Add(buffer, 2),(Length-2)/2);
			}
			Marshal.FreeHGlobal (buffer);
			return ret;
		}
		void ReadStringDescriptors()
		{
			_Manufacturer=ReadStringDescriptor(_DeviceDescriptor.iManufacturer);
			_Product=ReadStringDescriptor (_DeviceDescriptor.iProduct);
			_SerialNumber=ReadStringDescriptor (_DeviceDescriptor.iSerialNumber);
			_FWRev=ReadStringDescriptor(6);
		    
		}
		public bool Open()
		{
			return Open (_DevicePath);
		}
		/// <summary>
		/// The device descriptor is read first because the string indices come from it. The results
		/// of the reads are not checked, so this returns true once the handle is stored. The 30000
		/// ms timeout is set on pipe 0x00, the control pipe, as a 4-byte value.
		/// </summary>
		public bool Open(IntPtr WinUSbHandle)
		{
			_WinUsbHandle = WinUSbHandle;
			ReadDeviceDescriptor();
			ReadStringDescriptors();
			ReadConfigurationDescriptor();
			ReadInterfaces();
			uint TimeOut = 30000;
			Native.WinUsb_SetPipePolicy_UInt (_WinUsbHandle, 0x00, Native.PipePolicyType.PipeTransferTimeout, 
				4, ref TimeOut);

			return true;
		}
		
		public bool Open(string DevicePath)
		{
			_DevicePath = DevicePath;
			//First get the Device Handle

			_FileHandle = Native.CreateFile(DevicePath,
				Native.EFileAccess.GenericRead | Native.EFileAccess.GenericWrite,
				Native.EFileShare.Read | Native.EFileShare.Write,
				IntPtr.Zero,
				FileMode.Open,
				Native.EFileAttributes.Overlapped,
				IntPtr.Zero);

			// WinUsb_Initialize needs a handle opened for overlapped I/O, which is why the
			// Overlapped attribute is set. If it fails, the file handle is closed and set to null
			// so that Close skips it.
			if (Native.WinUsb_Initialize(_FileHandle, out _WinUsbHandle))
			{
				return Open (_WinUsbHandle);
			}
			_FileHandle.Close();
			_FileHandle=null;
			return false;

			
			
		}

		public int ControlTransfer(WinUsb_Setup_Packet setupPacket, byte[] buffer)
		{
			uint LengthTransferred;
			// The whole buffer length is offered to the transfer. Returns the number of bytes
			// transferred, or -1 on failure.
			if (Native.WinUsb_ControlTransfer(_WinUsbHandle,
				setupPacket,
				buffer,
				(uint) buffer.Length,
				out LengthTransferred,
				IntPtr.Zero
				))
			{
				return (int) LengthTransferred;
			}
			else return -1;
			
		}
		public void Close()
		{
			// Both handles are reset after they are released, so repeated Close or Dispose calls
			// do nothing.
			if (_FileHandle!=null)
			{
				if (!_FileHandle.IsClosed) _FileHandle.Close();
				_FileHandle=null;
			}
			if (_WinUsbHandle!=IntPtr.Zero) 
			{
				Native.WinUsb_Free(_WinUsbHandle);
				_WinUsbHandle=IntPtr.Zero;
			}
		}

		public void Dispose()
		{
			Close();
		}
	}
}
