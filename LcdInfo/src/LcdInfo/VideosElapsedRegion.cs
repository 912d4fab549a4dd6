/*
 * Shows the current video's TrackTime from the shared media state as a timespan; the display must
 * be an MceDisplay so its theme's smallest font can be used.
 */
namespace LcdInfo
{
	using System.Drawing;
	using LayoutEngine;

	class VideosElapsedRegion : TimespanRegion
	{
		public new const string Tag = "videos-elapsed";

		public VideosElapsedRegion(Display display) : base(display)
		{
		}


		public override int TimespanSeconds
		{
			get { return Program.MediaState.Video.TrackTime; }
		}

		protected override Font Font
		{
			get { return ((MceDisplay)_display).Theme.SmallestFont; }
		}
	}
}
