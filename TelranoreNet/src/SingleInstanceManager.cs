/*
 * Runs the WPF App inside the Visual Basic single-instance host, so only one process of the
 * program stays alive. The first launch goes through OnStartup, which configures AutoMapper before
 * App exists, hooks both unhandled-exception logs, and blocks in App.Run. A later launch signals
 * the running process, whose OnStartupNextInstance brings the existing App forward. The App
 * instance is shared by all the overrides and is set only in OnStartup.
 */
using System;
using Microsoft.VisualBasic.ApplicationServices;
using System.Windows;
using System.Windows.Threading;
using NLog;
using AutoMapper;

namespace Telranor.eNet
{
    public class SingleInstanceManager : WindowsFormsApplicationBase
    {
        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

        private App _app;

        public SingleInstanceManager()
        {
            // Makes the base class route a second launch to the first process instead of starting
            // another copy.
            IsSingleInstance = true;
        }

        protected override bool OnStartup(Microsoft.VisualBasic.ApplicationServices.StartupEventArgs e)
        {
            Mapper.Initialize(c => { c.AddProfile(new AutoMapperProfile()); });
            _app = new App();
            AppDomain.CurrentDomain.UnhandledException += _app_DomainUnhandledException;
            _app.DispatcherUnhandledException += _app_DispatcherUnhandledException;
            _app.InitializeComponent();
            _app.Run();
            // Returning false tells the base class not to continue its own startup once App.Run
            // has returned, that is, after the WPF app has shut down.
            return false;
        }

        void _app_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            _logger.Log(LogLevel.Error, "DispatcherUnhandledException exception:" + e.Exception);

            // did an inner-exception cause the problem
            if (e.Exception.InnerException != null)
            {
                _logger.Log(LogLevel.Error, "DispatcherUnhandledException inner exception:" + e.Exception.InnerException);
            }
        }

        void _app_DomainUnhandledException(object sender, System.UnhandledExceptionEventArgs args)
        {
            var ex = (Exception)args.ExceptionObject;

            _logger.Log(LogLevel.Error, "DomainUnhandledException exception:" + ex.Message);
            _logger.Log(LogLevel.Error, "Runtime terminating:" + args.IsTerminating);

            // did an inner-exception cause the problem
            if (ex.InnerException != null)
            {
                _logger.Log(LogLevel.Error, "DomainUnhandledException inner exception:" + ex.InnerException);
            }
        }

        protected override void OnStartupNextInstance(StartupNextInstanceEventArgs eventArgs)
        {
            base.OnStartupNextInstance(eventArgs);
            _app.Activate();
        }

        public void OnUnhandledException()
        {
            _app.OnUnhandledException();
        }
    }
}
