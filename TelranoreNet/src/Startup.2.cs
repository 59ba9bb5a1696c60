/*
 * Provides the process entry point: it runs the SingleInstanceManager on an STA thread, which WPF
 * requires. A configuration error is logged, the config file named by the exception or its inner
 * exception is deleted, and the user is asked to retry. Any other exception is logged, passed to
 * the manager's OnUnhandledException and reported in a message box.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using NLog;


namespace Telranor.eNet
{
    public class Startup
    {
        #region Member Data
        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();
        #endregion

        [STAThread]
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public static void Main(string[] args)
        {
            var sim = new SingleInstanceManager();
            try
            {
                sim.Run(args);
            }
            catch (System.Configuration.ConfigurationErrorsException ex)
            {
                _logger.Fatal(ex, "Error starting e-Bridge due to Configuration Exception");
                // The file name is taken from the outer exception, falling back to an inner
                // ConfigurationErrorsException; when neither has one, nothing is deleted.
                var configFile = ex.Filename ?? (ex.InnerException as System.Configuration.ConfigurationErrorsException)?.Filename;
                if (configFile != null)
                    Telranor.Utilities.Files.Delete(configFile);
                MessageBox.Show("Error starting e-Bridge. Please try again.\nIf the problem persists contact GD.", "Configuration Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            catch (Exception ex)
            {
                string msg = "e-Bridge encountered an error! Contact GD.";
                _logger.Fatal(ex, msg);
                // The exception is forwarded to the App before the message box is shown.
                sim.OnUnhandledException();
                MessageBox.Show(msg, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
    }
}
