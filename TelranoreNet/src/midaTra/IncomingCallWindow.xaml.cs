/*
 * Shows a dialog for an incoming call, a conference call or a conference invite, chosen by Type,
 * which must be set before the window loads. On load Type picks the caption and which buttons are
 * visible, and for plain incoming calls it may start an auto-answer timer. Each action first asks
 * AuthService to show a login window if needed and returns at once if one was shown. Answer,
 * hang-up-and-answer and join pass a LoginCallback, so after login Execute repeats the action
 * chosen by Type; the others pass null. Once past that check, each action stops the timer, calls
 * the video container service and closes the window.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using Telranor.eNet.Authorization;

namespace Telranor.eNet.midaTra
{
    /// <summary>
    /// Interaction logic for IncomingCallWindow.xaml
    /// </summary>
    public partial class IncomingCallWindow: Window, ILoginCallbackTarget
    {
        /// <summary>
        /// Gives TimeSpan(0, 0, 3), a three-second interval between the window loading and the
        /// first auto-answer attempt.
        /// </summary>
        private const int AUTO_ANSWER_DELAY = 3; // seconds
        
        /// <summary>
        /// Starts as an empty Contact, so the service calls below receive a non-null contact unless
        /// a caller sets null.
        /// </summary>
        public Contact Contact { get; set; } = new Contact();
        public string Text
        {
            get { return _message.Text; }
            set { _message.Text = value; }
        }

        /// <summary>
        /// Read only in Window_Loaded and Execute; changing it after the window loads does not
        /// change the visible buttons.
        /// </summary>
        public IncomingCallAlertType Type { get; set; }
        
        private readonly AuthService _authService;
        private IVideoContainerService _videoContainerService;
        
        private DispatcherTimer _autoAnswerTimer;

        public IncomingCallWindow(AuthService authService, IVideoContainerService videoContainerService)
        {
            _authService = authService;
            _videoContainerService = videoContainerService;
            InitializeComponent();
            DataContext = this;
            
            // Owner must be set because the Closing handler calls Owner.Focus.
            Owner = Application.Current.MainWindow;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            
            // Runs on every close, including the Close calls in the action handlers, so the timer
            // is always stopped when the window goes away.
            Closing += (sender, args) =>
            {
                // restore owner focus when user closes
                // this Window via the little x button
                StopAutoAnswerTimer();
                Owner.Focus();            
            };
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            UpdateIncomingCallWindowLayoutButtons(Type);
            
            // Auto-answer needs both the setting and the Incoming type; conference and join alerts
            // are never answered automatically.
            if(Globals.Settings.Misc.EnableAutoAnswer && Type == IncomingCallAlertType.Incoming)
            {
                // A DispatcherTimer fires every interval on the UI thread until
                // StopAutoAnswerTimer runs.
                _autoAnswerTimer = new DispatcherTimer();
                _autoAnswerTimer.Interval = new TimeSpan(0, 0, AUTO_ANSWER_DELAY);
                _autoAnswerTimer.Tick += _autoAnswerTimer_Tick;
                _autoAnswerTimer.Start();
            }
            
        }

        /// <summary>
        /// Incoming and Conference share the same caption; a value outside the three cases leaves
        /// the caption unchanged and hides all seven buttons.
        /// </summary>
        private void UpdateIncomingCallWindowLayoutButtons(IncomingCallAlertType type)
        {
            switch(type)
            {
                case IncomingCallAlertType.Incoming:
                    _callingTextBlock.Text = "Incoming Call From:";
                    break;

                case IncomingCallAlertType.Conference:
                    _callingTextBlock.Text = "Incoming Call From:";
                    break;

                case IncomingCallAlertType.Join:
                    _callingTextBlock.Text = "Conference Invite From:";
                    break;
            }

            _answerButton.Visibility = type == IncomingCallAlertType.Incoming ? Visibility.Visible : Visibility.Collapsed;
            _hangUpButton.Visibility = type == IncomingCallAlertType.Incoming ? Visibility.Visible : Visibility.Collapsed;
            
            _hangupAndAnswerButton.Visibility = type == IncomingCallAlertType.Conference ? Visibility.Visible : Visibility.Collapsed;
            _rejectButton.Visibility = type == IncomingCallAlertType.Conference ? Visibility.Visible : Visibility.Collapsed;
            _askToJoinConferenceButton.Visibility = type == IncomingCallAlertType.Conference ? Visibility.Visible : Visibility.Collapsed;

            _joinButton.Visibility = type == IncomingCallAlertType.Join ? Visibility.Visible : Visibility.Collapsed;
            _cancelButton.Visibility = type == IncomingCallAlertType.Join ? Visibility.Visible : Visibility.Collapsed;
        }

        private void _autoAnswerTimer_Tick(object sender, EventArgs e)
        {
            AnswerCall();
        }

        private void _answerButton_Click(object sender, RoutedEventArgs e)
        {
            AnswerCall();
        }

        /// <summary>
        /// When the login window is shown it returns before stopping the timer, and the
        /// LoginCallback later brings control back through Execute to AnswerCall.
        /// </summary>
        private void AnswerCall()
        {
            if(_authService.ShowLoginWindowIfStandardOrChildAccountNotLoggedIn(new LoginCallback(this, LoginCallbackType.Default)))
            {
                return;
            }

            StopAutoAnswerTimer();
            _videoContainerService.Answer(this.Contact);
            Close();
        }

        private void _hangUpButton_Click(object sender, RoutedEventArgs e)
        {
            if(_authService.ShowLoginWindowIfStandardOrChildAccountNotLoggedIn(null))
            {
                return;
            }

            StopAutoAnswerTimer();
            // With UseCustomizedZoom the call is rejected with completelyAbort true; otherwise
            // HangUp is used.
            if(Globals.Settings.Video.UseCustomizedZoom)
            {
                _videoContainerService?.RejectOrHangUpCall(completelyAbort: true);
            }
            else
            {
                _videoContainerService.HangUp();
            }
            Close();
        }

        private void StopAutoAnswerTimer()
        {
            if (_autoAnswerTimer != null)
                _autoAnswerTimer.Stop();
        }

        /// <summary>
        /// loginCallbackType is not consulted; the action repeated after login follows Type.
        /// </summary>
        void ILoginCallbackTarget.Execute(LoginCallbackType loginCallbackType)
        {
            // Conference replays hang-up-and-answer, Join replays join, and Incoming or any other
            // type replays AnswerCall.
            if(Type == IncomingCallAlertType.Conference)
            {
                _hangupAndAnswerButton_Click(this, null);
            }
            else if(Type == IncomingCallAlertType.Join)
            {
                _joinButton_Click(this, null);
            }
            else
            {
                AnswerCall();
            }
        }

        private void _hangupAndAnswerButton_Click(object sender, RoutedEventArgs e)
        {
            if (_authService.ShowLoginWindowIfStandardOrChildAccountNotLoggedIn(new LoginCallback(this, LoginCallbackType.Default)))
            {
                return;
            }

            StopAutoAnswerTimer();
            _videoContainerService.HangUpAndAnswer(this.Contact);
            Close();
        }

        private void _joinButton_Click(object sender, RoutedEventArgs e)
        {
            if (_authService.ShowLoginWindowIfStandardOrChildAccountNotLoggedIn(new LoginCallback(this, LoginCallbackType.Default)))
            {
                return;
            }

            StopAutoAnswerTimer();
            _videoContainerService.HangUpAndJoin(this.Contact);
            Close();
        }

        /// <summary>
        /// Always uses completelyAbort true, whatever the zoom setting.
        /// </summary>
        private void _rejectButton_Click(object sender, RoutedEventArgs e)
        {
            if(_authService.ShowLoginWindowIfStandardOrChildAccountNotLoggedIn(null))
            {
                return;
            }

            StopAutoAnswerTimer();
            _videoContainerService?.RejectOrHangUpCall(completelyAbort: true);
            Close();
        }

        private void _askToJoinConferenceButton_Click(object sender, RoutedEventArgs e)
        {
            if (_authService.ShowLoginWindowIfStandardOrChildAccountNotLoggedIn(null))
            {
                return;
            }

            StopAutoAnswerTimer();
            _videoContainerService.AskToJoin(this.Contact);
            Close();
        }

        /// <summary>
        /// Used for Join invites, and always calls HangUp with no zoom-setting branch.
        /// </summary>
        private void _cancelButton_Click(object sender, RoutedEventArgs e)
        {
            if(_authService.ShowLoginWindowIfStandardOrChildAccountNotLoggedIn(null))
            {
                return;
            }

            StopAutoAnswerTimer();
            _videoContainerService.HangUp();
            Close();
        }
    }
}
