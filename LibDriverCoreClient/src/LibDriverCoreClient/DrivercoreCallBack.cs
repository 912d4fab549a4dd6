/*
 * Lets one thread block until another calls Pulse, with Message holding a packet for the waiter;
 * the event is never reset, so once pulsed every later Wait returns at once.
 */
using System;
using System.Threading;
using LibGX2;

namespace LibDriverCoreClient
{
	/// <summary>
	/// Callback management infrastructure. Primary used internally to syncronize
	/// responses.
	/// </summary>
	public class DrivercoreCallBack
	{
		private GXPacket _Message;
		private ManualResetEvent _ResetEvent;
		private int _TimeOut;

		public DrivercoreCallBack() : this(-1)
		{
		}

		public DrivercoreCallBack(int timeOut)
		{
			_ResetEvent = new ManualResetEvent(false);
			_TimeOut = timeOut;
		}

		public void Pulse()
		{
			_ResetEvent.Set();
		}


		public void Wait()
		{
			// A timeout of -1 waits without limit, polling every 100 ms; any other value throws
			// TimeoutException if no Pulse comes within that many milliseconds.
			if (_TimeOut == -1)
			{
				while (!_ResetEvent.WaitOne(100, true))
				{
					Thread.Sleep(0);
				}
			}
			else
			{
                if (!_ResetEvent.WaitOne(_TimeOut, true))
                {
                    throw new TimeoutException();
                }
			}
		}

		public GXPacket Message
		{
			get { return _Message; }
			set { _Message = value; }
		}
	}
}
