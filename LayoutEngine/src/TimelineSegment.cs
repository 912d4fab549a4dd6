/*
 * Holds one timed step of a Timeline: a start time, a duration, a payload in Data, a completion
 * count and an optional jump target. The timeline starts a segment, polls Elapsed on each tick,
 * and on completion raises SegmentElapsed with the segment that follows.
 */
using System;
using System.Windows.Forms;
namespace LayoutEngine
{
	/// <summary>
	/// This class represents a segment in a timeline, with media that either
	/// plays a given number of times, or for a set period of time.  
	/// </summary>
	public class TimelineSegment
	{
		#region Fields
		private DateTime startTime;
		private TimeSpan duration;
		private int count;
		private int repeat;
		private int next;
		
		private string id;
		private object data;
		#endregion

		#region Properties
		// Just wraps the startTime
		public DateTime StartTime 
		{
			get { return startTime; 	}
			set { startTime = value;	}
		}
		
		public TimeSpan Duration 
		{
			get { return duration;  }
			set { duration = value; }
		}

		public int DurationMilliseconds 
		{
			get {	return (int)duration.TotalMilliseconds;	}
			set {	duration = new TimeSpan(0,0,0,0,value);	}
		}

		public string ID 
		{
			get	{ return id;	}
			set { id = value;	}
		}
		public object Data 
		{
			get	{ return data;	}
			set { data = value;	}
		}
		public int Count 
		{
			get	{ return count;		}
			set { count = value;	}
		}
		public int Repeat 
		{
			get	{	return repeat;	}
			set	{	repeat = value;	}
		}
		public int Next 
		{
			get	{	return next;	}
			set	{	next = value;	}
		}

		public bool Elapsed 
		{
			get 
			{	
				// Before Start, startTime is DateTime.MaxValue, so the difference is negative and
				// the segment counts as elapsed only while duration is still TimeSpan.MinValue.
				return DateTime.Now - startTime >= duration;
			}
		}
		#endregion

		#region Methods

		public void Start()
		{
			StartTime = DateTime.Now;
		}
		public event SegmentElapsedEventHandler SegmentElapsed;
		
		public void PerformSegmentElapsed(TimelineSegment nextSegment) 
		{
			if (SegmentElapsed != null) 
			{
				SegmentElapsed(this, new SegmentElapsedEventArgs(nextSegment));
			}
		}
		public delegate void SegmentElapsedEventHandler(object sender, SegmentElapsedEventArgs e);
		#endregion

		#region Constructors
		#endregion

		public TimelineSegment()
		{
			startTime = DateTime.MaxValue;
			duration = TimeSpan.MinValue;
			data = null;
			id = null;
			repeat = 0;
			count = 0;
			// int.MinValue means no jump target, so Timeline.OnTick moves to the following index
			// and wraps to 0 after the last one.
			next = int.MinValue;
		}
	}
}
