using System;
using System.Collections.Specialized;
using System.Collections;
using System.Xml;
using System.Reflection;

namespace LcdStudio.CoreInterfaces
{
	public class StringManager
	{
		/// <summary>
		/// Name of current language loaded
		/// </summary>
		private static string _Language = "English";
		/// <summary>
		/// Language container (key->value)
		/// </summary>
		private static StringDictionary _Dictionary = new StringDictionary();

		/// <summary>
		/// An unknown string is stored as its own translation, so Save writes out every string seen
		/// so far for later translation.
		/// </summary>
		public static string GetString(string input) 
		{
			if(_Dictionary.ContainsKey(input)) 
			{
				return _Dictionary[input];
			}
			else 
			{
				// we do not have a translation  for this input, so just pass it through 
				_Dictionary[input] = input;
				// We do this so that we can populate our _Dictionary
				// when we save 
				return input;
			}
		}
		/// <summary>
		/// If the user does not want to use the wrapper method to localize
		/// then they can call this function. The wrapper is useful if you have no real Dialog 
		/// Class to attach this to, or you need to customize generic dialogs
		/// </summary>
		/// <param name="Key">String resource identifier</param>
		/// <param name="Default">Value to default to if the Key is not found</param>
		/// <returns>The translated string</returns>
		public static string GetString(string Key,string Default) 
		{
			if(_Dictionary.ContainsKey(Key)) 
			{
				return _Dictionary[Key];
			}
			else 
			{
				// we do not have a translation  for this input, so just pass it through 
				_Dictionary[Key] = Default;
				// We do this so that we can populate our _Dictionary
				// when we save 
				return Default;
			}

		}
		/// <summary>
		/// Keys are sorted and entries with an empty value are skipped, so the file lists only
		/// strings that have text.
		/// </summary>
		public static void Save(string FileName) 
		{
			XmlDocument doc = new XmlDocument();
			XmlNode root = doc.CreateNode(XmlNodeType.Element,"StringTable","");
			// Add the data for the language attribute
			XmlAttribute attr = doc.CreateAttribute("Language");
			attr.Value = _Language;
			root.Attributes.Append(attr);
			doc.AppendChild(root);
			// sort the keys for easer traslation 

			IEnumerator enums = _Dictionary.Keys.GetEnumerator();
			ArrayList list = new ArrayList();
			enums.Reset();
			while(enums.MoveNext()) 
			{
				// If the value in the dictionary is blank don't add it ( no reason to translate it! ) 
				if(_Dictionary[enums.Current.ToString()] != "")
					list.Add(enums.Current.ToString());
			}
			list.Sort();
			for(int i = 0; i < list.Count ;i ++) 
			{
				if(_Dictionary[(string)list[i]] == null || _Dictionary[(string)list[i]].Length ==0)
					continue;
				XmlNode node = doc.CreateNode(XmlNodeType.Element,"StringItem","");
				XmlAttribute attrKey = doc.CreateAttribute("Key");
				XmlAttribute attrValue = doc.CreateAttribute("Value");
				attrKey.Value = (string)list[i];
				attrValue.Value = _Dictionary[(string)list[i]];
				node.Attributes.Append(attrKey);
				node.Attributes.Append(attrValue);
				root.AppendChild(node);

			}
			doc.Save(FileName);

		}
		public static void Load(string FileName) 
		{
			XmlDocument doc = new XmlDocument();
			// With no resolver, external entities and DTDs in the file are not fetched.
			doc.XmlResolver = null;
			doc.Load(FileName);
			// Entries are merged into the current table; keys already present are overwritten and
			// none are removed, and the Language attribute is not read.
			foreach(XmlNode node in doc.SelectNodes("//StringItem")) 
			{
				// An item with no Key or Value attribute throws here.
				string key = node.Attributes["Key"].Value;
				string val = node.Attributes["Value"].Value;
				_Dictionary[key] = val;
			}
		}
		/// <summary>
		/// A key that is present is applied to the object; a key that is missing is filled from the
		/// object's current text, so untranslated text is gathered for saving.
		/// </summary>
		public static void Localize(object o) 
		{
			// Search for any Text or Description properties, and load the values from the 
			// language table if and only if the language table has a translation 
			// otherwise add to the table (for eventual translation by the native 
			// translator of that language. 
			Type type = o.GetType();
			try 
			{
				// Look for this windows.forms "Parent's" Text Property first and do that value
				PropertyInfo text = type.GetProperty("Text");
				string s;
				if(text != null) 
				{
					// The key is the full type name plus ".Text", so every instance of one form
					// type shares one entry.
					s = type.FullName + ".Text";
					if(_Dictionary.ContainsKey(s)) 
					{
						try 
						{
							text.SetValue(o,_Dictionary[s],null);
						}
						catch 
						{
						}
					}
					else 
					{
						// Add an entry to dictionary for this item
						string toBeTranslated = (string)text.GetValue(o,null);
						if(toBeTranslated != "")
							_Dictionary[s] = toBeTranslated;
					}
						
				}

				// Only private or internal instance fields declared on this type itself are
				// scanned, which is where designer generated controls are kept.
				FieldInfo [] fields = type.GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
				foreach(FieldInfo f in fields) 
				{
					// Now search gui components themselves 
					// i.e. any winforms small object ( so not containers )
					PropertyInfo[] inner = f.FieldType.GetProperties();
					PropertyInfo found;
					for(int i = 0; i < inner.Length; i ++) 
					{
						// to reduce on syntax below we add the logical jump to an element called found
						// the net effect is the same 
						if(inner[i].Name.IndexOf("Text") != -1 || inner[i].Name.IndexOf("Description") != -1) 
						{
							// Only handle strings for now ( this is all that we need )
							if(inner[i].PropertyType == typeof(string))
							{
								found = inner[i];
							} else found = null;
						}
						else found = null;
						if(found != null) 
						{
							// assemble the key 
							string thisKey = type.FullName + "." + f.ToString() + inner[i].Name;

							if(_Dictionary.ContainsKey(thisKey)) 
							{
								try 
								{
									// A null field makes SetValue throw, and the empty catch skips
									// that property.
									found.SetValue(f.GetValue(o),_Dictionary[thisKey],null);
								}
								catch 
								{
								}
							}
							else if(f.GetValue(o) != null) 
							{
								// Add an entry to dictionary for this item (a control not made yet
								// has no text to gather)
								string toBeTranslated = (string)found.GetValue(f.GetValue(o),null);
								if(toBeTranslated != "")
									_Dictionary[thisKey] = toBeTranslated;
							}

						}
					}
				}
				
			}
			catch(Exception e) 
			{
				throw e;
			}
		}
	}
}
