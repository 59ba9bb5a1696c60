// Written for this build: the login window that LoginWindowManager opens was missing. It holds the
// fields and events that the manager reads, in the plainest form: a saved or typed user name, a
// password, the user/device account switch, the two status lines and the buttons.
using System;
using System.Linq;
using System.Windows;
using Telranor.eNet.Windows;

namespace Telranor.eNet.Authorization
{
    public partial class LoginWindow : Window
    {
        private readonly ServerSettingsService _serverSettingsService;
        private bool _isClosed = true;
        private PasswordWindow _passwordWindow;

        public Action<User> UserLoggedInLocally;
        public Action LogOutUserButtonClicked;
        public Action LogOutParentButtonClicked;
        public Action CancelAutoLoginButtonClicked;
        public Action SsoLoginButtonClicked;
        public Action<bool> DeviceModeChanged;

        public bool IsClosed { get { return _isClosed; } }

        public LoginWindow(ServerSettingsService serverSettingsService)
        {
            InitializeComponent();
            _serverSettingsService = serverSettingsService;
            UpdateDeviceControlsVisibilityBasedOnUserCount();
            LoadUsers();
        }

        private bool IsDeviceMode => _deviceModeCheckBox.IsChecked == true;

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            _isClosed = false;
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            _isClosed = true;
        }

        /// <summary>
        /// Lists the saved users of the shown mode: parents in device mode, the others otherwise.
        /// </summary>
        private void LoadUsers()
        {
            _userNameComboBox.ItemsSource = Globals.UserSettings?.Users.Where(u => u.Enabled && u.IsParent == IsDeviceMode).ToList();
            _userNameComboBox.SelectedItem = (_userNameComboBox.ItemsSource as System.Collections.Generic.List<User>)?.FirstOrDefault(u => u.IsDefault);
        }

        private void _userNameComboBox_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            _passwordBox.Password = (_userNameComboBox.SelectedItem as User)?.Password ?? "";
        }

        private void _deviceModeCheckBox_Changed(object sender, RoutedEventArgs e)
        {
            LoadUsers();
            DeviceModeChanged?.Invoke(IsDeviceMode);
        }

        /// <summary>
        /// A saved user with the typed name is used as it is, with the typed password; any other
        /// name logs in as a new, unsaved user.
        /// </summary>
        private User GetEnteredUser()
        {
            string userName = (_userNameComboBox.SelectedItem as User)?.Username ?? _userNameComboBox.Text?.Trim();
            User user = Globals.UserSettings?.Users.FirstOrDefault(u => u.Username == userName)
                        ?? new User { Username = userName, DisplayName = userName, IsParent = IsDeviceMode };
            user.Password = _passwordBox.Password;
            return user;
        }

        private void _logInButton_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(_userNameComboBox.Text))
            {
                return;
            }

            User user = GetEnteredUser();
            RunWithDeviceAccountPassword(() => UserLoggedInLocally?.Invoke(user));
        }

        private void _logOutButton_Click(object sender, RoutedEventArgs e)
        {
            if (IsDeviceMode)
            {
                RunWithDeviceAccountPassword(() => LogOutParentButtonClicked?.Invoke());
            }
            else
            {
                LogOutUserButtonClicked?.Invoke();
            }
        }

        /// <summary>
        /// The device account changes only after the admin password when the server asks for it.
        /// </summary>
        private void RunWithDeviceAccountPassword(Action action)
        {
            if (!IsDeviceMode || _serverSettingsService?.RequireAdminPasswordToChangeDeviceAccount != true || !Globals.PasswordManager.IsPasswordTimedOut)
            {
                action();
                return;
            }

            if (_passwordWindow == null || _passwordWindow.IsClosed)
            {
                _passwordWindow = new PasswordWindow { Owner = this };
                _passwordWindow.OnAuthorized += level =>
                {
                    if (level != PasswordManager.AuthorizationLevels.None)
                    {
                        action();
                    }
                };
                _passwordWindow.Show();
            }
            else
            {
                _passwordWindow.Activate();
            }
        }

        private void _logInSSOButton_Click(object sender, RoutedEventArgs e)
        {
            SsoLoginButtonClicked?.Invoke();
        }

        private void _cancelAutoLoginButton_Click(object sender, RoutedEventArgs e)
        {
            CancelAutoLoginButtonClicked?.Invoke();
        }

        private void _closeButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Shows the logged-in parent in device mode.
        /// </summary>
        public void SetLoggedInUser(User user)
        {
            _deviceModeCheckBox.IsChecked = user.IsParent;
            _userNameComboBox.Text = user.Username;
        }

        public void SetStatusText(StatusText statusText)
        {
            var textBlock = statusText.Type == StatusType.LoggedInUser ? _loggedInUserTextBlock : _loggedInDeviceTextBlock;
            textBlock.Text = statusText.Text;
            textBlock.Foreground = statusText.Brush;
        }

        /// <summary>
        /// The device account switch and line show only when a parent (device) user is saved.
        /// </summary>
        public void UpdateDeviceControlsVisibilityBasedOnUserCount()
        {
            bool hasDeviceUsers = Globals.UserSettings?.Users.Any(u => u.IsParent) == true || IsDeviceMode;
            var visibility = hasDeviceUsers ? Visibility.Visible : Visibility.Collapsed;
            _deviceModeCheckBox.Visibility = visibility;
            _loggedInDeviceLabel.Visibility = visibility;
            _loggedInDeviceTextBlock.Visibility = visibility;
        }

        public void SetAutoLogin(bool isAutoLogin)
        {
            _cancelAutoLoginButton.Visibility = isAutoLogin ? Visibility.Visible : Visibility.Collapsed;
            _logInButton.IsEnabled = !isAutoLogin;
        }
    }
}
