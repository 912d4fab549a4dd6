namespace DriverCore.Server.GpioManager
{
    /// <summary>
    /// Provides an base GPO class to integrate with the GPO subsystem
    /// </summary>
    abstract class BaseGPIO
    {
        /// <summary>
        /// The defaults give a range of 0 to 255 with a step of 255. Subclasses set these protected
        /// fields.
        /// </summary>
        protected int _Min = 0; // Min value

        // Basic object properties
        public int StepSize { get { return _StepSize; } }      
        public int Max { get { return _Max; } }
        public int Min { get { return _Min; } }
        public string Description { get { return _Description;} }

        protected string _Description = "Unknown";
        protected int _Max = 255;
        protected int _StepSize = 255;

    }
}
