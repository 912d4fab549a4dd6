/*
 * Binds a scrolling title and a transport icon to Program.MediaState.Video. The title subscribes
 * to MediaChanged when loaded and only requests a repaint when the event fires, reading MediaName
 * again at draw time; Deactivate detaches it. The transport icon reads MediaControl through
 * TransportRegion's state switch.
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
    class VideosTitleRegion : MarqueeTextRegion
    {
        public const string Tag = "videos-title";

        public VideosTitleRegion(Display display)
            : base(display) {
        }

        public override void Load(XmlElement xmlElement) {
            base.Load(xmlElement);
            // The handler is added only after base.Load returns, so a load that throws leaves the
            // region unsubscribed.
            Program.MediaState.Video.MediaChanged += new EventHandler(OnMediaChanged);
        }

        public override void Deactivate() {
            // The layout is no longer shown: the media state lets go of the region.
            Program.MediaState.Video.MediaChanged -= new EventHandler(OnMediaChanged);
            base.Deactivate();
        }

        public override String Text {
            get {
                return Program.MediaState.Video.MediaName;
            }
        }

        protected override Font Font {
            get {
                return ((MceDisplay)_display).Theme.MediumFont;
            }
        }

        void OnMediaChanged(object sender, EventArgs e) {
            Invalidate();
        }
    }

    class VideosTransportRegion : TransportRegion {
        public const string Tag = "videos-transport";

        public VideosTransportRegion(Display display)
            : base(display) {
        }

        protected override Font Font {
            get {
                return ((MceDisplay)_display).Theme.MediumFont;
            }
        }

        public override TransportState Transport {
            get {
                // The Video MediaControl value picks the icon. Slow motion, unknown and unlisted
                // states show the stop picture.
                return Program.MediaState.Video.MediaControl;
            }
        }
    }
}
