/*
 * Runs LcdInfo and its weather service as separate mono processes against the in-process
 * DriverCore server, then checks what reaches the server's virtual display. LcdInfoProcess is a
 * class fixture. It resets the media state file and weather data, starts both programs, reaches
 * their plugin and weather configuration over .NET remoting, and returns once six sessions hold
 * steady. Each test has its own DriverCoreClient and uses Alone to disable every session but one,
 * so the frame shows that applet; disposing the result enables all sessions again. Frames are
 * judged by dark-pixel counts in a region, or against text drawn locally by the layout engine with
 * the same dithering.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Threading;
using LcdInfoConfiguration;
using LibDriverCoreClient;
using LibDriverCoreClient.Messages.Responses;
using Xunit;

namespace Tests
{
    /// <summary>
    /// LcdInfo started as a user starts it (bin/LcdInfo/LcdInfo.exe), against the server of the
    /// tests, with the Media Center stand-in following bin/LcdInfo/MediaState.txt and the weather
    /// service stand-in running.
    /// </summary>
    public class LcdInfoProcess : IDisposable
    {
        /// <summary>
        /// The LcdInfo build folder sits beside the test output folder; the two paths below are
        /// worked out from it on each read.
        /// </summary>
        public static readonly string Folder = Path.GetFullPath(Path.Combine(ServerFixture.Folder, "..", "LcdInfo"));
        public static string MediaStateFile { get { return Path.Combine(Folder, "MediaState.txt"); } }
        public static string WeatherFolder { get { return Path.Combine(Folder, "Resources", "Weather"); } }

        public readonly Process Process, WeatherService;
        public readonly PluginConfigurationInstance Plugins;
        public readonly WeatherConfigurationInstance Weather;

        /// <summary>
        /// Leaves no saved locations and no cached .xml under Cache. File.Delete does nothing when
        /// the file is absent, so this runs both before the programs start and after they stop.
        /// </summary>
        static void ForgetWeather()
        {
            File.Delete(Path.Combine(WeatherFolder, "Locations.cfg"));
            foreach (string cached in Directory.GetFiles(Path.Combine(WeatherFolder, "Cache"), "*.xml"))
                File.Delete(cached);
        }

        public LcdInfoProcess()
        {
            // Written before LcdInfo starts, with no navigation line;
            // MediaCenterFollowsTheNavigation later appends one.
            File.WriteAllText(MediaStateFile, "running=true\n");
            ForgetWeather();
            WeatherService = Wait.StartProgram("WeatherService");
            Process = Wait.StartProgram("LcdInfo");
            // Registering a second channel named "tcp" throws, so a channel that is already
            // registered is reused.
            if (ChannelServices.GetChannel("tcp") == null)
                ChannelServices.RegisterChannel(new TcpClientChannel(), false);
            // A fixture whose constructor throws is never created, so nothing else would dispose
            // it; the catch kills the started processes itself and rethrows.
            try
            {
                // Activator.GetObject only builds a proxy; the first remote call, GetInstance, is
                // what fails while LcdInfo is not yet listening, so it runs inside Remote's retry.
                Plugins = Remote(() => ((PluginConfiguration)Activator.GetObject(typeof(PluginConfiguration), "tcp://127.0.0.1:9985/PluginConfig")).GetInstance());
                // WeatherConfig is served once the weather applet has started on the display.
                Weather = Remote(() => ((WeatherConfiguration)Activator.GetObject(typeof(WeatherConfiguration), "tcp://127.0.0.1:9985/WeatherConfig")).GetInstance());
                // The constructor returns only once all six sessions have stayed up.
                AllSessionsUp();
            }
            catch
            {
                Dispose();
                throw;
            }
        }

        /// <summary>
        /// Waits for every applet's session (clock, CPU, Media Center, three weather screens), none
        /// of them one of <paramref name="gone"/>, to stay up: a session created later would take
        /// the display.
        /// </summary>
        public static void AllSessionsUp(params int[] gone)
        {
            DriverCoreClient client = new DriverCoreClient();
            client.Connect();
            // Steady needs the condition to hold for 3 s on end, within 30 s. Passing the IDs of
            // earlier sessions as gone means six sessions only count once none of them is an old
            // one.
            Wait.Steady(() =>
            {
                int[] now = client.ListSessions(0xFFFF).Items.Select(s => (int)s.SessionID).ToArray();
                return now.Length == 6 && !now.Intersect(gone).Any();
            }, "the six sessions");
            client.Dispose();
        }

        /// <summary>
        /// Calls connect every 50 ms for up to 20 s. A RemotingException counts as not ready yet;
        /// any other exception escapes at once. The first instance returned is kept.
        /// </summary>
        static T Remote<T>(Func<T> connect) where T : class
        {
            T instance = null;
            Wait.Until(() => { try { instance = connect(); return true; } catch (System.Runtime.Remoting.RemotingException) { return false; } }, "LcdInfo's " + typeof(T).Name, 20);
            return instance;
        }

        public void Dispose()
        {
            foreach (Process process in new[] { Process, WeatherService })
            {
                // HasExited is checked first because Kill throws on a process that has exited;
                // WaitForExit makes sure the process is gone before its files are deleted.
                if (!process.HasExited) process.Kill();
                process.WaitForExit();
            }
            File.Delete(MediaStateFile);
            ForgetWeather();
        }
    }

    /// <summary>
    /// The "server" collection shares one ServerFixture with the other classes in it, and tests run
    /// one at a time.
    /// </summary>
    [Collection("server")]
    public class LcdInfoTests : IClassFixture<LcdInfoProcess>, IDisposable
    {
        readonly ServerFixture _Server;
        readonly LcdInfoProcess _LcdInfo;
        readonly DriverCoreClient _Client = new DriverCoreClient();

        public LcdInfoTests(ServerFixture server, LcdInfoProcess lcdInfo)
        {
            _Server = server;
            _LcdInfo = lcdInfo;
            _Client.Timeout = 10000;
            // A failed connection fails the test in its constructor, before any session is
            // touched.
            Assert.True(_Client.Connect());
        }

        public void Dispose()
        {
            _Client.Dispose();
        }

        SessionListItem[] Sessions()
        {
            return _Client.ListSessions(0xFFFF).Items;
        }

        /// <summary>
        /// Shows the session alone, the others disabled until the result is disposed.
        /// </summary>
        IDisposable Alone(string sessionName)
        {
            // Waits up to 20 s for the session to exist. Then each listed session gets true only
            // when its name matches, so every other session is switched off.
            Wait.Until(() => Sessions().Any(s => s.SessionName == sessionName), "the session " + sessionName, 20);
            foreach (SessionListItem session in Sessions())
                _Client.SetSessionOptions(session.SessionID, session.SessionName == sessionName, false);
            // Gives the display time to move to the remaining session before Frame is read.
            Thread.Sleep(1500);
            return new Restore(this);
        }

        /// <summary>
        /// Enables every session listed at dispose time, including any created while one was shown
        /// alone.
        /// </summary>
        class Restore : IDisposable
        {
            readonly LcdInfoTests _Tests;
            public Restore(LcdInfoTests tests) { _Tests = tests; }
            public void Dispose()
            {
                foreach (SessionListItem session in _Tests.Sessions())
                    _Tests._Client.SetSessionOptions(session.SessionID, true, false);
                // The server answers a connection's requests in order: once the list is answered,
                // the options are set, and cannot land after the next test's.
                _Tests.Sessions();
            }
        }

        /// <summary>
        /// The last frame the virtual display received, one byte per pixel, read by Dark with rows
        /// 240 bytes wide.
        /// </summary>
        byte[] Frame { get { return _Server.Display.LastFrame; } }

        /// <summary>Text as a layout's text region draws it on a 240x64 display.</summary>
        static byte[] Drawn(int x, int y, int width, string text)
        {
            // A fresh folder per call. ResourceDir is static, so it is cleared in the finally
            // block along with the folder.
            string folder = Path.Combine(Path.GetTempPath(), "drawn-" + Guid.NewGuid().ToString("N"));
            LayoutEngine.LayoutManager.ResourceDir = folder;
            try
            {
                LayoutEngine.Display display = new LayoutEngine.Display();
                display.Size = new System.Drawing.Size(240, 64);
                LayoutEngine.LayoutManager manager = new LayoutEngine.LayoutManager(display);
                display.LayoutManager = manager;
                // The resource folder must exist before the layout file is written there;
                // Layout("text", display) is then built from it.
                Directory.CreateDirectory(display.ResourceFolder);
                File.WriteAllText(Path.Combine(display.ResourceFolder, "text.xml"),
                    string.Format("<layout><text x='{0}' y='{1}' width='{2}' height='16'>{3}</text></layout>", x, y, width, text));
                manager.Layout = new LayoutEngine.Layout("text", display);
                manager.Layout.Update();
                // Dithered as the weather display sends it.
                return FastBitmap.Buffers.GetMonochromeBuffer(FastBitmap.BitmapDithers.Floyd(manager.Layout.Buffer, display.Size, System.Drawing.Color.White, System.Drawing.Color.Black, false));
            }
            finally
            {
                LayoutEngine.LayoutManager.ResourceDir = null;
                Directory.Delete(folder, true);
            }
        }

        static void AssertShows(byte[] frame, int x, int y, int width, string text)
        {
            // Dithering carries a little from the neighbouring regions, so a few edge pixels may differ.
            byte[] expected = Drawn(x, y, width, text);
            // drawn counts the dark pixels of the local rendering in the region, and differing
            // counts the pixels where frame and rendering disagree.
            int drawn = DarkIn(expected, x, y, x + width, y + 16), differing = 0;
            for (int row = y; row < y + 16; row++)
                for (int column = x; column < x + width; column++)
                    if (Dark(frame, column, row) != Dark(expected, column, row)) differing++;
            // Allows up to a fifth of the drawn pixels, and at least 2, to differ. With 150 drawn
            // pixels, 30 may differ; with 8, 2 may. A rendering with no dark pixels fails
            // outright.
            Assert.True(drawn > 0 && differing <= Math.Max(2, drawn / 5), string.Format("\"{0}\": {1} of {2} pixels differ", text, differing, drawn));
        }

        /// <summary>
        /// Row-major with a 240-pixel row; any non-zero byte counts as dark. x must stay below 240.
        /// </summary>
        static bool Dark(byte[] frame, int x, int y) { return frame[y * 240 + x] != 0; }

        /// <summary>
        /// right and bottom are exclusive, so (0, 0, 240, 58) covers rows 0 to 57.
        /// </summary>
        static int DarkIn(byte[] frame, int left, int top, int right, int bottom)
        {
            int n = 0;
            for (int x = left; x < right; x++)
                for (int y = top; y < bottom; y++)
                    if (Dark(frame, x, y)) n++;
            return n;
        }

        [Fact]
        public void ClockShowsTheTimeAndTheSecondsBar()
        {
            byte[] frame;
            int second;
            using (Alone("Clock"))
            {
                // The frame and the second are read together while the clock is alone, so the two
                // match within the frame's age.
                frame = Frame;
                second = DateTime.Now.Second;
            }
            Assert.True(DarkIn(frame, 0, 0, 240, 58) > 500, "the time in large digits");
            // Row 62 holds the seconds bar; the count is its filled width.
            int filled = Enumerable.Range(0, 240).Count(x => Dark(frame, x, 62));
            // The frame is at most a second old.
            Func<int, bool> shows = s => Math.Abs(filled - (int)(s / 60.0 * 239)) <= 12;
            // The previous second is accepted as well; (second + 59) % 60 turns second 0 into 59.
            Assert.True(shows(second) || shows((second + 59) % 60), "seconds bar " + filled + " at second " + second);
        }

        [Fact]
        public void CpuLoadGraphRisesUnderLoad()
        {
            using (Alone("CPU Load"))
            {
            bool busy = true;
            // A spinning thread keeps one core busy until busy is cleared.
            Thread load = new Thread(() => { while (busy) { } });
            load.Start();
            try
            {
                Thread.Sleep(4000);
                byte[] frame = Frame;
                // All six pixels of column 237 in rows 45 to 50 must be dark.
                Assert.Equal(6, Enumerable.Range(45, 6).Count(y => Dark(frame, 237, y)));
            }
            finally
            {
                // The loop is stopped even when the assertion fails, so the spinning thread ends.
                busy = false;
            }
            }
        }

        [Fact]
        public void MediaCenterFollowsTheNavigation()
        {
            // The N3900 at its default 256x64: no Media Center layouts of that size ship.
            DriverListItem n3900 = _Client.ListDrivers().Cast<DriverListItem>().Single(d => d.ShortDescription == "Noritake 3900 series display");
            // The added driver's ID is what RemoveDriver takes in the finally block.
            int driver = _Client.AddDriver(n3900.DriverID).DriverID;
            try
            {
                Assert.True(_Client.DriverSetSettings(driver, DeviceTests.Settings("PORT", "378", "WIDTH", "256", "HEIGHT", "64", "Bright", "1")));
                DeviceListItem display = null;
                // SingleOrDefault keeps the wait going until the N3900 device appears, up to 20 s.
                Wait.Until(() => (display = _Client.ListDevices().Cast<DeviceListItem>().SingleOrDefault(d => d.Description == "N3900 Driver")) != null, "the N3900", 20);
                // Exactly two sessions must stay on the N3900 for 3 s, so a Media Center session
                // that came and went would not pass.
                Wait.Steady(() => _Client.ListSessions(display.DisplayID).Items.Length == 2, "the clock and CPU sessions on the N3900");
                Assert.DoesNotContain(_Client.ListSessions(display.DisplayID).Items, s => s.SessionName == "Media Center");

                // Alone matches by name across displays, so this shows the Media Center session on
                // the virtual display.
                using (Alone("Media Center"))
                {
                    // The "windows" layout: the time in large digits across the top.
                    Assert.True(DarkIn(Frame, 60, 0, 240, 16) > 20);

                    // Appending keeps running=true and adds the navigation state; the wait below
                    // gives LcdInfo up to 10 s to switch layouts.
                    File.AppendAllText(LcdInfoProcess.MediaStateFile, "navigation=NavigationStateTV\n");
                    Wait.Until(() => DarkIn(Frame, 60, 0, 240, 16) == 0, "the TV layout's small title");
                    // With the wide time gone, the TV layout must still draw something in the left
                    // 60 columns.
                    Assert.True(DarkIn(Frame, 0, 0, 60, 16) > 0);
                }
            }
            finally
            {
                // The driver is removed even when an assertion fails, so later tests see only the
                // virtual display.
                Assert.True(_Client.RemoveDriver(driver));
            }
            // LcdInfo runs on: its six sessions on the VirtualDisplay stay up.
            LcdInfoProcess.AllSessionsUp();
        }

        [Fact]
        public void WeatherScreensShowEachLocationsValues()
        {
            // Session names join the applet's name and the screen's; each AssertShows checks a
            // value from the running weather service at its layout position.
            using (Alone("Weather Location\\currentAmsterdam, Netherlands"))
            {
                AssertShows(Frame, 0, 16, 40, "7");
                AssertShows(Frame, 40, 16, 160, "Light Rain");
                AssertShows(Frame, 0, 32, 40, "87");
            }
            using (Alone("Weather Location\\forecastAmsterdam, Netherlands"))
            {
                AssertShows(Frame, 80, 16, 80, "Tuesday");
                AssertShows(Frame, 80, 32, 40, "8");
            }
            using (Alone("Weather Global\\overview"))
            {
                AssertShows(Frame, 200, 0, 40, "7");
                AssertShows(Frame, 200, 16, 40, "N/A");
            }
        }

        [Fact]
        public void WeatherLocationsAreFoundAddedAndShown()
        {
            // An unknown name gives an empty result, and the lower-case "london" still matches one
            // location.
            Assert.Empty(_LcdInfo.Weather.FindLocation("Atlantis"));
            WeatherLocation london = Assert.Single(_LcdInfo.Weather.FindLocation("london"));
            Assert.Equal("UKXX0085", london.ID);
            Assert.Equal("London, United Kingdom", london.Description);

            // Switching an applet starts every applet anew: the stopped weather applet makes no screens.
            _LcdInfo.Plugins.SetAppletState("Digital Clock", false);
            // true because London is not configured yet; the second AddLocation below returns
            // false.
            Assert.True(_LcdInfo.Weather.AddLocation(london.ID));
            try
            {
                try
                {
                    // Five screens: the three from before plus London's current and forecast
                    // screens.
                    OneSessionPerWeatherScreen(5);
                }
                finally
                {
                    // Switching the clock back on restarts the applets, and the five screens must
                    // come back with one session each.
                    _LcdInfo.Plugins.SetAppletState("Digital Clock", true);
                }
                OneSessionPerWeatherScreen(5);
                Assert.False(_LcdInfo.Weather.AddLocation(london.ID));
                Assert.Contains("UKXX0085", File.ReadAllText(Path.Combine(LcdInfoProcess.WeatherFolder, "Locations.cfg")));
                Assert.Contains(_LcdInfo.Weather.GetLocations(), l => l.ID == "UKXX0085" && l.Description == "London, United Kingdom");
                using (Alone("Weather Location\\currentLondon, United Kingdom"))
                    AssertShows(Frame, 40, 16, 160, "Cloudy");
            }
            finally
            {
                // Removed even on failure, so later tests see only the original location.
                Assert.True(_LcdInfo.Weather.RemoveLocation(london.ID));
            }
            // Waits until London's sessions are gone, so the count of three below checks only the
            // screens that remain.
            Wait.Until(() => !Sessions().Any(s => s.SessionName.Contains("London")), "London's screens to go", 20);
            OneSessionPerWeatherScreen(3);
            LcdInfoProcess.AllSessionsUp();
        }

        /// <summary>Waits until each weather screen has one session, and keeps it.</summary>
        void OneSessionPerWeatherScreen(int screens)
        {
            Wait.Steady(() =>
            {
                string[] names = Sessions().Select(s => s.SessionName).Where(n => n.StartsWith("Weather")).ToArray();
                // Both counts must equal screens. Five sessions with one name twice give 5 and 4
                // and fail, as do four distinct names.
                return names.Length == screens && names.Distinct().Count() == screens;
            }, screens + " weather screens with one session each");
        }

        [Fact]
        public void AppletsComeBackAfterTheServerRestarts()
        {
            // Stopped long enough for LcdInfo's retries to be refused.
            DriverCore.MainApp.stop();
            // 3 s without a listener while LcdInfo keeps trying.
            Thread.Sleep(3000);
            // Runs MainApp.Run again; the wait for all sessions then proves LcdInfo reconnected
            // and recreated every session.
            _Server.Start();
            LcdInfoProcess.AllSessionsUp();
            Assert.False(_LcdInfo.Process.HasExited);
        }

        [Fact]
        public void AppletSwitchedOffThroughPluginConfigurationLeavesTheDisplay()
        {
            Assert.Contains(_LcdInfo.Plugins.ListApplets(), a => a.ID == "Digital Clock" && a.CanRun);
            Wait.Until(() => Sessions().Any(s => s.SessionName == "Clock"), "the clock", 20);
            // IDs before the switch; the finally block adds those seen while the clock was off.
            int[] before = Sessions().Select(s => (int)s.SessionID).ToArray();
            _LcdInfo.Plugins.SetAppletState("Digital Clock", false);
            try
            {
                // Media Center must still be there, so only the clock left the display.
                Wait.Until(() => !Sessions().Any(s => s.SessionName == "Clock") && Sessions().Any(s => s.SessionName == "Media Center"), "the clock to go", 20);
                Assert.Contains(_LcdInfo.Plugins.ListApplets(), a => a.ID == "Digital Clock" && !a.CanRun);
            }
            finally
            {
                int[] off = Sessions().Select(s => (int)s.SessionID).ToArray();
                _LcdInfo.Plugins.SetAppletState("Digital Clock", true);
                // Every applet starts again with a new session, once those from before have ended.
                LcdInfoProcess.AllSessionsUp(before.Concat(off).ToArray());
            }
        }
    }
}
