/*
 * Holds one interface descriptor and builds a UsbPipe for each endpoint index from 0 to
 * bNumEndpoints-1, querying pipe information through the owning device's WinUSB handle. An index
 * whose query fails gets no pipe.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace WinUsbSharp
{
	public class UsbInterface
	{
		Native.UsbInterfaceDescriptor _Descriptor;
		UsbDevice _Device;
		List<UsbPipe> _Pipes=new List<UsbPipe>();

		#region Properties
		public Native.UsbInterfaceDescriptor Descriptor { get { return _Descriptor;}}
		public UsbDevice Device { get {return _Device;}}
		public ReadOnlyCollection<UsbPipe> Pipes { get {return _Pipes.AsReadOnly();}}
		#endregion
		
		
		internal UsbInterface(UsbDevice device, Native.UsbInterfaceDescriptor desc)
		{
			_Device=device;
			_Descriptor=desc;
			Native.WinUsb_Pipe_Information WinUsbPipeInfo;
			for(int j=0;j<_Descriptor.bNumEndpoints;j++)
			{
				if (Native.WinUsb_QueryPipeInfo(Device.WinUsbHandle, (byte) j, out WinUsbPipeInfo))
				{
					_Pipes.Add (new UsbPipe(_Device, WinUsbPipeInfo));
				}
			
			}
		}
	}
}
