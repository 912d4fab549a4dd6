/*
 * Shows the Media Center volume as plain text, such as "12" at volume 12, or the word "mute" while
 * muted.
 */
namespace LcdInfo
{
	using LayoutEngine;

	class VolumeRegion : TextRegion
	{
		public new const string Tag = "volume";

		public VolumeRegion(Display display) : base(display)
		{
		}


		public override string Text
		{
			get
			{
				if (Program.MediaState.MediaCenter.Mute)
					return "mute";
				return Program.MediaState.MediaCenter.Volume.ToString();
			}
		}
	}
}
