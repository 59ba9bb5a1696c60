using System;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Telranor.eNet.AppEventLogging;
using Telranor.Utilities;
using NLog;

namespace Telranor.eNet
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        public App()
        {
            //workaround for solving web connect problems on newer Win10 patches where TLS1.1 is not supported by default anymore
            System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls11 | System.Net.SecurityProtocolType.Tls12;

            //add splash screen
            SplashScreen splashScreen = new SplashScreen("/Resources/Images/e_bridge_splash_screen.png");
            // Closes itself automatically once the app has loaded and is not kept topmost.
            splashScreen.Show(true, false);

            //shut down application once user closes main window
            ShutdownMode = ShutdownMode.OnMainWindowClose;
        }

        /// <summary>
        /// Handlers below are registered only after initialization finishes, so clicks during
        /// startup are not logged; they are registered even when shutdown was requested.
        /// </summary>
        protected override async void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            LogApplicationStart(e.Args);

            // The await resumes on the UI thread, so the window can be shown directly afterwards.
            bool init_result = await Globals.Initialize(e.Args);
            if (init_result == true)
            {
                //open main window
                Globals.MainWindow.Show();
            }
            else
            {
                //shutdown
                App.Current.Shutdown();
            }

            //register global private handlers for events used by eNet Log
            EventManager.RegisterClassHandler(typeof(Button), ButtonBase.ClickEvent, new RoutedEventHandler(RoutedEventLogHandler));
            // Both Checked and Unchecked are registered so each toggle direction is logged.
            EventManager.RegisterClassHandler(typeof(CheckBox), ToggleButton.CheckedEvent, new RoutedEventHandler(RoutedEventLogHandler));
            EventManager.RegisterClassHandler(typeof(CheckBox), ToggleButton.UncheckedEvent, new RoutedEventHandler(RoutedEventLogHandler));
            EventManager.RegisterClassHandler(typeof(DataGridCell), Control.MouseDoubleClickEvent, new RoutedEventHandler(RoutedEventLogHandler));

            //update taskbar shortcut icon
            UpdateTaskBarShortCutIcon();
        }

        public void Activate()
        {
            // Show first in case the window is hidden; Activate alone would not make it visible.
            MainWindow.Show();
            MainWindow.Activate();
        }

        public void OnUnhandledException()
        {
            var main_window = MainWindow as MainWindow;

            //restore view to stable state after fatal error
            if (main_window != null)
            {
                //foward call
                main_window.OnUnhandledException();
            }
        }

        protected override void OnExit(ExitEventArgs e)
        {
            base.OnExit(e);
        }

        /// <summary>
        /// CreateDirectory does nothing if the folder already exists.
        /// </summary>
        private void LogApplicationStart(string[] args)
        {
            //create logs directory if not existing
            System.IO.Directory.CreateDirectory(Telranor.Utilities.Paths.GetGdAppDataDirectory() + "\\e-Net\\Logs");

            //get assembly version
            string assembly_version = Assembly.GetExecutingAssembly().GetName().Version.ToString();

            //log app startup with version
            _logger.Log(LogLevel.Info, "");
            // Blank lines separate each run in the log file.
            _logger.Log(LogLevel.Info, "");
            _logger.Log(LogLevel.Info, "");
            _logger.Log(LogLevel.Info, "*** e-Net started (" + assembly_version + ") ***");
            _logger.Log(LogLevel.Info, "(set log level to 'Trace' inside NLog.config for detailed logging)");

            // No arguments means no argument lines are logged.
            foreach (string arg in args)
            {
                _logger.Log(LogLevel.Info, "Startup argument: " + arg);
            }
        }

        /// <summary>
        /// Defines core routed event logging for app.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The RoutedEventArgs.</param>
        private void RoutedEventLogHandler(object sender, RoutedEventArgs e)
        {
            // Logging failures are caught here so they never propagate into the control's own
            // event handling.
            try
            {
                string log_info = EventLoggingHelper.GetLogInfo(sender, e);
                // Events with no log text are skipped.
                if (!String.IsNullOrEmpty(log_info) == true)
                {
                    _logger.Log(LogLevel.Info, log_info);
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Error log control event");
            }
        }

        private void UpdateTaskBarShortCutIcon()
        {
            // A failed icon update is only logged and does not stop startup.
            try
            {
                Telranor.Utilities.Misc.UpdateTaskBarShortCutIcon();
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Error updating TaskBar shortcut icon");
            }
        }

        //member variables
        static readonly Logger _logger = LogManager.GetCurrentClassLogger();
    }
}
