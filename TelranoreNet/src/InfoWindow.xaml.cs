// Written for this build: the info window that the main window and the dashboard open was missing.
// It shows the version, the signed-in account and the home screen config, and offers the jobs of
// the services it is handed (each may be null): upload the logs, check for updates, reload the
// home screen.
using System;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using Telranor.eNet.Authorization;
using Telranor.eNet.HomeScreen;
using Telranor.eNet.Updates;
using Telranor.eNet.Uploads;

namespace Telranor.eNet
{
    public partial class InfoWindow : Window
    {
        /// <summary>
        /// Any of these services may be null, and each one is only used through a button that the
        /// constructor enables or shows for it.
        /// </summary>
        private readonly AuthService _authService;
        private readonly UploadService _uploadService;
        private readonly HomeScreenService _homeScreenService;
        private readonly UpdateService _updateService;
        /// <summary>
        /// The field starts true and turns false only on Loaded, so a window that has been
        /// constructed but not yet shown reports itself as closed.
        /// </summary>
        private bool _isClosed = true;

        public bool IsClosed { get { return _isClosed; } }

        public InfoWindow(AuthService authService, UploadService uploadService, HomeScreenService homeScreenService, UpdateService updateService)
        {
            InitializeComponent();
            _authService = authService;
            _uploadService = uploadService;
            _homeScreenService = homeScreenService;
            _updateService = updateService;

            // The click handlers call their services without null checks. Disabling or collapsing
            // the buttons here is what keeps a null service from being reached.
            _uploadLogsButton.IsEnabled = _uploadService != null;
            _checkForUpdatesButton.IsEnabled = _updateService != null;
            _reloadConfigButton.Visibility = _homeScreenService != null ? Visibility.Visible : Visibility.Collapsed;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            _isClosed = false;
            _versionTextBlock.Text = "Version " + Assembly.GetExecutingAssembly().GetName().Version;
            // With no auth service, or no logged-in account, the lookup falls back to
            // Account.Null.
            Account account = _authService?.LoggedInStandardOrParentAccount ?? Account.Null;
            _userTextBlock.Text = account.IsLoggedIn ? $"Logged in as {account.User.DisplayName} ({account.Device.Alias}, device {account.Device.Id})" : "Not logged in";
            ShowConfig();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            _isClosed = true;
        }

        private void ShowConfig()
        {
            var config = _homeScreenService?.Config;
            // A null service or config leaves the text empty. Otherwise it reads, for example,
            // "Home screen config 12, version 3 (source)".
            _configTextBlock.Text = config == null ? "" : $"Home screen config {config.Id}, version {config.Version} ({_homeScreenService.ConfigSource})";
        }

        private async void _uploadLogsButton_Click(object sender, RoutedEventArgs e)
        {
            _statusTextBlock.Text = "Uploading logs...";
            // The upload runs on the thread pool so the window stays responsive. The await then
            // resumes on the UI thread, where the status text is set.
            bool uploaded = await Task.Run(() => _uploadService.UploadLogs());
            _statusTextBlock.Text = uploaded ? "Logs uploaded" : "Error uploading logs";
        }

        private async void _checkForUpdatesButton_Click(object sender, RoutedEventArgs e)
        {
            _statusTextBlock.Text = "Checking for updates...";
            ReturnCode returnCode = await _updateService.CheckForUpdates(new UpdateOptions { HideGuiWhenNoUpdatesAvailable = false });
            // Any return code other than the two known outcomes is shown as an error, with the
            // code's name.
            _statusTextBlock.Text = returnCode == ReturnCode.NoUpdatesAvailable ? "No updates available" : returnCode == ReturnCode.UpdatesAvailable ? "Updates available" : $"Error checking for updates ({returnCode})";
        }

        private async void _reloadConfigButton_Click(object sender, RoutedEventArgs e)
        {
            // ShowConfig runs only after the reload has finished, so the text shows the config
            // that was fetched.
            await _homeScreenService.GetLatestConfigAndUpdateHomeScreen(true);
            ShowConfig();
        }

        private void _closeButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
