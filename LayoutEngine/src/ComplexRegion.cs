using System;
using System.Xml;

namespace LayoutEngine
{
	/// <summary>
	/// A region made of regions: one per child element, of the type that the layout manager's
	/// region map gives for the element's name.
	/// </summary>
	public abstract class ComplexRegion : Region
	{
		protected Regions regions = new Regions();

		public ComplexRegion(Display display) : base(display)
		{
		}

		public override bool Invalid
		{
			get
			{
				if (base.Invalid) return true;
				foreach (Region region in regions)
					if (region.Invalid) return true;
				return false;
			}
		}

		public override void Invalidate()
		{
			base.Invalidate();
			foreach (Region region in regions)
				region.Invalidate();
		}

		public override void Activate()
		{
			base.Activate();
			foreach (Region region in regions)
				region.Activate();
		}

		public override void Deactivate()
		{
			base.Deactivate();
			foreach (Region region in regions)
				region.Deactivate();
		}

		public override void OnTick()
		{
			base.OnTick();
			foreach (Region region in regions)
				region.OnTick();
		}

		public override void Load(XmlElement xmlElement)
		{
			base.Load(xmlElement);
			foreach (XmlNode node in xmlElement.ChildNodes)
			{
				XmlElement child = node as XmlElement;
				if (child == null)
					continue;
				Type type = _display.LayoutManager.RegionMap[child.Name];
				if (type == null)
					throw new ArgumentException("Unknown region <" + child.Name + ">");
				Region region = (Region)Activator.CreateInstance(type, _display);
				region.Load(child);
				regions.Add(region);
			}
		}
	}
}
