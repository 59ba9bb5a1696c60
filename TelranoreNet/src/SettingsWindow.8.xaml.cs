/*
 * Keeps the state of a WPF settings window and exposes flags that XAML bindings can watch. Each
 * writable property stores its value and then raises PropertyChanged with its own name, so bound
 * controls re-read it. There is no equality check, so every assignment notifies, even one that
 * keeps the same value. IsClosed and VideoDevices are read-only to callers, and OnSettingsChanged
 * hands the window itself to its subscribers.
 */
namespace Telranor.eNet
{
    #region Using Directives

    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using Messenger;
    using Telemetry.Lifenet;
    using Video.Settings;

    #endregion

    public partial class SettingsWindow : Window, INotifyPropertyChanged
    {
        #region Fields

        /// <summary>
        /// Being readonly, these service references can only be assigned in an initializer or a
        /// constructor of this class.
        /// </summary>
        private readonly LifenetService _lifenetService;
        private readonly ServerSettingsService _serverSettingsService;
        private bool _isUsingLocalSettings;
        private bool _isLocalVideoRecordingEnabled;
        private FolderMonitorEditorWindow _folderMonitorEditorWindow;
        /// <summary>
        /// Each list keeps a pair of fields: the header of its currently sorted column and the
        /// direction of that sort.
        /// </summary>
        private GridViewColumnHeader _currentFolderMonitorSortedColumn;
        private ListSortDirection _currentFolderMonitorSortDirection;
        private bool _groupsAreDirty;
        private List<Facility> _groups;
        private Device _emptyDevice;
        private GroupEditorWindow _groupEditorWindow;
        private UserEditorWindow _userEditorWindow;
        private bool _usersAreDirty;
        private GridViewColumnHeader _currentUserSortedColumn;
        private ListSortDirection _currentUserSortDirection;
        private QuickMessageEditorWindow _quickMessageEditorWindow;
        private GridViewColumnHeader _currentQuickMessageSortedColumn;
        private ListSortDirection _currentQuickMessageSortDirection;
        private QuickTextEditorWindow _quickTextEditorWindow;
        private GridViewColumnHeader _currentQuickTextSortedColumn;
        private ListSortDirection _currentQuickTextSortDirection;

        #endregion

        #region Properties

        public bool IsClosed
        {
            get { return _isClosed; }
        }

        public bool IsFactoryAdmin
        {
            get { return _isFactoryAdmin; }
            set
            {
                _isFactoryAdmin = value;
                // The string must match the property name exactly, or bindings on IsFactoryAdmin
                // will not refresh.
                OnPropertyChanged("IsFactoryAdmin");
            }
        }

        public bool IsUsingLocalSettings
        {
            get { return _isUsingLocalSettings; }
            set
            {
                _isUsingLocalSettings = value;
                OnPropertyChanged("IsUsingLocalSettings");
            }
        }

        public bool IsLocalVideoRecordingEnabled
        {
            get { return _isLocalVideoRecordingEnabled; }
            set
            {
                _isLocalVideoRecordingEnabled = value;
                OnPropertyChanged("IsLocalVideoRecordingEnabled");
            }
        }

        /// <summary>
        /// Follows the same store-then-notify pattern as the flags above.
        /// </summary>
        public bool IsUsingZoomCustomizedSettings
        {
            get { return _isUsingZoomCustomizedSettings; }
            set
            {
                _isUsingZoomCustomizedSettings = value;
                OnPropertyChanged("IsUsingZoomCustomizedSettings");
            }
        }

        public DeviceViewModelCollection VideoDevices
        {
            get { return _videoDevices; }
        }

        #endregion

        #region Events

        /// <summary>
        /// The window is passed as the argument, so a handler can read the new settings from it.
        /// </summary>
        public delegate void OnSettingsChangedHandler(SettingsWindow window);

        public event OnSettingsChangedHandler OnSettingsChanged;

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Private Methods

        /// <summary>
        /// The null check is needed because raising an event with no subscribers would throw a
        /// NullReferenceException.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
