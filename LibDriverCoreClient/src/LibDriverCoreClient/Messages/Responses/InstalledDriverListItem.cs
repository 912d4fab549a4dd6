/*
 * Decodes one installed-driver record from a byte array at a given offset into read-only
 * properties: ID, state, flags and two length-prefixed descriptions.
 */
using System;
using DriverCore;

namespace LibDriverCoreClient.Messages.Responses
{
    public class InstalledDriverListItem
    {
        private int _DriverID;
        private DriverState _State;
        private int _Flags;
        private string _LongDescription;
        private string _ShortDescription;

        public int DriverID
        {
            get
            {
                return _DriverID;
            }
        }

        public DriverState DriverState
        {
            get
            {
                return _State;
            }
        }

        public int Flags
        {
            get { return _Flags; }
        }

        public string LongDescription
        {
            get
            {
                return _LongDescription;
            }
        }
        public string ShortDescription
        {
            get
            {
                return _ShortDescription;
            }
        }

        /// <summary>
        /// Fixed fields come first: ID at offset, state byte at +2, flags from +3 and the
        /// long-description length at +7. The short description follows the long one, so with a
        /// six-byte long description its length is read at +15 and its text at +17.
        /// </summary>
        internal InstalledDriverListItem(byte[] array,int offset)
        {
            _DriverID = Tools.ArrayToInt16(array, offset);
            _State = (DriverState)array[offset+2];
            _Flags = Tools.ArrayToInt32(array, offset + 3);
            int LongDescLen = Tools.ArrayToInt16(array, offset + 7);
            _LongDescription = Tools.ArrayToString(array, offset + 9, LongDescLen);
            int ShortDescLen = Tools.ArrayToInt16(array, offset + 9 + LongDescLen);
            _ShortDescription = Tools.ArrayToString(array, offset + 11+ LongDescLen, ShortDescLen);
        }

    }
}
