/*
 * Builds a configuration-endpoint AddDriver packet carrying a 16-bit id as a two-byte payload;
 * DriverCoreClient.AddDriver passes a configuration id into it.
 */
using System;
using LibGX2;

namespace LibDriverCoreClient.Messages.Requests.Configuration
{
    class AddDriver : GXPacket
    {
        UInt16 _DriverID;

        public UInt16 DriverID
        {
            get { return _DriverID; }
            set { _DriverID = value; }
        }

        public AddDriver()
        {
            _DriverID = 0xFFFF;
        }
        public AddDriver(UInt16 driverID)
        {
            _DriverID = driverID;
        }
        /// <summary>
        /// Rebuilds header and payload from the current DriverID on each call.
        /// </summary>
        public override void PrepareData()
        {
            Byte[] payload = new Byte[2];
            DriverCore.Tools.Int16toArray(_DriverID, payload, 0);

            this.EndPoint = DriverCore.MessageIDs.EndPoints.Configuration;
            this.Command = DriverCore.MessageIDs.Configuration.Requests.AddDriver;
            this.Data = payload;
        }
    }
}
