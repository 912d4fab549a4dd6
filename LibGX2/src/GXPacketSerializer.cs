/*
 * Converts GX packets between objects and a byte format of one or two flag bytes followed by
 * optional fields. The first flag byte says which of version, source and destination address,
 * endpoint and command, data length, transaction ID and return status follow, in that order; its
 * top bit announces a second flag byte that requests a header checksum and a data checksum.
 * Serialize writes fields in the same order BaseDeserializer reads them, so any change to the
 * order or widths must be made in both. Deserialize parses a generic packet and, for one endpoint
 * value, rebuilds it as a command-specific packet type.
 */
using System;
using System.Collections.Generic;

namespace LibGX2
{
    public class GXPacketSerializer
    {
        /// <summary>
        /// Flags in the first header byte: bits 0 to 6 mark present fields and bit 7 says another
        /// flag byte follows.
        /// </summary>
        const byte VersionBit = 0b_000_0001;
        const byte SourceAddressBit = 0b_000_0010;
        const byte DestinationAddressBit = 0b_000_0100;
        const byte EndPointCommandAddressBit = 0b_000_1000;
        const byte DataLengthBit = 0b_001_0000;
        const byte TransactionIDBit = 0b_010_0000;
        const byte ReturnStatusBit = 0b_100_0000;
        const byte ContinueBit = 0b_1000_0000;

        /// <summary>
        /// Flags in the second header byte.
        /// </summary>
        const byte DataChecksumBit = 0b_000_0001;
        const byte HeaderChecksumBit = 0b_000_0010;

        /// <summary>
        /// Folds one byte into a running CRC-8, least significant bit first, XOR-ing in 0x8c
        /// whenever the outgoing bits of data and remainder differ. Starting from 0, the byte 0x01
        /// yields 0x5E.
        /// </summary>
        public static byte CRC8(byte data, byte last)
        {
            for (byte i = 0; i < 8; i++)
            {
                byte temp = (byte)((data ^ last) & 0x01);

                last >>= 1;
                data >>= 1;

                if (temp != 0)
                {
                    last ^= 0x8c;
                }
            }
            return last;
        }

        /// <summary>
        /// Starts at 0 and folds in each byte in order; an empty array yields 0.
        /// </summary>
        public static byte CRC8(byte[] Arr)
        {
            byte CRCResult = 0x00;

            for (int i = 0; i < Arr.Length; ++i)
            {
                CRCResult = CRC8(Arr[i], CRCResult);
            }
            return CRCResult;
        }


        /// <summary>
        /// Keeps two running byte sums over the first length bytes: Sum1 adds each byte and Sum2
        /// adds each new Sum1, both wrapping at 256. The high byte is (512 - Sum1 - Sum2) mod 256
        /// and the low byte is Sum2. For {0x01, 0x02}, Sum1 goes 1, 3 and Sum2 goes 1, 4, so the
        /// high byte is 505 mod 256 = 249 and the result is 0xF904. Null data returns 0.
        /// </summary>
        public static UInt16 CalcCrc(byte[] data, int index, int length)
        {
            if (data == null)
            {
                return 0;
            }
            byte Sum1 = 0;
            byte Sum2 = 0;
            int i;
            for (i = 0; i < length; i++)
            {
                Sum1 = (byte)(Sum1 + data[i]);
                Sum2 = (byte)(Sum2 + Sum1);
            }
            int Rem = (512 - Sum1 - Sum2) % 256;
            return (UInt16)((Rem << 8) + Sum2);
        }

        /// <summary>
        /// Returns null whenever the buffer ends before a field the flags promise, and throws
        /// GXDeserialisationException when a checksum carried in the packet disagrees with the
        /// recomputed one. Field flags are read from data[0] and checksum flags from data[1].
        /// </summary>
        GXPacket BaseDeserializer(byte[] data)
        {
            int CurrentIndex;

            GXPacket Result = new GXPacket();

            int continuePointer = 0;

            if (data.Length <= continuePointer)
            {
                return null;
            }

            // Skips flag bytes while their top bit is set; the first byte with it clear ends the
            // flag bytes, and fields start right after it.
            while ((data[continuePointer] & ContinueBit) == ContinueBit)
            {
                continuePointer++;
                if (data.Length <= continuePointer)
                {
                    return null;
                }
            }

            CurrentIndex = continuePointer + 1;

            // Each optional field is read only if its flag is set and enough bytes remain,
            // advancing CurrentIndex by the field's width.
            if ((data[0] & VersionBit) == VersionBit)
            {
                if (data.Length >= CurrentIndex + 1)
                {
                    Result.Version = BitTools.ArrayToByte(data, CurrentIndex);
                    CurrentIndex++;
                }
                else
                {
                    return null;
                }
            }
            if ((data[0] & SourceAddressBit) == SourceAddressBit)
            {
                if (data.Length >= CurrentIndex + 8)
                {
                    Result.SourceAddress = BitTools.ArrayToUInt64(data, CurrentIndex);
                    CurrentIndex += 8;
                }
                else
                {
                    return null;
                }
            }
            if ((data[0] & DestinationAddressBit) == DestinationAddressBit)
            {
                if (data.Length >= CurrentIndex + 8)
                {
                    Result.DestinationAddress = BitTools.ArrayToUInt64(data, CurrentIndex);
                    CurrentIndex += 8;
                }
                else
                {
                    return null;
                }
            }
            if ((data[0] & EndPointCommandAddressBit) == EndPointCommandAddressBit)
            {
                // Endpoint and command share one flag, so four bytes are required for the pair.
                if (data.Length >= CurrentIndex + 4)
                {
                    Result.EndPoint = BitTools.ArrayToUInt16(data, CurrentIndex);
                    CurrentIndex = CurrentIndex + 2;

                    Result.Command = BitTools.ArrayToUInt16(data, CurrentIndex);
                    CurrentIndex = CurrentIndex + 2;
                }
                else
                {
                    return null;
                }
            }
            if ((data[0] & DataLengthBit) == DataLengthBit)
            {
                if (data.Length >= CurrentIndex + 4)
                {
                    Result.DataLength = BitTools.ArrayToUInt32(data, CurrentIndex);
                    CurrentIndex = CurrentIndex + 4;
                }
                else
                {
                    return null;
                }
            }
            if ((data[0] & TransactionIDBit) == TransactionIDBit)
            {
                if (data.Length >= CurrentIndex + 2)
                {
                    Result.TransactionID = BitTools.ArrayToUInt16(data, CurrentIndex);
                    CurrentIndex = CurrentIndex + 2;
                }
                else
                {
                    return null;
                }
            }
            if ((data[0] & ReturnStatusBit) == ReturnStatusBit)
            {
                if (data.Length >= CurrentIndex + 2)
                {
                    Result.RecievedStatus = BitTools.ArrayToUInt16(data, CurrentIndex);
                    // Status values not defined in eReturnStatus become Unknown; the raw number is
                    // still kept in RecievedStatus.
                    if (Enum.IsDefined(typeof(eReturnStatus), (Int32)Result.RecievedStatus))
                    {
                        Result.ReturnStatus = (eReturnStatus)Result.RecievedStatus;
                    }
                    else
                    {
                        Result.ReturnStatus = eReturnStatus.Unknown;
                    }
                    CurrentIndex = CurrentIndex + 2;
                }
                else
                {
                    return null;
                }
            }
            // Two bytes at the buffer end belong to the data checksum when it is flagged; this
            // size is counted when checking that the remaining length matches DataLength.
            int DataChecksumSize = 0;
            if ((data[0] & ContinueBit) == ContinueBit)
            {
                if (data.Length >= 1)
                {
                    // The header checksum follows the header fields; the data checksum trails
                    // the payload.
                    if ((data[1] & HeaderChecksumBit) == HeaderChecksumBit)
                    {
                        if (data.Length >= CurrentIndex + 2)
                        {
                            Result.HeaderChecksum = BitTools.ArrayToUInt16(data, CurrentIndex);
                            CurrentIndex = CurrentIndex + 2;
                        }
                        else
                        {
                            return null;
                        }
                    }
                    if ((data[1] & DataChecksumBit) == DataChecksumBit)
                    {
                        DataChecksumSize = 2;
                    }
                }
                else
                {
                    return null;
                }
            }

            int CalcdHeaderChecksum;
            int CalcdDataChecksum;

            // The header checksum covers every byte before it.
            if (Result.HeaderChecksum != null)
            {
                // The stored checksum is the two bytes just read, so the sum covers offsets 0 to
                // CurrentIndex - 3. Example: flag bytes 0x98 and 0x03 with endpoint, command and
                // length put fields at offsets 2 to 9 and the header checksum at 10 and 11, so the
                // check runs over 10 bytes.
                CalcdHeaderChecksum = CalcCrc(data, 0, CurrentIndex - 2);
                if (Result.HeaderChecksum != CalcdHeaderChecksum)
                {
                    throw new GXDeserialisationException();
                }
            }

            if ((data[0] & ContinueBit) == ContinueBit)
            {
                if ((data[1] & DataChecksumBit) == DataChecksumBit)
                {
                    if (data.Length >= CurrentIndex + 2)
                    {
                        // Taken from the last two bytes of the buffer rather than from
                        // CurrentIndex, since the payload sits between them.
                        Result.DataChecksum = BitTools.ArrayToUInt16(data, data.Length - 2);
                    }
                    else
                    {
                        return null;
                    }
                }
            }

            if (Result.DataLength > 0)
            {
                // Data is copied only when the bytes left equal DataLength plus the data checksum
                // size; otherwise Data is left untouched here and no data checksum is compared. A
                // null or zero DataLength skips this too.
                if (data.Length - CurrentIndex == Result.DataLength + DataChecksumSize)
                {
                    Result.Data = new byte[(int)Result.DataLength];

                    Array.Copy(data, CurrentIndex, Result.Data, 0, (int)Result.DataLength);

                    if (Result.DataChecksum != null)
                    {
                        CalcdDataChecksum = CalcCrc(Result.Data, 0, Result.Data.Length);
                        if (Result.DataChecksum != CalcdDataChecksum)
                        {
                            throw new GXDeserialisationException();
                        }
                    }
                }
            }

            return Result;
        }

        /// <summary>
        /// Returns null if parsing failed. A packet whose endpoint is 0x4758 and whose command is
        /// set goes to GxEndPointCaster; any other packet comes back as a plain GXPacket.
        /// </summary>
        public GXPacket Deserialize(byte[] data)
        {
            GXPacket Result = BaseDeserializer(data);
            if (Result != null)
            {
                if (Result.Command != null)
                {
                    if (Result.EndPoint != null)
                    {
                        if (Result.EndPoint == 0x4758)
                        {
                            return GxEndPointCaster(Result);
                        }
                    }
                }
            }

            return Result;
        }

        private GXPacket GxEndPointCaster(GXPacket Result)
        {

            // Three command values map to typed packets whose constructors check identifiers and
            // copy the fields; other commands return the generic packet unchanged.
            switch (Result.Command)
            {
                case 0x454C:
                    return new Endpoints.GX.EL(Result);
                case 0x4456:
                    return new Endpoints.GX.DV(Result);
                case 0x4946:
                    return new Endpoints.GX.IF(Result);
            }

            return Result;
        }

        /// <summary>
        /// Calls PrepareData first so subclasses can fill Data from their own fields before
        /// anything is written.
        /// </summary>
        public byte[] Serialize(GXPacket data)
        {
            List<byte> Result = new List<byte>();

            data.PrepareData();

            Result.Add(PacketToHeader1(data));

            if (data.HasSecondHeader == true)
            {
                Result.Add(PacketToHeader2(data));
            }

            // A null field adds no bytes, since the nullable conversions return empty arrays,
            // matching the cleared flag bits from PacketToHeader1.
            if (data.Version != null)
            {
                Result.Add(data.Version ?? 0);
            }
            Result.AddRange(BitTools.UInt64ToArray(data.SourceAddress));
            Result.AddRange(BitTools.UInt64ToArray(data.DestinationAddress));
            Result.AddRange(BitTools.UInt16ToArray(data.EndPoint));
            Result.AddRange(BitTools.UInt16ToArray(data.Command));
            // DataLength is written as held on the packet; it is not derived from Data here.
            Result.AddRange(BitTools.UInt32ToArray(data.DataLength));
            Result.AddRange(BitTools.UInt16ToArray(data.TransactionID));

            if (data.ReturnStatus != null)
            {
                Result.AddRange(BitTools.UInt16ToArray((ushort)data.ReturnStatus));
            }

            // Covers every byte written so far, flag bytes included, which is the span
            // BaseDeserializer recomputes.
            if(data.WantHeaderCRC == true)
            {
                // Calculate Header CRC
                byte[] ResultArray = Result.ToArray();
                data.HeaderChecksum = CalcCrc(ResultArray, 0, ResultArray.Length);
            }

            Result.AddRange(BitTools.UInt16ToArray(data.HeaderChecksum));

            if (data.Data != null)
            {
                Result.AddRange(data.Data);
            }

            // With no payload the data checksum is set to 0; when WantDataCRC is false, a
            // DataChecksum already on the packet is still appended below.
            if(data.WantDataCRC == true)
            {
                if (data.Data != null)
                {
                    data.DataChecksum = CalcCrc(data.Data, 0, data.Data.Length);
                }
                else
                {
                    data.DataChecksum = 0x00;
                }
            }

            Result.AddRange(BitTools.UInt16ToArray(data.DataChecksum));

            byte[] ByteResults = Result.ToArray();

            return ByteResults;

        }

        /// <summary>
        /// Sets each field bit from whether that field is non-null; the endpoint-and-command bit
        /// follows EndPoint alone.
        /// </summary>
        private byte PacketToHeader1(GXPacket packet)
        {
            byte Result = 0x00;

            Result |= (byte)((packet.Version == null) ? 0x00 : VersionBit);
            Result |= (byte)((packet.SourceAddress == null) ? 0x00 : SourceAddressBit);
            Result |= (byte)((packet.DestinationAddress == null) ? 0x00 : DestinationAddressBit);
            Result |= (byte)((packet.EndPoint == null) ? 0x00 : EndPointCommandAddressBit);
            Result |= (byte)((packet.DataLength == null) ? 0x00 : DataLengthBit);
            Result |= (byte)((packet.TransactionID == null) ? 0x00 : TransactionIDBit);
            Result |= (byte)((packet.ReturnStatus == null) ? 0x00 : ReturnStatusBit);
            Result |= (byte)((packet.HasSecondHeader == false) ? 0x00 : ContinueBit);

            return Result;
        }
        /// <summary>
        /// Second flag byte, written only when HasSecondHeader is true.
        /// </summary>
        private byte PacketToHeader2(GXPacket packet)
        {
            byte Result = 0x00;

            Result |= (byte)((packet.WantHeaderCRC == false) ? 0x00 : HeaderChecksumBit);
            Result |= (byte)((packet.WantDataCRC == false) ? 0x00 : DataChecksumBit);

            return Result;
        }
    }
}
