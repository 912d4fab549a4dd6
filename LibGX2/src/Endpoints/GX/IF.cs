/*
 * Represents a GX IF query naming the endpoint whose details are requested, either built for
 * sending or parsed from a received packet; the endpoint travels as a UInt16 at the start of the
 * payload.
 */
using System;

namespace LibGX2.Endpoints.GX
{
    public class IF : GXPacket
    {
        private UInt16 _QueryEndpoint;

        public UInt16 QueryEndpoint
        {
            get { return _QueryEndpoint; }
            set { _QueryEndpoint = value; }
        }

        public IF(GXPacket packet)
        {
            packet.CheckID((ushort)eEndpoints.GX, (ushort)eGXCommands.IF);
            // These checks run before copying, so a wrong ID or a payload under two bytes throws;
            // any bytes past the first two are ignored.
            packet.CheckDataLengthAtleast(2);

            packet.Copy(this);

            _QueryEndpoint = BitTools.ArrayToUInt16(packet.Data, 0);
        } 

        public IF(UInt16 QueryEndpoint) : this(QueryEndpoint, null) {  }

        public IF(UInt16 QueryEndpoint, UInt16? transactionID)
        {
            EndPoint = (ushort)eEndpoints.GX;
            Command = (ushort)eGXCommands.IF;

            TransactionID = transactionID;

            _QueryEndpoint = QueryEndpoint;
        }

        /// <summary>
        /// Sets data to the correct UInt16 array that contains the endpoint of the query.
        /// </summary>
        public override void PrepareData()
        {
            this.Data = BitTools.UInt16ToArray(_QueryEndpoint);
        }
    }
}
