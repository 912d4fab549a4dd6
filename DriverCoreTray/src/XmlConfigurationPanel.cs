/*
 * Reads an XML panel description into typed item objects and turns them into a fixed-size Windows
 * Forms dialog whose controls sit at absolute positions. XmlConfigPanel loads the XML, takes the
 * size and title from the ConfigPanel root, and creates one item object per recognized child
 * element in document order. XmlFormBuilder.BuildForm then maps each item to a control and stores
 * the item's ID in the control's Tag. When a button whose ID is ok or test is clicked,
 * XmlFormInstance serializes the tagged controls into an XmlSettings string and passes it to the
 * OnOk or OnTest subscribers.
 */
using System;
using System.Xml;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace DriverCoreTray
{
	// ==============================================================
	internal class XmlConfigItemBase
	{
		#region Data

		private int _X;
		private int _Y;
		private int _Width;
		private int _Height;
		private string _ID;
		private string _Tooltip;

		#endregion Data
		#region Properties

		public int X
		{
			get { return _X; }
		}

		public int Y
		{
			get { return _Y; }
		}

		public int Width
		{
			get { return _Width; }
		}

		public int Height
		{
			get { return _Height; }
		}

		public string ID
		{
			get { return _ID; }
		}

		public string ToolTip
		{
			get { return _Tooltip; }
		}

		#endregion Properties
		#region Construction

		/// <summary>
		/// The x, y, Width, Height and ID attributes are required. A missing one makes the indexer
		/// return null and the .Value access throw, and a non-integer coordinate makes int.Parse
		/// throw. Attribute names are case-sensitive, so lowercase x and y sit next to capitalized
		/// Width and Height. ToolTip is optional and stays null when absent.
		/// </summary>
		public XmlConfigItemBase(XmlNode baseNode)
		{
			this._X = int.Parse(baseNode.Attributes["x"].Value);
			this._Y = int.Parse(baseNode.Attributes["y"].Value);
			this._Width = int.Parse(baseNode.Attributes["Width"].Value);
			this._Height = int.Parse(baseNode.Attributes["Height"].Value);
			this._ID = baseNode.Attributes["ID"].Value;

			XmlAttribute tooltip = baseNode.Attributes["ToolTip"];

			if (tooltip != null)
				this._Tooltip = tooltip.Value;
		}

		#endregion Construction
	}
	// ==============================================================
	internal class XmlConfigItemButton : XmlConfigItemBase
	{
		#region Data

		private string _Text;

		#endregion Data
		#region Properties

		public string Text
		{
			get { return this._Text; }
		}

		#endregion Properties
		#region Construction

		/// <summary>
		/// Text is required in the same way as the base attributes.
		/// </summary>
		public XmlConfigItemButton(XmlNode baseNode)
			: base(baseNode)
		{
			this._Text = baseNode.Attributes["Text"].Value;
		}

		#endregion Construction
	}
	
	// ==============================================================
	internal class XmlConfigItemComboBox : XmlConfigItemBase
	{
		#region Data

		/// <summary>
		/// AsReadOnly wraps the live list, so callers can read the items but cannot add or remove
		/// them.
		/// </summary>
		public ReadOnlyCollection<XmlConfigItemComboBoxItem> Items
		{
			get
			{
				return this._Items.AsReadOnly();
			}
		}

		private List<XmlConfigItemComboBoxItem> _Items = new List<XmlConfigItemComboBoxItem>();

		#endregion Data
		#region Construction

		/// <summary>
		/// SelectNodes("Item") is a relative path, so only direct Item children are collected, in
		/// document order, and that order becomes the drop-down order.
		/// </summary>
		public XmlConfigItemComboBox(XmlNode baseNode)
			: base(baseNode)
		{
			this._Items = new List<XmlConfigItemComboBoxItem>();
			
			foreach (XmlNode n in baseNode.SelectNodes("Item"))
			{
				XmlConfigItemComboBoxItem item = new XmlConfigItemComboBoxItem(n);
				this._Items.Add(item);
			}
		}

		#endregion Construction
	}

	// ==============================================================
	internal class XmlConfigItemComboBoxItem
	{
		#region Data

		private string _Key;
		private string _Value;
		private bool _Selected;

		#endregion Data
		#region Properties

		public string Key
		{
			get { return this._Key; }
		}

		public string Value
		{
			get { return this._Value; }
		}

		public bool Selected
		{
			get { return this._Selected; }
		}

		#endregion Properties
		#region Construction

		/// <summary>
		/// Key and Value are required. Selected becomes true only when the attribute is present and
		/// equals "true" in any letter case, so a value such as "yes" or "1" leaves it false.
		/// </summary>
		public XmlConfigItemComboBoxItem(XmlNode baseNode)
		{
			this._Key = baseNode.Attributes["Key"].Value;
			this._Value = baseNode.Attributes["Value"].Value;

			XmlAttribute attrib = baseNode.Attributes["Selected"];

			if (attrib != null)
			{
				if (attrib.Value.ToLower() == "true")
				{
					this._Selected = true;
				}
			}
		}

		#endregion Construction
		#region Display

		/// <summary>
		/// The ComboBox shows items through ToString, so users see Value while
		/// GetConfigurationString saves Key. For example, Key="1" Value="Fast" displays Fast and
		/// writes 1.
		/// </summary>
		public override string ToString()
		{
			return this._Value;
		}

		#endregion Display
	}

	// ==============================================================
	internal class XmlConfigItemLabel : XmlConfigItemBase
	{
		#region Data

		private string _Text;

		#endregion Data
		#region Properties

		public string Text
		{
			get { return this._Text; }
		}

		#endregion Properties
		#region Construction

		public XmlConfigItemLabel(XmlNode baseNode)
			: base(baseNode)
		{
			this._Text = baseNode.Attributes["Text"].Value;
		}

		#endregion Construction
	}

	// ==============================================================
	internal class XmlConfigItemTextBox : XmlConfigItemBase
	{
		#region Data

		private string _Value;

		#endregion Data
		#region Properties

		public string Value
		{
			get { return this._Value; }
		}

		#endregion Properties
		#region Construction

		/// <summary>
		/// Value is optional, unlike Text on labels and buttons, and stays null when absent.
		/// </summary>
		public XmlConfigItemTextBox(XmlNode baseNode)
			: base(baseNode)
		{
			if (baseNode.Attributes["Value"] != null)
				this._Value = baseNode.Attributes["Value"].Value;
		}

		#endregion Construction
	}

	// ==============================================================
	internal class XmlConfigPanel
	{
		#region Data

		private XmlDocument _Dom;
		private int _Width;
		private string _Title;
		private int _Height;

		public ReadOnlyCollection<XmlConfigItemBase> Items
		{
			get
			{
				return this._Items.AsReadOnly();
			}
		}

		private List<XmlConfigItemBase> _Items = new List<XmlConfigItemBase>();

		#endregion Data
		#region Properties

		public string Title
		{
			get { return this._Title; }
		}

		public int Width
		{
			get { return this._Width; }
		}

		public int Height
		{
			get { return this._Height; }
		}

		#endregion Properties
		#region Parsing

		public XmlConfigPanel(string xml)
		{
			this._Items = new List<XmlConfigItemBase>();
			this._Dom = new XmlDocument();
			// With a null resolver, LoadXml does not fetch external resources such as DTDs
			// referenced by the input.
			this._Dom.XmlResolver = null;
			this._Dom.LoadXml(xml);

			//Parse header information
			XmlNode panelNode = this._Dom.SelectSingleNode("ConfigPanel");

			// Title and both dimensions are required once the root element exists.
			if (panelNode != null)
			{
				this._Width = int.Parse(panelNode.Attributes["Width"].Value);
				this._Height = int.Parse(panelNode.Attributes["Height"].Value);
				this._Title = panelNode.Attributes["Title"].Value;
			}

			//Parse all the child items
			foreach (XmlNode n in panelNode.ChildNodes)
			{
				// Matching is by exact, case-sensitive element name. Any other child node,
				// including comments, is skipped without error.
				switch (n.Name)
				{
					case "TextBox":
						{
							XmlConfigItemTextBox tb = new XmlConfigItemTextBox(n);
							this._Items.Add(tb);
							break;
						}
					case "Label":
						{
							XmlConfigItemLabel il = new XmlConfigItemLabel(n);
							this._Items.Add(il);

							break;
						}
					case "Button":
						{
							XmlConfigItemButton bt = new XmlConfigItemButton(n);
							this._Items.Add(bt);
							break;
						}
					case "ComboBox":
						{
							XmlConfigItemComboBox cb = new XmlConfigItemComboBox(n);
							this._Items.Add(cb);
							break;
						}
				}
			}
		}

		#endregion Parsing
	}

	// ==============================================================
	internal class XmlFormBuilder
	{
		#region Attribute Parsing

		/// <summary>
		/// DropDownList keeps the user from typing free text, so every selection is one of the
		/// XmlConfigItemComboBoxItem objects added here.
		/// </summary>
		private static void BuildComboBox(XmlFormInstance form, XmlConfigItemComboBox cb)
		{
			ComboBox combo = new ComboBox();
			combo.Left = cb.X;
			combo.Top = cb.Y;
			combo.Width = cb.Width;
			combo.Height = cb.Height;
			combo.Tag = cb.ID;
			combo.DropDownStyle = ComboBoxStyle.DropDownList;

			foreach (XmlConfigItemComboBoxItem i in cb.Items)
			{
				// Add returns the new item's index. Each Selected item overwrites SelectedIndex,
				// so if several are marked, the last one wins. If none is marked, the index stays
				// -1 and the saved value is empty.
				int x = combo.Items.Add(i);

				if (i.Selected)
					combo.SelectedIndex = x;
			}

			form.Controls.Add(combo);
		}

		private static void BuildButton(XmlFormInstance form, XmlConfigItemButton bt)
		{
			Button button = new Button();
			button.Text = bt.Text;
			button.Left = bt.X;
			button.Top = bt.Y;
			button.Width = bt.Width;
			button.Height = bt.Height;
			button.Tag = bt.ID;

			// The comparison ignores case, so "OK" and "Ok" both wire up the OK handler. A button
			// with any other ID gets no click handler.
			switch (bt.ID.ToLower())
			{
				case "ok":
					{
						button.Click += form.Execute_OK;
						break;
					}
				case "test":
					{
						button.Click += form.Execute_Test;
						break;
					}
			}

			form.Controls.Add(button);
		}

		private static void BuildLabel(XmlFormInstance form, XmlConfigItemLabel il)
		{
			Label label = new Label();
			label.Text = il.Text;
			label.Left = il.X;
			label.Top = il.Y;
			label.Width = il.Width;
			label.Height = il.Height;
			label.Tag = il.ID;

			form.Controls.Add(label);
		}

		private static void BuildTextBox(XmlFormInstance form, XmlConfigItemTextBox tb)
		{
			TextBox textBox = new TextBox();
			textBox.Text = tb.Value;
			textBox.Left = tb.X;
			textBox.Top = tb.Y;
			textBox.Width = tb.Width;
			textBox.Height = tb.Height;
			textBox.Tag = tb.ID;

			form.Controls.Add(textBox);
		}

		#endregion Attribute Parsing
		#region Build Form

		/// <summary>
		/// Width and Height set the outer form size, borders and caption included. Controls are
		/// added in panel item order, which is also the order GetConfigurationString writes them.
		/// </summary>
		public static XmlFormInstance BuildForm(XmlConfigPanel panel)
		{
			XmlFormInstance form = new XmlFormInstance();
			form.Width = panel.Width;
			form.Height = panel.Height;
			form.ControlBox = false;
			form.Text = panel.Title;
			form.FormBorderStyle = FormBorderStyle.FixedDialog;
			form.StartPosition = FormStartPosition.CenterScreen;

			foreach (XmlConfigItemBase i in panel.Items)
			{
				// Exact type equality is used, so a subclass of one of these item types would
				// produce no control.
				Type t = i.GetType();

				if (t == typeof(XmlConfigItemLabel))
				{
					BuildLabel(form, (XmlConfigItemLabel)i);
				}

				if (t == typeof(XmlConfigItemTextBox))
				{
					BuildTextBox(form, (XmlConfigItemTextBox)i);
				}

				if (t == typeof(XmlConfigItemButton))
				{
					BuildButton(form, (XmlConfigItemButton)i);
				}

				if (t == typeof(XmlConfigItemComboBox))
				{
					BuildComboBox(form, (XmlConfigItemComboBox)i);
				}
			}

			return form;
		}

		#endregion Build Form
	}

	// ==============================================================
	internal class XmlFormInstance : System.Windows.Forms.Form
	{
		#region Events

		/// <summary>
		/// Subscribers receive the XmlSettings string built by GetConfigurationString.
		/// </summary>
		public delegate bool DataDelegate(string data);

		public event DataDelegate OnTest;
		public event DataDelegate OnOk;

		/// <summary>
		/// Every control with a non-empty Tag produces an Item. Because every built control gets
		/// the required ID as its Tag, labels and buttons also produce an Item, but with an empty
		/// Value. For example, a text box with ID Port holding 80 yields
		/// &lt;XmlSettings&gt;&lt;Item Name="Port" Value="80" /&gt;&lt;/XmlSettings&gt;.
		/// </summary>
		public string GetConfigurationString()
		{
			XmlDocument dom = new XmlDocument();
			XmlNode configRoot = dom.CreateNode(XmlNodeType.Element, "XmlSettings", "");
			dom.AppendChild(configRoot);

			foreach (Control c in this.Controls)
			{
				if (c.Tag != null && c.Tag.ToString() != "")
				{
					XmlNode item = dom.CreateNode(XmlNodeType.Element, "Item", "");
					XmlAttribute name = dom.CreateAttribute("Name");
					XmlAttribute value = dom.CreateAttribute("Value");

					name.Value = c.Tag.ToString();
					value.Value = "";

					/* POSSIBLE ERRORS:
					 * 1) This code assumes that output elements will be one of the following:
					 *		- ComboBox
					 *		- TextBox
					 */

					if (c.GetType() == typeof(ComboBox))
					{
						ComboBox cb = (ComboBox)c;
						// This cast holds because BuildComboBox fills every combo with
						// XmlConfigItemComboBoxItem objects. SelectedItem is null when nothing is
						// chosen, so the value stays empty.
						XmlConfigItemComboBoxItem cbii = (XmlConfigItemComboBoxItem)cb.SelectedItem;

						if (cbii != null)
						{
							value.Value = cbii.Key;
						}
					}

					if (c.GetType() == typeof(TextBox))
					{
						TextBox tb = (TextBox)c;
						value.Value = tb.Text;
					}

					item.Attributes.Append(name);
					item.Attributes.Append(value);
					configRoot.AppendChild(item);
				}
			}

			return dom.OuterXml;
		}

		/// <summary>
		/// The form closes only when the OnOk subscriber returns true, so returning false keeps the
		/// dialog open for the user to correct input. With several subscribers, the multicast call
		/// yields the last one's result. With no subscriber, the form closes at once.
		/// </summary>
		public void Execute_OK(object sender, EventArgs args)
		{
			if (OnOk != null)
			{
				if (OnOk(this.GetConfigurationString()))
				{
					this.Close();
				}
			}
			else
			{
				this.Close();
			}
		}

		/// <summary>
		/// Test never closes the form, and the subscriber's return value is ignored.
		/// </summary>
		public void Execute_Test(object sender, EventArgs args)
		{
			if (OnTest != null)
			{
				OnTest(this.GetConfigurationString());
			}
		}

		public void Execute_Cancel(object sender, EventArgs args)
		{
			//Cancel form only actually :)
			this.Close();
		}

		#endregion Events
		#region Plumbing

		private void InitializeComponent()
		{
			this.SuspendLayout();
			// 
			// XmlFormInstance
			// 
			this.ClientSize = new System.Drawing.Size(284, 264);
			this.ControlBox = false;
			this.Name = "XmlFormInstance";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "XmlConfigPanel";
			this.ResumeLayout(false);

		}

		#endregion Plumbing
	}
}
