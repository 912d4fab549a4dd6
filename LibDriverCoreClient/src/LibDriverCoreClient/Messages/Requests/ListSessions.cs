/*
 * Builds the Session-endpoint ListSessions request whose 2-byte payload is a device id;
 * DriverCoreClient.ListSessions casts its Int32 argument to UInt16 before passing it here.
 */
using System;
using LibGX2;
using DriverCore;

namespace LibDriverCoreClient.Messages.Requests
{
    class ListSessions : GXPacket
    {
        UInt16 _deviceID;

        public UInt16 DeviceID
        {
            get
            {
                return _deviceID;
            }
            set
            {
                _deviceID = value;
            }
        }
        public ListSessions()
        {
            _deviceID = 0xFFFF;
        }

        public ListSessions(UInt16 deviceID)
        {
            _deviceID = deviceID;
        }

        /// <summary>
        /// The payload is the device id; 0xFFFF lists the sessions of all devices.
        /// </summary>
        public override void PrepareData()
        {
            Byte[] payload = new Byte[2];
            // The id goes out big-endian, high byte first: device 0x0203 gives 02 03.
            payload[0] = (Byte)(_deviceID >> 8);
            payload[1] = (Byte)(_deviceID & 0xFF);
            EndPoint = MessageIDs.EndPoints.Session;
            Command = MessageIDs.Session.Requests.ListSessions;
            Data = payload;
        }
    }
}
