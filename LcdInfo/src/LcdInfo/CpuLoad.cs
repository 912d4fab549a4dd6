/*
 * Draws a filled graph of total processor load about once per second, with a grid and a caption
 * giving the current, minimum, maximum and average load. SendFrame draws from the history array
 * and sends the bitmap through the session. After that, TakeMeasureMent shifts the history and
 * stores a new reading, so each frame shows readings taken before it.
 */
namespace LcdInfo
{
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using LibDriverCoreClient;
using System.Windows.Forms;
using System.Threading;
using System.Diagnostics;
using log4net;

public class CpuLoad : BaseApplet
{
	private static readonly ILog log = LogManager.GetLogger(typeof(CpuLoad));
	DCCSession sess;
	Bitmap b;
	Graphics g;
	Font f;
	Random R = new Random();
	PerformanceCounter cpuPC;
	/// <summary>
	/// Holds the history of readings, oldest at index 0 and newest at 639, and every slot starts at
	/// 0.
	/// </summary>
	double[] LastMeasureMents = new double[640];
	int _YOffset = 12;

	protected string _DisplayName = "CPU-Load";

	public CpuLoad(DCCClientDevice device)
		: base(device)
	{
		cpuPC = new PerformanceCounter("Processor", "% Processor Time", "_Total");
	}

	protected override void MainLoop()
	{
		this.InitSession();
		try
		{
			while (Running)
			{
				this.SendFrame();
				Thread.Sleep(1000);
			}
		}
		finally
		{
			// Also when Stop aborts the thread, so that the session does not outlive the applet.
			sess.End();
		}
	}

	private void TakeMeasureMent()
	{
		try
		{
			for (int i = 1; i < 640; i++)
			{
				LastMeasureMents[i - 1] = LastMeasureMents[i];
			}
			if (cpuPC != null)
			{
				var val = cpuPC.NextValue();
				log.InfoFormat("new value {0} : {1}", System.Threading.Thread.CurrentThread.ManagedThreadId, val);
				LastMeasureMents[639] = val;
			}
		}
		catch
		{
			// After any failure the counter is dropped for good. Slot 639 then keeps its last
			// value, so the graph repeats it.
			cpuPC = null;
		}
	}

	private void SendFrame()
	{
		double Min = double.MaxValue;
		double Max = double.MinValue;
		g.Clear(Color.White);
		for (int i = 0; i <= _dev.Width / 10; i++)
		{
			g.DrawLine(Pens.Black, i * 10, 0, i * 10, _dev.Height - _YOffset);
		}
		for (int i = 0; i <= _dev.Height / 10; i++)
		{
			int ty = (_dev.Height - _YOffset) - (i * 10);
			g.DrawLine(Pens.Black, 0, ty, _dev.Width, ty);
		}
		int Count = _dev.Width / 5;
		GraphicsPath gp = new GraphicsPath();
		int last_ty = 0;
		double Avg = 0;

		for (int i = 0; i < Count; i++)
		{
			// Count = Width / 5 samples, one every 5 pixels, taken from the end of the history.
			// For example, a width of 160 gives Count 32 and indexes 608 to 639.
			int idx = 640 - Count + i;
			if (LastMeasureMents[idx] < Min)
				Min = LastMeasureMents[idx];
			if (LastMeasureMents[idx] > Max)
				Max = LastMeasureMents[idx];
			
			Avg += LastMeasureMents[idx];
			// Scales a percentage to the plot height above the caption strip. For example, a
			// height of 43 leaves 31 px, and 50 % gives dtc 15.5 and ty 31 - 15 = 16.
			double dtc = (_dev.Height - _YOffset) / 100.0;
			dtc = dtc * LastMeasureMents[idx];
			int ty = (_dev.Height - _YOffset) - (int)dtc;
			if (i == 0)
			{
				gp.AddLine(0, _dev.Height - _YOffset, 0, ty);
			}
			else
			{
				gp.AddLine((i - 1) * 5, last_ty, i * 5, ty);
			}	
			last_ty = ty;
		}

		Avg = Avg / Count;
		// Drops to the baseline at the right edge, so the closed figure fills the area under the
		// curve.
		gp.AddLine(_dev.Width, last_ty, _dev.Width, _dev.Height - _YOffset);
		gp.CloseAllFigures();
		g.FillPath(Brushes.Black, gp);
		g.DrawPath(Pens.Black, gp);

		string str = string.Format("{0}  Cur:{1:0.00} Min:{2:0.00} Max:{3:0.00} Avg:{4:0.00}",
			_DisplayName, LastMeasureMents[639], Min, Max, Avg);
		var strFormat = new StringFormat();
		strFormat.Alignment = StringAlignment.Center;
		g.DrawString(str, new Font("Courier", 7), Brushes.Black,
			new RectangleF(0, _dev.Height - _YOffset - 1, _dev.Width, _YOffset), strFormat);
		sess.SendAsyncFrame(b);
		TakeMeasureMent();
	}
	protected override void InitSession()
	{
		sess = _dev.CreateSession("CPU Load");
		g = sess.CreateGraphics(out b);
	}
}

}
