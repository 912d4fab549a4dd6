using System;
using System.IO;

namespace DriverCore
{
    /// <summary>
    /// Windows console attribute bits: foreground in the low four bits, background in the next four.
    /// </summary>
    [Flags]
    public enum ConsoleColor
    {
        Black = 0,
        Blue = 0x01,
        Green = 0x02,
        Red = 0x04,
        Intensified = 0x08,
        BlueBG = 0x10,
        GreenBG = 0x20,
        RedBG = 0x40,
        IntensifiedBG = 0x80
    }

    /// <summary>
    /// Prepares the console of an interactive run.
    /// </summary>
    static class WinConsole
    {
        public static void Initialize()
        {
            // Output reaches a pipe or a terminal line by line, as it does on a console window.
            Console.SetOut(new StreamWriter(Console.OpenStandardOutput()) { AutoFlush = true });
        }
    }

    /// <summary>
    /// Writes to another writer in the given colours; with flashing on, it rings the console bell
    /// to draw attention, once or on every line.
    /// </summary>
    class ConsoleWriter : TextWriter
    {
        TextWriter _Inner;
        System.ConsoleColor _Foreground;
        System.ConsoleColor _Background;
        ConsoleFlashMode _FlashMode;
        bool _Flash;

        public ConsoleWriter(TextWriter inner, ConsoleColor colour, ConsoleFlashMode flashMode, bool flash)
        {
            _Inner = inner;
            // The bits are those of System.ConsoleColor: 0x0C is Red, 0x07 Gray.
            _Foreground = (System.ConsoleColor)((int)colour & 0x0F);
            _Background = (System.ConsoleColor)(((int)colour >> 4) & 0x0F);
            _FlashMode = flashMode;
            _Flash = flash;
        }

        public override System.Text.Encoding Encoding
        {
            get { return _Inner.Encoding; }
        }

        public override void Write(char value)
        {
            Write(value.ToString());
        }

        public override void Write(string value)
        {
            lock (_Inner)
            {
                if (_Flash && _FlashMode != ConsoleFlashMode.NoFlashing)
                {
                    _Inner.Write('\a');
                    if (_FlashMode == ConsoleFlashMode.FlashOnce) _Flash = false;
                }
                System.ConsoleColor foreground = Console.ForegroundColor, background = Console.BackgroundColor;
                Console.ForegroundColor = _Foreground;
                Console.BackgroundColor = _Background;
                _Inner.Write(value);
                _Inner.Flush();
                Console.ForegroundColor = foreground;
                Console.BackgroundColor = background;
            }
        }

        public override void WriteLine(string value)
        {
            Write(value + NewLine);
        }
    }
}
