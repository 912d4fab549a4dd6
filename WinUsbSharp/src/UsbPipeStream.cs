using System;
using System.IO;

namespace WinUsbSharp
{
	/// <summary>
	/// A stream that reads from an IN pipe and writes to an OUT pipe, one transfer per call.
	/// Read waits for data while the device is there and returns 0 only once the pipe has gone bad.
	/// </summary>
	public class UsbPipeStream : Stream
	{
		UsbPipe _In;
		UsbPipe _Out;

		public UsbPipeStream(UsbPipe pipeIn, UsbPipe pipeOut)
		{
			_In = pipeIn;
			_Out = pipeOut;
		}

		public override int Read(byte[] buffer, int offset, int count)
		{
			byte[] data = offset == 0 ? buffer : new byte[count];
			int read;
			do
			{
				read = _In.Read(data, count);
			} while (read == 0);
			if (read < 0) return 0;
			if (data != buffer) Array.Copy(data, 0, buffer, offset, read);
			return read;
		}

		public override void Write(byte[] buffer, int offset, int count)
		{
			byte[] data = buffer;
			if (offset != 0)
			{
				data = new byte[count];
				Array.Copy(buffer, offset, data, 0, count);
			}
			_Out.Write(data, count);
		}

		public override void Flush()
		{
			_Out.Flush();
		}

		public override bool CanRead { get { return true; } }
		public override bool CanSeek { get { return false; } }
		public override bool CanWrite { get { return true; } }
		public override long Length { get { throw new NotSupportedException(); } }
		public override long Position
		{
			get { throw new NotSupportedException(); }
			set { throw new NotSupportedException(); }
		}
		public override long Seek(long offset, SeekOrigin origin) { throw new NotSupportedException(); }
		public override void SetLength(long value) { throw new NotSupportedException(); }
	}
}
