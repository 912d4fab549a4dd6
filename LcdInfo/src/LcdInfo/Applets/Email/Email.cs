/*
 * Reads the newest mail of a POP3 mailbox and keeps the header fields of each message.
 * EmailAccount.Update opens a Pop3 session with Connect, which sends USER and PASS. It then takes
 * the message list from List and passes each chosen body from Retrieve to the EmailMessage
 * constructor, which picks out From, To, Date and Subject. Pop3 keeps one stream that every
 * command shares, so Connect must run before any other call.
 */
namespace LcdInfo.Applets.Email
{
using System;
using System.Collections.Generic;
using System.Text;
using log4net;

/*
  -- Establishing a TCP connection with port 110 of the mail host you want
     to log into

  -- receiving a greeting message from the server that starts with +OK

  -- Authorizing yourself with the server using USER and PASS.

  -- Doing whatever it is you want, probably using the LIST, RETR and DELE
     commands

  -- Exiting with the QUIT command. 
*/
	class EmailAccount
	{
		Pop3 _EmailService;
		List<EmailMessage> _Messages;

		private string _Server;
		private string _Login;
		private string _Password;
		private bool _SPop;

		public string Server { get { return _Server; } }
		public string Login { get { return _Login; } }
		public string Password { get { return _Password; } }
		public bool SPop { get { return _SPop; } }

		public void Update()
		{
			_EmailService = new Pop3();
			_EmailService.Connect(Server, Login, Password, SPop);
			System.Collections.Generic.List<Pop3Message> ml = _EmailService.List();
			// Visits at most the ten highest list positions: with 25 entries i runs 0 to 9 and
			// msgcount 15 to 24, while with 3 entries i runs 7 to 9 and msgcount 0 to 2.
			for (int i = Math.Max(0, 10 - ml.Count); i < 10; i++)
			{
				int msgcount = ml.Count - 10 + i;
				// Only messages under 102400 bytes, as reported by LIST, are downloaded and
				// parsed.
				if (ml[msgcount].bytes < 1024 * 100)
				{
					EmailMessage m = new EmailMessage(_EmailService.Retrieve(ml[msgcount]).message);
					_Messages.Add(m);
				}
			}
		}

		public EmailAccount(string server, string login, string password, bool spop)
		{
			_Server = server;
			_Login = login;
			_Password = password;
			_SPop = spop;
			_Messages = new List<EmailMessage>();
		}
	}

	class EmailMessage
	{
		private string _From;
		private string _To;
		private string _Date;
		private string _Subject;

		private static EmailMessage _Empty = new EmailMessage("N/A", "N/A", "N/A", "N/A");
		public static EmailMessage Empty { get { return _Empty; } }

		private EmailMessage(string from, string to, string date, string subject)
		{
			_From = from;
			_To = to;
			_Date = date;
			_Subject = subject;
		}
		private static readonly ILog log = LogManager.GetLogger(typeof(EmailMessage));
		public EmailMessage(string Message)
		{
			log.Info(Message);
			string[] Lines = Message.Split("\n".ToCharArray());
			for (int i = 0; i < Lines.Length; i++)
			{
				// A line holding only '\r' is the blank line that ends the header block, so body
				// lines are never read as headers.
				if (Lines[i] == "\r")
				{
					return;
				}
				// Splits at the first colon, and each line keeps the '\r' of its CRLF. For
				// example, "Subject: Hi\r" gives key "Subject" and value " Hi\r". Keys match
				// case-sensitively, and fields without a matching line stay null.
				int idx = Lines[i].IndexOf(':');
				if (idx > -1)
				{
					string key = Lines[i].Substring(0, idx);
					string value = Lines[i].Substring(idx + 1);
					switch (key)
					{
						case "From":
							_From = value;
							break;
						case "To":
							_To = value;
							break;
						case "Subject":
							_Subject = value;
							break;
						case "Date":
							_Date = value;
							break;
					}
				}
			}
		}
		public string From { get { return _From; } }
		public string To { get { return _To; } }
		public string Date { get { return _Date; } }
		public string Subject { get { return _Subject; } }
	}

	public class Pop3Exception : System.ApplicationException
	{
		public Pop3Exception(System.String str)
			:
			base(str)
		{
		}
	}

	public class Pop3Message
	{
        public Pop3Message()
	{
	}
		public long number;
		public long bytes;
		public bool retrieved;
		public String message;
	}

	class Pop3
	{

		System.Net.Sockets.TcpClient client;
		System.IO.Stream stream;

		/// <summary>
		/// Returns a new Pop3Message with the number and size of rhs. Its message holds every line
		/// after the +OK reply up to the ".\r\n" terminator, with each line's CRLF included.
		/// </summary>
		public Pop3Message Retrieve(Pop3Message rhs)
		{
			System.String cmd;
			System.String str;
			Pop3Message rv = new Pop3Message();
			rv.bytes = rhs.bytes;
			rv.number = rhs.number;
			cmd = "RETR " + rhs.number + "\r\n";
			Write(cmd);
			str = Response();
			if (str.Substring(0, 3) != "+OK")
				throw new Pop3Exception(str);

			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			rv.retrieved = true;
			while (true)
			{
				str = Response();
				// A closed connection gives no more lines.
				if (str.Length == 0)
					throw new Pop3Exception("Connection closed during RETR");
				if (str == ".\r\n")
				{
					rv.message = sb.ToString();
					sb.Length = 0;
					break;
				}
				System.Console.Write(".");
				sb.Append(str);
			}
			return rv;

		}
		private void Write(System.String message)
		{

			System.Text.ASCIIEncoding asen = new System.Text.ASCIIEncoding();

			byte[] ba = new byte[1024];
			ba = asen.GetBytes(message);

			stream.Write(ba, 0, ba.Length);


		}
		/// <summary>
		/// Reads one byte at a time so nothing past the '\n' is taken from the stream, and the next
		/// call starts on the next line. It stops at '\n', at 1024 bytes (a longer line comes back
		/// in pieces) or when Read returns no byte, and it returns an empty string if no byte
		/// arrived.
		/// </summary>
		private System.String Response()
		{
			System.Text.ASCIIEncoding asen = new System.Text.ASCIIEncoding();

			byte[] rba = new byte[1024];
			int endpos = 0;
			byte[] readbyte;

			do
			{
				readbyte = new byte[1];

				int readcnt = stream.Read(readbyte, 0, 1);
				if (readcnt != 1) break;
				rba[endpos] = readbyte[0];
				endpos++;
			} while (readbyte[0] != (byte)'\n' && endpos < rba.Length);

			System.String ResponseString = asen.GetString(rba, 0, endpos);
			return ResponseString;
		}


		public void Connect(System.String server, System.String username, System.String password, bool spop)
		{
			client = new System.Net.Sockets.TcpClient();
			int portnum;
			if (spop)
				portnum = 995;
			else
				portnum = 110;
			client.Connect(server, portnum);
			System.Net.Sockets.NetworkStream netstream = client.GetStream();
			if (spop)
			{
				System.Net.Security.SslStream sslstream = new System.Net.Security.SslStream(netstream);
				// The server name given here is the one the certificate is checked against.
				sslstream.AuthenticateAsClient(server);
				stream = sslstream;
			}
			else
			{
				stream = netstream;
			}

			System.String str;
			System.String cmdstr;

			str = Response();

			// Each reply check compares only the first three characters. A reply shorter than
			// three, such as the empty string from a closed stream, makes Substring throw
			// ArgumentOutOfRangeException rather than Pop3Exception.
			if (str.Substring(0, 3) != "+OK")
				throw new Pop3Exception(str);

			cmdstr = "USER " + username + "\r\n";
			Write(cmdstr);
			str = Response();
			if (str.Substring(0, 3) != "+OK")
				throw new Pop3Exception(str);

			cmdstr = "PASS " + password + "\r\n";
			Write(cmdstr);
			str = Response();
			if (str.Substring(0, 3) != "+OK")
				throw new Pop3Exception(str);

		}

		public void Disconnect()
		{
			System.String cmdstr;

			cmdstr = "QUIT\r\n";
			Write(cmdstr);

			System.String str = Response();
			if (str.Substring(0, 3) != "+OK")
				throw new Pop3Exception(str);

		}


		/// <summary>
		/// Each listing line reads "number size\r\n". For example, "3 2048\r\n" splits into "3" and
		/// "2048\r\n", and Convert.ToInt32 accepts the trailing CRLF as whitespace, giving number 3
		/// and bytes 2048.
		/// </summary>
		public System.Collections.Generic.List<Pop3Message> List()
		{

			System.String cmdstr;
			System.String str;
			System.Collections.Generic.List<Pop3Message> rv = new System.Collections.Generic.List<Pop3Message>();
			cmdstr = "LIST\r\n";
			Write(cmdstr);
			str = Response();
			if (str.Substring(0, 3) != "+OK")
				throw new Pop3Exception(str);

			while (true)
			{
				str = Response();
				if (str == ".\r\n")
				{
					return (rv);
				}
				Pop3Message m = new Pop3Message();
				System.String[] cols = str.Split(new char[] { ' ' });
				m.number = System.Convert.ToInt32(cols[0]);
				m.bytes = System.Convert.ToInt32(cols[1]);
				m.retrieved = false;
				rv.Add(m);
			}
		}
	}

}
