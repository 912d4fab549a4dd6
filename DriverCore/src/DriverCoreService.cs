using System.ServiceProcess;

namespace DriverCore
{
    /// <summary>
    /// The Windows service (mono-service here): starts and stops the server.
    /// </summary>
    class DriverCoreService : ServiceBase
    {
        public DriverCoreService()
        {
            ServiceName = "DriverCore";
        }

        protected override void OnStart(string[] args)
        {
            MainApp.Run();
        }

        protected override void OnStop()
        {
            MainApp.stop();
        }
    }
}
