using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Telranor.eNet.Messenger;
using Telranor.eNet.Windows;
using Telranor.Utilities;
using Brushes = System.Windows.Media.Brushes;

namespace Telranor.eNet.Authorization.SSO
{
    /// <summary>
    /// Interaction logic for SsoDiscoverWindow.xaml
    /// </summary>
    public partial class SsoDiscoverWindow : Window
    {
        /// <summary>
        /// Receives the trimmed, non-empty email. The window stays open, so the caller can report a
        /// failure through ShowError.
        /// </summary>
        public Action<string> DiscoverUrlRequested;
        public Action Canceled;
        private bool _isResettingSelection;

        public SsoDiscoverWindow(string userEmail)
        {
            InitializeComponent();

            // List only enabled, SSO-enabled users that have an SSO email mapped to them
            var ssoUsers = Globals.UserSettings.Users
                .Where(u => u.IsSso && u.Enabled && !string.IsNullOrWhiteSpace(u.SsoEmail))
                .ToList();

            // Items are User objects, so SelectedItem is a User and the box shows its SsoEmail.
            _emailComboBox.ItemsSource = ssoUsers;

            // Pre-select the matching user or pre-fill the text box with the provided email address
            User preSelectedUser = ssoUsers.FirstOrDefault(u =>
                string.Equals(u.SsoEmail, userEmail, StringComparison.OrdinalIgnoreCase));
            if (preSelectedUser != null)
            {
                _emailComboBox.SelectedItem = preSelectedUser;
            }
            else
            {
                // With no matching user, the text is pre-filled but nothing is selected, so
                // Continue sends it as typed.
                _emailComboBox.Text = userEmail;
            }

            // Detect typed changes; any change breaks the link with the selected user,
            // even when the typed text happens to match another user's email
            _emailComboBox.AddHandler(TextBoxBase.TextChangedEvent, new TextChangedEventHandler(_emailComboBox_TextChanged));
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            _emailComboBox.Focus();
        }

        private void _emailComboBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Clearing the selection and rewriting Text below raise TextChanged again. This flag
            // stops that re-entry.
            if (_isResettingSelection)
            {
                return;
            }

            // The selection no longer reflects the typed text once it diverges from
            // the selected user's email address
            if (!(_emailComboBox.SelectedItem is User selectedUser) || selectedUser.SsoEmail == _emailComboBox.Text)
            {
                return;
            }

            // The caret is saved so it can be put back where the user was typing after the text is
            // rewritten.
            var textBox = e.OriginalSource as TextBox;
            var typedText = _emailComboBox.Text;
            var caretIndex = textBox?.CaretIndex ?? typedText.Length;

            _isResettingSelection = true;
            try
            {
                // In an editable ComboBox, clearing the selection can also clear the text, so the
                // typed text is written back right after.
                _emailComboBox.SelectedIndex = -1;
                _emailComboBox.Text = typedText;
                if (textBox != null)
                {
                    textBox.CaretIndex = caretIndex;
                }
            }
            finally
            {
                _isResettingSelection = false;
            }
        }

        private void _titleDockPanel_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        private void _cancelButton_Click(object sender, RoutedEventArgs e)
        {
            // Canceled is raised before Close, while the window is still open.
            Canceled?.Invoke();
            Close();
        }

        private void _continueButton_Click(object sender, RoutedEventArgs e)
        {
            var email = _emailComboBox.Text?.Trim();
            if (string.IsNullOrEmpty(email))
            {
                ShowError("Please enter your organization email address.");
                return;
            }

            DiscoverUrlRequested?.Invoke(email);
        }

        public void ShowError(string errorMessage)
        {
            _errorMessageText.Text = errorMessage;
            _errorMessageText.Foreground = Brushes.Red;
        }
    }
}
