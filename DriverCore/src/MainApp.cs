/*
 * Starts and stops the server. Run configures log4net, initializes security, hardware, session
 * handlers, drivers and configuration, registers the built-in drivers, restores saved driver
 * states and then starts the TCP core. stop shuts down the core, then the drivers, then the
 * hardware. InteractiveRun wraps Run with a replaced error writer and console input.
 */
using System;

using System.Configuration.Install;
using log4net;

namespace DriverCore
{
    class MainApp
    {
        static readonly ILog log = LogManager.GetLogger(typeof(MainApp));

        /// <summary>
        /// Assigned only by Run, and stop dereferences it, so stop must come after Run.
        /// </summary>
        static TcpCore Core;

        public static void stop ()
        {
            Core.Stop();
            DriverManager.Stop();
            HardwareManager.Stop();
        }
        public static void InteractiveRun ()
        {
            WinConsole.Initialize();
            Console.SetError(new ConsoleWriter(Console.Error, ConsoleColor.Red | ConsoleColor.Intensified | ConsoleColor.BlueBG | ConsoleColor.GreenBG | ConsoleColor.RedBG, ConsoleFlashMode.FlashUntilResponse, true));
            Run();
            string msg;
            do {
                msg = Console.ReadLine();
            } while (msg != null && msg.ToLower() != "quit");
            // Runs once the console loop reads "quit" or the input stream ends (ReadLine returns
            // null).
            stop();
        }

        public static void Run ()
        {
            log4net.Config.XmlConfigurator.Configure();
            log.Info("Start");
            System.Threading.Thread.CurrentThread.Name = "MainThread";

            Security.Initalize();
            HardwareManager.Initalize ();
            SessionHandlers.Initalize();
            DriverManager.Initalize();
            ConfigurationManager.Initalize();

            // Registration needs DriverManager initialized above, and it must precede
            // LoadDriverStates so that the saved states find their drivers.
            BaseDrivers.Initalize();
            DriverManager.LoadDriverStates();

            Core = new TcpCore ();
            Core.Run();
        }
    }
}
