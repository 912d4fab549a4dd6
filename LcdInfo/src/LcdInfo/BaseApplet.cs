/*
 * Runs each applet's MainLoop on its own thread, started from the constructor, and keeps the
 * Running flag that subclass loops poll. Stop clears the flag and can wait for or abort that
 * thread.
 */
namespace LcdInfo
{
	using System;
	using System.Drawing.Text;
	using Microsoft.MediaCenter.Samples.MediaState;
	using LibDriverCoreClient;
	using log4net;

	public abstract class BaseApplet : ILcdInfoApplet
	{
		protected LibDriverCoreClient.DCCClientDevice _dev;
		public LibDriverCoreClient.DCCClientDevice Device { get { return _dev; } }

		private bool _Running = false;

		public BaseApplet(LibDriverCoreClient.DCCClientDevice device)
		{
			_dev = device;
			this.Run();
		}

		protected virtual void InitSession() { }

		public bool Running { get { return _Running; } }

		protected virtual void MainLoop() { }

		private static readonly ILog log = LogManager.GetLogger(typeof(BaseApplet));
		private void MainThread()
		{
			// Derived constructor bodies run only after this base constructor has started the
			// thread, so MainLoop sees the fields they set only if those bodies finish within this
			// delay.
			System.Threading.Thread.Sleep(100);
			try
			{
				this.MainLoop();
			}
			catch (Exception e)
			{
				log.Info(e.ToString());
				this.Stop();
			}
		}

		System.Threading.Thread _Thread;
		public void Run()
		{
			// Running is set before the thread starts, so a Stop during its first 100 ms is kept.
			_Running = true;
			_Thread = new System.Threading.Thread(new System.Threading.ThreadStart(MainThread));
			_Thread.Name = "Applet Thread";
			_Thread.Start();
		}

		public void Stop()
		{
			_Running = false;
			// A sleeping thread reports WaitSleepJoin, not Running, and then Stop returns at once,
			// so the loop ends at its next check of Running. A Stop made from MainThread after an
			// exception never joins its own thread.
			if (_Thread.ThreadState == System.Threading.ThreadState.Running
				&& _Thread.ManagedThreadId != System.Threading.Thread.CurrentThread.ManagedThreadId
				&& !_Thread.Join(1000))
			{
				log.Info("killing thread");
				_Thread.Abort();
			}
		}
	}

}
