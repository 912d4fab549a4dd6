/*
 * Renders the clock and the date as text from DateTime.Now. Both are recomputed on every Text
 * read, with no event or cache, so they stay current as long as the layout keeps redrawing them.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using LayoutEngine;

namespace LcdInfo
{
    public class CurrentTimeRegion : TextRegion
    {
        public const string Tag = "current-time";

        public CurrentTimeRegion(Display display)
            : base(display)
        {
        }

        protected override Font Font
        {
            get
            {
                return ((MceDisplay)_display).Theme.LargeFont;
            }
        }

        public override String Text
        {
            get
            {
                // h gives the hour 1 to 12 without a leading zero, and tt gives the current
                // culture's AM/PM designator. For example, 15:07 shows as 3:07 PM.
                return DateTime.Now.ToString("h:mm tt");
            }
        }
    }

    class CurrentDateRegion : TextRegion
    {
        public const string Tag = "current-date";

        public CurrentDateRegion(Display display)
            : base(display)
        {
        }

        protected override Font Font
        {
            get
            {
                return ((MceDisplay)_display).Theme.SmallestFont;
            }
        }

        public override String Text
        {
            get
            {
                return DateTime.Now.ToString("dddd, MMM d");
            }
        }
    }

}
