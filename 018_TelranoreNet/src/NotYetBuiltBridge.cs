// Build scaffolding, not part of the program: while 018 is brought into the build folder by
// folder, the files already built use a few members of files that are still `not yet built`.
// Those members stand here as exact copies of their declarations in the files named below. When
// such a file is built, its copy here is deleted; the last of the 018 issues deletes this file.
using System.Windows;

namespace Telranor.eNet
{
    // Copy of members of globals.cs.
    static class Globals
    {
        private static Settings _settings = new Settings();
        internal static Window MainWindow { get => _mainWindow; set => _mainWindow = value; }
        private static Window _mainWindow;

        internal static StatusManager StatusManager { get => _statusManager; set => _statusManager = value; }
        private static StatusManager _statusManager;

        internal static Settings Settings { get => _settings; set => _settings = value; }
        internal static PasswordManager PasswordManager { get => _passwordManager; set => _passwordManager = value; }
        private static PasswordManager _passwordManager;

        internal static Messenger.GroupSettings GroupSettings { get => _groupSettings; set => _groupSettings = value; }
        private static Messenger.GroupSettings _groupSettings;

        internal static Messenger.UserSettings UserSettings { get => _userSettings; set => _userSettings = value; }
        private static Messenger.UserSettings _userSettings;

        internal static Messenger.QuickMessageSettings QuickMessageSettings { get => _quickMessageSettings; set => _quickMessageSettings = value; }
        private static Messenger.QuickMessageSettings _quickMessageSettings;

        internal static Messenger.QuickTextSettings QuickTextSettings { get => _quickTextSettings; set => _quickTextSettings = value; }
        private static Messenger.QuickTextSettings _quickTextSettings;

        internal static Messenger.FolderMonitorSettings FolderMonitorSettings { get => _folderMonitorSettings; set => _folderMonitorSettings = value; }
        private static Messenger.FolderMonitorSettings _folderMonitorSettings;

        public static bool _enableMessengerFeature = false;
        public static bool _enableVideoFeature = false;
    }

    // Copy of a member of MainWindow.xaml.cs.
    public partial class MainWindow
    {
        public enum ServerType
        {
            Gd,
            SignalR,
            Workflow,
            Zoom,
            Config
        }
    }
}

namespace Telranor.eNet.Tracking
{
    // Copy of members of Tracking/Trip.cs.
    public class Trip
    {
        public string Guid { get; set; }
        public Messenger.Priorities Priority { get; set; }
        public string AmbulanceDisplayName { get; set; } = "";
        public bool IsArrived { get; private set; }
        public System.DateTime? ArrivalTime { get; set; }
    }

    // Copy of members of Tracking/TrackingControl.xaml.cs.
    public partial class TrackingControl
    {
        public static double USA_LATITUDE = 37.5445773208558;
        public static double USA_LONGITUDE = -95.7568359375;
        public static double USA_ZOOM = 5;
    }
}

namespace Telranor.eNet.Messenger
{
    // Copies of enums of Messenger/MessengerTypes.cs.
    public enum AlarmTypes
    {
        None,
        Silent,
        Audible
    }

    public enum Priorities
    {
        Undefined,
        Low,
        Medium,
        High
    }

    public enum ServerType
    {
        Undefined,
        Production,
        Staging,
        Development,
        Primary,
        Secondary,
        Localhost,
        Local
    }
}
