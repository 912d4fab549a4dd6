/*
 * Tests the layout engine by writing layout XML to a temp resource folder of its own, loading it
 * through LayoutManager onto a 60 by 16 CountingDisplay and checking the rendered Buffer pixel by
 * pixel. LayoutManager.ResourceDir is static, so each test sets it and Dispose clears it. The
 * "layout" collection keeps its tests from running in parallel. Show writes the XML as screen.xml
 * and loads it as a new Layout. It then ticks once, so the buffer is drawn before any check.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Threading;
using LayoutEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Layouts written to a resource folder of their own, loaded and run by the real engine.
    /// </summary>
    [Collection("layout")]
    public class LayoutEngineTests : IDisposable
    {
        /// <summary>
        /// Counts Update calls, which the last test uses to see each time the manager hands the
        /// display a buffer.
        /// </summary>
        class CountingDisplay : LayoutEngine.Display
        {
            public int Updates;
            public override void Update() { Updates++; }
        }

        /// <summary>
        /// Its text is read from a static field, so a test can change what it draws between ticks.
        /// </summary>
        class CounterRegion : TextRegion
        {
            public static string Value = "1";
            public CounterRegion(LayoutEngine.Display display) : base(display) { }
            public override string Text { get { return Value; } }
        }

        /// <summary>
        /// A new folder per test instance, named from a GUID in 32 hex digits, so no test sees
        /// another's files.
        /// </summary>
        readonly string _Resources = Path.Combine(Path.GetTempPath(), "layout-tests-" + Guid.NewGuid().ToString("N"));
        readonly CountingDisplay _Display = new CountingDisplay();
        readonly LayoutManager _Manager;

        public LayoutEngineTests()
        {
            LayoutManager.ResourceDir = _Resources;
            _Display.AppName = "test";
            _Display.Size = new Size(60, 16);
            _Manager = new LayoutManager(_Display);
            _Display.LayoutManager = _Manager;
            Directory.CreateDirectory(_Display.ResourceFolder);
            // 4 by 4 solid blocks, which is what the pixel checks below rely on.
            SaveBlock("black.png", Color.Black);
            SaveBlock("white.png", Color.White);
        }

        public void Dispose()
        {
            LayoutManager.ResourceDir = null;
            Directory.Delete(_Resources, true);
        }

        void SaveBlock(string name, Color colour)
        {
            using (Bitmap block = new Bitmap(4, 4))
            {
                using (Graphics g = Graphics.FromImage(block)) g.Clear(colour);
                block.Save(Path.Combine(_Display.ResourceFolder, name), ImageFormat.Png);
            }
        }

        Layout Show(string xml)
        {
            File.WriteAllText(Path.Combine(_Display.ResourceFolder, "screen.xml"), xml);
            _Manager.Layout = new Layout("screen", _Display);
            _Manager.OnTick();
            return _Manager.Layout;
        }

        static bool Dark(Bitmap b, int x, int y)
        {
            // A pixel counts as dark when its brightness is below one half.
            return b.GetPixel(x, y).GetBrightness() < 0.5f;
        }

        /// <summary>
        /// Counts dark pixels in the columns from left up to but not including right, over the full
        /// height.
        /// </summary>
        static int DarkCount(Bitmap b, int left, int right)
        {
            int n = 0;
            for (int x = left; x < right; x++)
                for (int y = 0; y < b.Height; y++)
                    if (Dark(b, x, y)) n++;
            return n;
        }

        [Fact]
        public void RegionsRenderAtTheirPlaces()
        {
            Layout layout = Show(
                "<layout priority='AboveNormal'>" +
                "<text x='0' y='0' width='20' height='16'>IIII</text>" +
                "<image x='20' y='0' src='black.png'/>" +
                "<group x='30' y='8' width='10' height='8'><image x='2' y='2' src='black.png'/></group>" +
                "<sequence x='50' y='0' width='4' height='4'><image src='black.png' duration='1000'/></sequence>" +
                "</layout>");
            Bitmap b = layout.Buffer;
            Assert.Equal(new Size(60, 16), b.Size);
            Assert.Equal(LibDriverCoreClient.ePriority.AboveNormal, layout.Priority);
            Assert.True(DarkCount(b, 0, 20) > 0);
            // The black block at x 20 covers columns 20 to 23 and rows 0 to 3 only.
            Assert.True(Dark(b, 20, 0) && Dark(b, 23, 3));
            Assert.False(Dark(b, 24, 0) || Dark(b, 20, 4));
            // The group at (30, 8) places its image at (2, 2) inside it, so the block covers 32 to
            // 35 by 10 to 13 and leaves (31,10), (32,9) and (30,8) light.
            Assert.True(Dark(b, 32, 10) && Dark(b, 35, 13));
            Assert.False(Dark(b, 31, 10) || Dark(b, 32, 9) || Dark(b, 30, 8));
            Assert.True(Dark(b, 50, 0) && Dark(b, 53, 3));
            Assert.Equal(0, DarkCount(b, 54, 60));
        }

        [Fact]
        public void UnknownRegionTagIsRefused()
        {
            // A tag that has no region registered is expected to be refused with
            // ArgumentException.
            Assert.Throws<ArgumentException>(() => Show("<layout><no-such-region/></layout>"));
        }

        [Fact]
        public void WideMarqueeTextScrollsOnTicksAndShortTextStays()
        {
            Layout layout = Show("<layout><marquee-text x='0' y='0' width='20' height='16'>WWWWWWWWWW</marquee-text>" +
                "<marquee-text x='30' y='0' width='30' height='16'>I</marquee-text></layout>");
            int shortText = DarkCount(layout.Buffer, 30, 60);
            Bitmap start = (Bitmap)layout.Buffer.Clone();
            Thread.Sleep(900);
            for (int tick = 0; tick < 5; tick++)
            {
                Thread.Sleep(20);
                _Manager.OnTick();
            }
            Bitmap scrolled = layout.Buffer;
            bool moved = false;
            for (int x = 0; x < 20; x++)
                for (int y = 0; y < 16; y++)
                    moved |= start.GetPixel(x, y) != scrolled.GetPixel(x, y);
            Assert.True(moved);
            // The short text keeps the same number of dark pixels after the ticks, so it has not
            // moved.
            Assert.Equal(shortText, DarkCount(scrolled, 30, 60));
        }

        [Fact]
        public void SequenceShowsItsRegionsInTurnByDuration()
        {
            // The first image takes the sequence's 300 ms, the second its own 600 ms: black up to
            // 300, white to 900, then black again.
            Layout layout = Show("<layout><sequence x='0' y='0' width='4' height='4' duration='300'>" +
                "<image src='black.png'/><image src='white.png' duration='600'/></sequence></layout>");
            Assert.True(Dark(layout.Buffer, 1, 1));
            // After about 400 ms the second image shows.
            Thread.Sleep(400);
            _Manager.OnTick();
            Assert.False(Dark(layout.Buffer, 1, 1));
            // After about 700 ms it is still within the white image's 600 ms.
            Thread.Sleep(300);
            _Manager.OnTick();
            Assert.False(Dark(layout.Buffer, 1, 1));
            // After about 1100 ms the sequence has come back round to black.
            Thread.Sleep(400);
            _Manager.OnTick();
            Assert.True(Dark(layout.Buffer, 1, 1));
        }

        [Fact]
        public void SequenceWithoutDurationsShowsARegionATick()
        {
            Layout layout = null;
            // A tick that never ends would hang the test: it runs on a thread of its own.
            Assert.True(System.Threading.Tasks.Task.Run(() => layout = Show("<layout><sequence x='0' y='0' width='4' height='4'>" +
                "<image src='black.png'/><image src='white.png'/></sequence></layout>")).Wait(5000));
            bool dark = Dark(layout.Buffer, 1, 1);
            Thread.Sleep(20);
            _Manager.OnTick();
            // With no durations, each tick is expected to move on to the other image.
            Assert.NotEqual(dark, Dark(layout.Buffer, 1, 1));
        }

        [Fact]
        public void OnTickHandsTheDisplayOnlyChangedBuffers()
        {
            // Registers the tag "counter" so the layout below builds a CounterRegion.
            _Manager.RegionMap.Add("counter", typeof(CounterRegion));
            CounterRegion.Value = "1";
            Layout layout = Show("<layout><counter x='0' y='0' width='60' height='16'/></layout>");
            // Show's one tick hands the first buffer to the display.
            Assert.Equal(1, _Display.Updates);
            _Manager.OnTick();
            // Nothing changed, so the display is not updated again.
            Assert.Equal(1, _Display.Updates);

            int before = DarkCount(layout.Buffer, 0, 60);
            CounterRegion.Value = "1888";
            _Manager.OnTick();
            // "1888" draws more dark pixels than "1", so the changed buffer is handed on once
            // more.
            Assert.Equal(2, _Display.Updates);
            Assert.True(DarkCount(layout.Buffer, 0, 60) > before);
        }
    }
}
