/*
 * Protocol numbering: four endpoint codes, and for each endpoint the request and response command
 * codes that a packet carries alongside its endpoint.
 */
namespace DriverCore
{
    /// <summary>
    /// Every code is a static field rather than a constant, so none can serve as a switch case
    /// label and each is matched by value at run time.
    /// </summary>
    public class MessageIDs
    {
        /// <summary>
        /// The endpoints take one consecutive block, 0xDC00 to 0xDC03.
        /// </summary>
        public class EndPoints
        {
            public static ushort Security = 0xDC00;
            public static ushort Configuration = 0xDC01;
            public static ushort Session = 0xDC02;
            public static ushort Frame = 0xDC03;
        }

        /// <summary>
        /// Command codes are unique only within an endpoint. Frame and Session both start their
        /// requests at 0x0000, and each endpoint's InvalidSessionID has its own value.
        /// </summary>
        public class Frame
        {
            public class Requests
            {
                public static ushort SendFrame = 0x0000;
                public static ushort SetBacklight = 0x0001;
                public static ushort SetContrast = 0x0002;
                public static ushort SendFrameSync = 0x0003;
            }

            /// <summary>
            /// Every response code sets the high bit, 0x8000, which keeps responses apart from
            /// requests on the same endpoint.
            /// </summary>
            public class Responses
            {
                public static ushort InvalidSessionID = 0x8001;
                public static ushort FrameDisplayed = 0x8000;
                public static ushort FrameRejected = 0x8002;
            }
        }

        public class Configuration
        {
            /// <summary>
            /// Requests on the driver lists use 0x00xx, and requests on one driver's panel and
            /// settings use 0x01xx.
            /// </summary>
            public class Requests
            {

                public static ushort EnumerateAvailableDrivers = 0x0000;
                public static ushort EnumerateInstalledDrivers = 0x0001;
                public static ushort AddDriver = 0x0002;
                public static ushort RemoveDriver = 0x0003;
                public static ushort DriverGetConfigPanel = 0x0100;
                public static ushort DriverTestSettings = 0x0101;
                public static ushort DriverSetSettings = 0x0102; 
            }

            /// <summary>
            /// Each response is its request code plus 0x8000: DriverGetConfigPanel 0x0100 pairs
            /// with ConfigPanelData 0x8100. No response code 0x8102 is defined.
            /// </summary>
            public class Responses
            {
                public static ushort AvailableDriverList = 0x8000;
                public static ushort InstaleldDriverList = 0x8001;
                public static ushort AddDriverResponse = 0x8002;
                public static ushort RemoveDriverResponse = 0x8003;
                public static ushort ConfigPanelData = 0x8100;
                public static ushort ConfigPanelSettingsResult = 0x8101;
            }
        }

        public class Session
        {
            public class Requests
            {
                public static ushort EnumerateDisplays = 0x0000;
                public static ushort CreateSession = 0x0001;
                public static ushort EndSession = 0x0002;
                public static ushort ListSessions = 0x0003;
                public static ushort ActivateSession = 0x0004;
                public static ushort SetSessionOptions = 0x0005;
                public static ushort GetDisplayDefaults = 0x0006;
            }

            /// <summary>
            /// Most of these are their request plus 0x8000, for example SessionCreated 0x8001 for
            /// CreateSession 0x0001. DisplayDefaults, 0x8004, answers GetDisplayDefaults, 0x0006,
            /// in SessionHandlers.
            /// </summary>
            public class Responses
            {
                public static ushort DeviceList = 0x8000;
                public static ushort SessionCreated = 0x8001;
                public static ushort InvalidSessionID = 0x8002;
                public static ushort SessionList = 0x8003;
                public static ushort DisplayDefaults = 0x8004;
            }
        }

        public class Security
        {
            public class Requests
            {
                public static ushort Login = 0x0000;
            }

            public class Responses
            {
                public static ushort LoginOK = 0x8100;
                public static ushort UnableToValidateCredentials = 0x8003;
            }
        }
    }
}
