/*
 * Dialog that collects a one-time code sent by SMS and hands it back through caller-supplied
 * callbacks. The constructor shows the destination phone number, decides whether the "don't ask
 * again" checkbox is offered, and prepares a one-second timer. The login click passes the user
 * name, login type, typed code and the chosen don't-ask duration to UserSubmitSmsCode. The resend
 * click starts a 30-second countdown that hides the resend button, then calls ResendCodeNeeded,
 * and TimerOnTick brings the button back when the count runs out. Both callbacks are invoked
 * without null checks, so the caller assigns them before the user can click.
 */
using NLog;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Telranor.eNet.Windows;
using System.Windows.Threading;


namespace Telranor.eNet.Authorization.MFA
{
    /// <summary>
    /// MfaSmsWindow.xaml Interaction logic
    /// </summary>
    public partial class MfaSmsWindow : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// One logger shared by every instance of the window.
        /// </summary>
        protected static readonly Logger _logger = LogManager.GetCurrentClassLogger();

        private string _userName;

        private Messenger.LoginType _loginType;

        private int _doNotAskDurationInSeconds;

        /// <summary>
        /// These two properties are only set in the constructor and raise no change notification;
        /// the click and tick handlers change the controls' Visibility directly instead.
        /// </summary>
        public Visibility ResendTextVisibility { get; set; }
        public Visibility ResendButtonVisibility { get; set; }

        /// <summary>
        /// Drives the resend countdown: started by the resend click and stopped by TimerOnTick once
        /// the count has reached zero.
        /// </summary>
        private readonly DispatcherTimer _timer;
        /// <summary>
        /// Seconds to show on the next tick; reset to 30 on every resend.
        /// </summary>
        private int _resendSecondsRemaining = 30;

        /// <summary>
        /// Receives user name, login type, entered code and the don't-ask duration in seconds,
        /// which is 0 when the checkbox is unchecked.
        /// </summary>
        public Action<string, Messenger.LoginType, string, int> UserSubmitSmsCode;

        /// <summary>
        /// Receives the user name whose code should be sent again.
        /// </summary>
        public Action<string> ResendCodeNeeded;

        public MfaSmsWindow(string userName, Messenger.LoginType loginType, string phoneNumber, int doNotAskDurationInSeconds)
        {
            InitializeComponent();

            ResendButtonVisibility = Visibility.Visible;
            ResendTextVisibility = Visibility.Collapsed;

            // With a zero or negative duration the checkbox is forced unchecked and hidden, so a
            // later login always submits a duration of 0.
            if (doNotAskDurationInSeconds > 0)
            {
                string durationString = Telranor.Utilities.Conversion.ConvertSecondsToReadableForm(doNotAskDurationInSeconds);

                _dontAskAgainCheckbox.Content = string.Format("Don't ask for code again for {0} on this device", durationString);
                _dontAskAgainCheckbox.Visibility = Visibility.Visible;
            }
            else
            {
                _dontAskAgainCheckbox.IsChecked = false;
                _dontAskAgainCheckbox.Visibility = Visibility.Collapsed;
            }

            // Bindings in the XAML resolve against this window's own properties.
            DataContext = this;

            _userName = userName;
            _loginType = loginType;
            _doNotAskDurationInSeconds = doNotAskDurationInSeconds;

            _sendCodeText.Text = "We just sent a 6-digit code to " + phoneNumber;

            _timer = new DispatcherTimer
            {
                Interval = TimeSpan.FromSeconds(1)
            };
            _timer.Tick += TimerOnTick;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void Window_Closed(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Submits only when the code box holds non-whitespace text; otherwise it only logs and the
        /// window stays as it is.
        /// </summary>
        private void _logInButton_Click(object sender, RoutedEventArgs e)
        {
            _logger.Info("_logInButton_Click");

            if (!string.IsNullOrWhiteSpace(SmsCodeTextBox.Text))
            {
                var durationInSeconds = 0;
                // IsChecked is a nullable bool, and comparing with true treats the indeterminate
                // null state as unchecked.
                if (_dontAskAgainCheckbox.IsChecked == true)
                {
                    durationInSeconds = _doNotAskDurationInSeconds;
                }

                UserSubmitSmsCode(_userName, _loginType, SmsCodeTextBox.Text, durationInSeconds);
            }
            else
            {
                _logger.Info("Sms Code Invalid!");
            }
        }

        /// <summary>
        /// Starts the resend cycle; the button is hidden while the countdown runs, so it cannot be
        /// clicked again until TimerOnTick restores it.
        /// </summary>
        private void _resendCodeButton_Click(object sender, RoutedEventArgs e)
        {
            SmsCodeTextBox.Text = string.Empty;

            _timer.Start();
            //1 second offset due to TimespanFromSeconds Being greater than Timer Interval
            _resendSecondsRemaining = 30;

            // Trace: the click shows "00:30" at once and leaves 29; each tick shows the current
            // value and decrements, so the tick one second later shows "00:29" and the 29th tick
            // shows "00:01" and leaves 0. The 30th tick stops the timer, so the button returns
            // about 30 seconds after the click.
            var remainingTimeSpan = TimeSpan.FromSeconds(_resendSecondsRemaining);
            _resendSecondsRemaining = _resendSecondsRemaining - 1;
            _resendSecondsText.Text = remainingTimeSpan.ToString(@"mm\:ss");

            // Hidden rather than Collapsed keeps the button's layout space, so the surrounding
            // controls do not shift during the countdown.
            _resendCodeButton.Visibility = Visibility.Hidden;

            _resendSecondsText.Visibility = Visibility.Visible;
            _resendText.Visibility = Visibility.Visible;

            // Clears any error left from an earlier attempt before the new code is requested.
            _errorMessageText.Text = string.Empty;            

            // Invoked last, after the countdown and the text fields have been reset.
            ResendCodeNeeded(_userName);
        }

        /// <summary>
        /// Runs once per second on the UI thread through the DispatcherTimer, so it can update
        /// controls directly.
        /// </summary>
        private void TimerOnTick(object sender, EventArgs e)
        {
            if (_resendSecondsRemaining > 0)
            {
                var remainingTimeSpan = TimeSpan.FromSeconds(_resendSecondsRemaining);
                _resendSecondsText.Text = remainingTimeSpan.ToString(@"mm\:ss");

                _resendSecondsRemaining = _resendSecondsRemaining - 1;
            }
            else
            {
                _timer.Stop();
                _resendText.Visibility = Visibility.Hidden;
                _resendSecondsText.Visibility = Visibility.Hidden;

                _resendCodeButton.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Shows a modal error prompt owned by this window; ShowDialog blocks until the prompt is
        /// closed.
        /// </summary>
        private void ShowErrorPrompt(string errorText)
        {
            PromptWindow promptWindow = new PromptWindow();
            promptWindow.Owner = Window.GetWindow(this);
            promptWindow.Title = "Error";
            promptWindow.Image = "/Resources/Buttons/gradientImages/cross_red_32x32.png";
            promptWindow.Text = errorText;
            promptWindow.ShowOkButton = true;
            promptWindow.ShowDialog();
        }

        /// <summary>
        /// Lets the window be dragged by its title panel.
        /// </summary>
        private void _titleDockPanel_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        /// <summary>
        /// Closes without invoking either callback.
        /// </summary>
        private void _cancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Clears the "Enter Code" placeholder on focus so the user types into an empty box.
        /// </summary>
        private void SmsCodeTextBox_GotFocus(object sender, RoutedEventArgs e)
        {

            TextBox textBox = sender as TextBox;

            if (textBox.Text == "Enter Code")
            {
                textBox.Text = string.Empty;
                textBox.FontStyle = FontStyles.Normal; // Change font style to normal
            }
        }

        /// <summary>
        /// Puts the italic placeholder back when the box is left empty or holds only whitespace.
        /// </summary>
        private void SmsCodeTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            TextBox textBox = sender as TextBox;

            if (string.IsNullOrWhiteSpace(textBox.Text))
            {
                textBox.Text = "Enter Code";
                textBox.FontStyle = FontStyles.Italic; // Change font style to Italic
            }
        }

        /// <summary>
        /// Shows the caller's status message inline, using the text and brush carried by the
        /// StatusText.
        /// </summary>
        public void SetErrorMessage(StatusText statusText)
        {
            _errorMessageText.Text = statusText.Text;
            _errorMessageText.Foreground = statusText.Brush;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the calling member's name when no name is passed.
        /// </summary>
        protected void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
