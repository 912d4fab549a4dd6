/*
 * Scrolls a line of text that is wider than its region. A Timeline of segments, each holding a
 * MarqueeTextSegmentData offset and opacity, is rebuilt on activation and on each change of Text.
 * It is advanced on every tick and read at paint time to set OffsetX and Opacity before the base
 * class draws. The timeline wraps, so the animation repeats.
 */
using System;
using System.Drawing.Text;
using System.Windows.Forms;

namespace LayoutEngine
{
	/// <summary>
	/// Summary description for MarqueeTextRegion.
	/// </summary>
	public class MarqueeTextRegion : TextRegion
	{
		#region Fields

		public const string Tag = "marquee-text";

		/// <summary>
		/// Null until Activate or a changed Text builds it; until then OnTick and OnPaint leave
		/// offset and opacity alone.
		/// </summary>
		Timeline timeline;
		#endregion
		
		#region Properties

		public override string Text 
		{ 
			get { return base.Text;  }
			set { SetText(value); }
		}

		protected void SetText(string newText)
		{
			// An unchanged value keeps the running animation; a new one rebuilds it from the first
			// segment, because the scroll length depends on TextWidth.
			if (text != newText)
			{
				text = newText;
				CreateTimeline();
			}
		}

		#endregion

		#region Constructors

		public MarqueeTextRegion(Display display) : base(display) 
		{
			timeline = null;
		}

		#endregion 

		public override void Activate()
		{
			base.Activate (); CreateTimeline();
		}

		#region Update/Render functions
		public override void OnTick() 
		{
			if (timeline != null)
				timeline.OnTick();
			base.OnTick();
		}

		protected override void OnPaint(PaintEventArgs e) 
		{
			if (timeline != null)
			{
				MarqueeTextSegmentData data = (MarqueeTextSegmentData)timeline.CurrentSegment.Data;
				Opacity = data.Opacity;
				OffsetX = data.OffsetX;
			}
			base.OnPaint(e);
		}
		#endregion

		#region Helper functions

		protected void CreateTimeline()
		{
			timeline = new Timeline();
			// Pixels of overflow: text 150 wide in a 100-wide region gives 50, so an 800 ms hold,
			// fifty 10 ms one-pixel steps, then the end sequence.
			int scrollLength = Math.Max(0, TextWidth - Width);
			timeline.Clear();

			TimelineSegment segment;

			if (scrollLength == 0)
			{
				segment = new TimelineSegment();
				segment.DurationMilliseconds = int.MaxValue;
				segment.Data = new MarqueeTextSegmentData(0, 1.0f);
				timeline.Segments.Add(segment);
				return;
			}
			
			segment = new TimelineSegment();
			segment.DurationMilliseconds = 800;
			segment.Data = new MarqueeTextSegmentData(0, 1.0f);
			timeline.Segments.Add(segment);
			
			for (int step=0; step<scrollLength; step++)	
			{
				segment = new TimelineSegment();
				segment.DurationMilliseconds = 10;
				segment.Data = new MarqueeTextSegmentData(step, 1.0f);
				timeline.Segments.Add(segment);
			}
			
			if (Display.ColorDepth > 1)
			{
				for (int step=0; step<10; step++)
				{
					segment = new TimelineSegment();
					segment.DurationMilliseconds = 50;
					// Fades out at the end position from opacity 1.0 down to 0.1, then back in at
					// offset 0 from 0.0 to 0.9, before wrapping to the hold.
					segment.Data = new MarqueeTextSegmentData(scrollLength, 1.0f - 0.1f*step);
					timeline.Segments.Add(segment);
				}
				for (int step=0; step<10; step++)
				{
					segment = new TimelineSegment();
					segment.DurationMilliseconds = 15;
					segment.Data = new MarqueeTextSegmentData(0, 0.1f*step);
					timeline.Segments.Add(segment);
				}
			}
			else
			{ // Quick workaround for monochrome, low cpu.
				segment = new TimelineSegment();
				segment.DurationMilliseconds = 800;
				segment.Data = new MarqueeTextSegmentData(scrollLength, 1.0f);
				timeline.Segments.Add(segment);
			
				for (int step=0; step<scrollLength; step++)	
				{
					segment = new TimelineSegment();
					segment.DurationMilliseconds = 10;
					segment.Data = new MarqueeTextSegmentData(scrollLength - step, 1.0f);
					timeline.Segments.Add(segment);
				}
			}
		}

		#endregion
	}

	class MarqueeTextSegmentData
	{
		public int OffsetX;
		public float Opacity;

		public MarqueeTextSegmentData(int offsetX, float opacity)
		{
			OffsetX = offsetX;
			Opacity = opacity;
		}
	}
}
