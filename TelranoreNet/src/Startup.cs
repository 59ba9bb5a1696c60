/*
 * Entry point that starts the single-instance host and turns startup failures into a log entry and
 * a message box.
 */
using System;
using System.Configuration;
using System.Windows;
using Telranor.Utilities;
using NLog;
using AutoMapper;

namespace Telranor.eNet
{
    public class Startup
    {
        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// WPF windows require the main thread to be a single-threaded apartment.
        /// </summary>
        [STAThread]
        public static void Main(string[] args)
        {
            var application = new SingleInstanceManager();

            try
            {
                application.Run(args);
            }
            catch (ConfigurationErrorsException e)
            {
                _logger.Fatal(e, "Error starting e-Bridge due to Configuration Exception");
                // The file name may sit on the outer exception or on a wrapped inner configuration
                // exception; if neither has one, nothing is deleted.
                var filename = e.Filename ?? (e.InnerException as ConfigurationErrorsException)?.Filename;
                if (filename != null) Files.Delete(filename);
                MessageBox.Show("Error starting e-Bridge. Please try again.\nIf the problem persists contact GD.",
                    "Configuration Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            catch (Exception e)
            {
                const string msg = "e-Bridge encountered an error! Contact GD.";
                _logger.Fatal(e, msg);
                // Passes the failure on to the running App before the user sees the message.
                application.OnUnhandledException();
                MessageBox.Show(msg, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
    }
}
