using System;
using System.Collections;
using System.Drawing.Imaging;
using System.Drawing.Text;
using Matrix=System.Drawing.Drawing2D.Matrix;
using System.Windows.Forms;

namespace LayoutEngine
{
	/// <summary>
	/// Summary description for Timeline.
	/// </summary>
	public class Timeline
	{
		#region Fields

		static private ArrayList timelines;
		private TimelineSegments segments;
		private int currentIndex;
		#endregion

		#region Properties
		public TimelineSegments Segments 
		{
			get { return segments; }
		}
		public TimelineSegment CurrentSegment
		{
			// Null when there are no segments, which Start and OnTick check for.
			get { return currentIndex < segments.Count ? segments[currentIndex] : null;  }
		}
		public int CurrentIndex 
		{
			get { return currentIndex;  }
		}

		#endregion
		#region Methods
		
		static Timeline()
		{
			timelines = new ArrayList();
		}

		public Timeline()
		{
			segments = new TimelineSegments();
			Clear();
		}

		public void Clear()
		{
			currentIndex = 0;
			segments.Clear();
		}

		public void Start()
		{
			currentIndex = 0;
			if (CurrentSegment != null)
				CurrentSegment.Start();
		}

		public void OnTick()
		{
			if (CurrentSegment == null)
				return;

			DateTime now = DateTime.Now;
			if (CurrentSegment.StartTime == DateTime.MaxValue)
				CurrentSegment.Start();
			// A loop, so several short segments that passed within one tick are all skipped over,
			// and each one raises its event. A segment started in this tick waits for the next one,
			// so a segment with no duration is shown for one tick.
			while (CurrentSegment.Elapsed && CurrentSegment.StartTime < now)
			{
				// Count the completed iteration
				CurrentSegment.Count++;

				// Remember the segment that just completed
				TimelineSegment previousSegment = CurrentSegment;

				// Now move to the next segment and start it
				if (CurrentSegment.Next == int.MinValue)
				{
					// Wraps to 0 after the last segment, so the timeline repeats forever.
					currentIndex = (currentIndex + 1) % segments.Count;
					CurrentSegment.Start();
				}
				else
				{
					// Next is used unchecked; it has to be a valid index.
					currentIndex = CurrentSegment.Next;
					CurrentSegment.Start();
				}

				// Send the notification for the segment that just completed
				previousSegment.PerformSegmentElapsed(CurrentSegment);
			}
		}

		#endregion
	}
}
