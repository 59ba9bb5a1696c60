/*
 * Dialog that enrolls an authenticator app for time-based codes. The constructor decodes the
 * server's base64 PNG QR code into an image and exposes it, the account name and the secret
 * through notifying properties the XAML binds to. The complete click sends the typed code, the
 * secret and the chosen don't-ask duration to CompleteTotpEnrollment. The _isCompleteInProgress
 * flag lets only one submission through until SetErrorMessage reports a failure and clears it so
 * the user can retry.
 */
using NLog;
using System;
using System.CodeDom;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;


namespace Telranor.eNet.Authorization.MFA
{
    /// <summary>
    /// MfaTotpEnrollmentWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MfaTotpEnrollmentWindow : Window, INotifyPropertyChanged
    {
        private BitmapImage _qrCodeImg;
        private string _accountName;
        private int _mfaDontAskDurationInSeconds;
        private string _secretKey;
        /// <summary>
        /// Blocks repeated complete clicks while a submission is pending; only the constructor and
        /// SetErrorMessage set it back to false.
        /// </summary>
        private bool _isCompleteInProgress;

        /// <summary>
        /// Receives the typed code, the secret key and the don't-ask duration in seconds, which is
        /// 0 when the checkbox is unchecked.
        /// </summary>
        public Action<string, string, int> CompleteTotpEnrollment;
        public Action CancelTotpEnrollmentAndLogin;

        public MfaTotpEnrollmentWindow(int doNotAskDurationInSeconds, VelnoTor.Authentication.InitiateTotpEnrollmentResponse enrollmentResponse)
        {
            InitializeComponent();
            // DataContext is set before the properties below are filled, which works because each
            // setter raises PropertyChanged and the bindings refresh.
            DataContext = this;

            // Convert.FromBase64String throws if the response holds invalid base64, so a malformed
            // QR payload makes construction fail.
            QRCodeImg = ConvertBase64ToBitmapImage(enrollmentResponse.Base64EncodedQrCodePngImage);
            AccountName = enrollmentResponse.AccountName;
            SecretKey = enrollmentResponse.TotpSecret;

            _mfaDontAskDurationInSeconds = doNotAskDurationInSeconds;

            // A zero or negative duration hides the checkbox and forces it unchecked, so
            // completion then always sends 0.
            if(_mfaDontAskDurationInSeconds > 0)
            {
                string durationString = Telranor.Utilities.Conversion.ConvertSecondsToReadableForm(_mfaDontAskDurationInSeconds);

                _dontAskAgainCheckbox.Content = string.Format("Don't ask for code again for {0} on this device", durationString);
                _dontAskAgainCheckbox.Visibility = Visibility.Visible;
            }
            else
            {
                _dontAskAgainCheckbox.IsChecked = false;
                _dontAskAgainCheckbox.Visibility = Visibility.Collapsed;
            }

            // reset flag when new MfaTotpEnrollmentWindow shows
            _isCompleteInProgress = false;
        }

        /// <summary>
        /// Each setter raises PropertyChanged with its own name so the bound QR image, account name
        /// and secret text update.
        /// </summary>
        public BitmapImage QRCodeImg
        {
            get { return _qrCodeImg; }
            set
            {
                _qrCodeImg = value;
                OnPropertyChanged("QRCodeImg");
            }
        }

        public string AccountName
        {
            get { return _accountName; }
            set
            {
                _accountName = value;
                OnPropertyChanged("AccountName");
            }
        }

        public string SecretKey
        {
            get { return _secretKey; }
            set
            {
                _secretKey = value;
                OnPropertyChanged("SecretKey");
            }
        }

        /// <summary>
        /// Closes without invoking either callback.
        /// </summary>
        private void _cancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// The flag stays true after the callback returns; it is cleared only when the caller
        /// reports an error through SetErrorMessage.
        /// </summary>
        private void _completeButton_Click(object sender, RoutedEventArgs e)
        {
            if (_isCompleteInProgress)
            {
                return;
            }

            _isCompleteInProgress = true;

            var durationInSeconds = 0;
            if (_dontAskAgainCheckbox.IsChecked == true)
            {
                durationInSeconds = _mfaDontAskDurationInSeconds;
            }

            // The code box text is sent as it stands, with no trimming or length check.
            CompleteTotpEnrollment.Invoke(TOTPCodeTextBox.Text, SecretKey, durationInSeconds);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// With CacheOption set to OnLoad, EndInit reads the whole stream into the image, so
        /// disposing the MemoryStream at the end of the using block leaves the returned image
        /// usable.
        /// </summary>
        private static BitmapImage ConvertBase64ToBitmapImage(string base64String)
        {
            // Convert Base64 string to binary data
            byte[] bytes = Convert.FromBase64String(base64String);

            var bitmapImage = new BitmapImage();

            // Create a MemoryStream from the binary data and set it as the BitmapImage source
            using (MemoryStream memoryStream = new MemoryStream(bytes))
            {
                bitmapImage.BeginInit();
                bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                bitmapImage.StreamSource = memoryStream;
                bitmapImage.EndInit();
            }

            return bitmapImage;
        }

        /// <summary>
        /// Lets the window be dragged by its title panel.
        /// </summary>
        private void _titleDockPanel_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        /// <summary>
        /// Clears the "Enter Code" placeholder on focus.
        /// </summary>
        private void TOTPCodeTextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            TextBox textBox = sender as TextBox;

            if (textBox.Text == "Enter Code")
            {
                textBox.Text = string.Empty;
                textBox.FontStyle = FontStyles.Normal; // Change font style to normal
            }
        }

        /// <summary>
        /// Restores the italic placeholder when the box is left empty or holds only whitespace.
        /// </summary>
        private void TOTPCodeTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            TextBox textBox = sender as TextBox;

            if (string.IsNullOrWhiteSpace(textBox.Text))
            {
                textBox.Text = "Enter Code";
                textBox.FontStyle = FontStyles.Italic; // Change font style to Italic
            }
        }

        /// <summary>
        /// Reports a failed attempt and re-enables the complete button's handler by clearing the
        /// in-progress flag.
        /// </summary>
        public void SetErrorMessage(StatusText statusText)
        {
            _isCompleteInProgress = false;
            _errorMessageText.Text = statusText.Text;
            _errorMessageText.Foreground = statusText.Brush;
        }
    }
}
