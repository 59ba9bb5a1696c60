/*
 * Shows a TOTP enrollment, meaning a QR code, an account name and a secret taken from an
 * enrollment response, and collects a code that the user types. The window binds to itself, so the
 * three properties raise PropertyChanged to refresh the XAML. Complete passes the code, the secret
 * and the chosen don't-ask duration to CompleteTotpEnrollment. It then blocks repeat clicks until
 * the owner calls SetErrorMessage. The code box shows an "Enter Code" placeholder while it is
 * empty.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Telranor.Utilities;

namespace Telranor.eNet.Authorization.MFA
{
    /// <summary>
    /// Interaction logic for MfaTotpEnrollmentWindow.xaml
    /// </summary>
    public partial class MfaTotpEnrollmentWindow : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Receives the typed text, the secret key and the don't-ask duration, which is 0 unless
        /// the checkbox is checked.
        /// </summary>
        public Action<string, string, int> CompleteTotpEnrollment;
        public Action CancelTotpEnrollmentAndLogin;
        public event PropertyChangedEventHandler PropertyChanged;
        private BitmapImage _qrCodeImg;
        private string _accountName;
        /// <summary>
        /// The offered duration. Zero or less hides the checkbox.
        /// </summary>
        private int _mfaDontAskDurationInSeconds;

        public BitmapImage QRCodeImg
        {
            get => _qrCodeImg;
            set
            {
                _qrCodeImg = value;
                OnPropertyChanged();
            }
        }
        public string AccountName
        {
            get => _accountName;
            set
            {
                _accountName = value;
                OnPropertyChanged();
            }
        }
        private string _secretKey;
        public string SecretKey
        {
            get => _secretKey;
            set
            {
                _secretKey = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Set when Complete hands off a code. After that, only SetErrorMessage clears it, so extra
        /// clicks are ignored while the owner verifies.
        /// </summary>
        private bool _isCompleteInProgress = false;

        public MfaTotpEnrollmentWindow(int doNotAskDurationInSeconds, VelnoTor.Authentication.InitiateTotpEnrollmentResponse enrollmentResponse)
        {
            InitializeComponent();
            // Lets the XAML bind directly to QRCodeImg, AccountName and SecretKey.
            DataContext = this;
            // Convert.FromBase64String throws FormatException on malformed input, and that would
            // fail the constructor.
            QRCodeImg = ConvertBase64ToBitmapImage(enrollmentResponse.Base64EncodedQrCodePngImage);
            AccountName = enrollmentResponse.AccountName;
            SecretKey = enrollmentResponse.TotpSecret;
            _mfaDontAskDurationInSeconds = doNotAskDurationInSeconds;
            if (_mfaDontAskDurationInSeconds > 0)
            {
                // The readable duration text is produced by Conversion and placed in the checkbox
                // label.
                string formattedDuration = Conversion.ConvertSecondsToReadableForm(_mfaDontAskDurationInSeconds);
                _dontAskAgainCheckbox.Content = $"Don't ask for code again for {formattedDuration} on this device";
                _dontAskAgainCheckbox.Visibility = Visibility.Visible;
            }
            else
            {
                // Unchecking it as well as hiding it means a hidden checkbox can never add a
                // duration when the user completes.
                _dontAskAgainCheckbox.IsChecked = false;
                _dontAskAgainCheckbox.Visibility = Visibility.Hidden;
            }

            _isCompleteInProgress = false;
        }
        private void _cancelButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
        private void _completeButton_Click(object sender, RoutedEventArgs e)
        {
            if (_isCompleteInProgress)
            {
                return;
            }

            _isCompleteInProgress = true;
            // For example, with a 86400-second offer and the box checked, 86400 is sent. With the
            // box unchecked, 0 is sent.
            int mfaDurationSec = 0;
            if(_dontAskAgainCheckbox.IsChecked == true)
            {
                mfaDurationSec = _mfaDontAskDurationInSeconds;
            }
            CompleteTotpEnrollment(TOTPCodeTextBox.Text, SecretKey, mfaDurationSec);
        }

        private static BitmapImage ConvertBase64ToBitmapImage(string base64String)
        {
            var imageBytes = Convert.FromBase64String(base64String);
            using var stream = new MemoryStream(imageBytes);
            var bitmapImage = new BitmapImage();
            bitmapImage.BeginInit();
            // OnLoad decodes the whole stream during EndInit, so the image stays usable after the
            // using statement disposes the MemoryStream.
            bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
            bitmapImage.StreamSource = stream;
            bitmapImage.EndInit();
            return bitmapImage;
        }

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // CallerMemberName supplies the name of the property whose setter called this.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private void _titleDockPanel_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }
        private void TOTPCodeTextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            var textBox = sender as System.Windows.Controls.TextBox;
            // Clears the box only when it holds exactly the placeholder, so a code that was partly
            // typed survives a refocus.
            if (textBox.Text == "Enter Code")
            {
                textBox.Text = string.Empty;
                textBox.FontStyle = FontStyles.Normal;
            }
        }

        private void TOTPCodeTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            var textBox = sender as TextBox;
            // An empty or whitespace-only box gets the italic placeholder back.
            if (string.IsNullOrWhiteSpace(textBox.Text))
            {
                textBox.Text = "Enter Code";
                textBox.FontStyle = FontStyles.Italic;
            }
        }

        /// <summary>
        /// The owner calls this after a failed attempt. It re-enables Complete and shows the
        /// message in the status brush.
        /// </summary>
        public void SetErrorMessage(StatusText statusText)
        {
            _isCompleteInProgress = false;
            _errorMessageText.Text = statusText.Text;
            _errorMessageText.Foreground = statusText.Brush;
        }
    }
}
