using System;
using System.Collections;

namespace LayoutEngine
{
	/// <summary>
	/// Summary description for RegionMap.
	/// </summary>
	public class RegionMap : DictionaryBase
	{
		/// <summary>
		/// Look up a type given a region ID.
		/// </summary>
		public Type this[string id]
		{
			get { return (Type)InnerHashtable[id];	}
			set { InnerHashtable[id] = value;		}
		}
	
		/// <summary>
		/// Add a region type to the region map
		/// </summary>
		public void Add(string id, Type type)
		{
			// Adding an id that is already present throws; the indexer setter replaces the entry
			// instead.
			InnerHashtable.Add(id, type);
		}
		/// <summary>
		/// Add a region type to the region map
		/// </summary>
		public void Add(string id, string type)
		{
			// Type.GetType returns null for a name it cannot resolve, so that id then maps to
			// null.
			Add(id, Type.GetType(type));
		}

		#region Constructors

		/// <summary>
		/// Create a  new, default RegionMap mapping Tag names to Types.
		/// </summary>
		public RegionMap()
		{
			AddRegions();
		}

		#endregion

		#region Private functions

		/// <summary>
		/// Add a default set of region Types to the given region map.
		/// </summary>
		protected void AddRegions()
		{
			// These keys match the Tag constants of the region classes, so the XML element names
			// select the type.
			Add("text",			typeof(TextRegion));
			Add("marquee-text",	typeof(MarqueeTextRegion));
			Add("image",		typeof(ImageRegion));
			Add("group",		typeof(GroupRegion));
			Add("sequence",		typeof(SequenceRegion));
		}
		#endregion
	}
}
