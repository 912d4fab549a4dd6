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
    /// tests, with the Media Center stand-in following bin/LcdInfo/MediaState.txt.
    /// </summary>
    public class LcdInfoProcess : IDisposable
    {
        public static readonly string Folder = Path.GetFullPath(Path.Combine(ServerFixture.Folder, "..", "LcdInfo"));
        public static string MediaStateFile { get { return Path.Combine(Folder, "MediaState.txt"); } }

        public readonly Process Process;
        public readonly PluginConfigurationInstance Plugins;

        public LcdInfoProcess()
        {
            File.WriteAllText(MediaStateFile, "running=true\n");
            Process = Wait.StartProgram("LcdInfo");
            if (ChannelServices.GetChannel("tcp") == null)
                ChannelServices.RegisterChannel(new TcpClientChannel(), false);
            PluginConfiguration remote = (PluginConfiguration)Activator.GetObject(typeof(PluginConfiguration), "tcp://127.0.0.1:9985/PluginConfig");
            Wait.Until(() => { try { return remote.GetInstance() != null; } catch (System.Runtime.Remoting.RemotingException) { return false; } }, "LcdInfo's channel", 20);
            Plugins = remote.GetInstance();
        }

        public void Dispose()
        {
            Process.Kill();
            Process.WaitForExit();
            File.Delete(MediaStateFile);
        }
    }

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

        /// <summary>Makes the applet's session the one shown and returns its next frame.</summary>
        byte[] Show(string sessionName)
        {
            Wait.Until(() => Sessions().Any(s => s.SessionName == sessionName), "the session " + sessionName, 20);
            _Client.SetActiveSession(Sessions().First(s => s.SessionName == sessionName).SessionID);
            Thread.Sleep(1500);
            return _Server.Display.LastFrame;
        }

        static bool Dark(byte[] frame, int x, int y) { return frame[y * 240 + x] != 0; }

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
            byte[] frame = Show("Clock");
            int second = DateTime.Now.Second;
            Assert.True(DarkIn(frame, 0, 0, 240, 58) > 500, "the time in large digits");
            int filled = Enumerable.Range(0, 240).Count(x => Dark(frame, x, 62));
            int expected = (int)(second / 60.0 * 239);
            Assert.InRange(filled, expected - 12, expected + 12);
        }

        [Fact]
        public void CpuLoadGraphRisesUnderLoad()
        {
            Show("CPU Load");
            bool busy = true;
            Thread load = new Thread(() => { while (busy) { } });
            load.Start();
            try
            {
                Thread.Sleep(4000);
                byte[] frame = _Server.Display.LastFrame;
                Assert.Equal(6, Enumerable.Range(45, 6).Count(y => Dark(frame, 237, y)));
            }
            finally
            {
                busy = false;
            }
        }

        [Fact]
        public void MediaCenterFollowsTheNavigation()
        {
            byte[] windows = Show("Media Center");
            // The "windows" layout: the time in large digits across the top.
            Assert.True(DarkIn(windows, 60, 0, 240, 16) > 20);

            File.AppendAllText(LcdInfoProcess.MediaStateFile, "navigation=NavigationStateTV\n");
            Wait.Until(() => DarkIn(_Server.Display.LastFrame, 60, 0, 240, 16) == 0, "the TV layout's small title");
            Assert.True(DarkIn(_Server.Display.LastFrame, 0, 0, 60, 16) > 0);
        }

        [Fact]
        public void AppletSwitchedOffThroughPluginConfigurationLeavesTheDisplay()
        {
            Assert.Contains(_LcdInfo.Plugins.ListApplets(), a => a.ID == "Digital Clock" && a.CanRun);
            Wait.Until(() => Sessions().Any(s => s.SessionName == "Clock"), "the clock", 20);
            _LcdInfo.Plugins.SetAppletState("Digital Clock", false);
            try
            {
                Wait.Until(() => !Sessions().Any(s => s.SessionName == "Clock") && Sessions().Any(s => s.SessionName == "Media Center"), "the clock to go", 20);
                Assert.Contains(_LcdInfo.Plugins.ListApplets(), a => a.ID == "Digital Clock" && !a.CanRun);
            }
            finally
            {
                _LcdInfo.Plugins.SetAppletState("Digital Clock", true);
                Wait.Until(() => Sessions().Count() == 3, "the applets to start again", 20);
            }
        }
    }
}
