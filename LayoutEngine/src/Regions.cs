/*
 * Holds Region objects in insertion order, with typed add and indexed access over CollectionBase's
 * untyped inner list.
 */
namespace LayoutEngine
{
    public class Regions : System.Collections.CollectionBase
    {
        public LayoutEngine.Region this[int index]
        {
            get
            {
                return (LayoutEngine.Region) InnerList[index];
            }
            set
            {
                InnerList[index] = value;
            }
        }

        public void Add(LayoutEngine.Region region)
        {
            // Appends at the end, so the new region's index is the previous Count.
            InnerList.Add(region);
        }
    }

}
