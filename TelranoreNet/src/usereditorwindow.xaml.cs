/*
 * Dialog for editing a User's fields and password. The window is its own DataContext, so its
 * controls bind to the User property. On OK, validation runs, then each binding is explicitly
 * pushed into the User and the password is copied over. DialogResult then reports true; Cancel or
 * Escape report false.
 */
using Telranor.eNet.Messenger;
using Telranor.eNet.Windows;
using Telranor.Utilities;
using Telranor.Wpf;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Telranor.eNet
{
    public partial class UserEditorWindow : Window
    {
        public UserEditorWindow()
        {
            InitializeComponent();
            Misc.ApplyWindowsClassicThemeWorkaround(this);
            // Lets the XAML bindings resolve against the User property.
            DataContext = this;
            Icon = Globals.Settings.GetIcon();
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            ResizeMode = ResizeMode.NoResize;
        }

        public User User { get => _user; set => _user = value; }
        /// <summary>
        /// Starts with a fresh User, so the bindings have a target even if the caller never assigns
        /// one.
        /// </summary>
        private User _user = new User();

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            _displayNameTextBox.Focus();
            // The password is copied into the control here rather than bound.
            _passwordControl.Password = User.Password;
        }

        private void _okButton_Click(object sender, RoutedEventArgs e)
        {
            OnOk();
        }

        private void _cancelButton_Click(object sender, RoutedEventArgs e)
        {
            OnCancel();
        }

        private void OnOk()
        {
            // A failed check leaves the window open with the user's input intact.
            if(!ValidateUser()) return;

            UpdateBindingSources();
            DialogResult = true;
            Close();
        }

        private void OnCancel()
        {
            DialogResult = false;
            Close();
        }

        private bool ValidateUser()
        {
            // Username is checked first, so when both fields are empty only the username warning
            // appears. Whitespace-only text passes.
            if (string.IsNullOrEmpty(_usernameTextBox.Text))
            {
                MessageBox.Show("Username field can't be empty.", "User Error", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
            else if (string.IsNullOrEmpty(_displayNameTextBox.Text))
            {
                MessageBox.Show("Display Name field can't be empty.", "User Error", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
            else
            {
                return true;
            }

            return false;
        }

        private void UpdateBindingSources()
        {
            // The null-conditional skips any control that has no binding on that property.
            _enabledCheckBox.GetBindingExpression(CheckBox.IsCheckedProperty)?.UpdateSource();
            _displayNameTextBox.GetBindingExpression(TextBox.TextProperty)?.UpdateSource();
            _usernameTextBox.GetBindingExpression(TextBox.TextProperty)?.UpdateSource();
            _rememberPasswordCheckBox.GetBindingExpression(CheckBox.IsCheckedProperty)?.UpdateSource();
            _isSsoCheckBox.GetBindingExpression(CheckBox.IsCheckedProperty)?.UpdateSource();
            _ssoEmailTextBox.GetBindingExpression(TextBox.TextProperty)?.UpdateSource();
            _user.Password = _passwordControl.Password;
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            // Return acts as OK, so it also runs validation. Only Escape and Return are marked
            // handled; other keys pass through.
            if (e.Key == Key.Escape) { OnCancel(); }
            else if (e.Key == Key.Return) { OnOk(); }
            else { return; }
            e.Handled = true;
        }
    }
}
