/*
 * Tests the GX packet layer, the encoding of client requests and the FastBitmap helpers, all
 * without the server. Packets are written into a MemoryStream and read back through GXProtocol,
 * GXPacketSerializer or GxProtocolManager, and single flipped bits show that checksummed packets
 * are refused. The request tests compare the exact data bytes of CreateSession, SetConfigData and
 * TestConfigData. The bitmap tests build small black-and-white or grey images and check the
 * monochrome buffer and both dithers.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using FastBitmap;
using LibDriverCoreClient.Messages.Requests;
using LibGX2;
using Xunit;

namespace Tests
{
    public class ProtocolTests
    {
        [Fact]
        public void PacketWrittenByGXProtocolReadsBackThroughSlipStream()
        {
            // 0xC0 and 0xDB are the SLIP frame end and escape bytes: they must survive the trip.
            byte[] data = { 0x01, 0xC0, 0xDB, 0x00, 0xDC, 0xDD, 0xFF };
            MemoryStream wire = new MemoryStream();
            new GXProtocol(wire).WritePacket(new GXPacket { EndPoint = 0x4C43, Command = 0x5343, TransactionID = 0x1234, Data = data });

            byte[] raw = wire.ToArray();
            // A single 0xC0, at the very end, shows the frame end byte inside the data was
            // escaped.
            Assert.Equal(0xC0, raw[raw.Length - 1]);
            Assert.Equal(1, raw.Count(b => b == 0xC0));

            // Rewinds so a new reader sees exactly the bytes written.
            wire.Position = 0;
            GXProtocol reader = new GXProtocol(wire);
            GXPacket packet = reader.ReadPacket();
            Assert.Equal((ushort)0x4C43, packet.EndPoint);
            Assert.Equal((ushort)0x5343, packet.Command);
            Assert.Equal((ushort)0x1234, packet.TransactionID);
            Assert.Equal(data, packet.Data);

            // Past the only frame the stream ends, so the read returns null and marks the reader
            // disconnected.
            Assert.Null(reader.ReadPacket());
            Assert.True(reader.Disconnected);
        }

        /// <summary>
        /// Always asks for a data CRC; header picks whether the header gets one too.
        /// </summary>
        static GXPacket Checksummed(bool header)
        {
            return new GXPacket { EndPoint = 0x4C43, Command = 0x5343, TransactionID = 7, Data = new byte[] { 1, 2, 3 }, WantHeaderCRC = header, WantDataCRC = true };
        }

        [Fact]
        public void ChecksummedPacketsReadBackAndCorruptionIsRefused()
        {
            GXPacketSerializer serializer = new GXPacketSerializer();
            // A packet with only a data CRC reads back as well.
            Assert.Equal(new byte[] { 1, 2, 3 }, serializer.Deserialize(serializer.Serialize(Checksummed(false))).Data);
            byte[] wire = serializer.Serialize(Checksummed(true));
            GXPacket read = serializer.Deserialize(wire);
            Assert.Equal(new byte[] { 1, 2, 3 }, read.Data);
            Assert.Equal((ushort)7, read.TransactionID);

            // Byte 2 is the endpoint's first; the payload ends two bytes before the packet does.
            foreach (int corrupt in new[] { 2, wire.Length - 3 })
            {
                byte[] bad = (byte[])wire.Clone();
                bad[corrupt] ^= 1;
                Assert.Throws<GXDeserialisationException>(() => serializer.Deserialize(bad));
            }
        }

        [Fact]
        public void ProtocolManagerDropsARejectedFrameAndReadsOn()
        {
            // The first frame, with a flipped endpoint bit, goes through SlipStream directly so
            // its checksum no longer matches; the valid packet follows it on the same stream.
            byte[] bad = new GXPacketSerializer().Serialize(Checksummed(true));
            bad[2] ^= 1;
            MemoryStream wire = new MemoryStream();
            SlipStream slip = new SlipStream(wire);
            slip.Write(bad, 0, bad.Length);
            slip.Flush();
            new GXProtocol(wire).WritePacket(Checksummed(true));
            wire.Position = 0;

            GXPacket received = null;
            bool ended = false;
            GxProtocolManager manager = new GxProtocolManager(wire);
            // received keeps the last packet delivered.
            manager.OnReceive += (packet, m) => received = packet;
            manager.OnDisconnect += (sender, e) => ended = true;
            manager.Start();
            Wait.Until(() => ended, "the reader to reach the end of the stream");
            // The valid packet is still delivered after the rejected frame, and the reader runs on
            // to the end of the stream.
            Assert.Equal(new byte[] { 1, 2, 3 }, received.Data);
        }

        [Fact]
        public void CreateSessionRequestCarriesDisplayAndName()
        {
            CreateSession request = new CreateSession(0x0103, "ab");
            GXPacketSerializer serializer = new GXPacketSerializer();
            GXPacket packet = serializer.Deserialize(serializer.Serialize(request));

            Assert.Equal((ushort)0xDC02, packet.EndPoint);
            Assert.Equal((ushort)0x0001, packet.Command);
            // Display 0x0103 as bytes 01 03, the name's length 2 as 00 02, then the name's ASCII
            // bytes.
            Assert.Equal(new byte[] { 0x01, 0x03, 0x00, 0x02, (byte)'a', (byte)'b' }, packet.Data);
        }

        [Fact]
        public void ConfigDataRequestsCarryIdLengthAndSettingsOnly()
        {
            var set = new LibDriverCoreClient.Messages.Requests.Configuration.SetConfigData(0x0105, "ab");
            set.PrepareData();
            Assert.Equal(new byte[] { 0x01, 0x05, 0x00, 0x02, (byte)'a', (byte)'b' }, set.Data);
            // 2 bytes of ID, 2 of length and 2 of text make 6.
            Assert.Equal(6u, set.DataLength);
            var test = new LibDriverCoreClient.Messages.Requests.Configuration.TestConfigData(0x0105);
            test.PrepareData();
            // With no settings the length field is 00 00 and nothing follows it.
            Assert.Equal(new byte[] { 0x01, 0x05, 0x00, 0x00 }, test.Data);
        }

        [Fact]
        public void LoginWhosePendingRequestIsCancelledFails()
        {
            // A server that accepts and never answers.
            var silent = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            silent.Start();
            var client = new LibDriverCoreClient.DriverCoreClient();
            // The private handler field is read by reflection so the client can be connected to
            // the silent listener directly.
            var handler = (LibDriverCoreClient.ClientProtocolHandler)typeof(LibDriverCoreClient.DriverCoreClient)
                .GetField("handler", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(client);
            Assert.True(handler.Run("127.0.0.1", ((System.Net.IPEndPoint)silent.LocalEndpoint).Port));
            var login = System.Threading.Tasks.Task.Run(() => client.Login("Testing"));
            while (!login.Wait(100)) client.CancelAllPendingRequests();
            Assert.False(login.Result);
            client.Dispose();
            silent.Stop();
        }
    }

    public class FastBitmapTests
    {
        /// <summary>
        /// 4x2 pixels with columns 0 and 1 black and 2 and 3 white. For the indexed format, the
        /// image goes through a GIF round trip, which loads back as an indexed bitmap.
        /// </summary>
        static Bitmap HalfDark(PixelFormat format)
        {
            Bitmap bitmap = new Bitmap(4, 2, PixelFormat.Format32bppArgb);
            for (int x = 0; x < 4; x++)
                for (int y = 0; y < 2; y++)
                    bitmap.SetPixel(x, y, x < 2 ? Color.Black : Color.White);
            if (format == PixelFormat.Format32bppArgb)
                return bitmap;
            using (MemoryStream gif = new MemoryStream())
            {
                bitmap.Save(gif, ImageFormat.Gif);
                return new Bitmap(new MemoryStream(gif.ToArray()));
            }
        }

        [Theory]
        [InlineData(PixelFormat.Format32bppArgb)]
        [InlineData(PixelFormat.Format8bppIndexed)]
        public void MonochromeBufferLightsDarkPixels(PixelFormat format)
        {
            Bitmap bitmap = HalfDark(format);
            Assert.Equal(format, bitmap.PixelFormat);
            // Row-major, one byte per pixel: 0xFF for the two black columns of each row and 0 for
            // the white ones.
            byte[] expected = { 0xFF, 0xFF, 0, 0, 0xFF, 0xFF, 0, 0 };
            Assert.Equal(expected, Buffers.GetMonochromeBuffer(bitmap));
        }

        [Fact]
        public void LevelAndFloydScaleToTwoColoursAndFlagSwapsThem()
        {
            Bitmap source = HalfDark(PixelFormat.Format32bppArgb);
            Size size = new Size(8, 4);
            // Each result scales the 4x2 image to 8x4 and may use only the two colours given. With
            // the flag false, dark becomes the second colour (Blue); with true, the colours swap.
            Bitmap[] results =
            {
                BitmapDithers.Level(128, source, size, Color.Red, Color.Blue, false),
                BitmapDithers.Floyd(source, size, Color.Red, Color.Blue, false),
                BitmapDithers.Level(128, source, size, Color.Red, Color.Blue, true),
                BitmapDithers.Floyd(source, size, Color.Red, Color.Blue, true),
            };
            for (int i = 0; i < results.Length; i++)
            {
                Bitmap result = results[i];
                Assert.Equal(size, result.Size);
                Color dark = i < 2 ? Color.Blue : Color.Red;
                Color light = i < 2 ? Color.Red : Color.Blue;
                Assert.Equal(dark.ToArgb(), result.GetPixel(0, 0).ToArgb());
                // (0, 0) falls in the black half and (7, 3) in the white half after scaling.
                Assert.Equal(light.ToArgb(), result.GetPixel(7, 3).ToArgb());
                for (int x = 0; x < size.Width; x++)
                    for (int y = 0; y < size.Height; y++)
                        Assert.Contains(result.GetPixel(x, y).ToArgb(), new[] { dark.ToArgb(), light.ToArgb() });
            }
        }

        [Fact]
        public void FloydDiffusesAMiddleGreyIntoBothColours()
        {
            Bitmap grey = new Bitmap(8, 8, PixelFormat.Format32bppArgb);
            using (Graphics g = Graphics.FromImage(grey))
                g.Clear(Color.FromArgb(128, 128, 128));
            Bitmap result = BitmapDithers.Floyd(grey, grey.Size, Color.White, Color.Black, false);
            int dark = 0;
            for (int x = 0; x < 8; x++)
                for (int y = 0; y < 8; y++)
                    if (result.GetPixel(x, y).ToArgb() == Color.Black.ToArgb()) dark++;
            // Between 16 and 48 of the 64 pixels, a quarter to three quarters, must be black, so
            // the grey is spread over both colours.
            Assert.InRange(dark, 16, 48);
        }
    }
}
