/*
 * Describes weather locations and passes search, listing, adding and removal to handlers attached
 * through events. WeatherLocation is serializable, so it is copied across a remoting boundary.
 * WeatherConfigurationInstance is a MarshalByRefObject whose constructor is internal, so only code
 * in the same assembly can create one. Each public method raises its event when a handler is
 * attached, and otherwise returns an empty list or false. SomeValue is a stored string that starts
 * as "unset", and the other members do not touch it.
 */
using System;
using System.Collections.Generic;

namespace LcdInfoConfiguration {
    [Serializable]
    public class WeatherLocation {
        private string _ID;
        private string _Description;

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

        public WeatherLocation(string id, string description) {
            _ID = id;
            _Description = description;
        }

    }

    public class WeatherConfigurationInstance : MarshalByRefObject {

        public delegate List<WeatherLocation> OnFindLocationDelegate(string location);
        public delegate List<WeatherLocation> OnListLocationDelegate();
        public delegate bool OnAddLocationDelegate(string location);
        public delegate bool OnRemoveLocationDelegate(string location);

        private string _somevalue = "unset";

        public event OnFindLocationDelegate OnFindLocation;
        public event OnListLocationDelegate OnListLocation;
        public event OnAddLocationDelegate OnAddLocation;
        public event OnRemoveLocationDelegate OnRemoveLocation;

        internal WeatherConfigurationInstance() {                
        
        }

        public string SomeValue {
            get {
                    return _somevalue;
            }            
            set {
                _somevalue = value;                
            }
        }

        public List<WeatherLocation> FindLocation(String locationName) {
            if (OnFindLocation != null) {
                // With several subscribers, only the last handler's result is returned, and the
                // others' lists are discarded.
                return OnFindLocation(locationName);
            }
            return new List<WeatherLocation>();
        }

        public List<WeatherLocation> GetLocations() {
            if (OnListLocation != null) {
                return OnListLocation();
            }
            // A new list is built on each call, so callers may change it without affecting later
            // calls.
            return new List<WeatherLocation>();
        }

        public bool AddLocation(String locationID) {
            if (OnAddLocation != null) {
                return OnAddLocation(locationID);
            }
            // False comes back both when no handler is attached and when the handler rejects the
            // ID, so callers cannot tell the two apart.
            return false;
        }

        public bool RemoveLocation(String locationID) {
            if (OnRemoveLocation != null) {
                // The ID is passed unchanged to the handler, which decides what counts as a match.
                return OnRemoveLocation(locationID);
            }
            return false;
        }
    }
}
