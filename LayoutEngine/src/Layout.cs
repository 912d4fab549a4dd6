using System;
using System.Drawing;
using System.IO;
using System.Xml;
using LibDriverCoreClient;

namespace LayoutEngine
{
	/// <summary>
	/// A screen: the regions of the file {id}.xml in the display's resource folder, whose root
	/// element &lt;layout&gt; holds them as a group the size of the display. Its "priority"
	/// attribute (an ePriority name) is the priority of the frames sent from it.
	/// </summary>
	public class Layout
	{
		string id;
		Display display;
		GroupRegion root;
		ePriority priority = ePriority.Normal;

		public Layout(string id, Display display)
		{
			this.id = id;
			this.display = display;
		}

		public string ID { get { return id; } }
		public bool Loaded { get { return root != null; } }
		public ePriority Priority { get { return priority; } }
		public Bitmap Buffer { get { return root.Buffer; } }

		public string FileName
		{
			get { return Path.Combine(display.ResourceFolder, id + ".xml"); }
		}

		public void Load()
		{
			XmlDocument doc = new XmlDocument();
			doc.XmlResolver = null;
			doc.Load(FileName);
			XmlElement element = doc.DocumentElement;
			if (element.HasAttribute("priority"))
				priority = (ePriority)Enum.Parse(typeof(ePriority), element.GetAttribute("priority"), true);

			GroupRegion group = new GroupRegion(display);
			group.SetSize(display.Size);
			group.Load(element);
			root = group;
		}

		public void Activate()
		{
			root.Activate();
		}

		public void Deactivate()
		{
			root.Deactivate();
		}

		public void OnTick()
		{
			root.OnTick();
		}

		/// <summary>Repaints what changed; true when the buffer was painted.</summary>
		public bool Update()
		{
			return root.Update();
		}
	}
}
