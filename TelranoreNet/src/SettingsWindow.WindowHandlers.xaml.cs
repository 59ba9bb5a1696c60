/*
 * Handles the settings window's lifecycle. The constructor binds the window to itself, sets the
 * icon, builds the groups and stores the two services. On load, the window is marked open, the
 * assembly version is shown, and the Lifenet tab is hidden when there is no account. The last
 * selected tabs are then restored and the settings are loaded. On closing, the selected index of
 * each of seven tab controls is written to user settings and saved. Save validates the settings,
 * then stores them and closes, while Cancel only closes.
 */
using Telranor.eNet.Messenger;
using Telranor.eNet.Windows;
using Telranor.eNet.Properties;
using Telranor.eNet.Telemetry.Lifenet;
using Telranor.eNet.Video.Settings;
using Telranor.Utilities;
using NLog;
using System;
using System.Collections.ObjectModel;
using System.Media;
using System.Reflection;
using System.Windows;
using System.Windows.Media;

namespace Telranor.eNet
{
    /// <summary>
    /// Interaction logic for SettingsWindow.xaml
    /// </summary>
    public partial class SettingsWindow : Window, System.ComponentModel.INotifyPropertyChanged
    {
        private readonly NLog.Logger _logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Starts true, becomes false in Window_Loaded and true again in Window_Closed, so it reads
        /// true both before loading and after closing.
        /// </summary>
        private bool _isClosed = true;
        private bool _isFactoryAdmin = true;
        /// <summary>
        /// Read once from the global video settings when the window is constructed.
        /// </summary>
        private bool _isUsingZoomCustomizedSettings = Globals.Settings.Video.UseCustomizedZoom;
        private DeviceViewModelCollection _videoDevices = new DeviceViewModelCollection();
        private SoundPlayer _soundPlayer = new SoundPlayer();

        private ObservableCollection<FolderMonitor> _folderMonitors = new ObservableCollection<FolderMonitor>();
        private ObservableCollection<Device> _availableDevices = new ObservableCollection<Device>();
        private ObservableCollection<Device> _groupDevices = new ObservableCollection<Device>();

        private ObservableCollection<User> _users = new ObservableCollection<User>();
        private ObservableCollection<QuickMessage> _quickMessages = new ObservableCollection<QuickMessage>();
        public ObservableCollection<FontFamily> FontNames { get; } = new ObservableCollection<FontFamily>();
        private ObservableCollection<QuickText> _quickTexts = new ObservableCollection<QuickText>();

        public SettingsWindow(LifenetService lifenetService, ServerSettingsService serverSettingsService)
        {
            InitializeComponent();
            Misc.ApplyWindowsClassicThemeWorkaround(this); // Workaround for a Visual Studio issue. Refer to https://github.com/dotnet/wpf/issues/4713.

            // Binding to the window itself lets XAML bindings reach its own properties, such as
            // FontNames.
            DataContext = this;

            Icon = Globals.Settings.GetIcon();
            InitializeGroups();

            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            ResizeMode = ResizeMode.CanResize;

            // These are assigned after InitializeComponent and InitializeGroups, so neither of
            // those calls sees the services yet.
            _lifenetService = lifenetService;
            _serverSettingsService = serverSettingsService;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            _isClosed = false;
            _versionLabel.Content = Assembly.GetExecutingAssembly().GetName().Version.ToString();

            // The null-conditional also collapses the tab when no service was passed, because the
            // whole expression is then null.
            _lifenetTabItem.Visibility = _lifenetService?.LifenetAccountId == null ? Visibility.Collapsed : Visibility.Visible;

            // Tab selection is restored before LoadSettings, so the settings load into a window
            // whose tabs are already in place.
            LoadLastSelectedTab();
            LoadSettings();
        }

        /// <summary>
        /// Save the selected tabs.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Both Save and Cancel end in Close, and so does the title-bar close button, so the
            // tab positions are persisted whichever way the window is dismissed.
            Properties.Settings.Default.MainSettingsTabIndex = _mainSettingsTabControl.SelectedIndex;
            Properties.Settings.Default.GeneralSettingsTabIndex = _generalSettingsTabControl.SelectedIndex;
            Properties.Settings.Default.VideoCallSettingsTabIndex = _videoSettingsTabControl.SelectedIndex;
            Properties.Settings.Default.MessengerSettingsTabIndex = _messengerSettingsTabControl.SelectedIndex;
            Properties.Settings.Default.TelemetrySettingsTabIndex = _telemetrySettingsTabControl.SelectedIndex;
            Properties.Settings.Default.TrackingSettingsTabIndex = _trackingSettingsTabControl.SelectedIndex;
            Properties.Settings.Default.WorkflowSettingsTabIndex = _workflowSettingsTabControl.SelectedIndex;

            // Without this call, the assigned indices would stay in memory and be lost when the
            // application exits.
            Properties.Settings.Default.Save();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            _isClosed = true;
        }

        private void LoadLastSelectedTab()
        {
            // Each index is applied as stored; out-of-range values are handled by the tab control,
            // not checked here.
            _mainSettingsTabControl.SelectedIndex = Properties.Settings.Default.MainSettingsTabIndex;
            _generalSettingsTabControl.SelectedIndex = Properties.Settings.Default.GeneralSettingsTabIndex;
            _videoSettingsTabControl.SelectedIndex = Properties.Settings.Default.VideoCallSettingsTabIndex;
            _messengerSettingsTabControl.SelectedIndex = Properties.Settings.Default.MessengerSettingsTabIndex;
            _telemetrySettingsTabControl.SelectedIndex = Properties.Settings.Default.TelemetrySettingsTabIndex;
            _trackingSettingsTabControl.SelectedIndex = Properties.Settings.Default.TrackingSettingsTabIndex;
            _workflowSettingsTabControl.SelectedIndex = Properties.Settings.Default.WorkflowSettingsTabIndex;
        }

        private void _cancelButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void _saveButton_Click(object sender, RoutedEventArgs e)
        {
            // When validation fails, nothing is saved and the window stays open so the user can
            // correct the input.
            if (ValidateSettings())
            {
                SaveSettings();
                // Closing after saving also triggers Window_Closing, which stores the tab
                // positions.
                Close();
            }
        }
    }
}
