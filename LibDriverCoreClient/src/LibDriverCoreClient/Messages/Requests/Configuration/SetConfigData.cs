/*
 * Builds the Configuration-endpoint DriverSetSettings request that
 * DriverCoreClient.DriverSetSettings sends and waits on, carrying a driver id and a settings
 * string. The id and the settings are held in fields set by a constructor or the properties. They
 * are serialised only when PrepareData runs, which also fills EndPoint, Command, Data and
 * DataLength.
 */
using System;
using System.Collections.Generic;
using System.Text;
using LibGX2;

namespace LibDriverCoreClient.Messages.Requests.Configuration
{
        class SetConfigData : GXPacket
        {
            private UInt16 _DriverID;
            private string _Settings;

            public UInt16 DriverID
            {
                get { return _DriverID; }
                set { _DriverID = value; }

            }
           public string Settings
            {
                get { return _Settings; }
                set { _Settings = value; }
            }

            public SetConfigData()
            {
                // The parameterless form sets the id to 0xFFFF but leaves the settings null, so
                // Settings must be assigned before PrepareData, where encoding a null string
                // throws.
                _DriverID = 0xFFFF;
            }
            public SetConfigData(UInt16 driverID)
            {
                _DriverID = driverID;
                _Settings = String.Empty;
            }
            public SetConfigData(UInt16 driverID, string settings)
            {
                _DriverID = driverID;
                _Settings = settings;
            }
            /// <summary>
            /// Layout: driver id (2 bytes), UTF-8 settings length (2 bytes), then the settings at
            /// offset 4. For example "ab" gives a 6-byte payload.
            /// </summary>
            public override void PrepareData()
            {
                Byte[] settings = System.Text.Encoding.UTF8.GetBytes(_Settings);
                Byte[] payload = new Byte[4 + settings.Length];
                DriverCore.Tools.Int16toArray(_DriverID, payload, 0);
                // The length field counts UTF-8 bytes, not characters: "é" encodes to 2 bytes,
                // giving a 6-byte payload.
                DriverCore.Tools.Int16toArray(settings.Length, payload, 2);
                settings.CopyTo(payload, 4);
                this.EndPoint = DriverCore.MessageIDs.EndPoints.Configuration;
                this.Command = DriverCore.MessageIDs.Configuration.Requests.DriverSetSettings;
                this.Data = payload;
                this.DataLength = (UInt32)payload.Length;
            }
        }
}
