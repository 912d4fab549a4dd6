/*
 * Runs a sequence of full-screen monochrome effects on the first device found through a DCClient
 * connection, all drawing through one DCCSession. Each effect renders a frame into a byte buffer
 * or an offscreen bitmap, then pushes it with SendFrame. Several effects also drive
 * SetRGBBacklight or SetContrast from the same values that shape the image. Timing comes from
 * DateTime.Now or a Stopwatch rather than a fixed frame rate. The animation speed therefore does
 * not depend on how fast frames are rendered.
 */
using System;
using System.Linq;
using System.Diagnostics;
using System.Threading;

using LibDriverCoreClient;
using System.Drawing;
using System.Drawing.Imaging;
using FastBitmap;
using System.Drawing.Drawing2D;


namespace GX_Logo
{
    class Program
    {
        /// <summary>
        /// x and y are the dot's pixel position, and z is both its leftward speed per frame and its
        /// diameter, from 1 to 4.
        /// </summary>
        private struct star
        {
            public int x;
            public int y;
            public int z;
        };

        /// <summary>
        /// The effects run in a fixed order. WobblyLogo, Plasma and Scroller each end on a time or
        /// scroll limit. RotoZoom has no exit, so it holds the session until the process ends.
        /// </summary>
        static void Main(string[] args)
        {

            DCClient client = new DCClient();

            // precompute cos and sinewave tables
            double[] cos_wave = new double[1024];
            double[] sin_wave = new double[1024];

            for (int offset = 0; offset < 1000; offset++)
            {
                cos_wave[offset] = Math.Cos((double)offset / 25);
                sin_wave[offset] = Math.Sin((double)offset / 25);
            }


            if (client.Connect())
            {

                // Only the first device is used. With no devices nothing is drawn, and the client
                // is still disconnected.
                if (client.Devices.Count() > 0)
                {
                    DCCClientDevice device = client.Devices[0];

                    DCCSession dcc = device.CreateSession("GX Demo");

                    // default settings.
                    dcc.SetContrast(240);

                    dcc.SetRGBBacklight(0, 255, 0);


                    WobblyLogo(dcc);
                    Plasma(dcc);
                    Scroller(dcc);
                    RotoZoom(dcc);


                }

                client.Disconnect();
            }
        }

        /// <summary>
        /// Draws the logo as a tiled texture that rotates and pulses in scale, inverse-mapping
        /// every screen pixel back into the texture. It never returns.
        /// </summary>
        private static void RotoZoom(DCCSession dcc)
        {


            Bitmap bmp;
            bmp = new Bitmap(typeof(Program), "gx.gif");

            // Thresholds the logo to a 256x256 black/white image. The mono buffer is then indexed
            // row-major with one byte per pixel.
            bmp = BitmapDithers.Level(128, bmp, new Size(256, 256), Color.Black, Color.White, true);

            int bmp_width = bmp.Width;
            int bmp_height = bmp.Height;

            // bitmap converted into monochrome bitmap


            byte[] mono = Buffers.GetMonochromeBuffer(bmp);


            // start time counter for calculating rotation.
            DateTime start_time = DateTime.Now;

            int phase = 0;

            // defines the orientation of the source buffer.
            PointF[] source = new PointF[3];
            PointF[] dest = new PointF[3];

                    // Three texture corners (top-left, top-right, bottom-left) centred on the
                    // origin. Rotating and scaling just these gives the whole affine mapping.
                    source[0] = new PointF(-bmp_width / 2, -bmp_height / 2);
            source[1] = new Point(bmp_width / 2, -bmp_height / 2);
            source[2] = new Point(-bmp_width / 2, bmp_height / 2);

            // temp buffer used to display a frame.
            byte[] temp_buffer = new byte[dcc.Device.Width * dcc.Device.Height];

            double zoom, dist;

            dist = 0;

            Color start_color = Color.FromArgb(255, 0, 0);
            Color end_color = Color.FromArgb(0, 255, 255);

            Stopwatch sw = new Stopwatch();
            sw.Start();
            int fcount = 0;
            while (true)
            {

                double time = DateTime.Now.Subtract(start_time).TotalMilliseconds;

                // The angle grows by one radian every 400 ms. The zoom swings between 0 and 8, one
                // step of phase per frame.
                dist = time / 400;
                zoom = Math.Abs(Math.Cos((double)phase / 75) * 8);

                // given zoom between 0 to 8... we want a color back...
                double ratio = zoom / 8;
                double uratio = 1 - ratio;


                int red = (int)(start_color.R * ratio + end_color.R * uratio);
                int green = (int)(start_color.G * ratio + end_color.G * uratio);
                int blue = (int)(start_color.B * ratio + end_color.B * uratio);

                dcc.SetRGBBacklight(
                            (byte)red,
                            (byte)green,
                            (byte)blue);

                phase++;



                // our temporary transformation
                double cos_dist = Math.Sin(dist);
                double sin_dist = Math.Cos(dist);

                int index;

                // transform destination points

                double zy, zx;
                float tx, ty;
                for (index = 0; index < 3; index++)
                {
                    zy = source[index].Y * zoom;
                    zx = source[index].X * zoom;
                    tx = (float)((zx * sin_dist) - (zy * cos_dist));
                    ty = (float)((zy * sin_dist) + (zx * cos_dist));

                    dest[index] = new PointF(tx, ty);
                }

                double dx, dy;

                double srcwidth = dcc.Device.Width;
                double srcheight = dcc.Device.Height;

                dx = (double)dest[1].X - dest[0].X;
                dy = (double)dest[1].Y - dest[0].Y;

                // Dividing the rotated edge by the texture size gives the texture step per screen
                // pixel, which works out to zoom times (cos, sin). At zoom 8 each screen pixel
                // skips 8 texels, so the logo looks small. Near zoom 0 a few texels fill the
                // screen.
                double xdx = dx / (double)bmp.Width;
                double xdy = dy / (double)bmp.Width;

                dx = (double)dest[2].X - dest[0].X;
                dy = (double)dest[2].Y - dest[0].Y;

                double ydx = dx / (double)bmp.Height;
                double ydy = dy / (double)bmp.Height;

                // Offsetting by half the screen centres the rotation on the display. Each later
                // row start is recomputed from dest[0] and the column step rather than
                // accumulated.
                double sx = dest[0].X - (srcwidth * 0.5);
                double sy = dest[0].Y - (srcheight * 0.5);


                int x, y, xx, yy;

                for (y = 0; y < dcc.Device.Height; y++)
                {
                    for (x = 0; x < dcc.Device.Width; x++)
                    {
                        // The modulo tiles the texture. Because C# keeps the sign of the
                        // remainder, Math.Abs mirrors negative coordinates: sx = -3 reads column
                        // 3.
                        xx = Math.Abs((int)sx % bmp_width);
                        yy = Math.Abs((int)sy % bmp_height);

                        if (mono[yy * bmp_width + xx] == 0)
                        {
                            temp_buffer[x + y * dcc.Device.Width] = 0;
                        }
                        else
                        {
                            temp_buffer[x + y * dcc.Device.Width] = 255;
                        }

                        sx += xdx;
                        sy += xdy;

                    }

                    // increment beginning of next row

                    sx = dest[0].X + (y * ydx) - (srcwidth * 0.5);
                    sy = dest[0].Y + (y * ydy) - (srcheight * 0.5);

                }

                // The frame is one byte per pixel, either 0 or 255.
                dcc.SendFrame(temp_buffer);

                fcount++;
                // Prints how many frames were sent in roughly each second.
                if (sw.ElapsedMilliseconds > 1000)
                {
                    Console.WriteLine("{0} fps", fcount);
                    fcount = 0;
                    sw.Reset();
                    sw.Start();
                }

            }

        }

        /// <summary>
        /// Scrolls a text banner once across the screen, displacing each one-pixel column
        /// vertically by a moving wave.
        /// </summary>
        private static void Scroller(DCCSession dcc)
        {

            // text to scroll.
            string text = "            Hello world, You haven't seen one of these in quite some years eh?.      ";


            // need an offscreen bitmap to work with.


            Bitmap offs_bitmap;
            Graphics offs_gfx = dcc.CreateGraphics(out offs_bitmap);

            // The glyph height is half the display height, in pixels.
            Font f = new Font("Arial Black", dcc.Device.Height / 2, GraphicsUnit.Pixel);
            SizeF bsize = offs_gfx.MeasureString(text, f);

            Bitmap text_bitmap = new Bitmap((int)bsize.Width, (int)bsize.Height, PixelFormat.Format32bppPArgb);

            Graphics text_bitmap_gfx = Graphics.FromImage(text_bitmap);
            text_bitmap_gfx.Clear(Color.White);

            text_bitmap_gfx.CompositingQuality = CompositingQuality.HighSpeed;
            text_bitmap_gfx.InterpolationMode = InterpolationMode.NearestNeighbor;
            text_bitmap_gfx.SmoothingMode = SmoothingMode.None;
            // Single-bit rendering with no smoothing keeps the text pixels pure black or white for
            // the monochrome panel.
            text_bitmap_gfx.TextRenderingHint = System.Drawing.Text.TextRenderingHint.SingleBitPerPixelGridFit;

            text_bitmap_gfx.DrawString(text, f, Brushes.Black, 0, 0);

            Pen p = new Pen(Brushes.Black, 1);
            text_bitmap_gfx.Dispose();

            // now thats done... we can do our scroll by using source rectangles that wrap around...


            DateTime start = DateTime.Now;

            int x = 0;
            do
            {
                offs_gfx.Clear(Color.White);
                DateTime time = DateTime.Now;
                TimeSpan du = time.Subtract(start);
                // The text moves 100 pixels per second, wrapped at the rendered text width.
                int offset = (int)(du.TotalMilliseconds / 10) % (int)bsize.Width;

                x += 2;

                int index;
                

                for (index = 0; index < dcc.Device.Width; index++)
                {
                    double cosc, sinc;

                    // The sum of the two waves lies within -2..2. Scaled by Height/16, that gives
                    // up to Height/8 of vertical shift: ±8 pixels on a 64-pixel display.
                    cosc = Math.Cos(((double)offset + index) / 25);
                    sinc = Math.Sin((double)index / 19);
                    cosc += sinc;


                    cosc *= dcc.Device.Height / 16.0;

                    int pos = (int)cosc;

                    // Copies one column of the text, taken offset pixels further along, into
                    // screen column index at its wobble height.
                    Rectangle src = new Rectangle(index + offset, 0, 1, dcc.Device.Height);
                    Rectangle dst = new Rectangle(index, pos, 1, dcc.Device.Height);

                    offs_gfx.DrawImage(text_bitmap, dst, src, GraphicsUnit.Pixel);

                }

                dcc.SendFrame(offs_bitmap);

                DateTime end_time = DateTime.Now;
                TimeSpan du2 = end_time.Subtract(start);

                // Stops once the elapsed time has scrolled the full text width. For example, a
                // 2000-pixel banner runs for 20 seconds.
                if (du2.TotalMilliseconds/10 > bsize.Width) break;

            } while (true);

            p.Dispose();
            f.Dispose();
            text_bitmap.Dispose();
            offs_gfx.Dispose();
            offs_bitmap.Dispose();

        }


        /// <summary>
        /// Endless parallax star field of black dots drifting left on white.
        /// </summary>
        private static void StarField(DCCSession dcc) 
        {


            Bitmap offs_bitmap;
            Graphics offs_gfx = dcc.CreateGraphics(out offs_bitmap);


            // random parameter...
            Random rnd = new Random();
            
            int max_stars = 100;
            star[] stars = new star[max_stars];

            int x;
            for (x=0; x < max_stars; x++) {
                // Random.Next is non-negative, so the remainder keeps each coordinate inside the
                // display.
                stars[x].x = rnd.Next() % dcc.Device.Width;
                stars[x].y = rnd.Next() % dcc.Device.Height;
                stars[x].z = 1+(rnd.Next() % 4);
            }


            do
            {
                offs_gfx.Clear(Color.White);

                for (x = 0; x < max_stars; x++)
                {
                    stars[x].x -= stars[x].z;
                    // Wrapping to Width+8 makes the star re-enter slightly beyond the right edge
                    // instead of popping in at it.
                    if (stars[x].x < 0) stars[x].x += dcc.Device.Width+8;


                    offs_gfx.FillEllipse(Brushes.Black, new Rectangle(stars[x].x, stars[x].y, stars[x].z, stars[x].z));

                }

                dcc.SendFrame(offs_bitmap);

                // The 50 ms sleep paces the loop to about 20 frames per second plus drawing time.
                Thread.Sleep(50);


            } while (true);

        }

        /// <summary>
        /// Plasma effect: two sine fields are summed per pixel and turned into black/white contour
        /// bands for 15 seconds, with the backlight following the field.
        /// </summary>
        private static void Plasma(DCCSession dcc) 
        {

            // buffer to hold bitmap
            byte[,] buffer = new byte[dcc.Device.Width, dcc.Device.Height];
            byte[] logo_buffer = new byte[dcc.Device.Width * dcc.Device.Height];

            byte[] sin_wave = new byte[512];
            byte[] cos_wave = new byte[512];


            // rgb sin wave bases...
            Random rnd = new Random();

            int rx, gx, bx, gy, ry, by;

            rx = rnd.Next() % dcc.Device.Width;
            gx = rnd.Next() % dcc.Device.Width;
            bx = rnd.Next() % dcc.Device.Width;
            gy = rnd.Next() % dcc.Device.Height;
            ry = rnd.Next() % dcc.Device.Height;
            by = rnd.Next() % dcc.Device.Height;



            int i;
            for (i = 0; i < 512; i++)
            {
                // Table values lie within 1..127. A cos entry plus a sin entry therefore tops out
                // at 254 and never overflows a byte.
                cos_wave[i] = (byte)(64 + (Math.Cos((double)i / 12) * 63));

            }
            for (i = 0; i < 512; i++)
            {
                sin_wave[i] = (byte)(64 + (Math.Sin((double)i / 9) * 63));
            }


            double offs, offs2;

            offs = 0;offs2 = 0;

            Stopwatch sw = new Stopwatch();
            sw.Start();
            do
            {
                int ofs;

                // The contour band width breathes between 24 and 40 field units.
                ofs = (int)(32 + (Math.Cos((double)offs / 55) * 8));

                int yy;
                for (yy = 0; yy < dcc.Device.Height; yy++)
                {
                    // yp lies in 0..64, so the index yp+xx stays below 512 only while the display
                    // width is at most 448. The second pass imposes the same bound on the height.
                    int yp = (byte)(32 + (Math.Cos((double)(yy - offs) / 17) * 32));

                    int xx;

                    for (xx = 0; xx < dcc.Device.Width; xx++)
                    {
                        buffer[xx, yy] = cos_wave[yp + xx];

                    }
                }

                // The second pass walks columns, adding a sine field that varies along x. It then
                // classifies each finished pixel.
                for (yy = 0; yy < dcc.Device.Width; yy++)
                {
                    int yp = (byte)(32 + (Math.Sin((double)(yy + offs2) / 26) * 32));
                    int xx;

                    for (xx = 0; xx < dcc.Device.Height; xx++)
                    {
                        buffer[yy, xx] += sin_wave[yp + xx];
                        // The band index parity decides the colour. A value of 100 with ofs 32
                        // gives band 3, which is odd, so the pixel is white (255).
                        byte tv = (byte)(((buffer[yy, xx] / ofs) & 1) * 255);

                        // Here yy is the column and xx the row, so this writes the row-major frame
                        // buffer.
                        logo_buffer[yy+(xx * dcc.Device.Width)] = tv;

                    }
                }

                // After sending, the backlight takes the summed field at three random points fixed
                // for the run, so its colour moves with the plasma.
                dcc.SendFrame(logo_buffer);

                // modulate the rgb colors with our sin/cos applications

                dcc.SetRGBBacklight(buffer[rx, gy], buffer[gx, ry], buffer[bx, by]);

                Console.WriteLine("{0},{1},{2}", buffer[rx, gy], buffer[gx, ry], buffer[bx, by]);

                // Different speeds for the two fields keep the pattern from repeating quickly.
                offs += 1.3;
                offs2 += 1.7;

            } while (sw.ElapsedMilliseconds <= 15000);


        }


        /// <summary>
        /// Shears the logo horizontally per row and then vertically per column by time-driven waves
        /// for 15 seconds, while pulsing the contrast.
        /// </summary>
        private static void WobblyLogo(DCCSession dcc)
        {

            Stopwatch stopper = new Stopwatch();

            Bitmap offs_bitmap, logo_bitmap;

            byte[] logo_buffer;


            int frame_count = 0;
     
            offs_bitmap = new Bitmap(dcc.Device.Width, dcc.Device.Height, PixelFormat.Format32bppPArgb);
            logo_bitmap = new Bitmap(typeof(Program), "gx.gif");

            // The using block disposes the loaded image once its leveled copy at display size
            // exists.
            using (Bitmap original = logo_bitmap)
                logo_bitmap = BitmapDithers.Level(128, original, new Size(dcc.Device.Width, dcc.Device.Height), Color.Black, Color.White, true);

            logo_buffer = Buffers.GetMonochromeBuffer(logo_bitmap);



            byte[] temp_buffer, final_buffer;

            temp_buffer = new byte[logo_buffer.Length];
            final_buffer = new byte[logo_buffer.Length];

            int buffer_width = dcc.Device.Width;
            int buffer_height = dcc.Device.Height;





            // enough memory to wibble shear both horizontal and vertical...                        
            DateTime start_time = DateTime.Now;


            int x, y;

            int[] hlength = new int[buffer_width];
            int[] vlength = new int[buffer_height];

            stopper.Start();
            do
            {
                frame_count++;

                DateTime cu1 = DateTime.Now;
                TimeSpan cu2 = cu1.Subtract(start_time);
              
                // The two clock-derived phases advance at different rates, every 10 ms and every
                // 15 ms, so the wave shapes drift against each other.
                int trunc_x = (int)(cu2.TotalMilliseconds / 10.0);
                cu1 = DateTime.Now;
                cu2 = cu1.Subtract(start_time);
                int trunc_y = (int)((cu2.TotalMilliseconds / 15.0));

                // Both buffers must be cleared each frame. The shears drop pixels pushed
                // off-screen and leave uncovered cells, which would otherwise keep old content.
                for (x = 0; x < final_buffer.Length; x++)
                {
                    temp_buffer[x] = 0;
                    final_buffer[x] = 0;
                }


                for (y = 0; y < buffer_height; y++)
                {
                    double sv = Math.Cos((double)(trunc_x + y) / 25);
                    sv += Math.Sin((double)((trunc_y) - y) / 15);
                    sv += Math.Sin((double)((trunc_y - trunc_x)+y) / 45);
                    // Three waves summed lie within -3..3. Times 4, the shifts lie within ±12
                    // pixels.
                    sv *= 4;

                    vlength[y] = (int)sv;
                }

                for (x = 0; x < buffer_width; x++)
                {
                    double sv = Math.Sin((double)(trunc_x + x) / 25);
                    sv += Math.Cos((double)((trunc_y) - x) / 17);
                    sv += Math.Cos((double)((trunc_y - trunc_x) + x) / 36);
                    sv *= 4;

                    hlength[x] = (int)sv;
                }


                int xx, yy;
                byte ov;
                for (yy = 0; yy < buffer_height; yy++)
                {
                    for (xx = 0; xx < buffer_width; xx++)
                    {
                        // Each row is shifted sideways by its own vlength. Pixels that land
                        // outside the width are dropped.
                        int cpos = xx + vlength[yy];
                        int rpos = (yy);

                        if (cpos >= 0 && cpos < buffer_width && rpos >= 0 && rpos < buffer_height)
                        {
                            ov = logo_buffer[yy * buffer_width + xx];
                            temp_buffer[cpos + rpos * buffer_width] = ov;
                        }
                    }
                }


                //vertical shear...        
                for (yy = 0; yy < buffer_height; yy++)
                {
                    for (xx = 0; xx < buffer_width; xx++)
                    {
                        int cpos = (xx);
                        // The second pass shifts each column of the sheared image vertically by
                        // its hlength, again clipping at the edges.
                        int rpos = (yy) + hlength[xx];

                        if (cpos >= 0 && cpos < buffer_width && rpos >= 0 && rpos < buffer_height)
                        {
                            ov = temp_buffer[yy * buffer_width + xx];
                            final_buffer[cpos + rpos * buffer_width] = ov;
                        }
                    }
                }





                // Both phases are recomputed from the clock at the start of each frame, so this
                // increment only nudges the contrast value computed below.
                trunc_x++;
                trunc_y+= 5;


                dcc.SendFrame(final_buffer);

                // The contrast cycles within 1..255, which always fits the byte cast.
                int tc = (int)(128+(127 * Math.Cos((double)trunc_x / 16)));
                Console.WriteLine(tc);
                dcc.SetContrast((byte)tc);
                DateTime ua1a = DateTime.Now;
                TimeSpan ua2a = ua1a.Subtract(start_time);


                // The effect ends 15 seconds after it started, whatever the frame rate.
                if (ua2a.TotalMilliseconds > 15000) break;

            } while (true);



            stopper.Stop();
            Console.WriteLine("{0} frames in {1} ms ", frame_count, stopper.ElapsedMilliseconds);
            offs_bitmap.Dispose();
            logo_bitmap.Dispose();

        }
    }
}
