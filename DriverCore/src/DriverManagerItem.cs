/*
 * Holds one installed driver instance. Load creates the instance by reflection from a Type and
 * tries to start it. The item records its own load state and last error, and defers to the
 * instance for state once loading succeeds.
 */
using System;

namespace DriverCore
{
    class DriverManagerItem
    {
        private int _ID;
        private Type _DriverType;
        private DriverState _DriverState;
        private IDriver _DriverInstance;
        private ConfigurationItem _cfgItem;
        private string _LastError = string.Empty;
        
        public ConfigurationItem ConfigurationItem
        {
            get { return _cfgItem; }
        }

        public DriverManagerItem(int ID, ConfigurationItem cfg)
        {
            _ID = ID;
            _cfgItem = cfg;
            
        }

        public int ID
        {
            get { return _ID; }
        }

        public string LastError
        {
            get { return _LastError; }
        }

        public Type DriverType
        {
            get { return _DriverType; }
        }

        /// <summary>
        /// Before and during a load, or after a failed one, the item's own state is returned; once
        /// Loaded, the instance's State is returned instead, such as Running or NeedsConfiguration.
        /// </summary>
        public DriverState State
        {
            get { 
                if (_DriverState == DriverState.Loaded)
                // Okay return the underlying driver state
                    return _DriverInstance.State;
                return _DriverState;
            }
        }

        public IDriver Instance
        {
            get { return _DriverInstance; }
        }
        /// <summary>
        /// Returns true whenever the created object is an IDriver, even if it cannot start or Start
        /// fails, and LastError then copies the driver's message. It returns false only when the
        /// type is not an IDriver or construction throws; Activator.CreateInstance needs a
        /// parameterless constructor.
        /// </summary>
        public bool Load(Type type)
        {
            try
            {
                _DriverState = DriverState.Loading;
                _DriverType = type;

                // Create an instance
                object NewInstance = Activator.CreateInstance(type);
            
                _DriverInstance = NewInstance as IDriver;
                if (_DriverInstance != null)
                {
                                   
                    _DriverState = DriverState.Loaded;

                    // can it talk
                    if (_DriverInstance.CanStart)
                    {
                        if (_DriverInstance.Start())
                        {
                            return true;
                        }
                        else
                        {
                            _LastError = _DriverInstance.LastError;
                            return true;
                        }
                    }
                    else
                    {
                        _LastError = _DriverInstance.LastError;
                        return true; 
                    }

                }
                else
                {
                    _DriverState = DriverState.FailedToLoad;
                    _LastError = "Driver does not support IDriver interface";
                    return false;
                }
            }
            catch (Exception ex)
            {
                // The full exception text, stack trace included, becomes LastError.
                _LastError = ex.ToString();
                _DriverState = DriverState.FailedToLoad;
                return false;
            }
            
            
        }

    }
}
