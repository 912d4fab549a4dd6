/*
 * Integration tests that drive a running DriverCore server through the client library and check
 * the results on the server's virtual display, its settings files and its session list. Each test
 * gets a client that connects and logs in during construction and is disposed after the test. The
 * shared ServerFixture exposes the display's last frame, backlight and contrast, the paths of the
 * settings files, and a restart. Most checks poll with Wait.Until, because the server applies
 * requests asynchronously. Tests end the sessions they open, so later tests in the collection
 * start from a plain display.
 */
using System;
using System.IO;
using System.Linq;
using LibDriverCoreClient;
using LibDriverCoreClient.Messages.Responses;
using LibDriverCoreClient.Messages.Responses.Configuration;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The "server" collection makes xUnit give every class in it the same ServerFixture, and run
    /// those classes one after another rather than in parallel.
    /// </summary>
    [Collection("server")]
    public class ServerTests : IDisposable
    {
        readonly ServerFixture _Server;
        readonly DriverCoreClient _Client = new DriverCoreClient();

        public ServerTests(ServerFixture server)
        {
            _Server = server;
            // Connect and Login are asserted here, so a server that is down or refuses the
            // "Testing" login fails every test during construction.
            _Client.Timeout = 10000;
            Assert.True(_Client.Connect());
            Assert.True(_Client.Login("Testing"));
        }

        /// <summary>
        /// xUnit calls this after each test, closing the connection that the constructor opened.
        /// </summary>
        public void Dispose()
        {
            _Client.Dispose();
        }

        DeviceListItem VirtualDisplayItem()
        {
            // Single throws unless exactly one device has this description, so a missing or
            // duplicated virtual display fails the test at once.
            return _Client.ListDevices().Cast<DeviceListItem>().Single(d => d.Description == "Virtual Display");
        }

        SessionListItem FindSession(int sessionID)
        {
            // Returns null once the session is gone from the display's list, which the tests poll
            // for to see a session end; the display ID is looked up again on each call.
            return _Client.ListSessions(VirtualDisplayItem().DisplayID).Items.SingleOrDefault(s => s.SessionID == sessionID);
        }

        [Fact]
        public void ListsTheVirtualDisplayWithItsSizeAndType()
        {
            // The virtual display is expected as a 240 × 64 graphical panel, the same size that
            // every frame in these tests uses.
            DeviceListItem display = VirtualDisplayItem();
            Assert.Equal(240, display.Width);
            Assert.Equal(64, display.Height);
            Assert.Equal(DeviceType.GraphicalDisplay, display.DeviceType);
            Assert.Equal("VirtualDisplay", display.DisplayKey);
        }

        [Fact]
        public void SyncFrameReachesTheVirtualDisplayAndSessionEnds()
        {
            int session = _Client.CreateSession(VirtualDisplayItem().DisplayID, "frame test");
            // 240 × 64 gives 15360 bytes; setting every third byte (0, 3, 6, …) to 0xFF lights
            // 5120 of them, so the pattern can't match an all-blank or all-lit frame by chance.
            byte[] frame = new byte[240 * 64];
            for (int i = 0; i < frame.Length; i += 3) frame[i] = 0xFF;

            _Client.SendFrame(session, eImageFormat.Mono_1_bit, false, 240, 64, ePriority.Normal, frame, true);
            // The null check covers the time before any frame has reached the display.
            Wait.Until(() => _Server.Display.LastFrame != null && _Server.Display.LastFrame.SequenceEqual(frame), "the frame on the display");
            Assert.NotNull(FindSession(session));

            _Client.EndSession(session);
            Wait.Until(() => FindSession(session) == null, "the session to end");
        }

        [Fact]
        public void BacklightAndContrastReachTheDisplay()
        {
            int session = _Client.CreateSession(VirtualDisplayItem().DisplayID, "light test");
            _Client.SetBacklight(session, 10, 20, 30);
            _Client.SetContrast(session, 77);
            // Colors are compared through ToArgb so that only the channel values count;
            // FromArgb(10, 20, 30) gives alpha 255 with the three values sent to SetBacklight.
            Wait.Until(() => _Server.Display.Backlight.ToArgb() == System.Drawing.Color.FromArgb(10, 20, 30).ToArgb() && _Server.Display.Contrast == 77, "backlight and contrast");
            // Setting the session's contrast to 77 leaves the display's default contrast at 230.
            Assert.Equal(230, _Client.GetDefaultContrast(VirtualDisplayItem().DisplayID));
            _Client.EndSession(session);
        }

        [Fact]
        public void SessionOptionsAreListedSavedAndInvertTheFrame()
        {
            int display = VirtualDisplayItem().DisplayID;
            int first = _Client.CreateSession(display, "options one");
            int second = _Client.CreateSession(display, "options two");
            byte[] frame = new byte[240 * 64];
            // Both sessions get an all-zero frame before their options are changed.
            _Client.SendFrame(second, eImageFormat.Mono_1_bit, false, 240, 64, ePriority.Normal, frame, true);
            _Client.SendFrame(first, eImageFormat.Mono_1_bit, false, 240, 64, ePriority.Normal, frame, true);

            _Client.SetActiveSession(second);
            _Client.SetSessionOptions(second, true, true);
            Wait.Until(() => FindSession(second).Inverted, "the session to be inverted");
            // With the second session inverted, its all-zero frame is sent again and must arrive
            // as all 0xFF bytes, so the display shows the inverted frame.
            _Client.SendFrame(second, eImageFormat.Mono_1_bit, false, 240, 64, ePriority.Normal, frame, true);
            Wait.Until(() => _Server.Display.LastFrame.All(b => b == 0xFF), "the inverted blank frame");

            _Client.SetSessionOptions(first, false, false);
            Wait.Until(() => !FindSession(first).Enabled, "the session to be disabled");
            // The options are written to the session settings file under a key built from the
            // display and the session name, with the flags stored as 0 or 1 attributes.
            string saved = File.ReadAllText(ServerFixture.SessionSettingsFile);
            Assert.Contains("Key=\"D:VirtualDisplayS:options one\" Enabled=\"0\" Inverted=\"0\"", saved);
            Assert.Contains("Key=\"D:VirtualDisplayS:options two\" Enabled=\"1\" Inverted=\"1\"", saved);

            // Both names are set back to enabled and not inverted before their sessions end, since
            // their options are saved in the settings file beyond this test.
            _Client.SetSessionOptions(second, true, false);
            _Client.SetSessionOptions(first, true, false);
            _Client.EndSession(first);
            _Client.EndSession(second);
        }

        [Fact]
        public void ActivatedSessionIsShownAtOnceAndHoldsItsChunk()
        {
            // Each session sends one frame and is shown with it (a new session takes the panel).
            int display = VirtualDisplayItem().DisplayID;
            // lit has all 15360 bytes at 0xFF; striped puts 0 at even indexes and 0xFF at odd
            // ones, e.g. i = 1 gives 1 % 2 * 0xFF = 255.
            byte[] lit = Enumerable.Repeat((byte)0xFF, 240 * 64).ToArray(), striped = lit.Select((b, i) => (byte)(i % 2 * 0xFF)).ToArray();
            int first = _Client.CreateSession(display, "activated one");
            _Client.SendFrame(first, eImageFormat.Mono_1_bit, false, 240, 64, ePriority.Normal, lit, true);
            Wait.Until(() => _Server.Display.LastFrame.SequenceEqual(lit), "the first session's frame");
            int second = _Client.CreateSession(display, "activated two");
            _Client.SendFrame(second, eImageFormat.Mono_1_bit, false, 240, 64, ePriority.Normal, striped, true);
            Wait.Until(() => _Server.Display.LastFrame.SequenceEqual(striped), "the second session's frame");

            // The stopwatch starts right after the request, so the limit of 2 checks that the
            // first session's frame comes back at once rather than on a later turn of rotation.
            _Client.SetActiveSession(first);
            System.Diagnostics.Stopwatch held = System.Diagnostics.Stopwatch.StartNew();
            Wait.Until(() => _Server.Display.LastFrame.SequenceEqual(lit), "the activated session's frame", 2);
            // Rotation goes on to the second session once the first has had its 15 s.
            Wait.Until(() => _Server.Display.LastFrame.SequenceEqual(striped), "rotation to the second session", 20);
            // The hold is asserted as over 14 s rather than 15 s, leaving a second of slack for
            // timing between client and server.
            Assert.True(held.Elapsed.TotalSeconds > 14, "held for " + held.Elapsed);
            _Client.EndSession(first);
            _Client.EndSession(second);
        }

        [Fact]
        public void SessionsEndWithTheirConnection()
        {
            // A second client, without a login, creates a session; disposing it closes the
            // connection, and the session must then drop from the list that _Client sees.
            DriverCoreClient other = new DriverCoreClient();
            Assert.True(other.Connect());
            int session = other.CreateSession(VirtualDisplayItem().DisplayID, "closing");
            Assert.NotNull(FindSession(session));
            other.Dispose();
            Wait.Until(() => FindSession(session) == null, "the session to end with the connection");
        }

        [Fact]
        public void SessionsAreListedWhileOtherClientsCreateAndEndThem()
        {
            int display = VirtualDisplayItem().DisplayID;
            bool churning = true;
            Exception failed = null;
            // Four threads, each with its own client, create and end a session in a loop while
            // churning is set; an exception from any of them is kept in failed, and its client is
            // disposed either way.
            System.Threading.Thread[] churners = Enumerable.Range(0, 4).Select(i => new System.Threading.Thread(() =>
            {
                DriverCoreClient other = new DriverCoreClient();
                try
                {
                    other.Connect();
                    while (churning) other.EndSession(other.CreateSession(display, "churn"));
                }
                catch (Exception e) { failed = e; }
                other.Dispose();
            })).ToArray();
            foreach (System.Threading.Thread churner in churners) churner.Start();
            try
            {
                // An unanswered list times out. The display's worker waits on the changing sessions'
                // signals meanwhile.
                System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
                while (clock.Elapsed.TotalSeconds < 5) _Client.ListSessions(0xFFFF);
            }
            finally
            {
                // Clearing the flag and joining in finally stops the threads and waits for them
                // even if a listing throws, so no churner outlives the test.
                churning = false;
                foreach (System.Threading.Thread churner in churners) churner.Join();
            }
            Assert.Null(failed);
        }

        [Fact]
        public void AWrongLoginIsRefused()
        {
            DriverCoreClient other = new DriverCoreClient();
            other.Timeout = 10000;
            Assert.True(other.Connect());
            // A separate client is used so _Client stays logged in; the refused login returns
            // false.
            Assert.False(other.Login("wrong"));
            other.Dispose();
        }

        [Fact]
        public void DisconnectedClientListsNoDevices()
        {
            // The client lists devices only while connected: more than zero after Connect, none
            // after Disconnect.
            DCClient client = new DCClient();
            Assert.True(client.Connect());
            Assert.True(client.Devices.Count() > 0);
            client.Disconnect();
            Assert.Equal(0, client.Devices.Count());
        }

        [Fact]
        public void FrameForAnUnknownSessionIsRefused()
        {
            // The refusal comes back through the OnInvalidSession event with the session ID, so
            // the test waits for the handler to record 999.
            int refused = -1;
            _Client.OnInvalidSession += id => refused = id;
            _Client.SendFrame(999, eImageFormat.Mono_1_bit, false, 240, 64, ePriority.Normal, new byte[240 * 64], false);
            Wait.Until(() => refused == 999, "InvalidSessionID");
        }

        [Fact]
        public void DriversAreAddedSavedLoadedAgainAndRemoved()
        {
            DriverList available = _Client.ListDrivers();
            // Single requires exactly one available driver whose short description contains "GLK".
            DriverListItem glc = available.Cast<DriverListItem>().Single(d => d.ShortDescription.Contains("GLK"));
            Assert.Contains(available.Cast<DriverListItem>(), d => d.ShortDescription == "Virtual Display" && d.MultiInstance);

            AddDriverResponse added = _Client.AddDriver(glc.DriverID);
            // Adding it answers NeedsConfig, yet it is already listed as installed, and its
            // identifier string is written to the driver settings file.
            Assert.Equal(AddDriverResponseType.NeedsConfig, added.ResponseType);
            Assert.Contains(_Client.ListInstalledDrivers().Cast<InstalledDriverListItem>(), d => d.DriverID == added.DriverID && d.ShortDescription == glc.ShortDescription);
            Assert.Contains("9b334f8d-6f0b-489e-bb9d-24616d3d128a", File.ReadAllText(ServerFixture.DriverSettingsFile));

            // The client is closed before the restart and connected again afterwards, so the
            // installed list comes from what the restarted server loaded.
            _Client.Dispose();
            _Server.Restart();
            Assert.True(_Client.Connect());
            InstalledDriverListItem loaded = _Client.ListInstalledDrivers().Cast<InstalledDriverListItem>().Single(d => d.ShortDescription == glc.ShortDescription);
            // Two drivers are installed after the reload: the GLK one found above and one other.
            Assert.Equal(2, _Client.ListInstalledDrivers().Count());

            // Removal succeeds once and returns false for the same ID a second time, and the entry
            // is then gone from the settings file.
            Assert.True(_Client.RemoveDriver(loaded.DriverID));
            Assert.False(_Client.RemoveDriver(loaded.DriverID));
            Assert.DoesNotContain("9b334f8d", File.ReadAllText(ServerFixture.DriverSettingsFile));
            // An ID not in the available list makes AddDriver answer InvalidID.
            Assert.Equal(AddDriverResponseType.InvalidID, _Client.AddDriver(0x7777).ResponseType);
        }

        [Fact]
        public void GXLogoPutsItsEffectsOnTheVirtualDisplay()
        {
            // A green backlight and a "GX Demo" session show that the started program has reached
            // the server.
            using (var logo = Wait.StartProgram("GXLogo"))
            {
                try
                {
                    Wait.Until(() => _Server.Display.Backlight.ToArgb() == System.Drawing.Color.FromArgb(0, 255, 0).ToArgb(), "GXLogo's green backlight");
                    Assert.Contains(_Client.ListSessions(VirtualDisplayItem().DisplayID).Items, s => s.SessionName == "GX Demo");
                    // The logo is a blank placeholder; the plasma that follows it after 15 s lights pixels.
                    Wait.Until(() => _Server.Display.LastFrame.Count(b => b != 0) > 1000, "the plasma effect", 30);
                }
                finally
                {
                    // Killing the program in finally keeps it from running on when a wait fails.
                    logo.Kill();
                }
            }
        }
    }
}
