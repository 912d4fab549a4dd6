/*
 * Holds one protocol packet: header values, checksum flags and the payload. Every header field is
 * nullable, so an unset value can be told apart from zero. Endpoint subclasses set EndPoint and
 * Command, fill their own fields and override PrepareData to build Data. Received packets are
 * turned into those subclasses by calling Copy, and in some of them CheckID is called first.
 */
using System;
using System.Text;

namespace LibGX2
{
    public class GXPacket
    {
        protected byte? _Version = null;
        public byte? Version
        {
            get { return _Version; }
            set { _Version = value; }
        }

        protected ulong? _SourceAddress = null;
        public ulong? SourceAddress
        {
            get { return _SourceAddress; }
            set { _SourceAddress = value; }
        }

        protected ulong? _DestinationAddress = null;
        public ulong? DestinationAddress
        {
            get { return _DestinationAddress; }
            set { _DestinationAddress = value; }
        }

        protected ushort? _Endpoint = null;
        public ushort? EndPoint
        {
            get { return _Endpoint; }
            set { _Endpoint = value; }
        }

        protected ushort? _Command = null;

        public ushort? Command
        {
            get { return _Command; }
            set { _Command = value; }
        }

        protected uint? _DataLength = null;

        public uint? DataLength
        {
            get { return _DataLength; }
            set { _DataLength = value; }
        }

        protected ushort? _TransactionID = null;

        public ushort? TransactionID
        {
            get { return _TransactionID; }
            set { _TransactionID = value; }
        }

        protected ushort? _HeaderChecksum = null;
        public bool WantHeaderCRC = false;

        public ushort? HeaderChecksum
        {
            get { return _HeaderChecksum; }
            set { _HeaderChecksum = value; }
        }

        protected ushort? _DataChecksum = null;
        public bool WantDataCRC = false;

        public ushort? DataChecksum
        {
            get { return _DataChecksum; }
            set { _DataChecksum = value; }
        }

        byte[] _Data;
        public byte[] Data
        {
            get { return _Data; }
            set 
            { 
                // Setting Data also sets DataLength through a 16-bit cast, so in the default
                // unchecked context a 70000-byte array records 4464; setting null leaves
                // DataLength as it was.
                _Data = value;
                if (_Data != null)
                {
                    _DataLength = (uint)(ushort)_Data.Length;
                }
            }
        }

        protected eReturnStatus? _ReturnStatus = null;

        public eReturnStatus? ReturnStatus
        {
            get { return _ReturnStatus; }
            set { _ReturnStatus = value; }
        }

        protected ushort? _RecievedStatus = null;
        public ushort? RecievedStatus
        {
            get { return _RecievedStatus; }
            set { _RecievedStatus = value; }
        }

        public bool HasSecondHeader
        {
            get
            {
                // True when either checksum flag is set; both flags start false.
                return WantHeaderCRC | WantDataCRC;
            }
        }

        public void CheckID(int Endpoint, int Command)
        {
            // Uses a lifted comparison, so a packet whose endpoint or command is null never
            // matches and throws.
            if (_Endpoint != Endpoint || _Command != Command)
            {
                throw new ArgumentException("Incompatilbe GX Packet");
            }
        }

        public void CheckDataLengthAtleast(int length)
        {
            // Requires Data to be set, since its length is read directly.
            if (_Data.Length < length)
            {
                throw new ArgumentException("Not enough Data");
            }
        }

        /// <summary>
        /// Leaves every header value null and Data unset; subclass constructors then fill in what
        /// they need.
        /// </summary>
        public GXPacket()
        {            
        }

        public GXPacket(byte[] data)
        {
        }

        /// <summary>
        /// The base version leaves Data untouched; subclasses override it to rebuild Data from
        /// their own fields.
        /// </summary>
        public virtual void PrepareData()
        {

        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();

            // Values print as lowercase hex, the status enum as its hex number, and unset values
            // as empty text.
            sb.Append(String.Format("_Command :{0:x}\n", _Command));
            sb.Append(String.Format("_DataChecksum :{0:x}\n", _DataChecksum));
            sb.Append(String.Format("_DataLength :{0:x}\n", _DataLength));
            sb.Append(String.Format("_DestinationAddress :{0:x}\n", _DestinationAddress));
            sb.Append(String.Format("_Endpoint :{0:x}\n", _Endpoint));
            sb.Append(String.Format("_HeaderChecksum :{0:x}\n", _HeaderChecksum));
            sb.Append(String.Format("_ReturnStatus :{0:x}\n", _ReturnStatus));
            sb.Append(String.Format("_SourceAddress      :{0:x}\n", _SourceAddress));
            sb.Append(String.Format("_Destinationaddress :{0:x}\n", _DestinationAddress));
            sb.Append(String.Format("_TransactionID :{0:x}\n", _TransactionID));
            sb.Append(String.Format("_Version :{0:x}\n", _Version));
            sb.Append("Data : ");
            if (_Data != null)
            {
                // Each byte prints as two hex digits with no separator, so bytes 0x0A and 0xFF
                // give "0aff".
                for (int i = 0; i < _Data.Length; i++)
                {
                    sb.Append(string.Format("{0:x2}", Data[i]));
                }
            }
            sb.Append("\n");
            return sb.ToString();
        }

        public void Copy(GXPacket target)
        {
            // Writes the fields directly, so DataLength is taken as stored rather than recomputed.
            // The payload array is shared by reference, not cloned, and the CRC flags and
            // RecievedStatus keep the target's own values.
            target._Command = _Command;
            target._DataChecksum = _DataChecksum;
            target._DataLength = _DataLength;
            target._Data = _Data;
            target._DestinationAddress = _DestinationAddress;
            target._Endpoint = _Endpoint;
            target._HeaderChecksum = _HeaderChecksum;
            target._ReturnStatus = _ReturnStatus;
            target._SourceAddress = _SourceAddress;
            target._TransactionID = _TransactionID;
            target._Version = _Version;
        }

    }
}
