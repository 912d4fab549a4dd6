/*
 * Drives an image progress bar from the shared media state: Value is the video's TrackTime against
 * a Maximum of MediaTime, with Minimum fixed at 0.
 */
namespace LcdInfo
{
	using LayoutEngine;

	class VideosProgressRegion : ImageProgressRegion
	{
		public new const string Tag = "videos-progress";

		public VideosProgressRegion(Display display) : base(display)
		{
		}


		public override int Minimum
		{
			get { return 0; }
		}
		
		public override int Maximum
		{
			get { return Program.MediaState.Video.MediaTime; }
		}

		public override int Value
		{
			get { return Program.MediaState.Video.TrackTime; }
		}
	}
}
