using System.Text;
using LibGX2;

namespace DriverCore.Messages
{
	/// <summary>
	/// Login message
	/// </summary>
	public class LoginMessage : GXPacket
	{
		/// <summary>
		/// Gets the password.
		/// </summary>
		/// <param name="message">The message.</param>
		static public string GetPassword(GXPacket message)
		{
			// The whole payload is read back as UTF-8 text, so the password carries no length
			// prefix or terminator and must fill the packet data alone.
			return Encoding.UTF8.GetString(message.Data);
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="LoginMessage"/> class.
		/// </summary>
		/// <param name="password">The password.</param>
		public LoginMessage(string password)
		{
			base.EndPoint = MessageIDs.EndPoints.Security;
			base.Command = MessageIDs.Security.Requests.Login;
			// An empty password gives an empty data array, not null.
			base.Data = UTF8Encoding.UTF8.GetBytes(password);
		}
	}
}
