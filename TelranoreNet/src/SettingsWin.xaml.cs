/*
 * Code-behind for the settings window: it validates integer input, warns when a new SIP URI lacks
 * the required domain text, and checks the edited settings. Nothing closes while the connection
 * address list is empty. _ReviewChangedSettings compares the edited values with SettingsManager
 * and ConfigSettings, writes the address and registration code lists back, and applies them to app
 * settings. It then picks one of two paths: store the change set in _changedSettings for a later
 * restart, or disconnect and send the user back to the SIP credentials screen. The checkbox
 * handlers flip Enabled on the facility or group bound to the clicked row, and group changes also
 * update the parent group in the tree.
 */
using Telranor.Eclipse.DocumentManagement;
using Telranor.eNet.Windows;
using Telranor.eNet.Managers;
using Telranor.eNet.Utils;
using Telranor.eNet.Video.Managers;
using Telranor.Utilities;
using Microsoft.AspNet.SignalR.Client.Http;
using System;
using System.ComponentModel;
using System.Device.Location;
using System.Linq;
using System.Net.Sockets;
using Telranor.eNet.Video.Settings;
using System.Windows;
using System.Windows.Controls;
using Application = System.Windows.Application;
using Message = Telranor.eNet.Entities.Message;
using MessageBox = System.Windows.MessageBox;
using AutoMapper;
using System.Net.Http.Headers;
using eNet.Services;
using Telranor.eNet.Notifications.Settings;

namespace Telranor.eNet
{
    public partial class SettingsWindow : Window, INotifyPropertyChanged
    {
        public delegate void OnSettingsChangedHandler(ChangedSettings changedSettings);


        /// <summary>
        /// WPF binding rule that hands the raw text to ValidationHelper.IsIntegerInRange and turns
        /// a rejection into a failed result with a fixed message.
        /// </summary>
        class IntegerValidationRule : ValidationRule
        {
            public override ValidationResult Validate(
    object value, System.Globalization.CultureInfo cultureInfo)
            {
                if (!ValidationHelper.IsIntegerInRange((string)value))
                {
                    return new ValidationResult(false,
                          "Value must be an integer.");
                }
                else
                {
                    return new ValidationResult(true, null);
                }
            }
        }
        
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors"), System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Security", "CA2109:ReviewVisibleEventHandlers"), System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
        private void SipChangedHandler(string newUri, string requiredText, string exampleText)
        {
            // A null URI skips the check, and the match is a case-insensitive substring test:
            // "sip.Abc.local" passes for a required text of "abc.local", while "sip.other.local"
            // brings up the warning.
            if (newUri != null && !newUri.ToLower().Contains(requiredText.ToLower()))
            {
                // The warning only informs the user; the URI is neither rejected nor reset here.
                MessageBox.Show(
                    "Your new SIP domain URL does not match this site's server! \n" +
                    "It must include at least part of your DNS name!\n" +
                    "Example:\n" + exampleText + "\n" + requiredText,
                    "New SIP Domain Mismatch",
                    MessageBoxButton.OK,
                    MessageBoxImage.Hand);
            }
        }

        private void OnSettingsLoaded(object sender, RoutedEventArgs e)
        {
            // Refreshes data bindings.
            RefreshDataGrids();
        }

        private void _okButton_Click(object sender, RoutedEventArgs e)
        {
            // At least one connection address is required; on an empty list the method returns
            // before CloseWindow, so the window stays open for correction.
            if (_socketAddressListBox.Items.Count == 0)
            {
                MessageBox.Show(
                    "You must enter at least one connection IP address in the Connection IP Address field.\n\nPlease enter a value and try again.",
                    "Required Information Missing",
                    MessageBoxButton.OK,
                    MessageBoxImage.Hand);
                return;
            }

            CloseWindow();
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2100:Review SQL queries for security vulnerabilities")]
        private bool _ReviewChangedSettings()
        {
            var changedSettings = new ChangedSettings();

            // The comparison with Equals is case-sensitive, so a URI that differs from the stored
            // one only by letter case counts as changed.
            changedSettings._haveUriChanged = ((string)_jalnoDexUriTextBox.Text != null && !((string)_jalnoDexUriTextBox.Text).Equals(SettingsManager.JalnoDexUri));
            changedSettings._haveFacilitiesChanged = ConfigSettings.Get().FacilitiesHaveChanged();
            changedSettings._haveGroupUsersChanged = ConfigSettings.Get().GroupUsersHaveChanged();
            changedSettings._haveOrganizationUriChanged = ConfigSettings.Get().OrganizationUriHaveChanged();

            // The list box contents are copied into SettingsManager before the socket change check
            // on the next line, so that check runs against the edited addresses.
            ListBoxHelper.Update(SettingsManager.ConnectionIpAddresses, _socketAddressListBox);
            changedSettings._haveSocketIpAddressesChanged = ConfigSettings.Get().SocketIpAddressesHaveChanged();
            // Registration codes are replaced as a whole list rather than merged, so removals in
            // the list box take effect as well.
            SettingsManager.RegistrationCodes = _registrationCodesListBox.Items.Cast<RegistrationCodeItem>().ToList();

            // Runs only after every edited value has been written back, so the app settings
            // receive the full set at once.
            ConfigSettings.ApplyToAppSettings();

            /* By default, we reload all the config changes. 
             * However, can only reload and update if were in connecting state.
             * If isn't in connecting view, then we only update the config when restart the app.
             * This is to prevent issues if update stuff when in connected state.
             */
            if (changedSettings._haveUsersChanged || changedSettings._haveGroupsChanged || changedSettings._haveMonitorsChanged ||
                changedSettings._haveFacilitiesChanged || changedSettings._haveGroupUsersChanged || changedSettings._haveOrganizationUriChanged)
            {
                // Outside the credentials-entry flow, live reloading is avoided: the change set is
                // stored and the method returns at once. This return also skips the URI and
                // address restarts below, even when those values changed too.
                if (App.DataSource.NextExpectedAppWindow != App.AppWindow.EnterSipCredentialsView)
                {
                    _AddConfigChangeToForceRestart(changedSettings);
                    return changedSettings.HaveChanges;
                }
            }

            // Each flag triggers its own restart, so when both the URI and the addresses changed,
            // the disconnect, navigation and message box run twice.
            if (changedSettings._haveUriChanged) { _RestartLogin("Nedstar Server URI has changed"); }
            if (changedSettings._haveSocketIpAddressesChanged) { _RestartLogin("Connection IP Addresses have changed"); }

            return changedSettings.HaveChanges;
        }

        private void _RestartLogin(string message)
        {
            // A failed disconnect raises an error display but does not stop the restart;
            // navigation and status reset still follow.
            bool success = App.DataSource.DisconnectFromServers();
            if (!success)
                eNetResponse.OnDisplayError(this, new eNetEventArgs(new Error(Error.ErrorTypes.Unknown, DisplayFeedback.ErrorHasOccurred)));

            // ForceNavigation is set on both requests. The first steps back to the previous
            // screen, and the second then lands on the SIP credentials view.
            var navRequest = new AppNavigationRequest(AppNavigationRequest.Destinations.PreviousScreen) { ForceNavigation = true };
            eNetResponse.OnNavigate(this, new eNetEventArgs(navRequest));

            navRequest = new AppNavigationRequest(AppNavigationRequest.Destinations.EnterSipCredentialsView) { ForceNavigation = true };
            eNetResponse.OnNavigate(this, new eNetEventArgs(navRequest));

            // Clears the status bar by setting the Undefined id with empty text.
            App.DataSource.SetStatus(Status.Ids.Undefined, "");

            MessageBox.Show((message ?? ""), "Restaring login", MessageBoxButton.OK, MessageBoxImage.Hand);
        }

        private void _AddConfigChangeToForceRestart(ChangedSettings changedSettings)
        {
            // Only records the change set in the window's field; no restart or reload happens in
            // this method.
            _changedSettings = changedSettings;
        }




        public event PropertyChangedEventHandler PropertyChanged;

        #region MonitorsTab
        private void _facilityCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            // Each checkbox's DataContext is the Facility row it belongs to, so checking or
            // unchecking writes straight to that facility's Enabled flag.
            var facility = (Facility)((FrameworkElement)sender).DataContext;
            facility.Enabled = true;
        }

        private void _facilityCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            var facility = (Facility)((FrameworkElement)sender).DataContext;
            facility.Enabled = false;
        }
        #endregion

        #region UsersTab
        private void _isSsoCheckBox_Click(object sender, RoutedEventArgs e)
        {
            var user = (User)((FrameworkElement)sender).DataContext;
        }

        private void _isParentCheckBox_Click(object sender, RoutedEventArgs e)
        {
            var user = (User)((FrameworkElement)sender).DataContext;
        }

        private void _groupCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            var group = (Group)((FrameworkElement)sender).DataContext;
            group.Enabled = true;

            // A parent is switched on when this child is the only selected one. For example, with
            // a disabled parent, checking the first child gives a count of 1 and enables the
            // parent; checking a second child gives 2, but the parent is already enabled and stays
            // so.
            var parent = TreeViewHelper.FindParent((CheckBox)sender, App.DataSource.GroupsViewModel.TreeViewModel);
            parent.Enabled = parent.Enabled || (group.Enabled && (TreeViewHelper.GetNumberOfSelectedChildren(parent) == 1));
        }

        private void _groupCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            var group = (Group)((FrameworkElement)sender).DataContext;
            group.Enabled = false;

            // A parent stays enabled only while at least one child is still selected. Unchecking
            // the last child gives a count of 0 and disables it; this handler never turns a parent
            // on.
            var parent = (Group)TreeViewHelper.FindParent((CheckBox)sender, App.DataSource.GroupsViewModel.TreeViewModel);
            parent.Enabled = parent.Enabled && (TreeViewHelper.GetNumberOfSelectedChildren(parent) != 0);
        }

        private void _userEnabledCheckBox_Click(object sender, RoutedEventArgs e)
        {
            var user = (User)((FrameworkElement)sender).DataContext;
        }

        private void _rememberUserPasswordCheckBox_Click(object sender, RoutedEventArgs e)
        {
            var user = (User)((FrameworkElement)sender).DataContext;
        }
        #endregion
    }
}
