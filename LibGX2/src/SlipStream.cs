using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.IO;

namespace LibGX2
{
    /// <summary>
    /// Stream class supporting SLIP escape sequences. 
    /// </summary>
    public  class SlipStream : Stream
    {
        /// <summary>
        /// END marks the end of a frame; ESC starts a two-byte escape for an END or ESC byte found
        /// in the data.
        /// </summary>
        const byte END = 0xC0;
        const byte ESC = 0xDB;
        const byte ESC_END = 0xDC;
        const byte ESC_ESC = 0xDD;

        Stream _ParentStream;

        /// <summary>
        /// Size of the decoded buffer.
        /// </summary>
        static int NativeBufferSize = 8192;

        /// <summary>
        /// Buffer which will contain decoded data
        /// </summary>
        int[] ReadBuffer = new int[NativeBufferSize];

        /// <summary>
        /// The next byte we will read from. We can use
        /// this to signal that we need to read more data.
        /// </summary>
        int BufIDx = NativeBufferSize;

        /// <summary>
        /// The number of bytes really in the queue.
        /// </summary>
        int RealBufferSize = -1;

        /// <summary>
        /// Temp Buffer for passing into the parent stream's Read call.
        /// </summary>        
        byte[] buf = new byte[NativeBufferSize / 2]; // Two bytes for every byte

        /// <summary>
        /// Set when the last byte of a read was an ESC, so the escaped
        /// value arrives as the first byte of the next read.
        /// </summary>
        bool EscapePending = false;

        public SlipStream(Stream s)
        {
            _ParentStream = s;
        }

        private void StuffByte(int value)
        {
            ReadBuffer[RealBufferSize++] = value;
        }

        /// <summary>
        /// Read small subset of data off the parent stream. Decode basic escape sequences
        /// into buffer. An END character is stored as -2.
        /// </summary>
        private void FillBuffer()
        {

            try
            {
                // Blocks until the parent stream returns data; a read of 0 leaves the buffer
                // empty, so ReadByte returns -1.
                int nRead = _ParentStream.Read(buf, 0, buf.Length); // Read raw data into buffer

                RealBufferSize = 0;
                BufIDx = 0;

                for (int i = 0; i < nRead; i++)
                {
                    // An escape split across two reads is completed here using the state saved
                    // from the previous fill.
                    if (EscapePending)
                    {
                        EscapePending = false;
                        byte nextValue = buf[i];

                        switch (nextValue)
                        {
                            case ESC_ESC: StuffByte(ESC); break;
                            case ESC_END: StuffByte(END); break;
                            // An unknown escape code is passed through as a literal byte.
                            default: StuffByte(nextValue); break;
                        }

                        continue;
                    }

                    switch (buf[i])
                    {
                        case END: StuffByte(-2); break;
                        case ESC: EscapePending = true; break;
                        default: StuffByte(buf[i]); break;
                    }
                }
            }
            catch
            {                
                // The next ReadByte sees the buffer as empty and tries another fill.
                BufIDx = RealBufferSize + 1; // Mark the buffer as exhausted. 
                // Need to use this form because RealBufferSize may be modified between instructions.            
            }
        }


        /// <summary>
        /// Used by Write, which adds END so that each Write call forms exactly one frame.
        /// </summary>
        private byte[] EncodeArray(byte[] input, int offset, int count, bool AddTerminator)
        {
            List<byte> buf = new List<byte>();
            for (int idx = 0; idx < count; idx++)
            {
                switch (input[idx + offset])
                {
                    case END: buf.Add(ESC); buf.Add(ESC_END); break;
                    case ESC: buf.Add(ESC); buf.Add(ESC_ESC); break;
                    default:
                        buf.Add(input[idx + offset]);
                        break;
                }
            }

            if (AddTerminator)
            {
                buf.Add(END);
            }            

            return buf.ToArray();
        }

    
        /// <summary>
        /// Escapes the byte but adds no END, so frame boundaries come only from Write.
        /// </summary>
        public override void WriteByte(byte value)
        {
            switch (value)
            {
                case END: _ParentStream.WriteByte(ESC); _ParentStream.WriteByte(ESC_END); break;
                case ESC: _ParentStream.WriteByte(ESC); _ParentStream.WriteByte(ESC_ESC); break;
                default:
                    _ParentStream.WriteByte(value);
                    break;
            }
        }

        /// <summary>
        /// Reads a byte from the parent stream.
        /// Returns -1 when no data is available.
        /// </summary>
        public override int ReadByte()
        {

            // Returns a decoded byte from 0 to 255, -2 for a frame boundary, or -1 when nothing
            // could be read.
            if (BufIDx >= RealBufferSize)
            {
                FillBuffer();
            }

            if (BufIDx < RealBufferSize)
            {
                return ReadBuffer[BufIDx++];
            }
            else
            {
                return -1;
            }
        }



        #region abstract Stream Overrides 


        public override bool CanRead
        {
            get { return _ParentStream.CanRead; }
        }

        public override bool CanSeek
        {
            get { return false; }
        }

        public override bool CanWrite
        {
            get { return _ParentStream.CanWrite; }
        }

        public override void Flush()
        {
            _ParentStream.Flush();
        }

        public override long Length
        {
            get { return -1; }
        }

        public override long Position
        {
            get
            {
                return _ParentStream.Position; 
            }
            set
            {
                _ParentStream.Position = value; 
            }
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            return _ParentStream.Seek(offset, origin); 
        }

        public override void SetLength(long value)
        {
            _ParentStream.SetLength(value); 
        }

       

        /// <summary>
        /// Always reports count bytes. The -2 frame marker and -1 are cast to 0xFE and 0xFF, so
        /// Read cannot be used to find frame boundaries.
        /// </summary>
        public override int Read(byte[] buffer, int offset, int count)
        {
            for (int i = 0; i < count; i++)
            {
                buffer[i + offset] = (byte)ReadByte();
            }
            return count;
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            byte[] buf = EncodeArray(buffer, offset, count, true);
            _ParentStream.Write(buf, 0, buf.Length);
        }

        #endregion

    }
}
