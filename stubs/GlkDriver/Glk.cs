// STAND-IN: a small working replacement for the outside driver library of the serial GLK graphic
// panel, written from what GLC.cs calls. It opens the serial port and sends the panel's commands
// (each starts with the command prefix 0xFE).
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

        public bool IsOpen
        {
            get { return _port != null && _port.IsOpen; }
        }

        public void Open(string port, uint baud)
        {
            _port = new SerialPort(port, (int)baud, Parity.None, 8, StopBits.One);
            _port.Open();
        }

        public void Close()
        {
            if (_port != null) _port.Close();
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
                    _port.Handshake = Handshake.XOnXOff;
                }
                else
                {
                    Send(new byte[] { Command, FlowControlOff });
                    _port.Handshake = Handshake.None;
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
            _port.Write(bytes, 0, bytes.Length);
        }
    }
}
