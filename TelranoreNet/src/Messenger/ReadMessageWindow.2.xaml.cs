/*
 * Shows one message in a dialog that hosts a ReadMessageControl in its root grid, centred on the
 * main window. The window title follows the control's subject text box, and the control's close
 * button closes the window. When the server setting for message window lifetime is positive, a
 * one-shot timer closes the window after that many seconds. The timer is disposed when the window
 * closes.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using Telranor.eNet.Authorization;
using Telranor.eNet.Src;
using Telranor.eNet.Video.Services;
using Microsoft.AspNetCore.SignalR.Client;
using NLog;
using Action = System.Action;

namespace Telranor.eNet.Messenger
{
    public partial class ReadMessageWindow
    {
        private readonly ServerSettingsService _serverSettingsService;
        private readonly Timer _closeWindowTimer;

        private const string DEFAULT_WINDOW_TITLE = "Read Message";

        public ReadMessageControl Control { get; }

        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();
        
        public ReadMessageWindow(AuthService authService, IVideoService videoService, IMainWindow mainWindow, DeviceService deviceService, ServerSettingsService serverSettingsService)
        {
            InitializeComponent();

            Control = new ReadMessageControl(authService, videoService, mainWindow, deviceService);
            _rootGrid.Children.Add(Control);
            
            Icon = Globals.Settings.GetIcon();

            Control.OnCloseButtonClicked += OnCloseButtonClicked;
            Control._subjectTextBox.TextChanged += OnSubjectChanged;

            Owner = Application.Current.MainWindow;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;

            Closed += OnClosed;

            _serverSettingsService = serverSettingsService;

            // A null service, or a value of zero or less, means no timer. Example: 45 seconds
            // becomes a due time of 45000 ms, and a period of 0 makes the timer fire only once.
            if (_serverSettingsService?.CloseMessageWindowAfterTimeInSeconds > 0)
            {
                _closeWindowTimer = new Timer(CloseWindowTimer);
                _closeWindowTimer.Change(Convert.ToInt32(TimeSpan.FromSeconds(_serverSettingsService.CloseMessageWindowAfterTimeInSeconds).TotalMilliseconds), 0);
            }
        }

        private void OnSubjectChanged(object sender, TextChangedEventArgs e)
        {
            // An empty subject falls back to the default "Read Message" title.
            if (string.IsNullOrEmpty(Control._subjectTextBox.Text))
            {
                Title = DEFAULT_WINDOW_TITLE;
                return;
            }

            Title = Control._subjectTextBox.Text;
        }
        
        private void OnCloseButtonClicked(object sender, EventArgs e)
        {
            Close();
        }
        
        private void OnClosed(object sender, EventArgs eventArgs)
        {
            if (_closeWindowTimer != null)
            {
                _closeWindowTimer.Dispose();
            }
        }

        /// <summary>
        /// This runs on a thread-pool thread, so Close is marshalled to the UI thread with
        /// Dispatcher.Invoke. The log names the message by its transaction id, or by its id when
        /// the transaction id is null.
        /// </summary>
        private void CloseWindowTimer(object state)
        {
            var message = Control?.Message;
            
            _logger.Info(
                $"Closing read message window ({message?.TransactionId ?? message?.Id}) due to opened time {_serverSettingsService.CloseMessageWindowAfterTimeInSeconds} seconds");
            
            Application.Current.Dispatcher.Invoke(() => { Close(); });
        }
    }
}
