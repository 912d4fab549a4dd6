using System.Windows.Forms;

namespace LayoutEngine
{
	/// <summary>
	/// Shows all its regions at once, each at its place.
	/// </summary>
	public class GroupRegion : ComplexRegion
	{
		public new const string Tag = "group";

		public GroupRegion(Display display) : base(display)
		{
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			foreach (Region region in regions)
			{
				region.Update();
				if (region.Buffer != null)
					e.Graphics.DrawImage(region.Buffer, region.X, region.Y, region.Buffer.Width, region.Buffer.Height);
			}
		}
	}
}
