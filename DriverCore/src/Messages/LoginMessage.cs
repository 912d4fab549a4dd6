/*
 * Builds a login request to the security endpoint whose payload is the password encoded as UTF-8;
 * GetPassword decodes the payload of any received packet back into a string.
 */
using System.Text;

using LibGX2;

namespace DriverCore.Messages
{
    public class LoginMessage : LibGX2.GXPacket
    {
        public static string GetPassword(GXPacket message)
        {
            // An empty payload reaches here as no data at all.
            return message.Data == null ? "" : Encoding.UTF8.GetString(message.Data);
        }

        public LoginMessage(string password)
        {
            this.EndPoint = MessageIDs.EndPoints.Security;
            this.Command = MessageIDs.Security.Requests.Login;
            this.Data = Encoding.UTF8.GetBytes(password);
        }
    }
}
