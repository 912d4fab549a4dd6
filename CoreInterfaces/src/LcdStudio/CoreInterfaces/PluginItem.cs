using System;
using System.Windows.Forms;
using System.Drawing;


namespace LcdStudio.CoreInterfaces
{
	public class PluginItem 
	{
		public string ID;
		public string[] Depends;
		public string Description;
		public string Type;
		public bool Loaded;
		public bool Visible;
		public IPlugin PluginRef;
		/// <summary>
		/// This is used to print a description padded with space that lines up
		/// correctly in a combobox not using a fixed font,
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			string pad = "";
			using(Bitmap bm = new Bitmap(1,1))
			using(Graphics g = Graphics.FromImage(bm))
			using(Font font = new Font("Microsoft Sans Serif",8.0f))
			{
				// Spaces are added until the ID plus one more character measures at least 90 pixels in
				// 8 point Microsoft Sans Serif, so the descriptions line up in a proportional font.
				while(g.MeasureString(ID + pad + "x",font).Width < 90.0f) 
				{
					pad += " ";
				}
			}
			// The tab after the padding separates the ID column from the description.
			return ID + pad + "\t" + Description;
		}
	}
}
