using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using LibDriverCoreClient;
using LibDriverCoreClient.Messages.Responses;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Each hardware driver through the real server, against its device stand-in (stubs/native,
    /// stubs/GX2Panel, the serial line of SerialPanel): added, configured, listed, sent a frame.
    /// </summary>
    [Collection("server")]
    public class DeviceTests : IDisposable
    {
        readonly DriverCoreClient _Client = new DriverCoreClient();

        public DeviceTests()
        {
            _Client.Timeout = 10000;
            Assert.True(_Client.Connect());
        }

        public void Dispose()
        {
            _Client.Dispose();
        }

        /// <summary>
        /// Lit when 7x+3y is a multiple of 5: (0,0) and (1,1) are lit (0 and 10), (1,0) is not (7).
        /// </summary>
        static bool Lit(int x, int y) { return (x * 7 + y * 3) % 5 == 0; }

        static byte[] Pattern(int width, int height)
        {
            byte[] frame = new byte[width * height];
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                    frame[y * width + x] = Lit(x, y) ? (byte)0xFF : (byte)0;
            return frame;
        }

        /// <summary>
        /// Adds the driver (and configures it), finds its display with the given size, sends it the
        /// pattern and waits for the stand-in to hold what <paramref name="expected"/> says; then
        /// removes the driver again.
        /// </summary>
        void Drive(string driverName, string settings, string description, int width, int height, Func<byte[]> held, byte[] expected, Action<int> more = null)
        {
            DriverListItem driver = _Client.ListDrivers().Cast<DriverListItem>().Single(d => d.ShortDescription == driverName);
            int id = _Client.AddDriver(driver.DriverID).DriverID;
            try
            {
                if (settings != null)
                    Assert.True(_Client.DriverSetSettings(id, settings));
                DeviceListItem display = null;
                Wait.Until(() => (display = _Client.ListDevices().Cast<DeviceListItem>().SingleOrDefault(d => d.Description == description)) != null, description, 20);
                Assert.Equal(width, display.Width);
                Assert.Equal(height, display.Height);

                int session = _Client.CreateSession(display.DisplayID, "device test");
                _Client.SendFrame(session, eImageFormat.Mono_1_bit, false, width, height, ePriority.Normal, Pattern(width, height), true);
                Wait.Until(() => { byte[] now = held(); return now != null && now.SequenceEqual(expected); }, "the frame in " + driverName + "'s stand-in");
                if (more != null) more(id);
                _Client.EndSession(session);
            }
            finally
            {
                // Runs even when an assert above fails, so a failing test does not leave its
                // driver running.
                Assert.True(_Client.RemoveDriver(id));
            }
            Wait.Until(() => !_Client.ListDevices().Cast<DeviceListItem>().Any(d => d.Description == description), description + " to go");
        }

        static Func<byte[]> FileOf(string path)
        {
            // A file not there yet, or one being written, gives null, which the waits in Drive and
            // RestartsAndRefuses treat as "not yet".
            return () => { try { return File.ReadAllBytes(path); } catch (IOException) { return null; } };
        }

        /// <summary>
        /// Takes names and values in turn: Settings("PORT", "278") gives
        /// &lt;XmlSettings&gt;&lt;Item Name='PORT' Value='278' /&gt;&lt;/XmlSettings&gt;.
        /// </summary>
        internal static string Settings(params string[] pairs)
        {
            string items = "";
            for (int i = 0; i < pairs.Length; i += 2)
                items += string.Format("<Item Name='{0}' Value='{1}' />", pairs[i], pairs[i + 1]);
            return "<XmlSettings>" + items + "</XmlSettings>";
        }

        /// <summary>Tests good and bad settings, which leaves the running display as it is.</summary>
        Action<int> TestsSettings(string good, string bad)
        {
            return id =>
            {
                Assert.True(_Client.DriverTestSettings(id, good));
                Assert.False(_Client.DriverTestSettings(id, bad));
            };
        }

        /// <summary>
        /// Stops the driver and starts it again: its display comes back and draws; then settings
        /// that do not parse are refused, where given.
        /// </summary>
        Action<int> RestartsAndRefuses(Action<int> before, string screen, string bad)
        {
            return id =>
            {
                before(id);
                // Takes the driver straight from DriverManager in this process, not through the
                // client.
                DriverCore.IDriver driver = DriverCore.DriverManager.GetDriver(id);
                driver.Stop();
                Assert.Equal(DriverCore.DriverState.Stopped, driver.State);
                // Deleting the screen first means the wait below can pass only on a frame written
                // after the restart.
                File.Delete(screen);
                Assert.True(driver.Start());
                Assert.Equal(DriverCore.DriverState.Running, driver.State);
                Wait.Until(() => { byte[] now = FileOf(screen)(); return now != null && now.Any(b => b != 0); }, "a frame after the restart");
                if (bad != null)
                    Assert.False(_Client.DriverSetSettings(id, bad));
            };
        }

        [Fact]
        public void N3900TakesColumnsOfEightRows()
        {
            // One byte per 8 rows of a column, columns in turn, top row in bit 7: lit pixel (1,1)
            // goes to byte 1*8+0 = 8 as 0x40.
            byte[] expected = new byte[128 * 64 / 8];
            for (int x = 0, i = 0; x < 128; x++)
                for (int row = 0; row < 8; row++, i++)
                    for (int bit = 0; bit < 8; bit++)
                        if (Lit(x, row * 8 + bit)) expected[i] |= (byte)(0x80 >> bit);
            Drive("Noritake 3900 series display", Settings("PORT", "278", "WIDTH", "128", "HEIGHT", "64", "Bright", "3"),
                "N3900 Driver", 128, 64, FileOf("n3900.screen"), expected,
                RestartsAndRefuses(TestsSettings(Settings("PORT", "3bc", "WIDTH", "256", "HEIGHT", "32", "Bright", "5"), Settings("PORT", "3bc", "WIDTH", "abc", "HEIGHT", "32", "Bright", "5")),
                    "n3900.screen", null));
            Assert.Equal("port=278 width=128 height=64 bright=3", File.ReadAllText("n3900.setup").Trim());
        }

        [Fact]
        public void Ks0108TakesPagesWithTheTopRowInBitZero()
        {
            // Eight pages of 8 rows, 128 bytes a page, top row of a page in bit 0: lit pixel (1,1)
            // goes to byte 1 as 0x02.
            byte[] expected = new byte[1024];
            for (int page = 0, i = 0; page < 8; page++)
                for (int x = 0; x < 128; x++, i++)
                    for (int bit = 0; bit < 8; bit++)
                        if (Lit(x, page * 8 + bit)) expected[i] |= (byte)(1 << bit);
            Drive("KS0108 based display", Settings("PORT", "278"), "ks0108 Driver", 128, 64, FileOf("ks0108.screen"), expected,
                RestartsAndRefuses(TestsSettings(Settings("PORT", "3bc"), Settings("PORT", "3zz")), "ks0108.screen", Settings("PORT", "3zz")));
            Assert.Equal("port=278", File.ReadAllText("ks0108.setup").Trim());
        }

        [Fact]
        public void G15TakesItsReport()
        {
            // A report of 32 leading bytes, the first 0x03, then six bands of 160 columns (32 +
            // 6*160 = 992); rows 43 to 47 of the last band stay zero, as the display is 43 rows
            // high.
            byte[] expected = new byte[992];
            expected[0] = 0x03;
            for (int band = 0; band < 6; band++)
                for (int x = 0; x < 160; x++)
                    for (int bit = 0; bit < 8; bit++)
                        if (band * 8 + bit < 43 && Lit(x, band * 8 + bit)) expected[32 + band * 160 + x] |= (byte)(1 << bit);
            Drive("Raw G15 Display", null, "Raw G15 Driver", 160, 43, FileOf("g15.report"), expected);
        }

        /// <summary>
        /// Rows of width/8 bytes with the leftmost pixel in bit 7: lit pixel (1,1) of a 240-wide
        /// image goes to byte (240+1)/8 = 30 as 0x40.
        /// </summary>
        static byte[] RowsOfBits(int width, int height)
        {
            byte[] bits = new byte[width * height / 8];
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                    if (Lit(x, y)) bits[(y * width + x) / 8] |= (byte)(0x80 >> (x % 8));
            return bits;
        }

        [Fact]
        public void Gx2PanelAnswersTheGxProtocolAndTakesFrames()
        {
            string panelFolder = Path.GetDirectoryName(Path.GetFullPath(Path.Combine(ServerFixture.Folder, "..", "GX2Panel", "GX2Panel.exe")));
            // Removes the frame of an earlier run so that the wait in Drive cannot pass on it.
            File.Delete(Path.Combine(panelFolder, "gx2.frame"));
            using (var panel = Wait.StartProgram("GX2Panel"))
            {
                try
                {
                    // Waits until the panel accepts connections on its default port before the
                    // driver is added.
                    Wait.Until(() => { try { new System.Net.Sockets.TcpClient("127.0.0.1", 9987).Close(); return true; } catch (System.Net.Sockets.SocketException) { return false; } }, "the GX2 panel");
                    Drive("GX2 USB Display driver", null, "Stand-in GX2", 240, 64, FileOf(Path.Combine(panelFolder, "gx2.frame")), RowsOfBits(240, 64), id =>
                    {
                        int display = _Client.ListDevices().Cast<DeviceListItem>().Single(d => d.Description == "Stand-in GX2").DisplayID;
                        Assert.Equal(200, _Client.GetDefaultContrast(display));
                        Assert.Equal(0x0080FF, _Client.GetDefaultBacklight(display));
                        Assert.Equal("GX2-STANDIN-1", _Client.ListDevices().Cast<DeviceListItem>().Single(d => d.DisplayID == display).DisplayKey);
                    });
                    Assert.Contains("backlight=", File.ReadAllText(Path.Combine(panelFolder, "gx2.state")));
                }
                finally
                {
                    panel.Kill();
                }
            }
        }

        [Fact]
        public void GlcSendsTheGlkBitmapCommand()
        {
            using (SerialPanel panel = new SerialPanel())
            using (FileStream line = new FileStream(panel.PanelEnd, FileMode.Open, FileAccess.Read))
            {
                List<byte> received = new List<byte>();
                // Collects all bytes from the panel's end of the line under a lock; the read fails
                // with IOException once the line is closed, which ends the thread.
                Thread reader = new Thread(() =>
                {
                    byte[] buffer = new byte[4096];
                    int n;
                    try { while ((n = line.Read(buffer, 0, buffer.Length)) > 0) lock (received) received.AddRange(buffer.Take(n)); }
                    catch (IOException) { }
                });
                reader.IsBackground = true;
                reader.Start();

                // The GLK draw-bitmap command: prefix 0xFE, 0x64, x 0, y 0, width 240, height 64,
                // then the bits.
                byte[] command = new byte[] { 0xFE, 0x64, 0, 0, 240, 64 }.Concat(RowsOfBits(240, 64)).ToArray();
                Func<byte[]> lastCommand = () =>
                {
                    lock (received)
                    {
                        byte[] all = received.ToArray();
                        // Starts at the last place where a whole command still fits and searches
                        // backwards for 0xFE 0x64, giving the most recent complete bitmap command.
                        for (int i = all.Length - command.Length; i >= 0; i--)
                            if (all[i] == 0xFE && all[i + 1] == 0x64) return all.Skip(i).Take(command.Length).ToArray();
                        return null;
                    }
                };
                Drive("Matrix Orbital GLK/GLC Display driver", Settings("COM", SerialPanel.Port, "baud", "19200"), "GLK Driver", 240, 64, lastCommand, command,
                    id => Assert.False(_Client.DriverSetSettings(id, Settings("COM", SerialPanel.Port, "baud", "fast"))));
                // The line is expected to start with the flow-control-on command, sent before any
                // bitmap.
                lock (received) Assert.Equal(new byte[] { 0xFE, 0x3A }, received.Take(2).ToArray());
            }
        }
    }
}
