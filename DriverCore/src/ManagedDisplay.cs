/*
 * Base class for one display panel that several sessions share. Sessions are attached with
 * AddSession and detached with RemoveSession, and a worker thread started by Start picks on each
 * pass which session owns the panel. The worker pushes that session's frame, backlight and
 * contrast through the virtual SendFrame, SetBacklight and SetContrast. Selection goes by priority
 * bucket, rotates only among Normal sessions every 15 seconds, and falls back to an idle frame at
 * most once a second when no enabled session exists. The session list, the preferred session and
 * the wait-handle array are shared between callers and the worker under lock(this).
 * ScanWaitHandles must run after each membership change and before the thread starts.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Threading;

using LibGX2;

namespace DriverCore
{
    public class ManagedDisplay
    {
        static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(ManagedDisplay));

        /// <summary>
        /// Cleared by Stop to end the worker loop and set again by Start.
        /// </summary>
        private bool _Running = true;
        /// <summary>
        /// Kept in slot 0 of the wait array; setting it wakes the worker after a membership change
        /// or on Stop.
        /// </summary>
        ManualResetEvent _WakeUpPulse = new ManualResetEvent(false);
        /// <summary>
        /// Empty until ScanWaitHandles runs, which Start does before launching the worker.
        /// </summary>
        WaitHandle[] _WaitHandles = new WaitHandle[0];

        /// <summary>
        /// Rebuilds the wait array as the wake-up event followed by each session's Signal, then
        /// sets the event so the worker leaves its current wait and picks up the new array. For
        /// example, two sessions give [pulse, s0.Signal, s1.Signal].
        /// </summary>
        private void ScanWaitHandles()
        {
            lock (this)
            {
                // Filled before it is handed over: the worker's idle wait reads it without the lock.
                WaitHandle[] handles = new WaitHandle[_Sessions.Count + 1];
                handles[0] = _WakeUpPulse;
                for (int i = 0; i < _Sessions.Count; i++)
                {
                    handles[i + 1] = _Sessions[i].Signal;
                }
                _WaitHandles = handles;
                _WakeUpPulse.Set();
            }
        }

        //Display Information
        protected string _Description;

        //Session Information
        ushort _ID;

        /// <summary>
        /// All sessions attached to this display, in the order they were added; the worker and the
        /// callers only touch it under lock(this).
        /// </summary>
        List<Session> _Sessions;

        /// <summary>
        /// Per-priority buckets that SortSessions rebuilds from _Sessions on every selection;
        /// disabled sessions are put in none of them.
        /// </summary>
        List<Session> _ScreenSaver = new List<Session>();
        List<Session> _Normal = new List<Session>();
        List<Session> _AboveNormal = new List<Session>();
        List<Session> _Alerts = new List<Session>();
        List<Session> _Exclusive = new List<Session>();

        /// <summary>
        /// MinValue, so the first idle pass draws at once instead of waiting a second.
        /// </summary>
        DateTime LastScreenSaverFrame = DateTime.MinValue;

        //Framebuffer information
        protected int _Width;
        protected int _Height;
        protected DisplayType _DisplayType;
        protected DisplayBPP _DisplayBPP;
        protected string _DisplayKey = String.Empty;

        protected eBacklightType _BacklightType;
        /// <summary>
        /// These step counts default to 0xff unless a subclass sets them, and they are sent as-is
        /// in the enumeration data.
        /// </summary>
        protected byte _BacklightSteps = 0xff;

        protected eContrastType _ContrastType;
        protected byte _ContrastSteps = 0xff;

        //Object references
        Session _CurrentSession;
        // The session whose frame, backlight and contrast the panel shows; _CurrentSession can be
        // changed before the worker shows it (SetActiveSession, AddSession, RemoveSession).
        Session _Shown;
        Thread _Thread;

        /// <summary>
        /// Runs once at the start of the worker thread, before the first selection; the base does
        /// nothing.
        /// </summary>
        public virtual void DoLogo ()
        {

        }
        /// <summary>
        /// Called from the base constructor, so an override runs before the subclass constructor
        /// body.
        /// </summary>
        public virtual void Initalize ()
        {

        }
        public ManagedDisplay ()
        {
            _Sessions = new List<Session>();
            Initalize();
        }

        public void Dispose ()
        {

        }

        /// <summary>
        /// Draws the idle text on a white monochrome bitmap at a random spot, so it moves on each
        /// idle frame. For example, on a 160x43 panel x is drawn from 0 to 79 and y from 0 to 32.
        /// Other bit depths get null, which is passed to SendFrame unchanged.
        /// </summary>
        protected virtual byte[] DoScreenSaver()
        {
            Random r = new Random();
            if (_DisplayBPP == DriverCore.DisplayBPP.Monochrome)
            {
                Bitmap image = new Bitmap(_Width, _Height);
                Graphics g = Graphics.FromImage(image);
                g.Clear(Color.White);
                g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.None;
                g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.SingleBitPerPixelGridFit;
                g.DrawString("DriverCore is Idle", new System.Drawing.Font("Arial", 10), Brushes.Black, r.Next(_Width - 80), r.Next(Height - 10));
                g.Dispose();
                return FastBitmap.Buffers.GetMonochromeBuffer(image);
            }
            return null;
        }

        /// <summary>
        /// Produces an all-white monochrome frame, which Stop sends to blank the panel; other bit
        /// depths get null.
        /// </summary>
        protected virtual byte[] DoClear ()
        {
            if (_DisplayBPP == DriverCore.DisplayBPP.Monochrome)
            {
                Bitmap image = new Bitmap(_Width, _Height);
                Graphics g = Graphics.FromImage(image);
                g.Clear(Color.White);
                return FastBitmap.Buffers.GetMonochromeBuffer(image);
            }
            return null;
        }

        /// <summary>
        /// Empties and refills all five buckets under the lock. A session whose priority matches
        /// none of the five cases lands in no bucket and is never selected.
        /// </summary>
        void SortSessions ()
        {
            lock (this)
            {
                _ScreenSaver.Clear();
                _Normal.Clear();
                _AboveNormal.Clear();
                _Alerts.Clear();
                _Exclusive.Clear();

                foreach (Session s in _Sessions)
                {
                    if (!s.Settings.Enabled)
                        continue;
                    
                    switch (s.Priority)
                    {
                        case ePriority.Normal:
                            _Normal.Add(s);
                            break;
                        case ePriority.Idle:
                            _ScreenSaver.Add(s);
                            break;
                        case ePriority.AboveNormal:
                            _AboveNormal.Add(s);
                            break;
                        case ePriority.Alert:
                            _Alerts.Add(s);
                            break;
                        case ePriority.Exclusive:
                            _Exclusive.Add(s);
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// How long a Normal session keeps the panel before the rotation moves to the next one.
        /// </summary>
        const int SessionChunk = 15; //seconds

        Session SelectSession (List<Session> SessionList, Session Current)
        {
            /*
             * if current is null, return first
             * if current is in list and playing from session less than chunk size, return current
             * otherwise return current + 1 or 0 
             */
            if (Current != null && 
                Current.SecondsPlaying() < SessionChunk &&
                SessionList.Contains(Current))
                return Current;
            if (SessionList.Contains(Current))
            {
                // For example, with Normal [A, B, C], B past its chunk gives (1 + 1) % 3 = 2,
                // which is C, and C gives (2 + 1) % 3 = 0, which is A. A null current, or one not
                // in the list (such as a former alert), falls to the else and restarts at A. The
                // list must not be empty; the caller checks this.
                int next = (SessionList.IndexOf(Current) + 1) % SessionList.Count;
                return SessionList[next];
            }
            else
                return SessionList[0];

        }

        /// <summary>
        /// Tries Exclusive, then Alert, AboveNormal, Normal and Idle. In every bucket except Normal
        /// only the earliest-added session wins, and only Normal rotates. Returns null when no
        /// enabled session exists, which the worker treats as idle.
        /// </summary>
        Session SelectSession ()
        {
            // The worker and RemoveSession both select; the buckets are rebuilt on each call.
            lock (this)
            {
            SortSessions();
            if (_Exclusive.Count > 0)
                return _Exclusive[0];
            if (_Alerts.Count > 0)
                return _Alerts[0];
            if (_AboveNormal.Count > 0)
                return _AboveNormal[0];
            if (_Normal.Count > 0)
                return SelectSession(_Normal, _CurrentSession);
            if (_ScreenSaver.Count > 0) 
                return _ScreenSaver[0];
            return null;
            }
        }

        void DisplaySessionBacklight(Session current)
        {
            byte[] nextBacklight = current.BacklightData;
            // BacklightData is read as three bytes in r, g, b order. The call goes through the
            // session's Display rather than through this instance.
            current.Display.SetBacklight(nextBacklight[0], nextBacklight[1], nextBacklight[2]);
        }

        void DisplaySessionContrast (Session current)
        {
            byte nextContrast = current.Contrast;
            current.Display.SetContrast(nextContrast);
        }

        /// <summary>
        /// Restores the subclass defaults; the worker calls both resets before each idle frame.
        /// </summary>
        void ResetContrast()
        {
            SetContrast(GetDefaultContrast());
        }

        void ResetBacklight()
        {
            byte[] nextBacklight = GetDefaultBacklight();
            SetBacklight(nextBacklight[0], nextBacklight[1], nextBacklight[2]);
        }

        void DisplaySessionFrame(Session current)
        {
            // When enabled, rotation is applied first and inversion second; both treat the buffer
            // as monochrome at this display's size.
            byte[] result = current.GetFrameData();
            if (Properties.Settings.Default.Hacks_Rotate)
                result = BufferTools.Rotate180Monochrome(result, _Width, _Height);
            if (Properties.Settings.Default.Hacks_Invert)
                result = BufferTools.InvertMonochome(result, _Width, _Height);
            SendFrame(result);
        }

        void ManagerThreadFunc()
        {
            DoLogo();
            log.InfoFormat("Start ThreadFunc for Display {0}", _ID);
            while (_Running)
            {
                // Reset before selecting, so a Set from ScanWaitHandles after this point makes the
                // next wait return at once instead of being lost.
                _WakeUpPulse.Reset();
                Session preferred, current;
                lock (this)
                {
                    // Records the preferred session as it was before selection, to tell later
                    // whether another thread changed it during activation.
                    preferred = _CurrentSession;
                    current = SelectSession();
                }
                if (current == null)
                {
                    //Screen Savers only happen every second
                    if (DateTime.Now.Subtract(LastScreenSaverFrame).TotalMilliseconds > 1000)
                    {
                        ResetBacklight();
                        ResetContrast();
                        SendFrame(DoScreenSaver());
                        LastScreenSaverFrame = DateTime.Now;
                        // Cleared so that the first session found afterwards goes through full
                        // activation.
                        _Shown = null;
                    }
                    //Wait 1s or till we see a session
                    WaitHandle.WaitAny(_WaitHandles, 1000, true);
                    continue;
                }

                //Should we reset the screen?
                if (current != _Shown)
                {
                    Console.WriteLine("Activating {0} for {1}", current.SessionName, current.Display.Description);
                    // LastDisplay on the outgoing session marks when it left the panel, and
                    // FirstDisplay is stamped on the incoming one.
                    if (_Shown != null)
                        _Shown.LastDisplay = DateTime.Now;
                    current.FirstDisplay = DateTime.Now;
                    // On activation the frame, backlight and contrast are all pushed, whether or
                    // not the session flagged new data. These calls are outside the try below, so
                    // their exceptions are not caught in the loop.
                    DisplaySessionFrame (current);
                    DisplaySessionBacklight(current);
                    DisplaySessionContrast (current);
                    // A session made current meanwhile (AddSession, SetActiveSession) is kept: the
                    // next pass shows it.
                    lock (this)
                        if (_CurrentSession == preferred)
                            _CurrentSession = current;
                    // Set even when _CurrentSession was left alone, so the next pass compares
                    // against what is actually on the panel.
                    _Shown = current;
                }
                else
                {
                    try
                    {
                        // Only the parts the session flags as changed are resent; any exception is
                        // logged and the loop continues.
                        if (current.HasNewImage)
                        {
                            DisplaySessionFrame(current);
                        }
                        if (current.HasBacklightData)
                        {
                            DisplaySessionBacklight(current);
                        }
                        if (current.HasContrastData)
                        {
                            DisplaySessionContrast(current);
                        }
                    }
                    catch (Exception ex)
                    {
                        log.Fatal ("Unhappy ManagerThread",ex);
                    }
                }
                WaitHandle[] handles;
                lock (this)
                {
                    // The array is taken under the lock, and the same reference is indexed below,
                    // so a swap by ScanWaitHandles cannot shift the index.
                    handles = _WaitHandles;
                }
                // Waits up to 250 ms for a session signal or the wake-up event. On a timeout
                // WaitAny returns WaitHandle.WaitTimeout, which lies beyond the array, so nothing
                // is reset.
                int WaitResult = WaitHandle.WaitAny(handles, 250, true);
                if (WaitResult < handles.Length)
                {
                    // Each fired handle is cast to ManualResetEvent and reset, so a session's
                    // Signal must be one. A signal that is set wakes the loop once instead of on
                    // every pass.
                    ManualResetEvent m = (ManualResetEvent)handles[WaitResult];
                    m.Reset();
                }
            }
            Console.WriteLine("Exit ThreadFunc for Display {0}", _ID);
        }

        //Thread Mangagement
        public void Start()
        {
            // The wait array is built before the thread starts, because the worker's idle wait
            // uses it without rebuilding it.
            ScanWaitHandles();
            // A display taken out and added again (a driver set up anew) runs again.
            _Running = true;
            _Thread = new Thread(ManagerThreadFunc);
            _Thread.Name = "Managed Display Thread For Display : " + _ID.ToString();
            _Thread.Start();
        }        

        /// <summary>
        /// Returns false, changing nothing, when no attached session has that ID.
        /// </summary>
        public bool SetActiveSession (int SessionId)
        {
            // Under the lock that adds and removes sessions, which the worker selects under too.
            lock (this)
            foreach (Session s in _Sessions)
            {
                if (s.ID == SessionId)
                {
                    // Sets the session as the preferred one, which the worker then shows; the next
                    // SelectSession pass can still replace it by priority.
                    _CurrentSession = s;
                    _CurrentSession.FirstDisplay = DateTime.Now;
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Rescans the wait handles outside the first lock. If the removed session was the
        /// preferred one, the next session is chosen by priority, and it is null when none remain
        /// enabled. Removing a session that is not attached still triggers a rescan.
        /// </summary>
        public void RemoveSession(Session s)
        {
            lock (this)
            {
                _Sessions.Remove(s);
            }
            ScanWaitHandles();
            lock (this)
            if (_CurrentSession == s)
            {
                _CurrentSession = SelectSession();
                if (_CurrentSession != null)
                    _CurrentSession.FirstDisplay = DateTime.Now;
            }
        }

        /// <summary>
        /// The new session becomes the preferred one at once, and the worker is woken by the
        /// rescan. Adding the same object twice lists it twice, and its Signal then appears twice
        /// in the wait array.
        /// </summary>
        public void AddSession(Session s)
        {
            lock (this)
            {
                _Sessions.Add(s);
                _CurrentSession = s;
                _CurrentSession.FirstDisplay = DateTime.Now;
            }
            ScanWaitHandles();
        }

        /// <summary>
        /// Subclasses push the buffer to the hardware. It can be null when DoScreenSaver or DoClear
        /// handle a display that is not monochrome.
        /// </summary>
        public virtual void SendFrame(byte[] Data)
        {
            //OVERRIDE ME
        }

        //DISPLAY PROPERTY MANAGEMENT
        public virtual void SetContrast (byte contrast)
        {

        }

        public virtual void SetBacklight(byte r, byte g, byte b)
        {

        }

        /// <summary>
        /// The worker falls back to these defaults when idle; the base gives contrast 0 and
        /// backlight bytes 0, 0, 0.
        /// </summary>
        public virtual byte GetDefaultContrast ()
        {
            return 0;
        }

        public byte GetContrast ()
        {
            return 0;
        }

        public virtual byte[] GetDefaultBacklight()
        {
            byte[] result = new byte[3];
            return result;
        }

        /// <summary>
        /// Sets the flag and wakes the worker, waits up to 500 ms and aborts it if it is still
        /// running. It then blanks the panel and hands each attached session to
        /// SessionHandlers.RemoveSession.
        /// </summary>
        public virtual void Stop()
        {
            _Running = false;
            _WakeUpPulse.Set();
            log.InfoFormat("ending managed display thread");
            if (_Thread != null)
            {
                if (!_Thread.Join(500))
                {
                    log.InfoFormat("Didn't want to quit, shooting it down");
                    _Thread.Abort();
                }
            }
            log.InfoFormat("Managed Display disposed");
            // Sent after the worker has ended, so no later frame from the loop overwrites the
            // blank one.
            SendFrame(DoClear());
            foreach (Session s in _Sessions)
            {
                log.InfoFormat("Removing Session {0}", s.ToString());
                SessionHandlers.RemoveSession(s);
            }
            // The ended sessions are not shown again when the display is added back.
            lock (this) _Sessions.Clear();
        }

        /// <summary>
        /// Only 16 bits, matching the two bytes it takes in the enumeration data.
        /// </summary>
        public ushort ID
        {
            get { return _ID; }
            set { _ID = value; }
        }
        public string Description
        {
            get { return _Description; }
            set { _Description = value; }
        }
        public int Width
        {
            get { return _Width; }
            set { _Width = value; }
        }
        public int Height
        {
            get { return _Height; }
            set { _Height = value; }
        }
        public DisplayType DisplayType
        {
            get { return _DisplayType; }
            set { _DisplayType = value; }
        }
        public DisplayBPP DisplayBPP
        {
            get { return _DisplayBPP; }
            set { _DisplayBPP = value; }
        }
        public string DisplayKey { get { return _DisplayKey; } set { _DisplayKey = value; } }

        /// <summary>
        /// Layout: ID (2), description length (2) and bytes, display type, width, height, BPP, key length (2) and
        /// bytes, then backlight type, steps, contrast type, steps.
        /// </summary>
        public byte[] GetEnumerationData()
        {
            Encoding utf8 = Encoding.UTF8;
            // _Description must be set, because GetBytes throws on null; _DisplayKey starts as
            // String.Empty.
            byte[] DescData = utf8.GetBytes(_Description);
            byte[] KeyData = utf8.GetBytes(_DisplayKey);

            // The layout is 16 fixed bytes plus both strings. For example, a description of "LCD"
            // (3 bytes) and a key of "K1" (2 bytes) give 21 bytes: key length at 13–14, key at
            // 15–16, backlight type at 17 and contrast steps at 20.
            byte[] data = new byte[16 + DescData.Length + KeyData.Length];
            data[0] = (byte)((_ID & 0xff00) >> 8);
            data[1] = (byte)(_ID & 0xff);
            data[2] = (byte)((DescData.Length & 0xff00) >> 8);
            data[3] = (byte)(DescData.Length & 0xff);
            Array.Copy(DescData, 0, data, 4, DescData.Length);
            data[4 + DescData.Length] = (byte)_DisplayType;
            // Width, height and the description length keep only their low 16 bits, high byte
            // first; display type and BPP are cast to a single byte.
            data[5 + DescData.Length] = (byte)((_Width & 0xff00) >> 8);
            data[6 + DescData.Length] = (byte)(_Width & 0xff);
            data[7 + DescData.Length] = (byte)((_Height & 0xff00) >> 8);
            data[8 + DescData.Length] = (byte)(_Height & 0xff);
            data[9 + DescData.Length] = (byte)(_DisplayBPP);
            Tools.Int16toArray(KeyData.Length, data, 10 + DescData.Length);
            Array.Copy(KeyData, 0, data, 12 + DescData.Length, KeyData.Length);
            data[12 + DescData.Length + KeyData.Length] = (byte)_BacklightType;
            data[13 + DescData.Length + KeyData.Length] = _BacklightSteps;
            data[14 + DescData.Length + KeyData.Length] = (byte)_ContrastType;
            data[15 + DescData.Length + KeyData.Length] = _ContrastSteps;
            return data;
        }
    }
}
