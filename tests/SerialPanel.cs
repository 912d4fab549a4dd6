using System;
using System.Diagnostics;
using System.IO;

namespace Tests
{
    /// <summary>
    /// The serial GLK panel's line: a pseudo-terminal pair made by socat, one end linked as
    /// /dev/ttyUSB7 (a port name the serial port list shows), the other read by the test.
    /// </summary>
    public class SerialPanel : IDisposable
    {
        public const string Port = "/dev/ttyUSB7";
        public readonly string PanelEnd = Path.Combine(Path.GetTempPath(), "glk-panel-" + Guid.NewGuid().ToString("N"));
        readonly Process _Socat;

        public SerialPanel()
        {
            _Socat = Process.Start(new ProcessStartInfo("socat", "pty,raw,echo=0,link=" + Port + " pty,raw,echo=0,link=" + PanelEnd) { UseShellExecute = false });
            Wait.Until(() => File.Exists(Port) && File.Exists(PanelEnd), "the serial line");
        }

        public void Dispose()
        {
            _Socat.Kill();
            _Socat.WaitForExit();
        }
    }
}
