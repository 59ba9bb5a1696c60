/*
 * Owns the single alert window and a master list of alerts, so the window can be rebuilt and
 * refilled at any time. Adding and opening go through CreateAlertWindowIfNecessary, which builds a
 * new window when none exists or the last one reports closed. It hands the new window the stored
 * AlertManager and replays every stored alert into it. Closing the window snoozes each alert that
 * is not already snoozed.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.ComponentModel;

namespace Telranor.eNet.Alert
{
    internal class AlertWindowManager : IAlertWindowManager
    {
        private AlertManager _alertManager;
        /// <summary>
        /// Master copy of the current alerts; the window's list is rebuilt from it whenever a new
        /// window is created.
        /// </summary>
        private readonly List<IAlert> _alerts = new List<IAlert>();
        private AlertWindow _alertWindow;

        public AlertWindowManager()
        {
            CreateAlertWindowIfNecessary();
        }

        public void AddAlert(IAlert alert)
        {
            CreateAlertWindowIfNecessary();
            _alerts.Add(alert);
            // A freshly created window replayed the list before this alert was stored, so the
            // alert reaches the window exactly once.
            _alertWindow.AddAlert(alert);
        }

        public void RemoveAlert(IAlert alert)
        {
            _alerts.Remove(alert);
            _alertWindow?.RemoveAlert(alert);
        }

        public void OpenAlertWindow()
        {
            var justCreated = CreateAlertWindowIfNecessary();
            if (justCreated)
            {
                _alertWindow.Show();
            }

            // The owner is set to the application's main window, which CloseAlertWindow and the
            // window's own close handler then activate.
            if (_alertWindow.Owner == null)
            {
                _alertWindow.Owner = Application.Current.MainWindow;
            }

            if (_alertWindow.WindowState == WindowState.Minimized)
            {
                _alertWindow.WindowState = WindowState.Normal;
            }

            _alertWindow.Show();
            _alertWindow.Activate();
        }

        public void CloseAlertWindow()
        {
            if (_alertWindow == null || _alertWindow.IsClosed)
            {
                return;
            }

            try
            {
                _alertWindow.Hide();
                _alertWindow.Owner?.Activate();
            }
            catch (Exception)
            {
                // ignored
            }
        }

        private bool CreateAlertWindowIfNecessary()
        {
            if (_alertWindow == null || _alertWindow.IsClosed)
            {
                _alertWindow = CreateAlertWindow();
                if (_alertManager != null)
                {
                    _alertWindow.SetAlertManager(_alertManager);
                }
                _alerts.ForEach(_alertWindow.AddAlert);
                return true;
            }

            return false;
        }

        private AlertWindow CreateAlertWindow()
        {
            var alertWindow = new AlertWindow { Topmost = true };
            // Runs alongside the window's own Closing handler, which hides the window instead of
            // closing it.
            alertWindow.Closing += delegate (object sender, CancelEventArgs args)
            {
                foreach (var iAlert in _alerts)
                {
                    if (!iAlert.SoundInfo.IsSnoozed)
                    {
                        iAlert.Snooze(false);
                    }
                }
            };
            return alertWindow;
        }

        /// <summary>
        /// Stored for windows created later and also passed to the current one.
        /// </summary>
        public void SetAlertManager(AlertManager alertManager)
        {
            _alertManager = alertManager;
            _alertWindow.SetAlertManager(_alertManager);
        }

        public void SetDeviceAlertsStatus(bool? areAlertsEnabled, DateTime? nextAlertStatusChange = default)
        {
            _alertWindow.SetDeviceAlertsStatus(areAlertsEnabled, nextAlertStatusChange, false);
        }
    }
}
