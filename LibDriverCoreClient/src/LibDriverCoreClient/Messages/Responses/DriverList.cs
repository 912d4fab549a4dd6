/*
 * Builds an indexable, enumerable list of DriverListItem objects from a driver list packet: a
 * one-byte count, a table of four-byte offsets starting at index 1, and records that each
 * DriverListItem decodes from the shared data array at its offset.
 */
using System.Collections.Generic;
using DriverCore;

namespace LibDriverCoreClient.Messages.Responses
{
    public class DriverList:System.Collections.IEnumerable
    {
        private List<DriverListItem> _list = new List<DriverListItem>();       

        public System.Collections.IEnumerator GetEnumerator()
        {
            for (int i = 0; i < _list.Count; i++)
                yield return _list[i];
        }

        public int Count()
        {
            return _list.Count;
        }

        public DriverListItem this[int idx]
        {
            get
            {
                return _list[idx];
            }
        }
            
        
        internal DriverList(LibGX2.GXPacket message)
        {
        
            int DriverCount = message.Data[0];
            int Offset;

            for (int i = 0; i < DriverCount; i++)
            {
                // Entry i sits at 1 + i*4, so the third driver's offset is read at index 9; the
                // value is an absolute index into Data.
                Offset = Tools.ArrayToInt32(message.Data, 1+i*4);

                DriverListItem newDriver = new DriverListItem(message.Data, Offset);

                _list.Add(newDriver);
            }
            
        }

        

    }
}
