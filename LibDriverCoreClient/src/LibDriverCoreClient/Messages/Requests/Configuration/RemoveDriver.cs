/*
 * Builds a configuration-endpoint RemoveDriver packet with a 16-bit id in a two-byte payload.
 * DriverCoreClient reads the reply's first two bytes, where 1 means removed.
 */
using System;
using LibGX2;

namespace LibDriverCoreClient.Messages.Requests.Configuration
{
    class RemoveDriver : GXPacket
    {
        UInt16 _DriverID;

        public UInt16 DriverID
        {
            get { return _DriverID; }
            set { _DriverID = value; }
        }

        public RemoveDriver()
        {
            _DriverID = 0xFFFF;
        }
        public RemoveDriver(UInt16 driverID)
        {
            _DriverID = driverID;
        }
        /// <summary>
        /// Header and payload come from the current DriverID whenever this runs.
        /// </summary>
        public override void PrepareData()
        {
            Byte[] payload = new Byte[2];
            DriverCore.Tools.Int16toArray(_DriverID, payload, 0);

            this.EndPoint = DriverCore.MessageIDs.EndPoints.Configuration;
            this.Command = DriverCore.MessageIDs.Configuration.Requests.RemoveDriver;
            this.Data = payload;
        }
    }
}
