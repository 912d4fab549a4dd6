/*
 * Holds TimelineSegment objects in insertion order, with typed add and indexed access over
 * CollectionBase's untyped inner list.
 */
namespace LayoutEngine
{
    public class TimelineSegments : System.Collections.CollectionBase
    {
        public void Add(LayoutEngine.TimelineSegment segment)
        {
            InnerList.Add(segment);
        }
        public LayoutEngine.TimelineSegment this[int index]
        {
            get
            {
                // An index below zero or not less than Count throws ArgumentOutOfRangeException.
                return (LayoutEngine.TimelineSegment)InnerList[index];
            }
            set
            {
                InnerList[index] = value;
            }
        }
    }
}
