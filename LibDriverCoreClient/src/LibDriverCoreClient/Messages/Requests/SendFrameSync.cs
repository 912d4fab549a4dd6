/*
 * A frame packet identical to SendFrame except that its constructor switches the command to
 * SendFrameSync.
 */
using LibGX2;
using DriverCore;

namespace LibDriverCoreClient.Messages.Requests
{
    class SendFrameSync : SendFrame 
    {
        public SendFrameSync()
         {
            _Endpoint = MessageIDs.EndPoints.Frame;
            _Command = MessageIDs.Frame.Requests.SendFrameSync;
         }
    }
 }
