/*
 * Connects the layout engine to the device session. Update passes the current layout's buffer
 * through BitmapDithers.Level with white and black, then sends the result asynchronously at that
 * layout's priority. The backlight overrides pass straight through to the session. The Theme held
 * here is what the regions' Font getters read, so it must be assigned before they draw.
 */
using System;
using LayoutEngine;
using System.Drawing;
using FastBitmap;
using System.Windows.Forms;
using LibDriverCoreClient;
using LibDriverCoreClient.Messages;

namespace LcdInfo {
    class MceDisplay : LayoutEngine.Display {
        Theme _Theme;
        DCCSession _sess;

        public MceDisplay(DCCSession sess)
            : base() {
            _sess = sess;
            this.AppName = "mce";
        }

        public void Update(LayoutEngine.Layout layout) {
            _sess.SendAsyncFrame( BitmapDithers.Level(128, layout.Buffer, Size, Color.White, Color.Black, false), LayoutManager.Layout.Priority);
        }

        public override void SetBacklight(int red, int green, int blue)
        {
            _sess.SetRGBBacklight((byte)red, (byte)green, (byte)blue);
        }


        public override void RestoreBacklight()
        {
            byte red, blue, green;
            _sess.GetDefaultBackLight(out red, out blue, out green);
            _sess.SetRGBBacklight(red, blue, green);
        }

        public override void Update()
        {
            if (LayoutManager.Layout != null)
            {
                _sess.SendAsyncFrame(BitmapDithers.Level(128, LayoutManager.Layout.Buffer, Size, Color.White, Color.Black, false), LayoutManager.Layout.Priority);
                // DoEvents runs pending window messages after each frame is sent.
                Application.DoEvents();
            }
        }

        public Theme Theme { get { return _Theme; } set { _Theme = value; } }
    }
}
