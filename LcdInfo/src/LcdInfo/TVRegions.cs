/*
 * Supplies the regions a layout can place for live TV: title, channel, rating, play-state icon,
 * elapsed time, progress bar and duration, each reading Program.MediaState.TV when drawn. The
 * title region attaches its handler in Activate, removing it first so repeated activation leaves a
 * single subscription, and on a media change rebuilds its scroll timeline before invalidating. The
 * channel and rating regions attach in Load and only invalidate, and all three text regions detach
 * in Deactivate. The remaining regions hold no handler and read their values at draw time, each
 * taking its font from the MceDisplay theme.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

using LayoutEngine;
using FastBitmap;
using Microsoft.MediaCenter.Samples.MediaState;

namespace LcdInfo {
    /// <summary>
    /// Scrolling live TV programme title.
    /// </summary>
    class TVTitleRegion : MarqueeTextRegion {
        public const string Tag = "tv-title";

        public TVTitleRegion(Display display)
            : base(display) {
        }

        public override void Activate() {
            // Subscribes on activation, once however often the layout is activated.
            Program.MediaState.TV.MediaChanged -= new EventHandler(OnMediaChanged);
            Program.MediaState.TV.MediaChanged += new EventHandler(OnMediaChanged);
            base.Activate();
        }

        public override void Deactivate() {
            // The layout is no longer shown: the media state lets go of the region.
            Program.MediaState.TV.MediaChanged -= new EventHandler(OnMediaChanged);
            base.Deactivate();
        }

        public override void Load(XmlElement xmlElement) {
            // Set before base.Load so XML can override.
            base.Trimming = TextTrimming.EllipsisWord;
            base.Load(xmlElement);
        }

        public override String Text {
            get {
                return Program.MediaState.TV.MediaName;
            }
        }

        protected override Font Font {
            get {
                return ((MceDisplay)_display).Theme.MediumFont;
            }
        }

        void OnMediaChanged(object sender, EventArgs e) {
            // New programme restarts the scroll timeline.
            base.CreateTimeline();
            Invalidate();
        }
    }

    class TVChannelRegion : TextRegion {
        public const string Tag = "tv-channel";

        public TVChannelRegion(Display display)
            : base(display) {
        }

        /// <summary>
        /// Attaching happens once per Load rather than once per activation, so after a Deactivate
        /// this region hears no further changes until Load runs again.
        /// </summary>
        public override void Load(XmlElement xmlElement) {
            base.Load(xmlElement);
            Program.MediaState.TV.MediaChanged += new EventHandler(OnMediaChanged);
        }

        public override void Deactivate() {
            // The layout is no longer shown: the media state lets go of the region.
            Program.MediaState.TV.MediaChanged -= new EventHandler(OnMediaChanged);
            base.Deactivate();
        }

        /// <summary>
        /// A null Channel formats as empty text, which gives "Channel " with nothing after it.
        /// </summary>
        public override String Text {
            get {
                // e.g. channel 7 gives "Channel 7".
                return String.Format("Channel {0}", Program.MediaState.TV.Channel);
            }
        }

        protected override Font Font {
            get {
                return ((MceDisplay)_display).Theme.SmallFont;
            }
        }

        void OnMediaChanged(object sender, EventArgs e) {
            Invalidate();
        }
    }

    class TVRatingRegion : TextRegion {
        public const string Tag = "tv-rating";

        public TVRatingRegion(Display display)
            : base(display) {
        }

        public override void Load(XmlElement xmlElement) {
            base.Load(xmlElement);
            Program.MediaState.TV.MediaChanged += new EventHandler(OnMediaChanged);
        }

        public override void Deactivate() {
            // The layout is no longer shown: the media state lets go of the region.
            Program.MediaState.TV.MediaChanged -= new EventHandler(OnMediaChanged);
            base.Deactivate();
        }

        /// <summary>
        /// Returned exactly as the media state reports it; no fallback is supplied for an empty or
        /// missing rating.
        /// </summary>
        public override String Text {
            get {
                return Program.MediaState.TV.ParentalAdvisoryRating;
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

    class TVTransportRegion : TransportRegion {
        public const string Tag = "tv-transport";

        public TVTransportRegion(Display display)
            : base(display) {
        }

        protected override Font Font {
            get {
                return ((MceDisplay)_display).Theme.MediumFont;
            }
        }

        /// <summary>
        /// Selects the icon through TransportRegion.Bitmap, where Stop, SlowMotion, Unknown and any
        /// unlisted state all show the stop image.
        /// </summary>
        public override TransportState Transport {
            get {
                return Program.MediaState.TV.MediaControl;
            }
        }
    }

    class TVElapsedRegion : TimespanRegion {
        public const string Tag = "tv-elapsed";

        public TVElapsedRegion(Display display)
            : base(display) {
        }

        /// <summary>
        /// Seconds elapsed in the current programme, read fresh each time the base region asks for
        /// it.
        /// </summary>
        public override int TimespanSeconds {
            get {
                return Program.MediaState.TV.TrackTime;
            }
        }

        protected override Font Font {
            get {
                return ((MceDisplay)_display).Theme.SmallestFont;
            }
        }
    }

    /// <summary>
    /// Bar from 0 to the programme length, filled by the elapsed time.
    /// </summary>
    class TVProgressRegion : ImageProgressRegion {
        public const string Tag = "tv-progress";

        public TVProgressRegion(Display display)
            : base(display) {
        }

        public override int Minimum {
            get {
                return 0;
            }
        }

        /// <summary>
        /// Programme length in seconds; with MediaTime 1800 and TrackTime 600 the value sits a
        /// third of the way along the 0 to 1800 range.
        /// </summary>
        public override int Maximum {
            get {
                return Program.MediaState.TV.MediaTime;
            }
        }

        public override int Value {
            get {
                return Program.MediaState.TV.TrackTime;
            }
        }
    }

    /// <summary>
    /// Programme length in seconds.
    /// </summary>
    class TVDurationRegion : TimespanRegion {
        public const string Tag = "tv-duration";

        public TVDurationRegion(Display display)
            : base(display) {
        }

        public override int TimespanSeconds {
            get {
                return Program.MediaState.TV.MediaTime;
            }
        }

        /// <summary>
        /// Uses the same smallest theme font as the elapsed region.
        /// </summary>
        protected override Font Font {
            get {
                return ((MceDisplay)_display).Theme.SmallestFont;
            }
        }
    }

}
