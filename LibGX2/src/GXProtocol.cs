/*
 * Sends and receives GX packets over a byte stream framed by a SlipStream. WritePacket serializes
 * a packet and writes it as one frame, while ReadPacket collects one frame's bytes and
 * deserializes them. Both share the single SlipStream and serializer built in the constructor.
 */
using System;
using System.IO;
using LibGX2.Endpoints.GX;

namespace LibGX2
{
    public class GXProtocol
    {


        private Stream _Stream;
        private SlipStream _SlipStream;
        private GXPacketSerializer _Serializer;

        public object Parent;

        private bool _Disconnected;
        private byte[] EOP = new byte[] { 0xC0 };

        private Random R = new Random();

        public GXProtocol(Stream stream)
        {
            _Stream = stream;
            _SlipStream = new SlipStream(_Stream);
            _Serializer = new GXPacketSerializer();
        }

        public void WritePacket(GXPacket packet)
        {
            byte[] b = _Serializer.Serialize(packet);
            _SlipStream.Write(b, 0, b.Length);
            _SlipStream.Flush();

        }

        /// <summary>
        /// Reflects the most recent ReadByte made in ReadPacket: true when it returned -1, false
        /// otherwise.
        /// </summary>
        public bool Disconnected
        {
            get
            {
                return _Disconnected;
            }
        }

        public GXPacket ReadPacket()
        {
            int i;
            byte[] b = new byte[1024*50]; // 50 kb is the maximum length of a packet.
            int rc;

            i = 0;
            do
            {
                // Bytes are gathered until ReadByte returns a negative value, which ends the
                // frame.
                rc = _SlipStream.ReadByte();
                if (rc == -1)
                {
                    _Disconnected = true;
                } else
                {
                    _Disconnected = false;
                }

                if (rc >= 0)
                {
                    // A frame that fills all 51,200 bytes of the buffer and still has more data is
                    // treated as malformed, so the read is abandoned with Disconnected set.
                    if (i >= b.Length)
                    {
                        // Discard the rest of the frame so the next read starts at a packet boundary.
                        while (_SlipStream.ReadByte() >= 0) { }
                        _Disconnected = true;
                        throw new GXDeserialisationException();
                    }
                    b[i++] = (byte)rc;
                }
            } while (rc >= 0);

            byte[] data = new byte[i];
            Array.Copy(b, data, data.Length);

            // A frame with no bytes returns null instead of a packet, so callers must handle null.
            if (data.Length > 0)
            {
                GXPacket o = _Serializer.Deserialize(data);
                return o;
            } else
            {

                return null;
            }
        }


    }
}
