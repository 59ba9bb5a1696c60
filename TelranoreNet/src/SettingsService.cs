/*
 * Decides how the settings window opens: directly at the session's current authorization level, at
 * Admin when no settings password is required, or behind a password prompt whose success opens it.
 * The password window and the settings window are each kept as one instance and reused while open.
 * Change notifications from the settings window are forwarded to SettingsChanged. Device lists and
 * the server-managed folder-monitor state are pushed into the open window.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using Telranor.eNet.Messenger;
using Telranor.eNet.Telemetry.Lifenet;
using Telranor.eNet.Video.Settings;

namespace Telranor.eNet
{
    public class SettingsService
    {
        private readonly LifenetService _lifenetService;
        private readonly ServerSettingsService _serverSettingsService;

        private PasswordWindow _passwordWindow;
        private SettingsWindow _settingsWindow;
        /// <summary>
        /// Owner and devices are stored because, on the password path, the settings window is
        /// created later from the OnAuthorized callback.
        /// </summary>
        private Window _owner;
        private ICollection<Device> _availableDevices = null;

        /// <summary>
        /// A public delegate field. The lambda below reads it at each change, so handlers assigned
        /// after the window is created are still called.
        /// </summary>
        public Action<ChangedSettings> SettingsChanged;

        public SettingsService(LifenetService lifenetService, ServerSettingsService serverSettingsService)
        {
            this._lifenetService = lifenetService;
            this._serverSettingsService = serverSettingsService;
        }

        public void ShowSettingsWindow(Window owner, ICollection<Device> availableDevices = null)
        {
            _owner = owner;
            _availableDevices = availableDevices;

            // Checks run in this order. Holding Left Ctrl forces the prompt even when the session
            // has not timed out. Otherwise a live session reuses its level, a disabled password
            // grants Admin, and only then is the prompt shown.
            if (Keyboard.IsKeyDown(Key.LeftCtrl))
            {
                ShowPasswordWindow();
            }
            else if (!Globals.PasswordManager.IsPasswordTimedOut)
            {
                ShowSettingsWindow(Globals.PasswordManager.AuthorizationLevel);
            }
            else if (!Globals.Settings.Misc.EnableSettingsPassword)
            {
                ShowSettingsWindow(PasswordManager.AuthorizationLevels.Admin);
            }
            else
            {
                ShowPasswordWindow();
            }
        }

        private void ShowPasswordWindow()
        {
            if (_passwordWindow == null || _passwordWindow.IsClosed)
            {
                _passwordWindow = new PasswordWindow { Owner = _owner };
                // The prompt's result goes to the private overload, where a None level opens
                // nothing.
                _passwordWindow.OnAuthorized += ShowSettingsWindow;
                _passwordWindow.Show();
            }
            else
                _passwordWindow.Activate();
        }

        private void ShowSettingsWindow(PasswordManager.AuthorizationLevels authorizationLevel)
        {
            if (authorizationLevel == PasswordManager.AuthorizationLevels.None)
            {
                return;
            }

            // A closed window counts as missing and is rebuilt, since a closed WPF window cannot
            // be shown again.
            bool firstLoad = _settingsWindow == null || _settingsWindow.IsClosed;

            bool isServerManagedNow = _serverSettingsService.IsFolderMonitorConfigServerManaged;
            if (firstLoad)
            {
                _settingsWindow = new SettingsWindow(_lifenetService, _serverSettingsService);
                _settingsWindow.OnSettingsChanged += (settings) =>
                {
                    SettingsChanged?.Invoke(settings);
                };
                // Set only when the window is created. A later call at a different level reuses
                // the open window without changing this.
                _settingsWindow.IsFactoryAdmin = authorizationLevel == PasswordManager.AuthorizationLevels.FactoryAdmin;
                _settingsWindow.IsUsingLocalSettings = !Globals.Settings.Messenger.DownloadSettingsFromServer;
                _settingsWindow.Owner = _owner;
                _settingsWindow.OnDevicesLoaded(_availableDevices);
                _settingsWindow.IsFolderMonitorServerManaged = isServerManagedNow;
                _settingsWindow.Show();
                // Detaches the closing window from its owner.
                _settingsWindow.Closing += (sender, args) =>
                {
                    _settingsWindow.Owner = null;
                };
            }
            else
            {
                // Subsequent calls: check if the server-managed state has changed
                // while the window is already open.
                bool wasServerManaged = _settingsWindow.IsFolderMonitorServerManaged;
                _settingsWindow.IsFolderMonitorServerManaged = isServerManagedNow;
                // Reloads when the state has flipped or is server-managed now. For example,
                // false→true and true→true reload, while false→false does not.
                if (wasServerManaged != isServerManagedNow || isServerManagedNow)
                {
                    _settingsWindow.LoadFolderMonitors();
                }
            }

            _settingsWindow.Activate();
        }

        public void OnDevicesLoaded(ICollection<Device> availableDevices)
        {
            // Devices that arrive while no settings window is open are not stored. The next window
            // gets the list last passed to ShowSettingsWindow.
            if (_settingsWindow == null || _settingsWindow.IsClosed)
            {
                return;
            }
            else
            {
                _settingsWindow.OnDevicesLoaded(availableDevices);
            }
        }
    }
}
