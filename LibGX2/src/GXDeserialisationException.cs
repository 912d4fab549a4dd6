/*
 * Exception thrown when a received packet is too short for its type or fails a checksum.
 */
using System;

namespace LibGX2
{
    public class GXDeserialisationException : Exception
    {
        public GXDeserialisationException() : base()
        {
        }
    }
}
