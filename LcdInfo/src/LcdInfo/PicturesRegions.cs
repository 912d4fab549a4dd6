/*
 * Shows the current picture's name as scrolling text and the slideshow's play state as an icon,
 * both read from Program.MediaState.Pictures. The title region listens for MediaChanged and also
 * checks CurrentPicture itself on every Text read. A change of picture therefore rebuilds its
 * timeline even when no event arrives.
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
    class PictureTitleRegion : MarqueeTextRegion
    {
        public const string Tag = "pictures-title";

        public PictureTitleRegion(Display display)
            : base(display) {
        }

        public override void Load(XmlElement xmlElement) {
            base.Load(xmlElement);
            Program.MediaState.Pictures.MediaChanged += new EventHandler(OnMediaChanged);
        }

        public override void Deactivate() {
            // The layout is no longer shown: the media state lets go of the region.
            Program.MediaState.Pictures.MediaChanged -= new EventHandler(OnMediaChanged);
            base.Deactivate();
        }

        /// <summary>
        /// The last picture name seen by Text, compared with each new read.
        /// </summary>
        String _CurrentPicture = String.Empty;
        public override String Text {
            get {
                String txt = Program.MediaState.Pictures.CurrentPicture;
                // String != compares values, so only a different name causes the rebuild. A name
                // that stays the same across reads costs only the comparison.
                if (txt != _CurrentPicture) {
                    _CurrentPicture = txt;
                    base.CreateTimeline();
                    Invalidate();
                }
                return txt;
            }
        }

        protected override Font Font {
            get {
                return ((MceDisplay)_display).Theme.MediumFont;
            }
        }

        void OnMediaChanged(object sender, EventArgs e) {
            base.CreateTimeline();
            Invalidate();
        }
    }

    class PicturesTransportRegion : TransportRegion {
        public const string Tag = "pictures-transport";

        public PicturesTransportRegion(Display display)
            : base(display) {
        }

        protected override Font Font {
            get {
                return ((MceDisplay)_display).Theme.MediumFont;
            }
        }

        public override TransportState Transport {
            get {
                return Program.MediaState.Pictures.MediaControl;
            }
        }
    }
}
