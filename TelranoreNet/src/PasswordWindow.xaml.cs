// Written for this build: the password prompt that the settings, the login window and the message
// and case lists open was missing. It hands the typed password to Globals.PasswordManager and
// raises OnAuthorized with the level it gives.
using System;
using System.Windows;

namespace Telranor.eNet
{
    public partial class PasswordWindow : Window
    {
        private bool _isClosed = true;

        internal event Action<PasswordManager.AuthorizationLevels> OnAuthorized;

        public bool IsClosed { get { return _isClosed; } }

        public PasswordWindow()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            _isClosed = false;
            _passwordBox.Focus();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            _isClosed = true;
        }

        private void _okButton_Click(object sender, RoutedEventArgs e)
        {
            PasswordManager.AuthorizationLevels level = Globals.PasswordManager.Authorize(_passwordBox.Password);
            if (level == PasswordManager.AuthorizationLevels.None)
            {
                _errorTextBlock.Text = "Invalid password";
                _passwordBox.Clear();
                return;
            }

            Close();
            OnAuthorized?.Invoke(level);
        }
    }
}
