/*
 * Dialog that asks for an organization email address and raises DiscoverUrlRequested with the
 * trimmed address, or shows a red inline error when the box is empty. Cancel raises Canceled and
 * closes. The window stays open after a request, so the caller either closes it or reports a
 * problem through ShowError.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Media;

namespace Telranor.eNet.Authorization.SSO
{
    /// <summary>
    /// SsoDiscoverWindow.xaml 的交互逻辑
    /// </summary>
    public partial class SsoDiscoverWindow : Window
    {
        public Action<string> DiscoverUrlRequested;
        public Action Canceled;

        public SsoDiscoverWindow(string userEmail)
        {
            InitializeComponent();
            EmailTextBox.Text = userEmail;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            EmailTextBox.Focus();
        }

        private void _titleDockPanel_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        private void _cancelButton_Click(object sender, RoutedEventArgs e)
        {
            Canceled?.Invoke();
            Close();
        }

        private void _continueButton_Click(object sender, RoutedEventArgs e)
        {
            var email = EmailTextBox.Text?.Trim();
            if (string.IsNullOrEmpty(email))
            {
                ShowError("Please enter your organization email address.");
                return;
            }
            // The window is not closed here; its outcome is left to the subscriber.
            DiscoverUrlRequested?.Invoke(email);
        }

        public void ShowError(string errorMessage)
        {
            _errorMessageText.Text = errorMessage;
            _errorMessageText.Foreground = Brushes.Red;
        }
    }
}
