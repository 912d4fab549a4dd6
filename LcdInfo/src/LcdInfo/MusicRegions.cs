/*
 * Binds the music regions to Program.MediaState.Music: song, title, artist, track number, play
 * state, elapsed time, duration and a progress bar. The song region subscribes to MediaChanged on
 * each activation. The title, artist and track regions subscribe once in Load. All four are
 * detached by Deactivate, and all read their text fresh on every access. The time regions report
 * seconds from TrackTime and TrackDuration. The progress bar spans the current track only. Fonts
 * come from the MceDisplay's Theme, from SmallestFont up to BackgroundFont.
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
    /// Scrolling track name whose subscription follows activation, as in DVDTitleRegion.
    /// </summary>
    class MusicSongRegion : MarqueeTextRegion
    {
        public const string Tag = "music-song";

        public MusicSongRegion(Display display)
            : base(display) {
        }

        public override void Activate() {
            // Subscribes on activation, once however often the layout is activated.
            Program.MediaState.Music.MediaChanged -= new EventHandler(OnMediaChanged);
            // The removal before the add keeps a single handler even when Activate runs twice in a
            // row. The removal in Deactivate then detaches it completely.
            Program.MediaState.Music.MediaChanged += new EventHandler(OnMediaChanged);
            base.Activate();
        }

        public override void Deactivate() {
            // The layout is no longer shown: the media state lets go of the region.
            Program.MediaState.Music.MediaChanged -= new EventHandler(OnMediaChanged);
            base.Deactivate();
        }

        public override void Load(XmlElement xmlElement) {
            base.Trimming = TextTrimming.EllipsisWord;
            base.Load(xmlElement);
        }

        public override String Text {
            get {
                return Program.MediaState.Music.TrackName;
            }
        }

        protected override Font Font {
            get {
                return ((MceDisplay)_display).Theme.MediumFont;
            }
        }

        void OnMediaChanged(object sender, EventArgs e) {
            // The timeline is rebuilt before Invalidate, so the repaint works from one made for
            // the new track name.
            base.CreateTimeline();
            Invalidate();
        }
    }

    /// <summary>
    /// Fixed text trimmed with a word ellipsis. It subscribes in Load and is detached by
    /// Deactivate.
    /// </summary>
    class MusicTitleRegion : TextRegion
    {
        public const string Tag = "music-title";

        public MusicTitleRegion(Display display)
            : base(display) {
        }

        public override void Load(XmlElement xmlElement) {
            base.Trimming = TextTrimming.EllipsisWord;
            base.Load(xmlElement);
            Program.MediaState.Music.MediaChanged += new EventHandler(OnMediaChanged);
        }

        public override void Deactivate() {
            // The layout is no longer shown: the media state lets go of the region.
            Program.MediaState.Music.MediaChanged -= new EventHandler(OnMediaChanged);
            base.Deactivate();
        }

        public override String Text {
            get {
                return Program.MediaState.Music.MediaName;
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
    /// Artist name, refreshed by Invalidate whenever the music media changes.
    /// </summary>
    class MusicArtistRegion : TextRegion {
        public const string Tag = "music-artist";

        public MusicArtistRegion(Display display)
            : base(display) {
        }

        public override void Load(XmlElement xmlElement) {
            base.Load(xmlElement);
            Program.MediaState.Music.MediaChanged += new EventHandler(OnMediaChanged);
        }

        public override void Deactivate() {
            // The layout is no longer shown: the media state lets go of the region.
            Program.MediaState.Music.MediaChanged -= new EventHandler(OnMediaChanged);
            base.Deactivate();
        }

        public override String Text {
            get {
                return Program.MediaState.Music.ArtistName;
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

    class MusicTrackRegion : TextRegion {
        public const string Tag = "music-track";

        public MusicTrackRegion(Display display)
            : base(display) {
        }

        public override void Load(XmlElement xmlElement) {
            base.Load(xmlElement);
            Program.MediaState.Music.MediaChanged += new EventHandler(OnMediaChanged);
        }

        public override void Deactivate() {
            // The layout is no longer shown: the media state lets go of the region.
            Program.MediaState.Music.MediaChanged -= new EventHandler(OnMediaChanged);
            base.Deactivate();
        }

        public override String Text {
            get {
                // ToString runs on every read, so a track number of 7 shows as 7.
                return Program.MediaState.Music.TrackNumber.ToString();
            }
        }

        protected override Font Font {
            get {
                // With StdTheme this is a 54-pixel font, the same size as LargestFont.
                return ((MceDisplay)_display).Theme.BackgroundFont;
            }
        }

        void OnMediaChanged(object sender, EventArgs e) {
            Invalidate();
        }
    }

    /// <summary>
    /// Play-state icon driven by the music MediaControl through TransportRegion's switch.
    /// </summary>
    class MusicTransportRegion : TransportRegion {
        public const string Tag = "music-transport";

        public MusicTransportRegion(Display display)
            : base(display) {
        }

        protected override Font Font {
            get {
                return ((MceDisplay)_display).Theme.MediumFont;
            }
        }

        public override TransportState Transport {
            get {
                return Program.MediaState.Music.MediaControl;
            }
        }
    }

    class MusicElapsedRegion : TimespanRegion {
        public const string Tag = "music-elapsed";

        public MusicElapsedRegion(Display display)
            : base(display) {
        }

        public override int TimespanSeconds {
            get {
                return Program.MediaState.Music.TrackTime;
            }
        }

        protected override Font Font {
            get {
                // With StdTheme this is the 13-pixel font.
                return ((MceDisplay)_display).Theme.SmallestFont;
            }
        }
    }

    /// <summary>
    /// The range is 0 to TrackDuration with TrackTime as the value, so the bar follows the current
    /// song. For example, 95 of 190 seconds sits halfway.
    /// </summary>
    class MusicProgressRegion : ImageProgressRegion {
        public const string Tag = "music-progress";

        public MusicProgressRegion(Display display)
            : base(display) {
        }

        public override int Minimum {
            get {
                return 0;
            }
        }

        public override int Maximum {
            get {
                return Program.MediaState.Music.TrackDuration;
            }
        }

        public override int Value {
            get {
                return Program.MediaState.Music.TrackTime;
            }
        }
    }

    class MusicDurationRegion : TimespanRegion {
        public const string Tag = "music-duration";

        public MusicDurationRegion(Display display)
            : base(display) {
        }

        /// <summary>
        /// Track length in seconds, the same value MusicProgressRegion uses as its maximum.
        /// </summary>
        public override int TimespanSeconds {
            get {
                return Program.MediaState.Music.TrackDuration;
            }
        }

        protected override Font Font {
            get {
                return ((MceDisplay)_display).Theme.SmallestFont;
            }
        }
    }

}
