/*
 * Drives an image progress bar from the Media Center volume on a fixed 0 to 25 scale.
 */
namespace LcdInfo
{
	using LayoutEngine;

	class VolumeProgressRegion : ImageProgressRegion
	{
		public new const string Tag = "volume-progress";

		public VolumeProgressRegion(Display display) : base(display)
		{
		}


		public override int Minimum
		{
			get { return 0; }
		}
		
		public override int Maximum
		{
			get { return 25; }
		}

		public override int Value
		{
			get
			{
				// Mute forces 0 so the bar reads empty; an unmuted volume of 10 gives 10 of 25.
				if (Program.MediaState.MediaCenter.Mute)
					return 0;
				return Program.MediaState.MediaCenter.Volume;
			}
		}
	}
}
