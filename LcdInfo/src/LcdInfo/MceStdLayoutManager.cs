/*
 * Switches a display between named layouts as media-center state changes. The constructor calls
 * Initialize, which binds the display to this manager, fills regionMap with region keys mapped to
 * region types, writes those keys to a text file, subscribes handlers to the shared
 * Program.MediaState and shows the windows layout. After that, each media, navigation, volume or
 * lifecycle event replaces Layout with a new Layout built from a LayoutIDs string and _Display.
 * RemoveEventHandlers is the counterpart to Initialize: it drops those subscriptions and clears
 * Layout.
 */
namespace LcdInfo
{
	using System;
	using LayoutEngine;

	/// <summary>
	/// Layout names passed to the Layout constructor. Most media kinds have a browsing id and a
	/// matching id ending in "-play" for active playback, and the handlers below choose between the
	/// two.
	/// </summary>
	class LayoutIDs
	{
		public const string Windows = "windows";
		public const string MediaCenterStart = "mediacenter-start";
		public const string MediaCenter = "mediacenter";
		public const string VolumeChanged = "volume-changed";
		public const string Music = "music";
		public const string MusicPlay = "music-play";
		public const string TV = "tv";
		public const string TVPlay = "tv-play";
		public const string DVD = "dvd";
		public const string DVDPlay = "dvd-play";
		public const string ProgramGuide = "program-guide";
		public const string Pictures = "pictures";
		public const string PicturesPlay = "pictures-play";
		public const string Videos = "videos";
		public const string VideosPlay = "videos-play";
		public const string RecordedShows = "recorded-shows";
		public const string RecordedShowsPlay = "recorded-shows-play";
		public const string Radio = "radio";
		public const string RadioPlay = "radio-play";
	}
	
	/// <summary>
	/// Every handler sets the inherited Layout property to a freshly built Layout and never keeps
	/// or reuses the previous object. Switching to the id already shown still builds a new one.
	/// </summary>
	public class MceStdLayoutManager : LayoutManager
	{
		/// <summary>
		/// The base constructor runs first, then Initialize wires the display, regions, event
		/// handlers and starting layout.
		/// </summary>
		public MceStdLayoutManager(Display display)
			: base(display)
		{
			// Initialize is an override called from the constructor, so a further subclass
			// overriding it would have that override run before its own constructor body.
			Initialize();
		}

		/// <summary>
		/// Keys are the region names that layouts refer to; adding the same key twice makes Add
		/// throw and stops Initialize.
		/// </summary>
		public void RegisterRegions()
		{
			// Current Time
			regionMap.Add("current-time", typeof(CurrentTimeRegion));
			// Time and date keys carry no media prefix, unlike the groups that follow.
			regionMap.Add("current-date", typeof(CurrentDateRegion));

			// Volume
			regionMap.Add("volume", typeof(VolumeRegion));
			regionMap.Add("volume-progress", typeof(VolumeProgressRegion));

			// Music Playback
			regionMap.Add("music-title", typeof(MusicTitleRegion));
			// Keys use a media-kind prefix matching the layout ids, for instance music- alongside
			// music and music-play.
			regionMap.Add("music-song", typeof(MusicSongRegion));
			regionMap.Add("music-track", typeof(MusicTrackRegion));
			regionMap.Add("music-artist", typeof(MusicArtistRegion));
			regionMap.Add("music-transport", typeof(MusicTransportRegion));
			regionMap.Add("music-elapsed", typeof(MusicElapsedRegion));
			regionMap.Add("music-progress", typeof(MusicProgressRegion));
			regionMap.Add("music-duration", typeof(MusicDurationRegion));

			// DVD
			regionMap.Add("dvd-title", typeof(DVDTitleRegion));
			// DVD registers chapter where music has song and track, plus the same transport,
			// elapsed, duration and progress keys.
			regionMap.Add("dvd-chapter", typeof(DVDChapterRegion));
			regionMap.Add("dvd-transport", typeof(DVDTransportRegion));
			regionMap.Add("dvd-elapsed", typeof(DVDElapsedRegion));
			regionMap.Add("dvd-duration", typeof(DVDDurationRegion));
			regionMap.Add("dvd-progress", typeof(DVDProgressRegion));

			// Pictures register only title and transport, with no elapsed, duration or progress
			// keys, unlike the video kinds.
			regionMap.Add("pictures-title", typeof(PictureTitleRegion));
			regionMap.Add("pictures-transport", typeof(PicturesTransportRegion));

			// TV and recorded shows register the same seven suffixes, channel and rating included.
			regionMap.Add("tv-title", typeof(TVTitleRegion));
			regionMap.Add("tv-channel", typeof(TVChannelRegion));
			regionMap.Add("tv-duration", typeof(TVDurationRegion));
			regionMap.Add("tv-elapsed", typeof(TVElapsedRegion));
			regionMap.Add("tv-progress", typeof(TVProgressRegion));
			regionMap.Add("tv-rating", typeof(TVRatingRegion));
			regionMap.Add("tv-transport", typeof(TVTransportRegion));

			// Radio has a single region key, its frequency.
			regionMap.Add("radio-frequency", typeof(RadioFrequencyRegion));

			regionMap.Add("videos-title", typeof(VideosTitleRegion));
			regionMap.Add("videos-transport", typeof(VideosTransportRegion));
			regionMap.Add("videos-elapsed", typeof(VideosElapsedRegion));
			regionMap.Add("videos-progress", typeof(VideosProgressRegion));
			regionMap.Add("videos-duration", typeof(VideosDurationRegion));

			regionMap.Add("recorded-shows-title", typeof(RecordedShowsTitleRegion));
			regionMap.Add("recorded-shows-channel", typeof(RecordedShowsChannelRegion));
			regionMap.Add("recorded-shows-duration", typeof(RecordedShowsDurationRegion));
			regionMap.Add("recorded-shows-elapsed", typeof(RecordedShowsElapsedRegion));
			regionMap.Add("recorded-shows-progress", typeof(RecordedShowsProgressRegion));
			regionMap.Add("recorded-shows-rating", typeof(RecordedShowsRatingRegion));
			regionMap.Add("recorded-shows-transport", typeof(RecordedShowsTransportRegion));
		}

		public override void Initialize()
		{
			base.Initialize();
			// The display must point to this manager before regions and handlers are set up, since
			// the handlers replace Layout on that display.
			_Display.LayoutManager = this;
			this.RegisterRegions();
			// Writes every registered region key to MceRegions.txt in the working directory on
			// each start, overwriting any earlier file.
			System.IO.StreamWriter sw = System.IO.File.CreateText("MceRegions.txt");
			// The file lists keys in whatever order the map's enumerator yields, which need not be
			// the order of the Add calls.
			System.Collections.IDictionaryEnumerator entries = regionMap.GetEnumerator();
			while (entries.MoveNext())
			{
				sw.WriteLine(entries.Key);
			}
			sw.Close();
			// Handlers are attached before the first layout is assigned, so a media event may
			// arrive and set a layout before the "windows" one below replaces it.
			this.CreateEventHandlers();
			((MceDisplay)_Display).Theme = new StdTheme();
			Layout = new Layout(LayoutIDs.Windows, _Display);
		}

		protected void CreateEventHandlers()
		{
			// Program.MediaState is shared, so each Initialize call adds one more subscription of
			// every handler. Two calls would make each event set the layout twice until
			// RemoveEventHandlers has run twice.
			Program.MediaState.OnMSASEvent += new Microsoft.MediaCenter.Samples.MediaState.MediaState.MSASEventHandler(MediaState_OnMSASEvent);
			Program.MediaState.MediaCenter.Started += new EventHandler(OnMediaCenterStarted);
			Program.MediaState.MediaCenter.Ended += new EventHandler(OnMediaCenterStopped);
			Program.MediaState.MediaCenter.VolumeChanged += new EventHandler(OnMediaCenterVolumeChanged);
			// Mute changes reuse the volume handler and show the same volume layout.
			Program.MediaState.MediaCenter.MuteChanged += new EventHandler(OnMediaCenterVolumeChanged);
			Program.MediaState.MediaCenter.NavigationChanged += new EventHandler(OnMediaCenterNavigationChanged);
		}

		/// <summary>
		/// When the applet ends: the media state lets go of this manager and of the regions of the
		/// layout shown.
		/// </summary>
		public void RemoveEventHandlers()
		{
			// Removing with a new delegate instance works because delegates compare equal when
			// target and method match. Each line removes one subscription.
			Program.MediaState.OnMSASEvent -= new Microsoft.MediaCenter.Samples.MediaState.MediaState.MSASEventHandler(MediaState_OnMSASEvent);
			Program.MediaState.MediaCenter.Started -= new EventHandler(OnMediaCenterStarted);
			Program.MediaState.MediaCenter.Ended -= new EventHandler(OnMediaCenterStopped);
			Program.MediaState.MediaCenter.VolumeChanged -= new EventHandler(OnMediaCenterVolumeChanged);
			Program.MediaState.MediaCenter.MuteChanged -= new EventHandler(OnMediaCenterVolumeChanged);
			Program.MediaState.MediaCenter.NavigationChanged -= new EventHandler(OnMediaCenterNavigationChanged);
			// Cleared after the handlers are detached, so none of them sets a new layout
			// afterward.
			Layout = null;
		}

		/// <summary>
		/// Chooses a playback layout from the session type; both CD session kinds share the
		/// music-play layout, and unlisted types keep the current layout.
		/// </summary>
		private void HandlePlay(Microsoft.MediaCenter.Samples.MediaState.MediaStatusEventArgs e)
		{
			switch (e.Session)
			{
				case Microsoft.MediaCenter.Samples.MediaState.SessionType.CDAudioSession:
					Layout = new Layout(LayoutIDs.MusicPlay, _Display);
					break;
				case Microsoft.MediaCenter.Samples.MediaState.SessionType.CDStorageSession:
					Layout = new Layout(LayoutIDs.MusicPlay, _Display);
					break;
				case Microsoft.MediaCenter.Samples.MediaState.SessionType.DVDSession:
					Layout = new Layout(LayoutIDs.DVDPlay, _Display);
					break;
				case Microsoft.MediaCenter.Samples.MediaState.SessionType.PicturesSession:
					Layout = new Layout(LayoutIDs.PicturesPlay, _Display);
					break;
				case Microsoft.MediaCenter.Samples.MediaState.SessionType.RadioSession:
					Layout = new Layout(LayoutIDs.RadioPlay, _Display);
					break;
				case Microsoft.MediaCenter.Samples.MediaState.SessionType.TVSession:
					Layout = new Layout(LayoutIDs.TVPlay, _Display);
					break;
				case Microsoft.MediaCenter.Samples.MediaState.SessionType.RecordedTVSession:
					Layout = new Layout(LayoutIDs.RecordedShowsPlay, _Display);
					break;
				case Microsoft.MediaCenter.Samples.MediaState.SessionType.LocalVideoSession:
					Layout = new Layout(LayoutIDs.VideosPlay, _Display);
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// Only the session-started state changes the layout here; ending is handled through
		/// navigation and the Ended event.
		/// </summary>
		void MediaState_OnMSASEvent(object sender, Microsoft.MediaCenter.Samples.MediaState.MediaStatusEventArgs e)
		{
			// Only session-state events are considered. Other tags, and every session-state value
			// except started, pass through without changing the layout.
			if (e.Tag == Microsoft.MediaCenter.Samples.MediaState.MediaStatusEventTags.SessionState)
			{ 
				switch( e.Value.Tag )
				{
					case Microsoft.MediaCenter.Samples.MediaState.MediaStatusPropertyTag.SessionStateStarted:
						HandlePlay(e);
						break;
				}
			}
		}

		#region Media Center Event Handlers

		/// <summary>
		/// Media Center starting shows the general mediacenter layout, not the mediacenter-start
		/// id.
		/// </summary>
		private void OnMediaCenterStarted(object sender, System.EventArgs e)
		{
			Layout = new Layout(LayoutIDs.MediaCenter, _Display);
		}

		private void OnSessionEnded(object sender, System.EventArgs e)
		{
			Layout = new Layout(LayoutIDs.MediaCenter, _Display);
		}

		/// <summary>
		/// Media Center ending returns to the windows layout, the same one Initialize shows first.
		/// </summary>
		private void OnMediaCenterStopped(object sender, System.EventArgs e)
		{
			Layout = new Layout(LayoutIDs.Windows, _Display);
		}

		private void OnMediaCenterVolumeChanged(object sender, System.EventArgs e)
		{
			Layout = new Layout(LayoutIDs.VolumeChanged, _Display);
		}

		/// <summary>
		/// Like the started handlers further down, these map one playback kind directly to its
		/// -play id without looking at any session type.
		/// </summary>
		private void OnMusicPlay(object sender, System.EventArgs e)
		{
			Layout = new Layout(LayoutIDs.MusicPlay, _Display);
		}

		private void OnDVDPlay(object sender, System.EventArgs e)
		{
			Layout = new Layout(LayoutIDs.DVDPlay, _Display);
		}

		private void OnPicturesPlay(object sender, System.EventArgs e)
		{
			Layout = new Layout(LayoutIDs.PicturesPlay, _Display);
		}

		private void OnRadioPlay(object sender, System.EventArgs e)
		{
			Layout = new Layout(LayoutIDs.RadioPlay, _Display);
		}

		/// <summary>
		/// Both the music and tasks navigation states go to the general media center layout, while
		/// audio goes to the music layout; unlisted states leave the layout unchanged.
		/// </summary>
		private void OnMediaCenterNavigationChanged(object sender, System.EventArgs e)
		{
			// The navigation state is read from Program.MediaState when the handler runs, since
			// the plain EventArgs carry no value.
			switch (Program.MediaState.MediaCenter.Navigation)
			{
				case Microsoft.MediaCenter.Samples.MediaState.MediaStatusPropertyTag.NavigationStateTV:
					Layout = new Layout(LayoutIDs.TV, _Display);
					break;
				case Microsoft.MediaCenter.Samples.MediaState.MediaStatusPropertyTag.NavigationStateDVD:
					Layout = new Layout(LayoutIDs.DVD, _Display);
					break;
				case Microsoft.MediaCenter.Samples.MediaState.MediaStatusPropertyTag.NavigationStateGuide:
					Layout = new Layout(LayoutIDs.ProgramGuide, _Display);
					break;
				case Microsoft.MediaCenter.Samples.MediaState.MediaStatusPropertyTag.NavigationStateAudio:
					Layout = new Layout(LayoutIDs.Music, _Display);
					break;
				case Microsoft.MediaCenter.Samples.MediaState.MediaStatusPropertyTag.NavigationStatePictures:
					Layout = new Layout(LayoutIDs.Pictures, _Display);
					break;
				case Microsoft.MediaCenter.Samples.MediaState.MediaStatusPropertyTag.NavigationStateVideo:
					Layout = new Layout(LayoutIDs.Videos, _Display);
					break;
				case Microsoft.MediaCenter.Samples.MediaState.MediaStatusPropertyTag.NavigationStateRecordedShows:
					Layout = new Layout(LayoutIDs.RecordedShows, _Display);
					break;
				case Microsoft.MediaCenter.Samples.MediaState.MediaStatusPropertyTag.NavigationStateMusic:
					Layout = new Layout(LayoutIDs.MediaCenter, _Display);
					break;
				case Microsoft.MediaCenter.Samples.MediaState.MediaStatusPropertyTag.NavigationStateRadio:
					Layout = new Layout(LayoutIDs.Radio, _Display);
					break;
				case Microsoft.MediaCenter.Samples.MediaState.MediaStatusPropertyTag.NavigationStateTasks:
					Layout = new Layout(LayoutIDs.MediaCenter, _Display);
					break;
			}
		}

		/// <summary>
		/// Started handlers pick the -play id. The matching stopping handlers go to the general
		/// mediacenter layout, not back to that media's browsing id.
		/// </summary>
		private void OnVideoStarted(object sender, System.EventArgs e)
		{
			Layout = new Layout(LayoutIDs.VideosPlay, _Display);
		}

		private void OnVideoStopping(object sender, System.EventArgs e)
		{
			Layout = new Layout(LayoutIDs.MediaCenter, _Display);
		}

		private void OnTVStarted(object sender, System.EventArgs e)
		{
			Layout = new Layout(LayoutIDs.TVPlay, _Display);
		}

		private void OnTVStopping(object sender, System.EventArgs e)
		{
			Layout = new Layout(LayoutIDs.MediaCenter, _Display);
		}

		private void OnRecordedShowsStarted(object sender, System.EventArgs e)
		{
			Layout = new Layout(LayoutIDs.RecordedShowsPlay, _Display);
		}

		private void OnRecordedShowsStopping(object sender, System.EventArgs e)
		{
			Layout = new Layout(LayoutIDs.MediaCenter, _Display);
		}
		#endregion Media Center Event Handlers
	}
}
