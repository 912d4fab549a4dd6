using System.Collections.Generic;

namespace DriverCore
{
	/// <summary>
	/// A set of constants for the different kinds of messages we will be 
	/// communicating with the drivercore server.
	/// <para>The messages are divided according to their endpoints</para>
	/// <para>Security</para>
	/// <para>Configuration</para>
	/// <para>Session</para>
	/// <para>Frame</para>
	/// </summary>
	public class MessageIDs
	{
		/// <summary>
		/// Constructor
		/// </summary>
		public MessageIDs()
		{

		}

		/// <summary>
		/// The available endpoints in the Drivercore
		/// </summary>
		public class EndPoints
		{
			/// <summary>
			/// Constructor
			/// </summary>
			public EndPoints()
			{
			}
			/// <summary>
			/// The security endpoint
			/// </summary>
			public static ushort Security = 0xDC00;
			/// <summary>
			/// The Configuration endpoint
			/// </summary>
			public static ushort Configuration = 0xDC01;
			/// <summary>
			/// The Session endpoint
			/// </summary>
			public static ushort Session = 0xDC02;
			/// <summary>
			/// The Frame endpoint
			/// </summary>
			public static ushort Frame = 0xDC03;
		}

		/// <summary>
		/// Frame Endpoint messages
		/// </summary>
		public class Frame
		{
			/// <summary>
			/// Constructor
			/// </summary>
			public Frame()
			{
			}
			/// <summary>
			/// Frame Requests
			/// </summary>
			public class Requests
			{
				/// <summary>
				/// Constructor
				/// </summary>
				public Requests()
				{
				}
				/// <summary>
				/// Send a frame update
				/// </summary>
				public static ushort SendFrame = 0x0000;
				/// <summary>
				/// Set the LCD Backlight
				/// </summary>
				public static ushort SetBacklight = 0x0001;
				/// <summary>
				/// Set the LCD contrast
				/// </summary>
				public static ushort SetContrast = 0x0002;
                /// <summary>
                /// Sync and async sends share this endpoint but use different command codes.
                /// </summary>
                public static ushort SendFrameSync = 0x0003;
			}

			/// <summary>
			/// Responses from the server
			/// </summary>
			public class Responses
			{
                /// <summary>
                /// Constructor
                /// </summary>
				public Responses()
				{
				}
				/// <summary>
				/// Invalid session id
				/// </summary>
                public static ushort InvalidSessionID = 0x8001;
				/// <summary>
				/// Frame displayed successfully
				/// </summary>
                public static ushort FrameDisplayed = 0x8000;

				/// <summary>
				/// The frame data is of the wrong format for the selected display
				/// </summary>
                public static ushort FrameRejected = 0x8002;
			}

		}

		/// <summary>
		/// Configuration endpoint messages
		/// </summary>
		public class Configuration
		{
            /// <summary>
            /// Constructor
            /// </summary>
			public Configuration()
			{
			}
			/// <summary>
			/// Requests
			/// </summary>
			public class Requests
			{
				/// <summary>
				/// Constructor
				/// </summary>
				public Requests()
				{
				}
				/// <summary>
				/// Request a list of available drivers
				/// </summary>
				public static ushort EnumerateAvailableDrivers = 0x0000;
				/// <summary>
				/// Request a list of installed drivers
				/// </summary>
				public static ushort EnumerateInstalledDrivers = 0x0001;
				/// <summary>
				/// Request to add a new driver
				/// </summary>
				public static ushort AddDriver = 0x0002;
				/// <summary>
				/// Request to remove an installed driver
				/// </summary>
				public static ushort RemoveDriver = 0x0003;

				/// <summary>
				/// Request a list of settings for a given driver
				/// </summary>
				public static ushort DriverGetConfigPanel = 0x0100;
				/// <summary>
				/// Request the driver to test a given set of settings before 
				/// they are applied
				/// </summary>
				public static ushort DriverTestSettings = 0x0101;
				/// <summary>
				/// Request the driver to apply a set of settings on the fly
				/// </summary>
				public static ushort DriverSetSettings = 0x0102;
			}
			
			/// <summary>
			/// Reponse from the server
			/// </summary>
			public class Responses
			{
				/// <summary>
				/// Constructor
				/// </summary>
				public Responses()
				{
				}
				/// <summary>
				/// List of available drivers
				/// </summary>
				public static ushort AvailableDriverList = 0x8000;
				/// <summary>
				/// List of installed drivers
				/// </summary>
				public static ushort InstaleldDriverList = 0x8001;
				/// <summary>
				/// Result of an add driver operation
				/// </summary>
				public static ushort AddDriverResponse = 0x8002;
				/// <summary>
				/// Result of a remove driver operation
				/// </summary>
				public static ushort RemoveDriverResponse = 0x8003;
				/// <summary>
				/// Config panel data
				/// </summary>
				public static ushort ConfigPanelData = 0x8100;
				/// <summary>
				/// Result of a set of tested or applied settings
				/// </summary>
				public static ushort ConfigPanelSettingsResult = 0x8101;

			}
		}

		/// <summary>
		/// Sessions
		/// </summary>
		public class Session
		{
            /// <summary>
            /// Constructor
            /// </summary>
			public Session()
			{
			}
			/// <summary>
			/// Requests
			/// </summary>
			public class Requests
			{
                /// <summary>
                /// Constructor
                /// </summary>
				public Requests()
				{
				}
                /// <summary>
                /// Request a list of displays
                /// </summary>
                public static ushort EnumerateDisplays = 0x0000;
                /// <summary>
                /// Request to create a session
                /// </summary>
                public static ushort CreateSession = 0x0001;
                /// <summary>
                /// Request to end a session
                /// </summary>
                public static ushort EndSession = 0x0002;
                /// <summary>
                /// Request a list of current sessions
                /// </summary>
                public static ushort ListSessions = 0x0003;
                /// <summary>
                /// Request to activate a session
                /// </summary>
                public static ushort ActivateSession = 0x0004;
				/// <summary>
				/// Request to set session options
				/// </summary>
				public static ushort SetSessionOptions = 0x0005;
				/// <summary>
				/// Request the display defaults
				/// </summary>
				public static ushort GetDisplayDefaults = 0x0006;
			}

			/// <summary>
			/// Responses
			/// </summary>
			public class Responses
			{
                /// <summary>
                /// Constructor
                /// </summary>
				public Responses()
				{
				}
                /// <summary>
                /// Device list
                /// </summary>
                public static ushort DeviceList = 0x8000;
                /// <summary>
                /// New session created
                /// </summary>
                public static ushort SessionCreated = 0x8001;
                /// <summary>
                /// Invalid session id
                /// </summary>
                public static ushort InvalidSessionID = 0x8002;
                /// <summary>
                /// List of available sessions
                /// </summary>
                public static ushort SessionList = 0x8003;
				/// <summary>
				/// Display defaults
				/// </summary>
				public static ushort DisplayDefaults = 0x8004;

			}
		}

		/// <summary>
		/// Security 
		/// </summary>
		public class Security
		{
            /// <summary>
            /// Constructor
            /// </summary>
			public Security()
			{
			}
			/// <summary>
			/// Requests
			/// </summary>
			public class Requests
			{
                /// <summary>
                /// Constructor
                /// </summary>
				public Requests()
				{
				}
				/// <summary>
				/// Request to login
				/// </summary>
				public static ushort Login;
			}
			/// <summary>
			/// Responses
			/// </summary>
			public class Responses
			{
				/// <summary>
				/// Constructor
				/// </summary>
				public Responses()
				{
				}
				/// <summary>
				/// Successfull login
				/// </summary>
				public static ushort LoginOK = 0x8100;
				/// <summary>
				/// Failed to login
				/// </summary>
				public static ushort UnableToValidateCredentials = 0x8003;
			}
		}
	}
}
