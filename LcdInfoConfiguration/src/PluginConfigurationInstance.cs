/*
 * Describes applets and passes requests to whatever handler is attached through events.
 * AppletDescription is serializable, so it is copied across a remoting boundary.
 * PluginConfigurationInstance derives from MarshalByRefObject, so remote callers use it by
 * reference. With no handler attached, ListApplets returns an empty list and SetAppletState does
 * nothing.
 */
using System;
using System.Collections.Generic;

namespace LcdInfoConfiguration {
    [Serializable]
    public class AppletDescription {
        private string _ID;
        private string _Description;
        private bool _CanRun;

        public string ID {
            get {
                return _ID;
            }
        }
        public string Description {
            get {
                return _Description;
            }
        }

        public bool CanRun {
            get {
                return _CanRun;
            }
        }

        /// <summary>
        /// Returning the description means anything that formats an applet as text shows the
        /// description, not the ID.
        /// </summary>
        public override string ToString() {
            return _Description;
        }

        public AppletDescription(string id, string description, bool canRun) {
            _ID = id;
            _Description = description;
            _CanRun = canRun;
        }
    }

    public class PluginConfigurationInstance : MarshalByRefObject {

        public delegate List<AppletDescription> ListAppletsDelegate();
        public delegate void SetAppletsState(string ID, bool Enabled);

        public event ListAppletsDelegate OnListApplets;
        public event SetAppletsState OnListSetState;

        

        public List<AppletDescription> ListApplets() {
            if (OnListApplets != null) {
                // If several handlers subscribe, only the last one's list is returned.
                return OnListApplets();
            }
            return new List<AppletDescription>();
        }

        /// <summary>
        /// Raises OnListSetState; the event name differs from the method name.
        /// </summary>
        public void SetAppletState(string ID, bool enabled) {
            if (OnListSetState != null) {
                OnListSetState(ID, enabled);
            }            
        }
    }
}
