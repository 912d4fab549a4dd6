using System;
using System.Threading;
using LibGX2;

namespace DriverCore
{
    /// <summary>
    /// One client's session on a display: its latest frame, backlight and contrast. Each Handle*
    /// call keeps the new value and signals the display's worker.
    /// </summary>
    public class Session
    {
        /// <summary>
        /// A frame request as received: data is [session id:2][format][convert][width:2][height:2]
        /// [priority][pixels, one byte each]. A sync frame carries the transaction id to answer.
        /// </summary>
        public class FrameData
        {
            public byte[] data;
            public GXProtocol ep;
            public ushort? TransactionID;
        }

        const int FrameHeader = 9;

        private ManualResetEvent _Signal = new ManualResetEvent(false);
        private byte[] _BacklightData;
        private byte _Contrast;
        private FrameData _Frame;
        private volatile bool _HasNewImage;
        private volatile bool _HasBacklightData;
        private volatile bool _HasContrastData;

        public int ID;
        public string SessionName;
        public ManagedDisplay Display;
        internal SessionSettings Settings;
        public ePriority Priority = ePriority.Normal;
        public DateTime FirstDisplay;
        public DateTime LastDisplay;

        public WaitHandle Signal { get { return _Signal; } }
        public bool HasNewImage { get { return _HasNewImage; } }
        public bool HasBacklightData { get { return _HasBacklightData; } }
        public bool HasContrastData { get { return _HasContrastData; } }

        /// <summary>R, G, B. Reading it marks the backlight as shown.</summary>
        public byte[] BacklightData
        {
            get { _HasBacklightData = false; return _BacklightData; }
            set { _BacklightData = value; }
        }

        /// <summary>Reading it marks the contrast as shown.</summary>
        public byte Contrast
        {
            get { _HasContrastData = false; return _Contrast; }
            set { _Contrast = value; }
        }

        public double SecondsPlaying()
        {
            return DateTime.Now.Subtract(FirstDisplay).TotalSeconds;
        }

        /// <summary>
        /// The latest frame at the display's size (Width*Height bytes, blank where the frame has
        /// no pixels), inverted when the session's settings say so. Reading it marks it as shown.
        /// </summary>
        public byte[] GetFrameData()
        {
            _HasNewImage = false;
            byte[] result = new byte[Display.Width * Display.Height];
            FrameData frame = _Frame;
            if (frame != null)
            {
                byte[] data = frame.data;
                int width = Tools.ArrayToInt16(data, 4);
                int height = Tools.ArrayToInt16(data, 6);
                int rows = Math.Min(height, Display.Height);
                int columns = Math.Min(width, Display.Width);
                for (int y = 0; y < rows; y++)
                {
                    int from = FrameHeader + y * width;
                    int count = Math.Min(columns, data.Length - from);
                    if (count <= 0) break;
                    Array.Copy(data, from, result, y * Display.Width, count);
                }
            }
            if (Settings.Inverted)
                result = BufferTools.InvertMonochome(result, Display.Width, Display.Height);
            return result;
        }

        public void HandleFrame(FrameData frame)
        {
            if (frame.data.Length < FrameHeader)
                return;
            Priority = (ePriority)frame.data[8];
            _Frame = frame;
            _HasNewImage = true;
            _Signal.Set();
            if (frame.TransactionID != null)
            {
                GXPacket displayed = new GXPacket();
                displayed.EndPoint = MessageIDs.EndPoints.Frame;
                displayed.Command = MessageIDs.Frame.Responses.FrameDisplayed;
                displayed.TransactionID = frame.TransactionID;
                frame.ep.WritePacket(displayed);
            }
        }

        /// <summary>data: [session id:2][0][R][G][B].</summary>
        public void HandleBacklight(byte[] data)
        {
            _BacklightData = new byte[] { data[3], data[4], data[5] };
            _HasBacklightData = true;
            _Signal.Set();
        }

        /// <summary>data: [session id:2][0][contrast].</summary>
        public void HandleContrast(byte[] data)
        {
            _Contrast = data[3];
            _HasContrastData = true;
            _Signal.Set();
        }

        public override string ToString()
        {
            return string.Format("{0} ({1})", SessionName, ID);
        }
    }
}
