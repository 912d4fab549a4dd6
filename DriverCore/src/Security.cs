/*
 * Answers login requests on the security endpoint by comparing the password in the packet with the
 * application's Password setting. It replies LoginOK on an exact match and
 * UnableToValidateCredentials otherwise.
 */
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
            // A login is accepted when it gives the password of the settings
            ServerProtocolHandler.AddHandler(MessageIDs.EndPoints.Security, MessageIDs.Security.Requests.Login, new ProtocolHandlerDelegate(HandleLoginMessage));
            
        }

        static void HandleLoginMessage(GXPacket input, GXProtocol handler)
        {
            GXPacket loginOkay = new GXPacket();
            loginOkay.TransactionID = input.TransactionID;
            loginOkay.EndPoint = MessageIDs.EndPoints.Security;
            // Ordinal string equality; the reply carries only the command, with no data.
            if (Messages.LoginMessage.GetPassword(input) == Properties.Settings.Default.Password)
                loginOkay.Command = MessageIDs.Security.Responses.LoginOK;
            else
                loginOkay.Command = MessageIDs.Security.Responses.UnableToValidateCredentials;
            handler.WritePacket(loginOkay);
        }
    }
}
