/*
 * Carries the segment a timeline has just moved to, passed along when the preceding segment raises
 * its SegmentElapsed event.
 */
using System;
using System.Windows.Forms;

namespace LayoutEngine
{
	/// <summary>
	/// Summary description for SegmentElapsedEventArgs.
	/// </summary>
	public class SegmentElapsedEventArgs : EventArgs
	{
		private TimelineSegment nextSegment;
		public TimelineSegment NextSegment 
		{
			get 
			{
				return nextSegment;
			}
		}
		
		public SegmentElapsedEventArgs(TimelineSegment nextSegment) 
		{
			this.nextSegment = nextSegment;
		}
	}
}
