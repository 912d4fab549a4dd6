/*
 * Wraps one WinUSB pipe of an opened UsbDevice and reads, writes, resets and aborts it by pipe ID
 * through the device's handle. Each pipe starts with a 30000 ms transfer timeout. The timed Read
 * and Write overloads set the timeout policy, do the transfer, then restore the previous value;
 * for example, Read(buf, 64, 500) sets 500, reads, and sets 30000 again.
 */
using System;
using System.Runtime.InteropServices;

namespace WinUsbSharp
{
	public class UsbPipe
	{
		Native.WinUsb_Pipe_Information _PipeInformation;
		UsbDevice _Device;
		uint _TimeOut=10000;
		#region Properties
		public byte ID {get{return _PipeInformation.PipeId;}}
		public UsbPipeType PipeType {get {return _PipeInformation.PipeType;}}
		#endregion
		protected UsbPipe()
		{
		}
		/// <summary>
		/// The field itself is passed by reference as the 4-byte policy value, so it must be stored
		/// first.
		/// </summary>
		internal void SetTimeOut(uint timeout)
		{
			_TimeOut=timeout;
			Native.WinUsb_SetPipePolicy_UInt (_Device.WinUsbHandle,  
				_PipeInformation.PipeId, Native.PipePolicyType.PipeTransferTimeout, 4, ref _TimeOut);
		}
		internal UsbPipe(UsbDevice device, Native.WinUsb_Pipe_Information pipeInfomation)
		{
			_PipeInformation = pipeInfomation;
			_Device=device;
			SetTimeOut(30000);
		}
		public int Read(byte[] buffer)
		{
			return Read (buffer, buffer.Length);
		}
		public int Read(byte[] buffer, int length, int TimeOut)
		{
			if (!_GoneBad)
			{
				UInt32 curTimeout=_TimeOut;
				SetTimeOut((uint)TimeOut);
				int ret= Read(buffer, length);
				SetTimeOut(curTimeout);
				return ret;
			}
			return -1;
			
		}
		public int Read(byte[] buffer,int length)
		{
			
			if (!_GoneBad)
			{
				uint LengthTransferred;
				if (Native.WinUsb_ReadPipe(_Device.WinUsbHandle,_PipeInformation.PipeId, 
				buffer,  //Data Buffer
				(uint) length,  //Data Buffer Length
				out LengthTransferred,  //Data Length Transferred
				IntPtr.Zero))
				{
					return (int) LengthTransferred;
				}
				Console.WriteLine("Err : {0:x}",Marshal.GetLastWin32Error());
				// Once a read fails, every later Read and timed Write returns -1 without touching
				// the device. The untimed Write does not check this flag.
				_GoneBad=true;
				return -1;
			}
			return -1;
		}

		public int Write(byte[] buffer, int length, int TimeOut)
		{
			if (!_GoneBad)
			{
				UInt32 curTimeout=_TimeOut;
				SetTimeOut((uint)TimeOut);
				int ret=Write(buffer, length);
				SetTimeOut(curTimeout);
				return ret;
			}
			return -1;
			
		}

		bool _GoneBad=false;
		
		public bool GoneBad {get {return _GoneBad;}}
		
		
		public int Write(byte[] buffer)
		{
			return Write (buffer, buffer.Length);
		}
		public int Write(byte[] buffer,int length)
		{
			// Any exception from the call is turned into -1, the same as a failed transfer.
			try
			{
				uint LengthTransferred;
				if (Native.WinUsb_WritePipe(_Device.WinUsbHandle, _PipeInformation.PipeId,
					buffer,	(uint) length, out LengthTransferred, IntPtr.Zero))
				{
					return (int)LengthTransferred;
				}
				else return -1;
			}
			catch
			{
				return -1;
			}
		}
		public bool Reset()
		{
			return Native.WinUsb_ResetPipe (_Device.WinUsbHandle, _PipeInformation.PipeId);
		}
		public bool Abort()
		{
			return Native.WinUsb_AbortPipe (_Device.WinUsbHandle, _PipeInformation.PipeId);
		}
		public bool Flush()
		{
			return true;
		}



	}
}
