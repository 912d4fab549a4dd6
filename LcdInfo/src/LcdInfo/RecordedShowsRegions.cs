/*
 * Supplies the regions a layout can place for a recorded show: title, channel, rating, play-state
 * icon, elapsed time, progress bar and duration, each reading Program.MediaState.TVRecorded
 * whenever it is drawn. The title, channel and rating regions attach an OnMediaChanged handler to
 * TVRecorded.MediaChanged in Load and detach it in Deactivate, and those handlers only call
 * Invalidate so the next paint reads fresh text. The transport, elapsed, progress and duration
 * regions attach no handler and read their values at draw time. Every region gets its font by
 * casting the display to MceDisplay, so it must be built with an MceDisplay.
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
    /// Scrolling title of a recorded show.
    /// </summary>
    class RecordedShowsTitleRegion : MarqueeTextRegion {
        public const string Tag = "recorded-shows-title";

        public RecordedShowsTitleRegion(Display display)
            : base(display) {
        }

        /// <summary>
        /// Base settings load before the handler is attached; each call of Load attaches one more
        /// handler and each Deactivate detaches one.
        /// </summary>
        public override void Load(XmlElement xmlElement) {
            base.Load(xmlElement);
            // Unlike the TV title, this only redraws on a change and does not rebuild the scroll
            // timeline.
            Program.MediaState.TVRecorded.MediaChanged += new EventHandler(OnMediaChanged);
        }

        public override void Deactivate() {
            // The layout is no longer shown: the media state lets go of the region.
            Program.MediaState.TVRecorded.MediaChanged -= new EventHandler(OnMediaChanged);
            base.Deactivate();
        }

        /// <summary>
        /// Read on every paint and passed through as TVRecorded reports it; no trimming is set
        /// here, unlike the TV title region.
        /// </summary>
        public override String Text {
            get {
                return Program.MediaState.TVRecorded.MediaName;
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

        /// <summary>
        /// Adds nothing to the base painting.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e) {
            base.OnPaint(e);
        }
    }

    class RecordedShowsChannelRegion : TextRegion {
        public const string Tag = "recorded-shows-channel";

        public RecordedShowsChannelRegion(Display display)
            : base(display) {
        }

        public override void Load(XmlElement xmlElement) {
            base.Load(xmlElement);
            Program.MediaState.TVRecorded.MediaChanged += new EventHandler(OnMediaChanged);
        }

        public override void Deactivate() {
            // The layout is no longer shown: the media state lets go of the region.
            Program.MediaState.TVRecorded.MediaChanged -= new EventHandler(OnMediaChanged);
            base.Deactivate();
        }

        /// <summary>
        /// String.Format writes a null Channel as empty text, so the result is then "Channel " with
        /// nothing after it.
        /// </summary>
        public override String Text {
            get {
                // Prefixes the channel, e.g. 4 gives "Channel 4".
                return String.Format("Channel {0}", Program.MediaState.TVRecorded.Channel);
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

    class RecordedShowsRatingRegion : TextRegion {
        public const string Tag = "recorded-shows-rating";

        public RecordedShowsRatingRegion(Display display)
            : base(display) {
        }

        public override void Load(XmlElement xmlElement) {
            base.Load(xmlElement);
            Program.MediaState.TVRecorded.MediaChanged += new EventHandler(OnMediaChanged);
        }

        public override void Deactivate() {
            // The layout is no longer shown: the media state lets go of the region.
            Program.MediaState.TVRecorded.MediaChanged -= new EventHandler(OnMediaChanged);
            base.Deactivate();
        }

        /// <summary>
        /// No fallback text is supplied here, so an empty or missing rating reaches the base region
        /// unchanged.
        /// </summary>
        public override String Text {
            get {
                // Parental rating as the media state reports it.
                return Program.MediaState.TVRecorded.ParentalAdvisoryRating;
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

    class RecordedShowsTransportRegion : TransportRegion {
        public const string Tag = "recorded-shows-transport";

        public RecordedShowsTransportRegion(Display display)
            : base(display) {
        }

        protected override Font Font {
            get {
                return ((MceDisplay)_display).Theme.MediumFont;
            }
        }

        /// <summary>
        /// The base Bitmap getter turns this state into one of the images loaded in
        /// TransportRegion.Load; Stop, SlowMotion, Unknown and any unlisted state all show the stop
        /// image.
        /// </summary>
        public override TransportState Transport {
            get {
                return Program.MediaState.TVRecorded.MediaControl;
            }
        }
    }

    class RecordedShowsElapsedRegion : TimespanRegion {
        public const string Tag = "recorded-shows-elapsed";

        public RecordedShowsElapsedRegion(Display display)
            : base(display) {
        }

        /// <summary>
        /// Elapsed position in the recording in seconds, read fresh each time the base region asks
        /// for it.
        /// </summary>
        public override int TimespanSeconds {
            get {
                return Program.MediaState.TVRecorded.TrackTime;
            }
        }

        protected override Font Font {
            get {
                return ((MceDisplay)_display).Theme.SmallestFont;
            }
        }
    }

    /// <summary>
    /// Bar from 0 to the whole recording length, filled by the elapsed track time.
    /// </summary>
    class RecordedShowsProgressRegion : ImageProgressRegion {
        public const string Tag = "recorded-shows-progress";

        public RecordedShowsProgressRegion(Display display)
            : base(display) {
        }

        public override int Minimum {
            get {
                return 0;
            }
        }

        /// <summary>
        /// Maximum is the whole recording length and Value the elapsed time, both in seconds, so a
        /// Value of 900 with a Maximum of 3600 lies a quarter of the way along the 0 to 3600 range.
        /// </summary>
        public override int Maximum {
            get {
                return Program.MediaState.TVRecorded.MediaTime;
            }
        }

        public override int Value {
            get {
                return Program.MediaState.TVRecorded.TrackTime;
            }
        }
    }

    /// <summary>
    /// Full recording length in seconds.
    /// </summary>
    class RecordedShowsDurationRegion : TimespanRegion {
        public const string Tag = "recorded-shows-duration";

        public RecordedShowsDurationRegion(Display display)
            : base(display) {
        }

        public override int TimespanSeconds {
            get {
                return Program.MediaState.TVRecorded.MediaTime;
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
