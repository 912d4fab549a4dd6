/*
 * Holds one applet type with its display name and an on/off flag. The program creates applet
 * instances from Type and starts them only while Enabled is true.
 */
using System;
using log4net;

namespace LcdInfo
{
    internal class AppletRegistration
    {
        private Type _Type;

        private string _Description;

        private bool _Enabled;

        private static readonly ILog log = LogManager.GetLogger(typeof(AppletRegistration));

        public Type Type
        {
            get
            {
                return _Type;
            }
        }

        public string Description
        {
            get
            {
                return _Description;
            }
        }

        public bool Enabled
        {
            get
            {
                return _Enabled;
            }
            set
            {
                _Enabled = value;
            }
        }

        public AppletRegistration(string Description, Type Type)
        {
            _Type = Type;
            _Description = Description;
            // New registrations start enabled, so the applet runs on every display until Enabled
            // is set to false.
            _Enabled = true;
        }
    }
}
