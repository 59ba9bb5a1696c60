/*
 * Shows an alert for one of three kinds of call event: an incoming call, a conference call
 * arriving during another call, or a conference invite. The alert kind is held in Type. The caller
 * must set Type, IsAudioOnly and Contact before the window loads, because Window_Loaded reads them
 * to choose the heading and the buttons. Every button handler first asks AuthService whether a
 * login window has to be shown, and returns without acting if so. Otherwise it stops the
 * auto-answer timer, makes one IVideoService call with Contact where the call takes one, and
 * closes the window.
 */
using Telranor.eNet.Authorization;
using Telranor.eNet.Video.Contacts;
using Telranor.eNet.Video.Services;
using System;
using System.Windows;

namespace Telranor.eNet.Video.Windows
{
    public partial class IncomingCallWindow : Window, ILoginCallbackTarget
    {
        /// <summary>
        /// Used as the seconds part of a TimeSpan, so an incoming call is answered 3 s after the
        /// window loads unless the user acts first.
        /// </summary>
        const int AUTO_ANSWER_DELAY = 3;

        readonly AuthService _authService;
        IVideoService _videoService;
        /// <summary>
        /// Created only in Window_Loaded when auto-answer applies and otherwise left null, which is
        /// why StopAutoAnswerTimer checks for null.
        /// </summary>
        System.Windows.Threading.DispatcherTimer _autoAnswerTimer;

		/// <summary>
		/// Reads and writes the _message element directly, so it is usable only after
		/// InitializeComponent, which the constructor runs.
		/// </summary>
		public string Text
        {
            get
            {
                return _message.Text;
            }

            set
            {
                _message.Text = value;
            }
        }

        public bool IsAudioOnly { get; set; }

        public IncomingCallAlertType Type { get; set; }
        /// <summary>
        /// Starts as an empty Contact so the IVideoService calls receive an object even if the
        /// caller never assigns one.
        /// </summary>
        public Contact Contact { get; set; } = new Contact();

        public IncomingCallWindow(AuthService authService, IVideoService videoService)
        {
            _authService = authService;
            _videoService = videoService;
            InitializeComponent();
            DataContext = this;
            Owner = System.Windows.Application.Current.MainWindow;
            WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
            // Stopping the timer on Closing covers every way the window can close, so a pending
            // tick cannot call AnswerCall on a closed window.
            Closing += (object sender, System.ComponentModel.CancelEventArgs args) => { StopAutoAnswerTimer(); Owner.Focus(); };
        }

        void Window_Loaded(object sender, RoutedEventArgs e)
        {
            UpdateIncomingCallWindowLayoutButtons(Type);

            // Auto-answer applies only to plain Incoming alerts, never to Conference or Join.
            if (Globals.Settings.Misc.EnableAutoAnswer && Type == IncomingCallAlertType.Incoming)
            {
                _autoAnswerTimer = new System.Windows.Threading.DispatcherTimer();
                _autoAnswerTimer.Interval = new TimeSpan(0, 0, AUTO_ANSWER_DELAY);
                _autoAnswerTimer.Tick += _autoAnswerTimer_Tick;
                _autoAnswerTimer.Start();
            }
        }

        /// <summary>
        /// With IsAudioOnly false, Incoming and Conference both read "Incoming Video Call From:",
        /// and Join with IsAudioOnly true reads "Audio Conference Invite From:". Any other Type
        /// leaves the heading as it is and collapses all seven buttons.
        /// </summary>
        private void UpdateIncomingCallWindowLayoutButtons(IncomingCallAlertType type)
        {
            string callType = IsAudioOnly ? "Audio" : "Video";
            switch (type)
            {
                case IncomingCallAlertType.Incoming:
                    _callingTextBlock.Text = "Incoming " + callType + " Call From:";
                    break;
                case IncomingCallAlertType.Conference:
                    _callingTextBlock.Text = "Incoming " + callType + " Call From:";
                    break;
                case IncomingCallAlertType.Join:
                    _callingTextBlock.Text = callType + " Conference Invite From:";
                    break;
                default:
                    break;
            }

            // Each alert kind owns its own buttons: Incoming has answer and hang up; Conference
            // has hang-up-and-answer, reject and ask-to-join; Join has join and cancel.
            _answerButton.Visibility = type == IncomingCallAlertType.Incoming ? Visibility.Visible : Visibility.Collapsed;
            _hangUpButton.Visibility = type == IncomingCallAlertType.Incoming ? Visibility.Visible : Visibility.Collapsed;
            _hangupAndAnswerButton.Visibility = type == IncomingCallAlertType.Conference ? Visibility.Visible : Visibility.Collapsed;
            _rejectButton.Visibility = type == IncomingCallAlertType.Conference ? Visibility.Visible : Visibility.Collapsed;
            _askToJoinConferenceButton.Visibility = type == IncomingCallAlertType.Conference ? Visibility.Visible : Visibility.Collapsed;
            _joinButton.Visibility = type == IncomingCallAlertType.Join ? Visibility.Visible : Visibility.Collapsed;
            _cancelButton.Visibility = type == IncomingCallAlertType.Join ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Takes the same path as the Answer button, and AnswerCall stops the timer only after it
        /// gets past the login check.
        /// </summary>
        void _autoAnswerTimer_Tick(object sender, EventArgs e)
        {
            AnswerCall();
        }

        private void _answerButton_Click(object sender, RoutedEventArgs e)
        {
            AnswerCall();
        }

        private void AnswerCall()
        {
            // Hands this window to the login flow as its ILoginCallbackTarget, which leads to
            // Execute.
            LoginCallback loginCallback = new LoginCallback(this, LoginCallbackType.Default);
            if (_authService.ShowLoginWindowIfStandardOrChildAccountNotLoggedIn(loginCallback))
            {
                return;
            }

            StopAutoAnswerTimer();

            _videoService.Answer(Contact);

            Close();
        }

        private void _hangUpButton_Click(object sender, RoutedEventArgs e)
        {
            // Passes no callback, unlike the answer and join paths, so this window is not handed
            // to the login flow.
            if (_authService.ShowLoginWindowIfStandardOrChildAccountNotLoggedIn(null))
            {
                return;
            }

            StopAutoAnswerTimer();

            // With UseCustomizedZoom set, the call is ended through RejectOrHangUpCall as an
            // incoming call; otherwise a plain HangUp is used.
            if (Globals.Settings.Video.UseCustomizedZoom)
            {
                _videoService?.RejectOrHangUpCall(isIncoming: true);
            }
            else
            {
                _videoService.HangUp();
            }

            Close();
        }

        private void StopAutoAnswerTimer()
        {
            if (_autoAnswerTimer != null)
            {
                _autoAnswerTimer.Stop();
            }
        }

        /// <summary>
        /// loginCallbackType is not consulted; the action repeated after login follows Type.
        /// </summary>
        void ILoginCallbackTarget.Execute(LoginCallbackType loginCallbackType)
        {
            // Conference maps to hang-up-and-answer, Join maps to join, and Incoming or any other
            // Type maps to AnswerCall. Each of these repeats the login check, and the handlers
            // ignore the null event args.
            if (Type == IncomingCallAlertType.Conference)
            {
                _hangupAndAnswerButton_Click(this, null);
            }
            else if (Type == IncomingCallAlertType.Join)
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
            LoginCallback loginCallback = new LoginCallback(this, LoginCallbackType.Default);
            if (_authService.ShowLoginWindowIfStandardOrChildAccountNotLoggedIn(loginCallback))
            {
                return;
            }

            StopAutoAnswerTimer();

            // Ends the current call and answers Contact in one service call; this button is shown
            // only for Conference alerts.
            _videoService.HangUpAndAnswer(Contact);

            Close();
        }

        private void _joinButton_Click(object sender, RoutedEventArgs e)
        {
            LoginCallback loginCallback = new LoginCallback(this, LoginCallbackType.Default);
            if (_authService.ShowLoginWindowIfStandardOrChildAccountNotLoggedIn(loginCallback))
            {
                return;
            }

            StopAutoAnswerTimer();

            // Accepts a Join alert through HangUpAndJoin with Contact.
            _videoService.HangUpAndJoin(Contact);

            Close();
        }

        private void _rejectButton_Click(object sender, RoutedEventArgs e)
        {
            if (_authService.ShowLoginWindowIfStandardOrChildAccountNotLoggedIn(null))
            {
                return;
            }

            StopAutoAnswerTimer();

            // Always goes through RejectOrHangUpCall, whatever UseCustomizedZoom is set to, unlike
            // the hang-up button.
            _videoService?.RejectOrHangUpCall(isIncoming: true);

            Close();
        }

        private void _askToJoinConferenceButton_Click(object sender, RoutedEventArgs e)
        {
            if (_authService.ShowLoginWindowIfStandardOrChildAccountNotLoggedIn(null))
            {
                return;
            }

            StopAutoAnswerTimer();

            _videoService.AskToJoin(Contact);

            Close();
        }

        private void _cancelButton_Click(object sender, RoutedEventArgs e)
        {
            if (_authService.ShowLoginWindowIfStandardOrChildAccountNotLoggedIn(null))
            {
                return;
            }

            StopAutoAnswerTimer();

            // Declining an invite uses a plain HangUp, whatever UseCustomizedZoom is set to.
            _videoService.HangUp();

            Close();
        }
    }
}
