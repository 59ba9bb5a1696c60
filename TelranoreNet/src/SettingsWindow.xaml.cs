/*
 * Code-behind for a settings window that exposes flags to XAML data binding; each public setter
 * stores its value in a backing field and then calls OnPropertyChanged, so bound controls re-read
 * it. The window also keeps references to several editor windows, a dirty flag for groups and
 * another for users, and a header and direction pair for each of four sortable lists.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Telranor.Wpf;
using System.Net.Security;
using Telranor.eNet.Messenger;
using Telranor.eNet.Video;
using Telranor.eNet.Video.Settings;
using Telranor.eNet.Workflow;
using NLog;
using Telranor.eNet.Telemetry.Lifenet;
using System.Windows.Interop;
using Microsoft.Win32;
using System.Security.Cryptography.X509Certificates;
using System.IO.Compression;

namespace Telranor.eNet
{
    /// <summary>
    /// Interaction logic for SettingsWindow.xaml
    /// </summary>
    public partial class SettingsWindow : Window, INotifyPropertyChanged
    {
        private readonly LifenetService _lifenetService;
        private readonly ServerSettingsService _serverSettingsService;        
        private bool _isUsingLocalSettings;
        private bool _isLocalVideoRecordingEnabled;
        private bool _isFolderMonitorServerManaged;
        private FolderMonitorEditorWindow _folderMonitorEditorWindow;
        /// <summary>
        /// Each header field is paired with the direction field after it, so the column and the
        /// sort order for one list stay together.
        /// </summary>
        private GridViewColumnHeader _currentFolderMonitorSortedColumn;
        private ListSortDirection _currentFolderMonitorSortDirection;
        private bool _groupsAreDirty;
        private List<Facility> _groups;
        private Messenger.Device _emptyDevice;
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

        /// <summary>
        /// IsClosed has no setter, so bindings can only read it.
        /// </summary>
        public bool IsClosed
        {
            get { return _isClosed; }
        }

        public event OnSettingsChangedHandler OnSettingsChanged;

        /// <summary>
        /// The setter raises PropertyChanged on every assignment, even when the new value equals
        /// the old one, so listeners can be notified repeatedly.
        /// </summary>
        public bool IsFactoryAdmin
        {
            get { return _isFactoryAdmin; }
            set 
            { 
                _isFactoryAdmin = value;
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

        public bool IsUsingZoomCustomizedSettings
        {
            get { return _isUsingZoomCustomizedSettings; }
            set 
            { 
                _isUsingZoomCustomizedSettings = value;
                OnPropertyChanged("IsUsingZoomCustomizedSettings");
            }
        }

        /// <summary>
        /// VideoDevices has only a getter and raises no change notification, so a binding keeps
        /// whatever collection instance it read first.
        /// </summary>
        public DeviceViewModelCollection VideoDevices
        {
            get { return _videoDevices; }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The name passed in must match the property name exactly, because bindings compare it to
        /// their path and ignore any other name; the null check skips raising when nothing is
        /// subscribed.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
