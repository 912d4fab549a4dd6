// STAND-IN: a small working replacement for the outside driver library of the serial GLK graphic
// panel, written from what GLC.cs calls. It opens the serial port and sends the panel's commands
// (each starts with the command prefix 0xFE). A pseudo-terminal, which has no modem lines for SerialPort
// to set, is written as a plain file.
using System.IO;
using System.IO.Ports;

namespace GlkDriver
{
    public class Glk
    {
        const byte Command = 0xFE;
        const byte FlowControlOn = 0x3A;
        const byte FlowControlOff = 0x3B;
        const byte DrawBitmapDirect = 0x64;
        /// <summary>Free bytes in the panel's buffer at which it asks to stop and to go on.</summary>
        const byte AlmostFull = 16, AlmostEmpty = 96;

        SerialPort _port;
        Stream _stream;

        public bool IsOpen
        {
            get { return _stream != null; }
        }

        public void Open(string port, uint baud)
        {
            _port = new SerialPort(port, (int)baud, Parity.None, 8, StopBits.One);
            try
            {
                _port.Open();
                _stream = _port.BaseStream;
            }
            catch (IOException)
            {
                _port = null;
                _stream = new FileStream(port, FileMode.Open, FileAccess.Write);
            }
        }

        public void Close()
        {
            if (_stream != null) _stream.Close();
            if (_port != null) _port.Close();
            _stream = null;
            _port = null;
        }

        /// <summary>
        /// On: the panel sends XOFF/XON around its buffer thresholds and the port obeys them.
        /// </summary>
        public bool EnableFlowControl
        {
            set
            {
                if (value)
                {
                    Send(new byte[] { Command, FlowControlOn, AlmostFull, AlmostEmpty });
                    if (_port != null) _port.Handshake = Handshake.XOnXOff;
                }
                else
                {
                    Send(new byte[] { Command, FlowControlOff });
                    if (_port != null) _port.Handshake = Handshake.None;
                }
            }
        }

        /// <summary>
        /// Draws a bitmap at (x, y): data holds 1 bit per pixel, most significant bit first, in rows
        /// of width/8 bytes.
        /// </summary>
        public void DirectWriteBitmap(int x, int y, int width, int height, byte[] data)
        {
            Send(new byte[] { Command, DrawBitmapDirect, (byte)x, (byte)y, (byte)width, (byte)height });
            Send(data);
        }

        void Send(byte[] bytes)
        {
            _stream.Write(bytes, 0, bytes.Length);
            _stream.Flush();
        }
    }
}
