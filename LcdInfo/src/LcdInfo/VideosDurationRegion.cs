/*
 * Shows the current video's MediaTime from the shared media state as a timespan, drawn in the MCE
 * theme's smallest font.
 */
namespace LcdInfo
{
	using System.Drawing;
	using LayoutEngine;

	class VideosDurationRegion : TimespanRegion
	{
		public new const string Tag = "videos-duration";

		public VideosDurationRegion(Display display) : base(display)
		{
		}


		public override int TimespanSeconds
		{
			get { return Program.MediaState.Video.MediaTime; }
		}

		protected override Font Font
		{
			get { return ((MceDisplay)_display).Theme.SmallestFont; }
		}
	}
}
