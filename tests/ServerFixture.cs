using System;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using DriverCore;
using Xunit;

// libgdiplus is not safe for drawing from several test threads at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Runs the real DriverCore server in this process (MainApp.Run, as the service and the
    /// console start do) on 127.0.0.1:9984. The test runner is started from the test output
    /// folder, so the server's settings files are read and written beside Tests.dll.
    /// </summary>
    public class ServerFixture : IDisposable
    {
        public static readonly string Folder = AppDomain.CurrentDomain.BaseDirectory;
        public static string DriverSettingsFile { get { return Path.Combine(Folder, "DriverSettings.xml"); } }
        public static string SessionSettingsFile { get { return Path.Combine(Folder, "SessionSettings.xml"); } }

        readonly string _ShippedDriverSettings;

        public ServerFixture()
        {
            _ShippedDriverSettings = File.ReadAllText(DriverSettingsFile);
            File.Delete(SessionSettingsFile);
            Start();
        }

        public void Start()
        {
            // Run names its thread, as the service's start thread is new each time.
            Thread start = new Thread(MainApp.Run);
            start.Start();
            start.Join();
            Wait.Until(() => HardwareManager.Displays.Count > 0, "the VirtualDisplay to come up");
            Wait.Until(Listening, "the server to listen");
        }

        static bool Listening()
        {
            try
            {
                using (new TcpClient("127.0.0.1", 9984)) return true;
            }
            catch (SocketException)
            {
                return false;
            }
        }

        public void Restart()
        {
            MainApp.stop();
            Start();
        }

        internal VirtualDisplay Display
        {
            get { return (VirtualDisplay)HardwareManager.Displays[0]; }
        }

        public void Dispose()
        {
            MainApp.stop();
            File.WriteAllText(DriverSettingsFile, _ShippedDriverSettings);
            File.Delete(SessionSettingsFile);
        }
    }

    [CollectionDefinition("server")]
    public class ServerCollection : ICollectionFixture<ServerFixture>
    {
    }

    public static class Wait
    {
        public static void Until(Func<bool> condition, string what, int seconds = 10)
        {
            Stopwatch clock = Stopwatch.StartNew();
            while (!condition())
            {
                if (clock.Elapsed.TotalSeconds > seconds)
                    throw new TimeoutException("Waited " + seconds + " s for " + what);
                Thread.Sleep(50);
            }
        }

        /// <summary>Until the condition has held for 3 s on end.</summary>
        public static void Steady(Func<bool> condition, string what, int seconds = 30)
        {
            Stopwatch held = new Stopwatch();
            Until(() =>
            {
                if (condition()) held.Start(); else held.Reset();
                return held.Elapsed.TotalSeconds >= 3;
            }, what, seconds);
        }

        /// <summary>A program of this build (bin/NAME/NAME.exe), started with mono.</summary>
        public static Process StartProgram(string name, string arguments = "")
        {
            string exe = Path.GetFullPath(Path.Combine(ServerFixture.Folder, "..", name, name + ".exe"));
            ProcessStartInfo info = new ProcessStartInfo("mono", "\"" + exe + "\" " + arguments);
            info.UseShellExecute = false;
            info.WorkingDirectory = Path.GetDirectoryName(exe);
            info.RedirectStandardOutput = true;
            Process process = Process.Start(info);
            process.OutputDataReceived += delegate { };
            process.BeginOutputReadLine();
            return process;
        }
    }
}
