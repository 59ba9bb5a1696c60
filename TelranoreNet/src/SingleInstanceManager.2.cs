/*
 * Keeps the application to a single instance through the Visual Basic WindowsFormsApplicationBase,
 * with IsSingleInstance set in the constructor. The first launch reaches OnStartup, which
 * configures AutoMapper, creates the WPF App, attaches logging handlers for unhandled exceptions
 * and runs the App until it exits. A later launch is routed to OnStartupNextInstance in the
 * running process, which activates the existing App. The exception handlers only write to the NLog
 * logger.
 */
using System;
using System.Windows;
using AutoMapper;
using Microsoft.VisualBasic.ApplicationServices;
using NLog;

namespace Telranor.eNet
{
    public class SingleInstanceManager : WindowsFormsApplicationBase
    {
        #region Member Data
        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();
        private App _app;
        #endregion

        #region Standard Methods
        public SingleInstanceManager()
        {
            IsSingleInstance = true;
        }
        #endregion

        #region Overrides
        protected override bool OnStartup(Microsoft.VisualBasic.ApplicationServices.StartupEventArgs e)
        {
            // Mappings are registered before the App is created, so they are in place before any
            // window loads.
            Mapper.Initialize(c =>
            {
                c.AddProfile<AutoMapperProfile>();
            });
       
            // First time app launches, create the Application
            _app = new App();
            
            // Hook in unhandled exception handlers
            AppDomain.CurrentDomain.UnhandledException += _app_DomainUnhandledException;
            _app.DispatcherUnhandledException += _app_DispatcherUnhandledException;

            _app.InitializeComponent();
            // Blocks until the WPF application shuts down.
            _app.Run();

            // Returning false tells the base class not to continue into its own run, so the WPF
            // Run above is the only message loop.
            return false;
        }

        private void _app_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            // e.Handled is left false, so after logging, WPF still treats the exception as
            // unhandled.
            _logger.Log(LogLevel.Error, "DispatcherUnhandledException exception:" + e.Exception?.ToString());

            if (e.Exception.InnerException != null)
                _logger.Log(LogLevel.Error, "DispatcherUnhandledException inner exception:" + e.Exception.InnerException?.ToString());
        }

        private void _app_DomainUnhandledException(object sender, System.UnhandledExceptionEventArgs args)
        {
            var exception = (Exception)args.ExceptionObject;
            // For the outer exception only the Message is logged, whereas the inner exception
            // below is logged in full through ToString.
            _logger.Log(LogLevel.Error, "DomainUnhandledException exception:" + exception.Message);
            _logger.Log(LogLevel.Error, "Runtime terminating:" + args.IsTerminating);

            if (exception.InnerException != null)
                _logger.Log(LogLevel.Error, "DomainUnhandledException inner exception:" + exception.InnerException?.ToString());
        }

        protected override void OnStartupNextInstance(StartupNextInstanceEventArgs eventArgs)
        {
            base.OnStartupNextInstance(eventArgs);
            // Brings the already-running App forward instead of starting a second one.
            _app.Activate();
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Requires OnStartup to have already created _app.
        /// </summary>
        public void OnUnhandledException()
        {
            _app.OnUnhandledException();
        }
        #endregion
    }
}
