using System;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

namespace LayoutEngine
{
	/// <summary>
	/// Summary description for SequenceRegion.
	/// </summary>
	public class SequenceRegion : ComplexRegion
	{
        public const string Tag = "sequence";

		#region Fields
		Timeline timeline;
		#endregion
		
		#region Properties
		protected Region CurrentRegion 
		{ 
			// The timeline holds one segment per child region in the same order, so the current
			// index is also the region index.
			get { return regions[timeline.CurrentIndex];	} 
		}

		/// <summary>
		/// Invalid if the group or the current region is invalid
		/// </summary>
		public override bool Invalid 
		{
			// This and the members that use CurrentRegion need at least one child region; with
			// none, the segment list is empty and indexing throws.
			get { return base.Invalid || CurrentRegion.Invalid; }
		}
		#endregion

		#region Constructors
		public SequenceRegion(Display display) : base(display)
		{
			timeline = new Timeline();
			buffer = null;
		}
		#endregion
		
		#region Paint subroutine

		protected override void OnPaint(PaintEventArgs e) 
		{
			base.OnPaint (e);

			// Background has already been taken care of, so just
			// need to draw the current region
			CurrentRegion.Update();
			// Draws the current region scaled to this region's full size, over the background that
			// base.OnPaint already painted.
			e.Graphics.DrawImage(CurrentRegion.Buffer, 0, 0, Width, Height);
		}
		#endregion
		
		#region Invalidate/Load/Activate/Update
		/// <summary>
		/// Make sure everything is invalid
		/// </summary>
		public override void Invalidate()
		{
			base.Invalidate();	// group
			CurrentRegion.Invalidate();
		}
		
		/// <summary>
		/// Take care of activating all regions
		/// </summary>
		public override void Activate()
		{
			base.Activate();	// group
			CurrentRegion.Activate();
		}
		public override void Load(XmlElement xmlElement)
		{
			base.Load (xmlElement);

			// Without repeat or duration attributes the defaults stay int.MaxValue and 0.
			int repeat = int.MaxValue;
			int duration = 0;

			// Get any timeout for the group
			LoadCount(xmlElement, RepeatTag, ref repeat);
			LoadCount(xmlElement, DurationTag, ref duration);
			// Repeat is passed on, but the segments built here use only the durations.
			LoadSequence(repeat, duration);
		}

		public override void OnTick()
		{
			base.OnTick ();
			timeline.OnTick();
		}
		#endregion
		
		#region Sequence Utility
		protected void LoadSequence(int repeat, int duration)
		{
			timeline.Clear();

			if (regions.Count == 0)
			{
				//	No regions just exit
				return;
			}

			foreach (Region region in regions)
			{
				TimelineSegment segment = new TimelineSegment();
				// A region with no duration of its own (0) takes the sequence-wide duration; if
				// that is also 0 the region elapses on the next tick.
				segment.DurationMilliseconds = region.Duration == 0 ? duration : region.Duration;
				segment.Data = region;
				timeline.Segments.Add(segment);
			}
		}
		#endregion

		public override Bitmap Buffer
		{
			get
			{
				return CurrentRegion.Buffer;
			}
		}

		public override bool Update() 
		{
			return CurrentRegion.Update();
		}
	}
}
