using System;
using System.ServiceProcess;

using log4net;

namespace DriverCore
{
    class Program
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(Program));
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            try
            {
                // "/console" runs the server in this console until "quit" is typed.
                if (args.Length > 0 && args[0].ToLower() == "/console")
                {
                    MainApp.InteractiveRun();
                    return;
                }

                ServiceBase[] ServicesToRun;
                ServicesToRun = new ServiceBase[] 
                { 
                    new DriverCoreService() 
                };

                // Blocks until the service control manager stops every listed service.
                ServiceBase.Run(ServicesToRun);
            }
            catch (Exception ex)
            {
                // Exceptions are logged rather than rethrown, so the process exits without an
                // unhandled-exception crash.
                log.Fatal("Fatal Application Exit", ex);
            }
        }
    }
}
