using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Xml;

namespace LayoutEngine
{
	/// <summary>
	/// An image, from the file named by the element's "src" attribute in the layout's resource
	/// folder unless a subclass supplies Bitmap. Without a width and height it takes the image's size.
	/// </summary>
	public class ImageRegion : Region
	{
		public new const string Tag = "image";

		Bitmap bitmap;

		public ImageRegion(Display display) : base(display)
		{
		}

		public virtual Bitmap Bitmap
		{
			get { return bitmap; }
		}

		public override void Load(XmlElement xmlElement)
		{
			base.Load(xmlElement);
			string src = null;
			if (LoadAttribute(xmlElement, "src", ref src))
			{
				bitmap = LoadBitmap(src);
				if (size.Width == 0) size.Width = bitmap.Width;
				if (size.Height == 0) size.Height = bitmap.Height;
			}
		}

		/// <summary>
		/// A bitmap from the layout's resource folder.
		/// </summary>
		protected Bitmap LoadBitmap(string fileName)
		{
			using (MemoryStream data = new MemoryStream(File.ReadAllBytes(Path.Combine(_display.ResourceFolder, fileName))))
				return new Bitmap(data);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			Bitmap image = Bitmap;
			if (image != null)
				e.Graphics.DrawImage(image, 0, 0, Width, Height);
		}
	}
}
