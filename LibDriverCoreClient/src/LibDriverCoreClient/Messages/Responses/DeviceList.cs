/*
 * Turns a device list response packet into an indexable, enumerable collection of DeviceListItem
 * objects. The internal constructor checks the packet's endpoint and command, reads a one-byte
 * device count and a table of four-byte record offsets, then decodes the variable-length record at
 * each offset into an item. Items keep the table's order and are exposed read-only.
 */
using System;
using System.Collections.Generic;
using System.Text;
using DriverCore;
using LibDriverCoreClient.Enums;

namespace LibDriverCoreClient.Messages.Responses
{
    public class DeviceList : System.Collections.IEnumerable
    {

        private List<DeviceListItem> _list = new List<DeviceListItem>();

        public int Count()
        {
            return _list.Count;
        }

        public System.Collections.IEnumerator GetEnumerator()
        {
            for (int i = 0; i < _list.Count; i++)
                yield return this[i];
        }

        public DeviceListItem this[int index]
        {
            get
            {
                return _list[index];
            }
        }
        
        /// <summary>
        /// Any other endpoint or command falls through to an ArgumentException with no message; a
        /// truncated packet makes an index or length run past Data and throws instead of yielding a
        /// partial list.
        /// </summary>
        internal DeviceList(LibGX2.GXPacket message)
        {
            if (message.EndPoint == DriverCore.MessageIDs.EndPoints.Session && message.Command == DriverCore.MessageIDs.Session.Responses.DeviceList)
            {
                int DeviceCount;
                int recordOffset;

                int DeviceID;
                int DeviceBaseOffset;
                int descLength;
                string description;
                DeviceType deviceType;

                int width;
                int height;

                eBacklightType backlightType;
                byte backlightSteps; // max backlight

                eContrastType contrastType;
                byte contrastSteps; // max contrast

                int keyLength;
                string displayKey;

                DeviceListItem newEntry;


                _list = new List<DeviceListItem>();

                // The count is a single byte, so one response holds at most 255 devices.
                DeviceCount = message.Data[0];

                for (int i = 0; i < DeviceCount; i++)
                {
                    // Offset entries follow the count byte, four bytes each, so device 2 reads its
                    // offset from bytes 9 to 12.
                    recordOffset = 1 + i * 4;

                    // Big-endian, first byte most significant; the result is an absolute index
                    // into Data, not relative to the table.
                    DeviceBaseOffset = message.Data[recordOffset] << 24 | message.Data[recordOffset + 1] << 16 | message.Data[recordOffset + 2] << 8 | message.Data[recordOffset + 3];

                    DeviceID = message.Data[DeviceBaseOffset] << 8 | message.Data[DeviceBaseOffset + 1];
                    descLength = message.Data[DeviceBaseOffset + 2] << 8 | message.Data[DeviceBaseOffset + 3];
                    description = System.Text.Encoding.UTF8.GetString(message.Data, DeviceBaseOffset + 4, descLength);

                    // Enum casts do not check the value, so an unlisted type byte is kept as a
                    // plain number.
                    deviceType = (DeviceType)message.Data[DeviceBaseOffset + 4 + descLength];

                    // With a five-byte description the type byte is at base+9, width at base+10
                    // and 11, height at base+12 and 13, and bpp at base+14.
                    width = message.Data[DeviceBaseOffset + 4 + descLength + 1] << 8 | message.Data[DeviceBaseOffset + 4 + descLength + 2];
                    height = message.Data[DeviceBaseOffset + 4 + descLength + 3] << 8 | message.Data[DeviceBaseOffset + 4 + descLength + 4];

                    byte bpp = message.Data[DeviceBaseOffset + 4 + descLength + 5];

                    // These offsets are written without the +4 used above: descLength + 10 equals
                    // 4 + descLength + 6, the byte after bpp.
                    keyLength = Tools.ArrayToInt16(message.Data, DeviceBaseOffset + descLength + 10);
                    // In that same example the key length is read at base+15 and the key text
                    // starts at base+17.
                    displayKey = Tools.ArrayToString(message.Data, DeviceBaseOffset + descLength + 12, keyLength);

                    // Backlight and contrast each take a type byte followed by a steps byte,
                    // placed after the display key.
                    backlightType = (eBacklightType)message.Data[DeviceBaseOffset + descLength + 12 + keyLength];
                    backlightSteps = message.Data[DeviceBaseOffset + descLength + 13 + keyLength];

                    // Continuing with a three-byte key, backlight type and steps sit at base+20
                    // and base+21, contrast type and steps at base+22 and base+23.
                    contrastType = (eContrastType)message.Data[DeviceBaseOffset + descLength + 14 + keyLength];
                    contrastSteps = message.Data[DeviceBaseOffset + descLength + 15 + keyLength];



                    newEntry = new DeviceListItem(DeviceID, description, width, height, deviceType, bpp, backlightType, backlightSteps, contrastType, contrastSteps,displayKey);

                    _list.Add(newEntry);
                }



                return;
            }

            throw new System.ArgumentException();

        }
        /// <summary>
        /// Produces a header line with the count, then one item per line.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("[DeviceList]\nDevice count :{0}\n", _list.Count);
            foreach (DeviceListItem tempItem in _list)
            {
                sb.Append(tempItem.ToString());
                sb.Append("\n");
            }
            return sb.ToString();
        }
    }
}
