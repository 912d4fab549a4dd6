/*
 * Binds the layout engine's generic regions to the DVD part of Program.MediaState, giving each one
 * a source value and, where it overrides Font, a font from the theme. The text regions read the
 * disc or chapter name fresh on every Text access and repaint when the DVD MediaChanged event
 * fires. TransportRegion turns a TransportState into one of the icons it loads from PNG files. The
 * time and progress regions expose TrackTime and MediaTime as seconds or as range values. Font
 * getters cast the display to MceDisplay and read its Theme, so such regions need an MceDisplay
 * whose Theme has been set.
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
    /// <summary>
    /// Scrolling disc title. On a media change it calls CreateTimeline before Invalidate, so the
    /// redraw that follows works from a timeline made for the new name.
    /// </summary>
    class DVDTitleRegion : MarqueeTextRegion
    {
        public const string Tag = "dvd-title";

        public DVDTitleRegion(Display display)
            : base(display) {
        }

        public override void Activate() {
            // Subscribes on activation, once however often the layout is activated.
            Program.MediaState.DVD.MediaChanged -= new EventHandler(OnMediaChanged);
            // The removal before the add is what keeps a single handler. A new EventHandler over
            // the same instance and method compares equal to the old one, and removing a handler
            // that is not subscribed does nothing. Without the removal, each activation would add
            // another handler, and each change would cause several repaints.
            Program.MediaState.DVD.MediaChanged += new EventHandler(OnMediaChanged);
            base.Activate();
        }

        public override void Deactivate() {
            // The layout is no longer shown: the media state lets go of the region.
            Program.MediaState.DVD.MediaChanged -= new EventHandler(OnMediaChanged);
            base.Deactivate();
        }

        public override void Load(XmlElement xmlElement) {
            // EllipsisWord cuts overlong text at a word boundary and ends it with an ellipsis.
            base.Trimming = TextTrimming.EllipsisWord;
            base.Load(xmlElement);
        }

        public override String Text {
            get {
                // Read live on each access, so no copy of the name is kept in the region.
                return Program.MediaState.DVD.MediaName;
            }
        }

        protected override Font Font {
            get {
                // The cast throws InvalidCastException if the region was built on a Display that
                // is not an MceDisplay.
                return ((MceDisplay)_display).Theme.MediumFont;
            }
        }

        void OnMediaChanged(object sender, EventArgs e) {
            base.CreateTimeline();
            Invalidate();
        }
    }

    /// <summary>
    /// Chapter name taken from TrackName. It subscribes once in Load rather than in Activate, and
    /// Deactivate removes that subscription.
    /// </summary>
    class DVDChapterRegion : TextRegion {
        public const string Tag = "dvd-chapter";

        public DVDChapterRegion(Display display)
            : base(display) {
        }

        public override void Load(XmlElement xmlElement) {
            base.Load(xmlElement);
            // The handler is added only after base.Load returns, so a load that throws leaves no
            // handler attached.
            Program.MediaState.DVD.MediaChanged += new EventHandler(OnMediaChanged);
        }

        public override void Deactivate() {
            // The layout is no longer shown: the media state lets go of the region.
            Program.MediaState.DVD.MediaChanged -= new EventHandler(OnMediaChanged);
            base.Deactivate();
        }

        public override String Text {
            get {
                return Program.MediaState.DVD.TrackName;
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

    /// <summary>
    /// Base class for play-state icons. Subclasses supply only Transport, and Bitmap picks the
    /// matching image each time it is read.
    /// </summary>
    public abstract class TransportRegion : ImageRegion
    {
        private Bitmap playBitmap, stopBitmap, rewindBitmap, fastForwardBitmap, pauseBitmap, slowMotionBitmap, unknownBitmap;

        public TransportRegion(Display display)
            : base(display)
        {
            // Until Load runs, every image field is null, so Bitmap returns null whatever the
            // state.
            playBitmap = null;
            stopBitmap = null;
            rewindBitmap = null;
            fastForwardBitmap = null;
            pauseBitmap = null;
            slowMotionBitmap = null;
            unknownBitmap = null;
        }

        public override void Load(XmlElement xmlElement)
        {
            base.Load(xmlElement);
            // The images are loaded on each Load. Slow motion and unknown reuse stop.png, so those
            // states show the stopped icon.
            playBitmap = LoadBitmap("play.png");
            stopBitmap = LoadBitmap("stop.png");
            rewindBitmap = LoadBitmap("rewind.png");
            fastForwardBitmap = LoadBitmap("fast-forward.png");
            pauseBitmap = LoadBitmap("pause.png");
            slowMotionBitmap = LoadBitmap("stop.png");
            unknownBitmap = LoadBitmap("stop.png");
        }

        /// <summary>
        /// The getters are virtual, so a subclass can swap one icon without touching the state
        /// switch.
        /// </summary>
        public virtual Bitmap PlayBitmap { get { return playBitmap; } }
        public virtual Bitmap StopBitmap { get { return stopBitmap; } }
        public virtual Bitmap RewindBitmap { get { return rewindBitmap; } }
        public virtual Bitmap FastForwardBitmap { get { return fastForwardBitmap; } }
        public virtual Bitmap PauseBitmap { get { return pauseBitmap; } }
        public virtual Bitmap SlowMotionBitmap { get { return slowMotionBitmap; } }
        public virtual Bitmap UnknownBitmap { get { return unknownBitmap; } }

        public override Bitmap Bitmap
        {
            get
            {
                // Example: a Transport of Pause yields PauseBitmap. A value outside the named
                // cases falls to default and shows the same image as Unknown.
                switch (Transport)
                {
                    case TransportState.FastForward:
                        return FastForwardBitmap;

                    case TransportState.Pause:
                        return PauseBitmap;

                    case TransportState.Play:
                        return PlayBitmap;

                    case TransportState.Rewind:
                        return RewindBitmap;

                    case TransportState.Stop:
                        return StopBitmap;

                    case TransportState.SlowMotion:
                        return SlowMotionBitmap;

                    case TransportState.Unknown:
                        return UnknownBitmap;

                    default:
                        return UnknownBitmap;
                }
            }
        }

        /// <summary>
        /// Read each time Bitmap is evaluated. The DVD, music, pictures and videos subclasses each
        /// return their MediaControl here.
        /// </summary>
        public abstract TransportState Transport { get; }
    }

    class DVDTransportRegion : TransportRegion {
        public const string Tag = "dvd-transport";

        public DVDTransportRegion(Display display)
            : base(display) {
        }

        protected override Font Font {
            get {
                return ((MceDisplay)_display).Theme.MediumFont;
            }
        }

        public override TransportState Transport {
            get {
                return Program.MediaState.DVD.MediaControl;
            }
        }
    }

    class DVDElapsedRegion : TimespanRegion {
        public const string Tag = "dvd-elapsed";

        public DVDElapsedRegion(Display display)
            : base(display) {
        }

        /// <summary>
        /// Chapter time from TrackTime, handed to TimespanRegion as a count of seconds.
        /// </summary>
        public override int TimespanSeconds {
            get {
                return Program.MediaState.DVD.TrackTime;
            }
        }

        protected override Font Font {
            get {
                return ((MceDisplay)_display).Theme.SmallFont;
            }
        }
    }

    class DVDDurationRegion : TimespanRegion {
        public const string Tag = "dvd-duration";

        public DVDDurationRegion(Display display)
            : base(display) {
        }

        public override int TimespanSeconds {
            get {
                // Uses MediaTime, the same value that DVDProgressRegion takes as its maximum.
                return Program.MediaState.DVD.MediaTime;
            }
        }

        protected override Font Font {
            get {
                return ((MceDisplay)_display).Theme.SmallFont;
            }
        }
    }

    /// <summary>
    /// The bar runs from 0 to MediaTime, with TrackTime as the position. For example, MediaTime
    /// 7200 and TrackTime 1800 place the value a quarter of the way along the range.
    /// </summary>
    class DVDProgressRegion : ImageProgressRegion {
        public const string Tag = "dvd-progress";

        public DVDProgressRegion(Display display)
            : base(display) {
        }

        public override int Minimum {
            get {
                return 0;
            }
        }

        public override int Maximum {
            get {
                return Program.MediaState.DVD.MediaTime;
            }
        }

        public override int Value {
            get {
                return Program.MediaState.DVD.TrackTime;
            }
        }
    }
}
