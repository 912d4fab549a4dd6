/*
 * Parses driver listings from reply data. DriverListItem reads one record starting at a given
 * offset: a two-byte id, a multi-instance flag byte, then a long and a short description, each
 * preceded by a two-byte length. InstalledDriverList reads an item count from the first data byte
 * and, after it, a table of four-byte offsets, one per item. It builds an item at each offset and
 * keeps them in table order for enumeration and indexing.
 */
using System;
using System.Collections.Generic;
using LibGX2;
using DriverCore;

namespace LibDriverCoreClient.Messages.Responses
{
    public class DriverListItem
    {
        int _DriverID;
        bool _MultiInstance;
        string _LongDescription;
        string _ShortDescription;

        internal DriverListItem(Byte[] array, int offset)
        {
            // A record at offset 10 has its id in bytes 10 to 11, the flag in byte 12, the
            // long-description length in bytes 13 to 14 and the long text from byte 15.
            _DriverID = Tools.ArrayToInt16(array, offset); offset += 2;
            // Any non-zero byte counts as multi-instance.
            _MultiInstance = (array[offset] == 0) ? false : true; offset += 1;
            int descLength = Tools.ArrayToInt16(array, offset); offset += 2;
            _LongDescription = Tools.ArrayToString(array, offset, descLength);
            // Skips past the long text so the short description's two-byte length is read next.
            offset += descLength;
            descLength = Tools.ArrayToInt16(array, offset); offset += 2;
            _ShortDescription = Tools.ArrayToString(array, offset, descLength);
        }
        public int DriverID
        {
            get { return _DriverID; }
        }

        public bool MultiInstance
        {
            get { return _MultiInstance; }
        }
        public string ShortDescription
        {
            get { return _ShortDescription; }
        }

        public string LongDesscription
        {
            get { return _LongDescription; }
        }

        /// <summary>
        /// The short description serves as the item's display text.
        /// </summary>
        public override string ToString()
        {
            return _ShortDescription;
        }
    }
    public class InstalledDriverList : System.Collections.IEnumerable
    {
        List<InstalledDriverListItem> _list = new List<InstalledDriverListItem>();


        internal InstalledDriverList(GXPacket message)
        {
            // The count is a single byte, so a listing holds at most 255 items.
            int count = message.Data[0];
            for (int i = 0; i < count; i++)
            {
                // Entry i of the offset table sits at byte 1 + 4i, e.g. item 2 at bytes 9 to 12.
                // Each entry gives an absolute position in Data where that item starts.
                int offset = Tools.ArrayToInt32(message.Data, 1 + i * 4);
                InstalledDriverListItem item = new InstalledDriverListItem(message.Data, offset);
                _list.Add(item);
            }

        }

        /// <summary>
        /// Yields items in the order they were parsed.
        /// </summary>
        public System.Collections.IEnumerator  GetEnumerator()
        {
                foreach (InstalledDriverListItem r in _list)
                yield return r;

        }
        public InstalledDriverListItem this[int idx]
        {
            get
            {
                return _list[idx];
            }
        }
        /// <summary>
        /// A method rather than a property, so callers write Count().
        /// </summary>
        public int Count()
        {
            return _list.Count;
        }
    }
}
