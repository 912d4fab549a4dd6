using LibGX2;
using DriverCore;

namespace LibDriverCoreClient.Messages.Responses.Configuration
{
    public class AddDriverResponse
    {

        int _DriverID;
        AddDriverResponseType _ResponseType;

        public int DriverID
        {
            get { return _DriverID; }
        }
        public AddDriverResponseType ResponseType
        {
            get { return _ResponseType; }

        }
        /// <summary>
        /// Reads the response type from bytes 0-1 and the driver id from bytes 2-3, as the server
        /// writes them; the data must hold at least 4 bytes.
        /// </summary>
        internal AddDriverResponse(GXPacket message)
        {
            _ResponseType = (AddDriverResponseType)Tools.ArrayToInt16(message.Data, 0);
            _DriverID = Tools.ArrayToInt16(message.Data, 2);
        }

    }

}
