/*
 * Holds one session's display ID, session ID and name, fixed at construction, plus Enabled and
 * Inverted flags that can be changed afterwards.
 */
using System;

namespace LibDriverCoreClient.Messages.Responses
{
    public class SessionListItem
    {
        private ushort _displayID;
        private ushort _sessionID;
        private string _sessionName;

        private bool _Enabled;
        private bool _Inverted;

        public bool Enabled
        {
            get { return _Enabled; }
            set { _Enabled = value; }
        }

        public bool Inverted
        {
            get { return _Inverted; }
            set { _Inverted = value; }
        }

        public string SessionName
        {
            get
            {
                return _sessionName;
            }
        }

        public ushort DisplayID
        {
            get
            {
                return _displayID;
            }
        }

        public ushort SessionID
        {
            get
            {
                return _sessionID;
            }
        }

        


        /// <summary>
        /// Internal, so code outside this assembly cannot create items.
        /// </summary>
        internal SessionListItem(ushort displayID, ushort sessionID, string sessionName,bool enabled,bool inverted)
        {
            _displayID = displayID;
            _sessionName = sessionName;
            _sessionID = sessionID;
            _Enabled = enabled;
            _Inverted = inverted;
        }

        /// <summary>
        /// Both IDs print as four lowercase hex digits: session 26, display 1, name "Main" gives
        /// "S: 001a D:0001 N:Main".
        /// </summary>
        public override string ToString()
        {
            
            return String.Format("S: {0:x4} D:{1:x4} N:{2}",_sessionID,_displayID,_sessionName);
        }
    }

}
