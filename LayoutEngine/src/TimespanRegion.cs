/*
 * Shows a duration from a subclass as hours:minutes:seconds, e.g. 3725 seconds gives 1:02:05;
 * hours are not wrapped at 24.
 */
using System.Windows.Forms;  // for Timer events

namespace LayoutEngine
{
	/// <summary>
	/// Summary description for TimespanRegion.
	/// </summary>
	public abstract class TimespanRegion : TextRegion
	{
		public abstract int TimespanSeconds { get; }

		public TimespanRegion(Display display) : base(display) {}
		public override string Text 
		{
			get
			{
				int timespanSeconds = TimespanSeconds;
				return string.Format("{0}:{1:00}:{2:00}", 
					timespanSeconds/3600, (timespanSeconds/60)%60, timespanSeconds%60 );
			}
		}
	}
}
