/*
 * Runs the application's startup sequence and exposes the shared settings, status and main-window
 * objects as static properties that other code reads after startup. Initialize first reads
 * command-line flags and consumes an installer options file, then upgrades per-user settings and
 * creates and loads every settings object. After that it chooses one of two modes. Dashboard mode
 * authenticates a remembered user, wires the dashboard services to one PubNub connection and opens
 * a dashboard window. Otherwise it opens the main window and links Windows session lock/unlock to
 * automatic log-out/log-in.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Microsoft.Win32;
using NLog;
using Telranor.Utilities;
using Telranor.eNet.Messenger;
using Telranor.eNet.Uploads;
using Telranor.eNet.Video.Settings;
using Telranor.eNet.Windows;
using Telranor.eNet.Authorization;
using Telranor.eNet.Updates;
using Telranor.eNet.Dashboard;
using Telranor.eNet.Workflow.Database;
using VelnoTor;
using PubNubSdk;
using System.Windows.Interop;

namespace Telranor.eNet
{
    static class Globals
    {
        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Created eagerly, unlike the other settings fields, which stay null until Initialize
        /// assigns them.
        /// </summary>
        private static Settings _settings = new Settings();
        internal static Window MainWindow { get => _mainWindow; set => _mainWindow = value; }
        private static Window _mainWindow;

        internal static StatusManager StatusManager { get => _statusManager; set => _statusManager = value; }
        private static StatusManager _statusManager;

        internal static Settings Settings { get => _settings; set => _settings = value; }
        internal static PasswordManager PasswordManager { get => _passwordManager; set => _passwordManager = value; }
        private static PasswordManager _passwordManager;

        internal static GroupSettings GroupSettings { get => _groupSettings; set => _groupSettings = value; }
        private static GroupSettings _groupSettings;

        internal static UserSettings UserSettings { get => _userSettings; set => _userSettings = value; }
        private static UserSettings _userSettings;

        internal static QuickMessageSettings QuickMessageSettings { get => _quickMessageSettings; set => _quickMessageSettings = value; }
        private static QuickMessageSettings _quickMessageSettings;

        internal static QuickTextSettings QuickTextSettings { get => _quickTextSettings; set => _quickTextSettings = value; }
        private static QuickTextSettings _quickTextSettings;

        internal static FolderMonitorSettings FolderMonitorSettings { get => _folderMonitorSettings; set => _folderMonitorSettings = value; }
        private static FolderMonitorSettings _folderMonitorSettings;

        internal static SipSettings SipSettings { get => _sipSettings; set => _sipSettings = value; }
        private static SipSettings _sipSettings;

        private static StatusViewModel _statusViewModel;
        private static eNet.Windows.PromptWindow _dashboardModeEmptyDeviceIdPrompt;

        public static async Task<bool> Initialize(string[] commandLineArgs)
        {
            // Must parse command line args before loading even general settings to know if launched at startup
            ParseCommandLineArgs(commandLineArgs);

            // Sets the feature flags before settings load, so loading and DetermineModeAndFeatures
            // can see them.
            ParseInstallerOptions();

            InitializeUserSettings();

            _groupSettings = new GroupSettings();
            _userSettings = new UserSettings();
            _quickMessageSettings = new QuickMessageSettings();
            _quickTextSettings = new QuickTextSettings();
            _folderMonitorSettings = new FolderMonitorSettings();
            _sipSettings = new SipSettings();
            // Load runs only after every settings object above has been created.
            _settings.Load();

            // Launched by the startup shortcut while launch-on-startup is off, Initialize returns
            // false without creating any window or services.
            if(_isStartupShortcut && !_settings.General.LaunchOnStartup) { return false; }

            if (!_settings.DetermineModeAndFeatures()) { return false; }

            _passwordManager = new PasswordManager();     
            _statusViewModel = new StatusViewModel();
            _statusManager = new StatusManager(_statusViewModel);

            if (_settings.Dashboard.RunInDashboardMode)
            {
                // If the server type name does not parse, serverType keeps its default enum value.
                Enum.TryParse(Globals.Settings.Messenger.GetServerType().ToString(), out VelnoTor.ServerType serverType);
                var midatraService = new VelnoTor.MidatraService(serverType, null);

                // Only the first user with RememberPassword set is used; with none, the service is
                // never authenticated here.
                var user = UserSettings.Users.Find(u => u.RememberPassword);
                if (user != null) { await midatraService.Authenticate(user.Username, user.Password, ""); }

                // Captures the synchronization context of the thread that called Initialize.
                var pubnubService = new PubNubService(new Authorization.DashboardCredentialService(midatraService), SynchronizationContext.Current);

                var serverSettingsService = new ServerSettingsService(midatraService, pubnubService, null);
                var cacheService = new CacheService(null, serverSettingsService);

                var dashboardService = new DashboardService(null, cacheService, null, null, null, pubnubService, null, serverSettingsService);
                var settingsService = new SettingsService(null, serverSettingsService);
                var uploadService = new UploadService(null, pubnubService);
                var updateService = new UpdateService(pubnubService, serverSettingsService);

                var dashboardControl = new DashboardControl(dashboardService, settingsService, uploadService, null, updateService, serverSettingsService);
                _mainWindow = new DashboardWindow(dashboardControl);

                // A non-numeric or empty id parses to 0. "42" gives 42 and a channel name ending
                // in ".42"; "" gives 0 and the prompt branch.
                int.TryParse(Settings.Dashboard.LocalDeviceId, out int localDeviceId);

                if (localDeviceId > 0)
                {
                    pubnubService.ConnectWithRetries(new Config(
                        localDeviceId,
                        0,
                        0,
                        Settings.Messenger.GetPubNubServerChannelName(),
                        $"{Settings.Messenger.PubNubAppName}.{Settings.Messenger.GetPunNubEnvironmentName()}.{localDeviceId}",
                        Settings.General.PubNubPresenceTimeoutInSeconds,
                        false,
                        null,
                        null));
                }
                else
                {
                    // Runs in the background because the window is not shown yet. It polls
                    // IsVisible every 300 ms, then moves to the UI dispatcher to build the prompt
                    // window.
                    Task.Factory.StartNew(() => {
                        while(!_mainWindow.IsVisible) { Task.Delay(300).Wait(); } // Wait until main window is visible
                        Application.Current.Dispatcher.Invoke(() => { ShowEmptyDeviceIdPrompt(_mainWindow); });
                    });
                    _logger.Error($"Dashboard Mode: Invalid Local Device Id - {localDeviceId}");
                }

                // Runs in both branches, so with an invalid id the settings load is still
                // requested with 0.
                await serverSettingsService.LoadSettings(localDeviceId);
            }
            else
            {
                MainWindow mainWindow = new MainWindow();
                // The three status text blocks share the view model that StatusManager was built
                // with, so its status updates appear in this window.
                mainWindow._generalStatusTextBlock.DataContext = _statusViewModel;
                mainWindow._callStatusTextBlock.DataContext = _statusViewModel;
                mainWindow._connectionTimerTextBlock.DataContext = _statusViewModel;
                _mainWindow = mainWindow;

                // The setting is read on each event, so toggling it takes effect without
                // resubscribing. Reasons other than lock and unlock are only logged.
                SystemEvents.SessionSwitch += new SessionSwitchEventHandler((object sender, SessionSwitchEventArgs args) => {
                    _logger.Info($"Session switch detected ({args.Reason})");
                    if (_settings.General.LogOutWhenSwitchingWindowsUsers)
                    {
                        if (args.Reason == SessionSwitchReason.SessionLock)
                        {
                            mainWindow.AuthService.LogOutProgramatically();                        
                        }
                        else if(args.Reason == SessionSwitchReason.SessionUnlock)
                        {
                            mainWindow.AuthService.LogInProgramatically();
                        }
                    }
                });
            }

            return true;
        }

        private static void ShowEmptyDeviceIdPrompt(Window window)
        {
            // Reuses a prompt that is still open and only brings it forward, so repeated calls
            // never stack several prompts.
            if(_dashboardModeEmptyDeviceIdPrompt == null || _dashboardModeEmptyDeviceIdPrompt.IsClosed)
            {
                _dashboardModeEmptyDeviceIdPrompt = new PromptWindow
                {
                    Owner = Window.GetWindow(window),
                    Title = "Empty Local Device ID",
                    Image = "/Resources/Buttons/HighResImages/info_gray_64x64.png",
                    Text = "Please set Local Device ID in Settings->Workflow->Dashboard",
                    ShowOkButton = true, 
                };
                _dashboardModeEmptyDeviceIdPrompt.Show();
            }
            else
            {
                _dashboardModeEmptyDeviceIdPrompt.Activate();
            }
        }

        private static void RestartApp()
        {
            // If MainModule is null, the method returns without starting a new process or shutting
            // down.
            ProcessModule pm = Process.GetCurrentProcess().MainModule;
            if (pm is null) { return; }
            Process.Start(pm.FileName);
            Application.Current.Shutdown();
        }

        public static void InitializeUserSettings()
        {
            // Perform initial upgrade for settings since file stores over-written each version, not per-user, for user e-Net settings
            if (Properties.Settings.Default.UpgradeRequired)
            {
                // Clearing the flag and saving makes later launches skip Upgrade until the flag
                // reads true again.
                Properties.Settings.Default.Upgrade();
                Properties.Settings.Default.UpgradeRequired = false;
                Properties.Settings.Default.Save();
            }
        }

        private static void ParseCommandLineArgs(string[] args)
        {
            foreach (string commandLineArg in args)
            {
                // The check is case-sensitive. The offset 9 is the length of "shortcut=", so
                // "shortcut=startup" passes "startup".
                if (commandLineArg.StartsWith("shortcut="))
                {
                    ParseShortcut(commandLineArg.Substring(9));
                }
            }
        }

        /// <summary>
        /// Consumes the installer's options file, if present, and enables the messenger and video features.
        /// Should be done before loading settings.
        /// </summary>
        private static void ParseInstallerOptions()
        {
            const string fileName = "options.txt";
            string optionFilePath = Path.Combine(Paths.GetGdAppDataDirectory(), "e-Net", fileName);

            // If option file doesnt exist, ignore it for built in development or if deployment installer is not specifying any options
            if (!File.Exists(optionFilePath)) { return; }

            try
            {
                // The contents are read but not used. The feature flags below are set whenever the
                // file existed, even if reading or deleting failed.
                File.ReadAllText(optionFilePath);
                File.Delete(optionFilePath);
            }
            catch { }

            _enableMessengerFeature = true;
            _enableVideoFeature = true;
        }

        private static void ParseShortcut(string shortcut)
        {
            // An empty value, or any value other than "startup", leaves the flag unchanged.
            if (string.IsNullOrEmpty(shortcut)) { return; }
            if (shortcut == "startup") 
            { 
                _isStartupShortcut = true;
            }
        }

        /// <summary>
        /// All three flags start false and are set only during Initialize, by ParseInstallerOptions
        /// and ParseShortcut.
        /// </summary>
        public static bool _enableMessengerFeature = false;
        public static bool _enableVideoFeature = false;
        public static bool _isStartupShortcut = false;
    }
}
