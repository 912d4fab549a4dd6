/*
 * Shows the tuned frequency string from Program.MediaState.Radio in the theme's large font. The
 * region subscribes to the radio MediaChanged event once when loaded and repaints on each change;
 * Deactivate detaches it. The text itself is read fresh on every access.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

using LayoutEngine;
using FastBitmap;
using Microsoft.MediaCenter.Samples.MediaState;

namespace LcdInfo
{
    class RadioFrequencyRegion : TextRegion
    {
        public const string Tag = "radio-frequency";

        public RadioFrequencyRegion(Display display)
            : base(display) {
        }

        public override void Load(XmlElement xmlElement) {
            base.Load(xmlElement);
            Program.MediaState.Radio.MediaChanged += new EventHandler(OnMediaChanged);
        }

        public override void Deactivate() {
            // The layout is no longer shown: the media state lets go of the region.
            Program.MediaState.Radio.MediaChanged -= new EventHandler(OnMediaChanged);
            base.Deactivate();
        }

        public override String Text {
            get {
                // Already a string, so it is drawn as the media state formats it.
                return Program.MediaState.Radio.Frequency;
            }
        }

        protected override Font Font {
            get {
                return ((MceDisplay)_display).Theme.LargeFont;
            }
        }

        void OnMediaChanged(object sender, EventArgs e) {
            Invalidate();
        }
    }
}
