// STAND-IN for the Media Center sample library (Microsoft.MediaCenter.Samples.MediaState), which reports
// what Windows Media Center is doing. Media Center cannot run here, so this plain replacement follows a
// text file instead: at Connect it reads the file named by the "MediaStateFile" setting (default
// MediaState.txt beside the program), then watches it and raises the events for what changed. Lines are
// "key=value":
//   running=true|false             Media Center started (MediaCenter.Started) or ended (MediaCenter.Ended)
//   navigation=NavigationStateTV   the screen shown (a MediaStatusPropertyTag name; NavigationChanged)
//   volume=40, mute=false          VolumeChanged, MuteChanged
//   session=DVDSession             a playback session started (a SessionType name; OnMSASEvent)
//   dvd.MediaName=..., music.TrackTime=125, tv.MediaControl=Play, ...
//                                  fields of DVD, Music, Pictures, Radio, TV, TVRecorded, Video (MediaChanged)
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Reflection;
using System.Threading;

namespace Microsoft.MediaCenter.Samples.MediaState
{
    /// <summary>
    /// Splits each line of the state file at its first '=' and skips lines with no key before it,
    /// then keeps the last value of each key, so that only a changed value is applied and raises
    /// its event. A key with a dot sets, by reflection, the named field of the named MediaSession,
    /// with names matched regardless of case and enum fields parsed by name. The key "session"
    /// raises OnMSASEvent as a started session, and any other key goes to MediaCenterState. The
    /// first read runs on the thread that calls Connect, and later reads and their events run on
    /// the watcher thread. A file whose last write time has not changed is not read again.
    /// </summary>
    public enum TransportState { Unknown, Stop, Play, Pause, FastForward, Rewind, SlowMotion }

    public enum SessionType { Unknown, CDAudioSession, CDStorageSession, DVDSession, PicturesSession, RadioSession, TVSession, RecordedTVSession, LocalVideoSession }

    public enum MediaStatusEventTags { SessionState }

    public enum MediaStatusPropertyTag
    {
        Unknown, SessionStateStarted,
        NavigationStateAudio, NavigationStateDVD, NavigationStateGuide, NavigationStateMusic, NavigationStatePictures,
        NavigationStateRadio, NavigationStateRecordedShows, NavigationStateTasks, NavigationStateTV, NavigationStateVideo
    }

    public class MediaStatusValue
    {
        public MediaStatusPropertyTag Tag;
    }

    public class MediaStatusEventArgs : EventArgs
    {
        public SessionType Session;
        public MediaStatusEventTags Tag;
        public MediaStatusValue Value = new MediaStatusValue();
    }

    /// <summary>What one kind of media (DVD, music, TV, ...) is playing.</summary>
    public class MediaSession
    {
        public event EventHandler MediaChanged;
        public string MediaName = string.Empty, TrackName = string.Empty, ArtistName = string.Empty;
        public string CurrentPicture = string.Empty, Frequency = string.Empty, ParentalAdvisoryRating = string.Empty, Channel = string.Empty;
        public int TrackNumber;
        /// <summary>Seconds.</summary>
        public int TrackTime, MediaTime, TrackDuration;
        public TransportState MediaControl = TransportState.Unknown;

        internal void RaiseMediaChanged()
        {
            if (MediaChanged != null) MediaChanged(this, EventArgs.Empty);
        }
    }

    public class MediaCenterState
    {
        public event EventHandler Started, Ended, VolumeChanged, MuteChanged, NavigationChanged;
        public bool Mute;
        public int Volume;
        public MediaStatusPropertyTag Navigation = MediaStatusPropertyTag.Unknown;

        internal static void Raise(EventHandler handler, object sender)
        {
            if (handler != null) handler(sender, EventArgs.Empty);
        }

        internal void Apply(string key, string value)
        {
            switch (key)
            {
                case "running": Raise(bool.Parse(value) ? Started : Ended, this); break;
                case "volume": Volume = int.Parse(value); Raise(VolumeChanged, this); break;
                case "mute": Mute = bool.Parse(value); Raise(MuteChanged, this); break;
                case "navigation":
                    Navigation = (MediaStatusPropertyTag)Enum.Parse(typeof(MediaStatusPropertyTag), value);
                    Raise(NavigationChanged, this);
                    break;
            }
        }
    }

    public class MediaState
    {
        public delegate void MSASEventHandler(object sender, MediaStatusEventArgs e);
        public event MSASEventHandler OnMSASEvent;

        public MediaCenterState MediaCenter = new MediaCenterState();
        public MediaSession DVD = new MediaSession(), Music = new MediaSession(), Pictures = new MediaSession(),
            Radio = new MediaSession(), TV = new MediaSession(), TVRecorded = new MediaSession(), Video = new MediaSession();

        Dictionary<string, string> _Values = new Dictionary<string, string>();
        DateTime _LastWrite;
        string _File;

        public MediaState()
        {
            string setting = ConfigurationManager.AppSettings["MediaStateFile"];
            _File = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, string.IsNullOrEmpty(setting) ? "MediaState.txt" : setting);
        }

        /// <summary>Reads the state file, then follows it (twice a second) on a thread of its own.</summary>
        public void Connect()
        {
            Follow();
            Thread watcher = new Thread(delegate()
            {
                while (true)
                {
                    Thread.Sleep(500);
                    Follow();
                }
            });
            watcher.IsBackground = true;
            watcher.Name = "MediaState";
            watcher.Start();
        }

        void Follow()
        {
            if (!File.Exists(_File) || File.GetLastWriteTimeUtc(_File) == _LastWrite)
                return;
            _LastWrite = File.GetLastWriteTimeUtc(_File);
            foreach (string line in File.ReadAllLines(_File))
            {
                int split = line.IndexOf('=');
                if (split <= 0) continue;
                string key = line.Substring(0, split).Trim(), value = line.Substring(split + 1).Trim();
                string old;
                if (_Values.TryGetValue(key, out old) && old == value) continue;
                _Values[key] = value;
                Apply(key, value);
            }
        }

        void Apply(string key, string value)
        {
            int dot = key.IndexOf('.');
            if (dot > 0)
            {
                FieldInfo sessionField = GetType().GetField(key.Substring(0, dot), BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                MediaSession session = (MediaSession)sessionField.GetValue(this);
                FieldInfo field = typeof(MediaSession).GetField(key.Substring(dot + 1), BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                field.SetValue(session, field.FieldType.IsEnum ? Enum.Parse(field.FieldType, value) : Convert.ChangeType(value, field.FieldType));
                session.RaiseMediaChanged();
            }
            else if (key == "session")
            {
                MediaStatusEventArgs e = new MediaStatusEventArgs();
                e.Session = (SessionType)Enum.Parse(typeof(SessionType), value);
                e.Tag = MediaStatusEventTags.SessionState;
                e.Value.Tag = MediaStatusPropertyTag.SessionStateStarted;
                if (OnMSASEvent != null) OnMSASEvent(this, e);
            }
            else
            {
                MediaCenter.Apply(key, value);
            }
        }
    }
}
