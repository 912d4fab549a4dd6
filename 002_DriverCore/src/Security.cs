using LibGX2;

namespace DriverCore
{
    class Security
    {
        public Security()
        {
        }

        public static void Initalize()
        {
            // For now we accept any login as long as its a login command
            ServerProtocolHandler.AddHandler(MessageIDs.EndPoints.Security, MessageIDs.Security.Requests.Login, new ProtocolHandlerDelegate(HandleLoginMessage));
            
        }

        static void HandleLoginMessage(GXPacket input, GXProtocol handler)
        {
            GXPacket loginOkay = new GXPacket();
            loginOkay.TransactionID = input.TransactionID;
            loginOkay.EndPoint = MessageIDs.EndPoints.Security;
            loginOkay.Command = MessageIDs.Security.Responses.LoginOK;
            handler.WritePacket(loginOkay);
        }
    }
}
