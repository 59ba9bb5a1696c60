/*
 * Fills the settings window's controls from the stored settings. It first reloads the main
 * settings object. It then copies each value into a checkbox, text box, spinner, combo box or
 * bound collection, section by section, and reloads the group, user, quick-message and quick-text
 * stores just before their collections are refilled. Values come from two sources, the loaded
 * Globals settings and _serverSettingsService, and some are converted for display: durations are
 * shown in a friendlier time unit, values are divided by 60 or 1000, and lists are joined with
 * commas. Most combo boxes are cleared and refilled before a selection is set, and the selection
 * is built with the same conversion as the items so that the two compare equal.
 */
using System;
using System.ComponentModel;
using System.IO.Ports;
using System.Net.Mail;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Telranor.eNet.Messenger;
using Telranor.eNet.Video.Settings;
using Telranor.eNet.Video.Zoom;
using Telranor.Utilities;
using Microsoft.Win32;
using Xceed.Wpf.Toolkit;

namespace Telranor.eNet
{
    public partial class SettingsWindow : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Runs top to bottom with no branching except the audio mode, so every control gets a
        /// value on each call. Each Load call must come before the reads from the store it
        /// refreshes, or the controls would show whatever that store held before the call.
        /// </summary>
        private void LoadSettings()
        {
            // Refreshes Globals.Settings from its store. Every read of Globals.Settings below
            // depends on this having run first, so it has to stay the first statement.
            Globals.Settings.Load();

            // General
            _launchOnStartupCheckBox.IsChecked = Globals.Settings.General.LaunchOnStartup;
            // Clearing first means a second call rebuilds the list instead of appending another
            // nine entries.
            _startupTabComboBox.Items.Clear();
            // Each entry is the display string returned by EnumToName, with TabPages.Home passed
            // as the second argument every time, so the list and the selection below are both
            // plain strings.
            _startupTabComboBox.Items.Add(Globals.Settings.General.TabPageNames.EnumToName(TabPages.Home, TabPages.Home));
            _startupTabComboBox.Items.Add(Globals.Settings.General.TabPageNames.EnumToName(TabPages.Messages, TabPages.Home));
            _startupTabComboBox.Items.Add(Globals.Settings.General.TabPageNames.EnumToName(TabPages.VideoCall, TabPages.Home));
            _startupTabComboBox.Items.Add(Globals.Settings.General.TabPageNames.EnumToName(TabPages.CallHistory, TabPages.Home));
            _startupTabComboBox.Items.Add(Globals.Settings.General.TabPageNames.EnumToName(TabPages.Telemetry, TabPages.Home));
            _startupTabComboBox.Items.Add(Globals.Settings.General.TabPageNames.EnumToName(TabPages.Tracking, TabPages.Home));
            _startupTabComboBox.Items.Add(Globals.Settings.General.TabPageNames.EnumToName(TabPages.Cases, TabPages.Home));
            _startupTabComboBox.Items.Add(Globals.Settings.General.TabPageNames.EnumToName(TabPages.Dashboard, TabPages.Home));
            _startupTabComboBox.Items.Add(Globals.Settings.General.TabPageNames.EnumToName(TabPages.LastUsed, TabPages.Home));
            // The selection is computed with the same EnumToName call as the items, so it matches
            // one of them by string equality. If the stored page gives a name that is not in the
            // list, WPF ignores the assignment and nothing is selected.
            _startupTabComboBox.SelectedItem = Globals.Settings.General.TabPageNames.EnumToName(Globals.Settings.General.StartupTabPage, TabPages.Home);
            _startupPositionComboBox.Items.Clear();
            // Built from StartupPositionToString for the three positions. The selection below uses
            // the same conversion on the stored value so the strings compare equal.
            _startupPositionComboBox.Items.Add(Globals.Settings.General.StartupPositionToString(GeneralSettings.StartupPositions.LastUsed));
            _startupPositionComboBox.Items.Add(Globals.Settings.General.StartupPositionToString(GeneralSettings.StartupPositions.Minimized));
            _startupPositionComboBox.Items.Add(Globals.Settings.General.StartupPositionToString(GeneralSettings.StartupPositions.Maximized));
            _startupPositionComboBox.SelectedItem = Globals.Settings.General.StartupPositionToString(Globals.Settings.General.StartupPosition);
            _enableSettingsPassword.IsChecked = Globals.Settings.Misc.EnableSettingsPassword;
            // Inverted on purpose: the stored flag says the button is disabled, but the checkbox
            // asks whether it is enabled. A stored false therefore shows as checked.
            _enableCloseButtonCheckBox.IsChecked = !Globals.Settings.Misc.DisableCloseButton;
            _enableNewMessageButtonCheckBox.IsChecked = Globals.Settings.Misc.EnableNewMessageButton;
            _enableReplyToMessageButtonCheckBox.IsChecked = Globals.Settings.Misc.EnableReplyToMessageButton;
            _enableForwardMessageButtonCheckBox.IsChecked = Globals.Settings.Misc.EnableForwardMessageButton;
            _enableDeleteMessageButtonCheckBox.IsChecked = Globals.Settings.Misc.EnableDeleteMessageButton;
            _enableQuickMessageButtonCheckBox.IsChecked = Globals.Settings.Misc.EnableQuickMessageButton;
            _enableWinClassicCompatibilityCheckBox.IsChecked = Globals.Settings.General.EnableWinClassicCompatibility;
            // The number is shown through ToString, so the text box holds a culture-formatted
            // string rather than the number itself.
            _scrollBarWidthTextBox.Text = Globals.Settings.General.ScrollBarWidth.ToString();
            // Spinners take the numeric value directly, unlike the text boxes above, which get
            // strings.
            _homeScreenButtonHeightSpinner.Value = Globals.Settings.General.HomeScreenButtonHeight;
            _homeScreenFontSizeSpinner.Value = Globals.Settings.General.HomeScreenFontSize;
            _tabButtonSizeSpinner.Value = Globals.Settings.General.TabButtonSize;
            _tabButtonFontSizeSpinner.Value = Globals.Settings.General.TabButtonFontSize;
            _tabButtonImageSizeSpinner.Value = Globals.Settings.General.TabButtonImageSize;
            _logOutWhenSwitchingWindowsUsersCheckBox.IsChecked = Globals.Settings.General.LogOutWhenSwitchingWindowsUsers;
            _switchScreenOnNewCaseCheckBox.IsChecked = Globals.Settings.General.SwitchScreenOnNewCase;
            _uploadZippedLogFilesAsTxtCheckBox.IsChecked = Globals.Settings.General.UploadZippedLogFilesAsTxt;
            _remoteAlarmSpeakerCheckBox.IsChecked = Globals.Settings.General.IsRemoteAlarmSpeakerEnabled;
            _remoteAlarmRelayCheckBox.IsChecked = Globals.Settings.General.IsRemoteAlarmRelayEnabled;
            _enableAlertAudioBatchingCheckBox.IsChecked = Globals.Settings.General.IsAlertAudioBatchingEnabled;
            // The timeout is stored in seconds, as the property name says, and is shown as is with
            // no unit conversion.
            _pubNubPresenceTimeoutTextBox.Text = Globals.Settings.General.PubNubPresenceTimeoutInSeconds.ToString();
            // Each proxy choice is a pair of radio buttons driven by one flag, one set to the flag
            // and the other to its negation. Exactly one of the pair is therefore checked whatever
            // the stored value.
            _pubNubMidatraProxyRadioButton.IsChecked = Globals.Settings.General.PubNubUseMidatraProxySettings;
            _pubNubSystemProxyRadioButton.IsChecked = !Globals.Settings.General.PubNubUseMidatraProxySettings;
            _zoomMidatraProxyRadioButton.IsChecked = Globals.Settings.General.ZoomUseMidatraProxySettings;
            _zoomSystemProxyRadioButton.IsChecked = !Globals.Settings.General.ZoomUseMidatraProxySettings;

            // Messenger
            _enableMessengerCheckBox.IsChecked = Globals.Settings.Messenger.Enable;
            // Although it sits under Messenger, this checkbox reads the Midatra settings group
            // rather than the Messenger group, as does the call history checkbox below.
            _enableVideoCallsCheckBox.IsChecked = Globals.Settings.Midatra.IsEnabled;
            _downloadSettingsFromServerCheckBox.IsChecked = Globals.Settings.Messenger.DownloadSettingsFromServer;
            _enableCallHistoryCheckBox.IsChecked = Globals.Settings.Midatra.IsCallHistoryEnabled;

            // Telemetry
            _monitorTypeComboBox.Items.Clear();
            // The items are the MonitorType enum values themselves, not strings, so the selection
            // below matches by enum equality.
            _monitorTypeComboBox.Items.Add(Telemetry.MonitorType.None);
            _monitorTypeComboBox.Items.Add(Telemetry.MonitorType.Zentevik);
            _monitorTypeComboBox.Items.Add(Telemetry.MonitorType.Lifenet);
            _monitorTypeComboBox.Items.Add(Telemetry.MonitorType.Ralberen);
            _monitorTypeComboBox.Items.Add(Telemetry.MonitorType.LegacyRalberen);
            // The stored monitor type comes from _serverSettingsService, not from
            // Globals.Settings, so this selection reflects that service's current value.
            _monitorTypeComboBox.SelectedItem = _serverSettingsService.MonitorType;
            _enableMrxDemoModeCheckBox.IsChecked = Globals.Settings.Midatra.EnableMrxDemoMode;

            // Tracking
            _enableTrackingCheckBox.IsChecked = Globals.Settings.Tracking.Enable;

            // Workflow
            _enableWorkflowCheckbox.IsChecked = Globals.Settings.Workflow.Enable;
            // These Workflow-section controls read from the General settings group.
            _downloadHomeScreenConfigOnStartupCheckBox.IsChecked = Globals.Settings.General.DownloadHomeScreenConfigOnStartup;
            _enableAiDemoModeCheckBox.IsChecked = Globals.Settings.General.EnableAiDemoMode;
            // Every entry of GeneralSettings.SupportedAiModels becomes an item, in the order that
            // collection gives them.
            foreach (string model in GeneralSettings.SupportedAiModels)
            {
                _aiModelComboBox.Items.Add(model);
            }

            // The stored model is selected only if it equals one of the supported names. Otherwise
            // WPF ignores the assignment and the box shows no selection.
            _aiModelComboBox.SelectedItem = Globals.Settings.General.AiModel;
            // Both keys go into password-style controls through their Password property, so the
            // stored strings are held in the control rather than displayed as text.
            _awsAccessKeyTextBox.Password = Globals.Settings.General.AwsAccessKey;
            _awsSecretKeyTextBox.Password = Globals.Settings.General.AwsSecretKey;
            _aiMaxResponseTokenCountTextBox.Text = Globals.Settings.General.AiMaxResponseTokenCount.ToString();
            // These values are shown through ToString, so any fractional part follows the current
            // culture's number format.
            _aiTemperatureTextBox.Text = Globals.Settings.General.AiTemperature.ToString();
            _aiToppTextBox.Text = Globals.Settings.General.AiTopp.ToString();
            _aiFieldMappingPromptTextBox.Text = Globals.Settings.General.AiFieldMappingPrompt;
            _aiNarrativePromptTextBox.Text = Globals.Settings.General.AiNarrativePrompt;
            _enableProxyCheckBox.IsChecked = Globals.Settings.General.EnableProxy;
            _proxyAddressTextBox.Text = Globals.Settings.General.ProxyAddress;
            // The port is numeric in the settings and shown as text; the address and user name
            // above and below are plain strings.
            _proxyPortTextBox.Text = Globals.Settings.General.ProxyPort.ToString();
            _enableProxyAuthenticationCheckBox.IsChecked = Globals.Settings.General.EnableProxyAuthentication;
            _proxyUserNameTextBox.Text = Globals.Settings.General.ProxyUserName;
            // The proxy password is put into a password control through its Password property,
            // like the keys above.
            _proxyPasswordControl.Password = Globals.Settings.General.ProxyPassword;
            _logMidatraServiceRequestsCheckBox.IsChecked = Globals.Settings.General.LogServiceRequests;
            // Read from _serverSettingsService rather than Globals.Settings, like the monitor
            // type.
            _enableTls1_0CheckBox.IsChecked = _serverSettingsService.EnableTls1_0;

            // Alarm
            _initialAlarmDurationTextBox.Text = Globals.Settings.Alarm.InitialAlarmDuration.ToString();
            _repeatAlarmDurationTextBox.Text = Globals.Settings.Alarm.RepeatAlarmDuration.ToString();
            _repeatAlarmIntervalTextBox.Text = Globals.Settings.Alarm.RepeatAlarmInterval.ToString();
            _initialAmbulanceAlarmDurationTextBox.Text = Globals.Settings.Alarm.InitialAmbulanceAlarmDuration.ToString();
            _initialIncomingCaseAlarmDurationTextBox.Text = Globals.Settings.Alarm.InitialIncomingCaseAlarmDuration.ToString();
            _repeatIncomingCaseAlarmDurationTextBox.Text = Globals.Settings.Alarm.RepeatIncomingCaseAlarmDuration.ToString();
            _repeatIncomingCaseAlarmIntervalTextBox.Text = Globals.Settings.Alarm.RepeatIncomingCaseAlarmInterval.ToString();
            _initialCaseNotificationAlarmDurationTextBox.Text = Globals.Settings.Alarm.InitialCaseNotificationAlarmDuration.ToString();
            _repeatCaseNotificationAlarmDurationTextBox.Text = Globals.Settings.Alarm.RepeatCaseNotificationAlarmDuration.ToString();
            _repeatCaseNotificationAlarmIntervalTextBox.Text = Globals.Settings.Alarm.RepeatCaseNotificationAlarmInterval.ToString();
            _autoDismissAmbulanceAlarmDelayTextBox.Text = Globals.Settings.Alarm.AutoDismissAmbulanceAlarmDelay.ToString();
            // The stored value is divided by 60 before display, so a stored 300 shows as 5. If the
            // property is an integer the division truncates, so 330 would also show as 5.
            _unacknowledgedAlarmIntervalTextBox.Text = (Globals.Settings.Alarm.UnacknowledgedAlarmInterval / 60).ToString();
            _unacknowledgedAlarmDurationTextBox.Text = Globals.Settings.Alarm.UnacknowledgedAlarmDuration.ToString();
            // Same divide-by-60 display as the interval above, applied to the unacknowledged alarm
            // offset.
            _unacknowlegedAlarmDelayTextBox.Text = (Globals.Settings.Alarm.UnacknowledgedAlarmOffset / 60).ToString();
            // The snooze duration is also shown divided by 60; for example, 600 shows as 10.
            _snoozeDurationTextBox.Text = (Globals.Settings.Alarm.SnoozeDuration / 60).ToString();

            // PopulateAlarmTypeComboBox is given the target combo box and the stored type for that
            // priority. It is called once per alarm category, and all six categories use the same
            // helper.
            PopulateAlarmTypeComboBox(_lowPriorityAlarmTypeComboBox, Globals.Settings.Alarm.LowPriorityAlarmType);
            PopulateAlarmTypeComboBox(_mediumPriorityAlarmTypeComboBox, Globals.Settings.Alarm.MediumPriorityAlarmType);
            PopulateAlarmTypeComboBox(_highPriorityAlarmTypeComboBox, Globals.Settings.Alarm.HighPriorityAlarmType);
            PopulateAlarmTypeComboBox(_ambulanceArrivedAlarmTypeComboBox, Globals.Settings.Alarm.AmbulanceArrivedAlarmType);
            PopulateAlarmTypeComboBox(_incomingCaseAlarmTypeComboBox, Globals.Settings.Alarm.IncomingCaseAlarmType);
            PopulateAlarmTypeComboBox(_caseNotificationAlarmTypeComboBox, Globals.Settings.Alarm.CaseNotificationAlarmType);
            // Audio paths are copied as stored strings, one per alarm category plus one for
            // unacknowledged alarms.
            _lowPriorityAlarmAudioPathTextBox.Text = Globals.Settings.Alarm.LowPriorityAlarmAudioPath;
            _mediumPriorityAlarmAudioPathTextBox.Text = Globals.Settings.Alarm.MediumPriorityAlarmAudioPath;
            _highPriorityAlarmAudioPathTextBox.Text = Globals.Settings.Alarm.HighPriorityAlarmAudioPath;
            _ambulanceArrivedAlarmAudioPathTextBox.Text = Globals.Settings.Alarm.AmbulanceArrivedAlarmAudioPath;
            _incomingCaseAlarmAudioPathTextBox.Text = Globals.Settings.Alarm.IncomingCaseAlarmAudioPath;
            _caseNotificationAlarmAudioPathTextBox.Text = Globals.Settings.Alarm.CaseNotificationAlarmAudioPath;
            _unacknowledgedAlarmAudioPathTextBox.Text = Globals.Settings.Alarm.UnacknowledgedAlarmAudioPath;
            // Unlike the typed properties used elsewhere, this value is read by string key from
            // the server settings service, with null passed as the second argument.
            _linkedAlarmDeviceIdsTextBox.Text = _serverSettingsService.GetStringSetting("linked-alert-device-ids", null);

            // Messenger
            _messengerVideoWidthTextBox.Text = Globals.Settings.Messenger.FrameWidth.ToString();
            _messengerVideoHeightTextBox.Text = Globals.Settings.Messenger.FrameHeight.ToString();
            _messengerVideoBitCountTextBox.Text = Globals.Settings.Messenger.BitCount.ToString();
            _messengerVideoFramerateTextBox.Text = Globals.Settings.Messenger.Framerate.ToString();
            // The device list is queried from WebcamSdk on every load, so it reflects the devices
            // present now rather than when the settings were saved.
            var videoDevices = WebcamSdk.GetVideoDevices();
            _messengerVideoDeviceComboBox.Items.Clear();

            foreach (var device in videoDevices)
            {
                _messengerVideoDeviceComboBox.Items.Add(device);
            }

            // The stored device is chosen by assigning Text rather than SelectedItem, so the match
            // is made on the displayed name instead of on object identity.
            _messengerVideoDeviceComboBox.Text = Globals.Settings.Messenger.VideoDeviceName;

            // Audio devices follow the same query, clear, fill and select-by-text pattern as the
            // video devices above.
            var audioDevices = WebcamSdk.GetAudioDevices();
            _messengerAudioDeviceComboBox.Items.Clear();

            foreach (var device in audioDevices)
            {
                _messengerAudioDeviceComboBox.Items.Add(device);
            }

            _messengerAudioDeviceComboBox.Text = Globals.Settings.Messenger.AudioDeviceName;
            _messengerMaxVideoDurationTextBox.Text = Globals.Settings.Messenger.MaxVideoDuration.ToString();
            // The stored bitrate is divided by 1000 for display, so 256000 shows as 256.
            _messengerVideoBitrateTextBox.Text = (Globals.Settings.Messenger.VideoBitrate / 1000).ToString();

            LoadFolderMonitors();
            // The group store is refreshed just before its facilities and devices are copied into
            // the window's collections.
            Globals.GroupSettings.Load();
            // The existing collection is cleared and refilled instead of being replaced, so
            // anything already holding a reference to _groups sees the new contents.
            _groups.Clear();

            foreach (var group in Globals.GroupSettings.Facilities)
            {
                _groups.Add(group);
            }

            // The group devices are refilled from the same refreshed group store, in the same
            // clear-then-add way.
            _groupDevices.Clear();

            foreach (var groupDevice in Globals.GroupSettings.Devices)
            {
                _groupDevices.Add(groupDevice);
            }

            // Both messenger intervals are shown as raw stored numbers.
            _checkForNewMessagesIntervalTextBox.Text = Globals.Settings.Messenger.CheckForNewMessagesInterval.ToString();
            _getMessageStatusIntervalTextBox.Text = Globals.Settings.Messenger.GetMessageStatusInterval.ToString();

            // SecondsToFriendlyUnit splits a stored number of seconds into a pair: Item1 goes into
            // the text box as the amount, and Item2 is the unit that picks the combo box entry.
            var friendlyDeleteReceivedMessagesTime = Time.SecondsToFriendlyUnit(_serverSettingsService.DeleteReceivedMessagesTime);
            _deleteIncomingMessagesDelayTextBox.Text = friendlyDeleteReceivedMessagesTime.Item1.ToString();
            _deleteIncomingMessagesTimeUnitComboBox.Items.Clear();
            // The unit list is rebuilt from UnitToName, and the selection below uses UnitToName on
            // Item2, so the two strings compare equal.
            _deleteIncomingMessagesTimeUnitComboBox.Items.Add(Time.UnitToName(Time.Unit.Seconds));
            _deleteIncomingMessagesTimeUnitComboBox.Items.Add(Time.UnitToName(Time.Unit.Minutes));
            _deleteIncomingMessagesTimeUnitComboBox.Items.Add(Time.UnitToName(Time.Unit.Hours));
            _deleteIncomingMessagesTimeUnitComboBox.Items.Add(Time.UnitToName(Time.Unit.Days));
            _deleteIncomingMessagesTimeUnitComboBox.Items.Add(Time.UnitToName(Time.Unit.Months));
            _deleteIncomingMessagesTimeUnitComboBox.Items.Add(Time.UnitToName(Time.Unit.Years));
            // If the stored unit's name is missing from the six entries, WPF leaves the box with
            // no selection.
            _deleteIncomingMessagesTimeUnitComboBox.SelectedItem = Time.UnitToName(friendlyDeleteReceivedMessagesTime.Item2);

            // The sent-message delete time follows the same friendly-unit split and the same six
            // units in ascending order.
            var friendlyDeleteSentMessagesTime = Time.SecondsToFriendlyUnit(_serverSettingsService.DeleteSentMessagesTime);
            _deleteOutgoingMessagesDelayTextBox.Text = friendlyDeleteSentMessagesTime.Item1.ToString();
            _deleteOutgoingMessagesTimeUnitComboBox.Items.Clear();
            _deleteOutgoingMessagesTimeUnitComboBox.Items.Add(Time.UnitToName(Time.Unit.Seconds));
            _deleteOutgoingMessagesTimeUnitComboBox.Items.Add(Time.UnitToName(Time.Unit.Minutes));
            _deleteOutgoingMessagesTimeUnitComboBox.Items.Add(Time.UnitToName(Time.Unit.Hours));
            _deleteOutgoingMessagesTimeUnitComboBox.Items.Add(Time.UnitToName(Time.Unit.Days));
            _deleteOutgoingMessagesTimeUnitComboBox.Items.Add(Time.UnitToName(Time.Unit.Months));
            _deleteOutgoingMessagesTimeUnitComboBox.Items.Add(Time.UnitToName(Time.Unit.Years));
            _deleteOutgoingMessagesTimeUnitComboBox.SelectedItem = Time.UnitToName(friendlyDeleteSentMessagesTime.Item2);

            // The unsent-message delete time is handled the same way.
            var friendlyDeleteUnsentMessagesTime = Time.SecondsToFriendlyUnit(_serverSettingsService.DeleteUnsentMessagesTime);
            _deleteUnsentMessagesDelayTextBox.Text = friendlyDeleteUnsentMessagesTime.Item1.ToString();
            _deleteUnsentMessagesTimeUnitComboBox.Items.Clear();
            _deleteUnsentMessagesTimeUnitComboBox.Items.Add(Time.UnitToName(Time.Unit.Seconds));
            _deleteUnsentMessagesTimeUnitComboBox.Items.Add(Time.UnitToName(Time.Unit.Minutes));
            _deleteUnsentMessagesTimeUnitComboBox.Items.Add(Time.UnitToName(Time.Unit.Hours));
            _deleteUnsentMessagesTimeUnitComboBox.Items.Add(Time.UnitToName(Time.Unit.Days));
            _deleteUnsentMessagesTimeUnitComboBox.Items.Add(Time.UnitToName(Time.Unit.Months));
            _deleteUnsentMessagesTimeUnitComboBox.Items.Add(Time.UnitToName(Time.Unit.Years));
            _deleteUnsentMessagesTimeUnitComboBox.SelectedItem = Time.UnitToName(friendlyDeleteUnsentMessagesTime.Item2);

            // The retry window for unsent messages is also split into an amount and a unit, with
            // the units listed from seconds to years.
            var friendlyRetryUnsentMessagesTime = Time.SecondsToFriendlyUnit(_serverSettingsService.RetryUnsentMessagesForTime);
            _retrySendUnsentMessagesDelayTextBox.Text = friendlyRetryUnsentMessagesTime.Item1.ToString();
            _retrySendUnsentMessagesTimeUnitComboBox.Items.Clear();
            _retrySendUnsentMessagesTimeUnitComboBox.Items.Add(Time.UnitToName(Time.Unit.Seconds));
            _retrySendUnsentMessagesTimeUnitComboBox.Items.Add(Time.UnitToName(Time.Unit.Minutes));
            _retrySendUnsentMessagesTimeUnitComboBox.Items.Add(Time.UnitToName(Time.Unit.Hours));
            _retrySendUnsentMessagesTimeUnitComboBox.Items.Add(Time.UnitToName(Time.Unit.Days));
            _retrySendUnsentMessagesTimeUnitComboBox.Items.Add(Time.UnitToName(Time.Unit.Months));
            _retrySendUnsentMessagesTimeUnitComboBox.Items.Add(Time.UnitToName(Time.Unit.Years));
            _retrySendUnsentMessagesTimeUnitComboBox.SelectedItem = Time.UnitToName(friendlyRetryUnsentMessagesTime.Item2);
            _maximizeWhenAutoSendingCheckBox.IsChecked = Globals.Settings.Messenger.MaximizeWhenAutoSending;
            // The attachment switches all come from _serverSettingsService.
            _enableDeviceStorageFileAttachments.IsChecked = _serverSettingsService.EnableDeviceStorageFileAttachments;
            _enableVideoAttachments.IsChecked = _serverSettingsService.EnableVideoAttachments;
            _enablePhotoAttachments.IsChecked = _serverSettingsService.EnablePhotoAttachments;
            _enableAudioAttachments.IsChecked = _serverSettingsService.EnableAudioAttachments;
            _enableFormAttachments.IsChecked = _serverSettingsService.EnableFormAttachments;
            _enableMonitorDataAttachments.IsChecked = _serverSettingsService.EnableMonitorDataAttachments;
            // The messenger proxy choice is another complementary radio pair from a single flag.
            _messengerMidatraProxyRadioButton.IsChecked = Globals.Settings.Messenger.UseMidatraProxySettings;
            _messengerSystemProxyRadioButton.IsChecked = !Globals.Settings.Messenger.UseMidatraProxySettings;

            // The user store is refreshed right before _users is refilled, and the collection
            // instance is kept as with the groups.
            Globals.UserSettings.Load();
            _users.Clear();

            foreach (var user in Globals.UserSettings.Users)
            {
                _users.Add(user);
            }

            // The text box holds the current address, while the preset combo box below lists only
            // the preset keys.
            _messengerServerAddressTextBox.Text = Globals.Settings.Messenger.ServerAddress;
            _messengerServerAddressPresetComboBox.Items.Clear();

            // Only each preset's Key is added; no preset is selected, so the box starts empty
            // whatever address is stored.
            foreach (var preset in Globals.Settings.Messenger.ServerAddressPresets)
            {
                _messengerServerAddressPresetComboBox.Items.Add(preset.Key);
            }

            // The idle sign-out time is split into an amount and a unit, but here the unit only
            // changes the label's wording and is not offered as a choice.
            var friendlyIdleSignoutTime = Time.SecondsToFriendlyUnit(_serverSettingsService.IdleSignOutTime);
            _idleTimeoutTextBox.Text = friendlyIdleSignoutTime.Item1.ToString();
            // The unit name is lower-cased and put in front of a fixed phrase; if UnitToName gives
            // "Minutes", the label reads "minutes of inactivity (0 = never).".
            _idelTimeoutLabel.Content = Time.UnitToName(friendlyIdleSignoutTime.Item2).ToLower() + " of inactivity (0 = never).";
            _autoLogInLastUserCheckBox.IsChecked = Globals.Settings.Midatra.AutomaticallyLogInLastStandardOrParentUser;
            _enableLoginUsernameFilterCheckBox.IsChecked = Globals.Settings.Messenger.EnableLoginUsernameFilter;
            // The quick-message store is reloaded before its list is copied, then the quick-text
            // store below, each into its own kept collection.
            Globals.QuickMessageSettings.Load();
            _quickMessages.Clear();
            foreach (var quickMessage in Globals.QuickMessageSettings.QuickMessages)
            {
                _quickMessages.Add(quickMessage);
            }

            Globals.QuickTextSettings.Load();
            _quickTexts.Clear();

            foreach (var quickText in Globals.QuickTextSettings.QuickTexts)
            {
                _quickTexts.Add(quickText);
            }

            // Audio
            _ringTonePathTextBox.Text = Globals.Settings.Audio.RingToneWavPath;
            _enableXpCompatibilityAudioModeCheckBox.IsChecked = Globals.Settings.Audio.EnableXpCompatibilityAudioMode;

            // Only Speakerphone checks the speakerphone button; any other stored mode checks the
            // headset button.
            if (Globals.Settings.Audio.DefaultAudioMode == AudioSettings.Mode.Speakerphone)
            {
                _speakerphoneRadioButton.IsChecked = true;
            }
            else
            {
                _headsetRadioButton.IsChecked = true;
            }

            _zoomAlwaysMuteMicWhenJoinVoipCheckBox.IsChecked = Globals.Settings.Audio.EnableZoomAlwaysMuteMicWhenJoinVoip;
            _zoomAutoAdjustMicCheckBox.IsChecked = Globals.Settings.Audio.EnableZoomAutoAdjustMic;
            _zoomAutoJoinAudioCheckBox.IsChecked = Globals.Settings.Audio.EnableZoomAutoJoinAudio;
            _zoomHoldSpaceKeyToSpeakCheckBox.IsChecked = Globals.Settings.Audio.EnableZoomHoldSpaceKeyToSpeak;
            _zoomStereoAudioCheckBox.IsChecked = Globals.Settings.Audio.EnableZoomStereoAudio;
            // The checkbox is hidden, but its checked state is still set from the stored value on
            // the next line.
            _zoomMicOrginalInputCheckBox.Visibility = Visibility.Hidden;
            _zoomMicOrginalInputCheckBox.IsChecked = Globals.Settings.Audio.EnableZoomMicOriginalInput;

            // The same microphone list feeds both mic combo boxes, and the same speaker list feeds
            // both speaker boxes. Each box gets its own stored device name to select.
            FillOutAudioComboBox(_speakerphoneMicComboBox, Globals.Settings.Audio.MicDevices, Globals.Settings.Audio.SpeakerPhoneMicName);
            FillOutAudioComboBox(_speakerphoneSpeakerComboBox, Globals.Settings.Audio.SpeakerDevices, Globals.Settings.Audio.SpeakerphoneSpeakerName);
            FillOutAudioComboBox(_headsetMicComboBox, Globals.Settings.Audio.MicDevices, Globals.Settings.Audio.HeadsetMicName);
            FillOutAudioComboBox(_headsetSpeakerComboBox, Globals.Settings.Audio.SpeakerDevices, Globals.Settings.Audio.HeadsetSpeakerName);
            _micLevelSlider.Value = Globals.Settings.Audio.MicLevel;

            // Video
            _useLegacyZoomProtocolRadioButton.IsChecked = Globals.Settings.Video.UseLegacyZoomProtocol;
            _useZoomCustomizedRadioButton.IsChecked = Globals.Settings.Video.UseCustomizedZoom;
            _enableAutoAnswerCheckBox.IsChecked = Globals.Settings.Misc.EnableAutoAnswer;
            _enableSmsDestinationsCheckBox.IsChecked = _serverSettingsService.EnableSmsDestinations;
            _enableEmailDestinationsCheckBox.IsChecked = _serverSettingsService.EnableEmailDestinations;
            _enableSipDestinationsCheckBox.IsChecked = _serverSettingsService.EnableSipDestinations;
            // This one text box shows the shared call timeout for SMS and email destinations, in
            // seconds.
            _smsCallTimeoutTextBox.Text = _serverSettingsService.SmsOrEmailCallTimeoutInSeconds.ToString();

            _enablePtzCheckBox.IsChecked = Globals.Settings.Ptz.EnablePtz;
            _commPortComboBox.Items.Clear();

            // GetPortNames lists the serial ports present now; a stored port that is no longer
            // present leaves the box unselected.
            foreach (var port in SerialPort.GetPortNames())
            {
                _commPortComboBox.Items.Add(port);
            }

            _commPortComboBox.SelectedItem = Globals.Settings.Ptz.CommPort;
            _cameraIdTextBox.Text = Globals.Settings.Ptz.CameraId;
            _cameraIpTextBox.Text = Globals.Settings.Ptz.CameraIp;
            _cameraUsernameTextBox.Text = Globals.Settings.Ptz.CameraUsername;
            _cameraPasswordTextBox.Password = Globals.Settings.Ptz.CameraPassword;
            _cameraModelComboBox.Items.Clear();

            // One entry per CameraModels value, turned into text by CameraModelToString; the
            // selection below uses the same conversion on the stored model.
            foreach (PtzSettings.CameraModels cameraModel in Enum.GetValues(typeof(PtzSettings.CameraModels)))
            {
                string modelString = Globals.Settings.Ptz.CameraModelToString(cameraModel);
                _cameraModelComboBox.Items.Add(modelString);
            }

            _cameraModelComboBox.SelectedItem = Globals.Settings.Ptz.CameraModelToString(Globals.Settings.Ptz.CameraModel);
            // The speed limits are shown as stored numbers, one minimum and one maximum for pan,
            // tilt and zoom.
            _minPanSpeedTextBox.Text = Globals.Settings.Ptz.MinPanSpeed.ToString();
            _maxPanSpeedTextBox.Text = Globals.Settings.Ptz.MaxPanSpeed.ToString();
            _minTiltSpeedTextBox.Text = Globals.Settings.Ptz.MinTiltSpeed.ToString();
            _maxTiltSpeedTextBox.Text = Globals.Settings.Ptz.MaxTiltSpeed.ToString();
            _minZoomSpeedTextBox.Text = Globals.Settings.Ptz.MinZoomSpeed.ToString();
            _maxZoomSpeedTextBox.Text = Globals.Settings.Ptz.MaxZoomSpeed.ToString();
            _flipLocalPtzXaxisCheckBox.IsChecked = Globals.Settings.Ptz.FlipLocalPtzXaxis;
            // Indexes 0 to 2 are read directly, so each preset list needs at least three entries
            // or this line and the ones below throw.
            _localPreset1NameTextBox.Text = Globals.Settings.Ptz.LocalPresets[0].Name;
            _localPreset2NameTextBox.Text = Globals.Settings.Ptz.LocalPresets[1].Name;
            _localPreset3NameTextBox.Text = Globals.Settings.Ptz.LocalPresets[2].Name;
            _remotePreset1NameTextBox.Text = Globals.Settings.Ptz.RemotePresets[0].Name;
            _remotePreset2NameTextBox.Text = Globals.Settings.Ptz.RemotePresets[1].Name;
            _remotePreset3NameTextBox.Text = Globals.Settings.Ptz.RemotePresets[2].Name;
            // "No recording" is checked only when all three recording flags are false.
            _noVideoRecordingRadioButton.IsChecked = !Globals.Settings.Video.RecordLocal && !Globals.Settings.Video.RecordRemote && !Globals.Settings.Video.RecordCombined;
            _recordLocalVideoRadioButton.IsChecked = Globals.Settings.Video.RecordLocal;
            _recordRemoteVideoRadioButton.IsChecked = Globals.Settings.Video.RecordRemote;
            _recordCombinedVideoRadioButton.IsChecked = Globals.Settings.Video.RecordCombined;
            _recordVideoFolderTextBox.Text = Globals.Settings.Video.RecordFolderLocation;
            // The video device collection is cleared and refilled from the stored list, keeping
            // the same instance.
            _videoDevices.Clear();

            foreach (var videoDevice in Globals.Settings.Video.Devices)
            {
                _videoDevices.Add(videoDevice);
            }

            // The grid limits are shown as stored numbers.
            _maxVideoGridRowCountTextBox.Text = Globals.Settings.Video.MaxVideoGridRowCount.ToString();
            _maxVideoGridColumnCountTextBox.Text = Globals.Settings.Video.MaxVideoGridColumnCount.ToString();
            _zoomAlwaysShowNameOnVideoCheckBox.IsChecked = Globals.Settings.Video.EnableZoomAlwaysShowNameOnVideo;
            _zoomFaceBeautyEffectCheckBox.IsChecked = Globals.Settings.Video.EnableZoomFaceBeautyEffect;
            _zoomVideoMirrorEffectCheckBox.IsChecked = Globals.Settings.Video.EnableZoomVideoMirrorEffect;
            _zoomHardwareEncodeCheckBox.IsChecked = Globals.Settings.Video.EnableZoomHardwareEncode;
            _zoomHdVideoCheckBox.IsChecked = Globals.Settings.Video.EnableZoomHdVideo;

            // Telemetry
            _tlmDestinationDirectoryTextBox.Text = Globals.Settings.Telemetry.DestinationDirectory;
            _monitorDiscoveryDurationTextBox.Text = Globals.Settings.Telemetry.MonitorDiscoveryDuration.ToString();
            _maxRalberenMonitorDataAgeInSecondsTextBox.Text = _serverSettingsService.MaxRalberenMonitorDataAgeInSeconds.ToString();
            _maxRalberenMonitorDataCountTextBox.Text = _serverSettingsService.MaxRalberenMonitorDataCount.ToString();
            _ralberenMonitorDataPollingIntervalTextBox.Text = _serverSettingsService.RalberenMonitorDataPollingIntervalInSeconds.ToString();
            _maxRalberenMonitorDataPollingDurationTextBox.Text = _serverSettingsService.MaxRalberenMonitorDataPollingDurationInSeconds.ToString();
            // The record age is shown as stored and its unit is stored separately, so no
            // friendly-unit split happens here.
            _maxLifenetRecordAgeTextBox.Text = Globals.Settings.Telemetry.MaxLifenetRecordAge.ToString();
            _maxLifenetRecordAgeUnitsComboBox.Items.Clear();
            // This list runs from years down to seconds, the reverse of the message-delete lists;
            // the selection matches by name, so the order does not affect it.
            _maxLifenetRecordAgeUnitsComboBox.Items.Add(Time.UnitToName(Time.Unit.Years));
            _maxLifenetRecordAgeUnitsComboBox.Items.Add(Time.UnitToName(Time.Unit.Months));
            _maxLifenetRecordAgeUnitsComboBox.Items.Add(Time.UnitToName(Time.Unit.Days));
            _maxLifenetRecordAgeUnitsComboBox.Items.Add(Time.UnitToName(Time.Unit.Hours));
            _maxLifenetRecordAgeUnitsComboBox.Items.Add(Time.UnitToName(Time.Unit.Minutes));
            _maxLifenetRecordAgeUnitsComboBox.Items.Add(Time.UnitToName(Time.Unit.Seconds));
            // With no SelectedValuePath set, SelectedValue compares against the items themselves,
            // so this behaves like setting SelectedItem.
            _maxLifenetRecordAgeUnitsComboBox.SelectedValue = Time.UnitToName(Globals.Settings.Telemetry.MaxLifenetRecordAgeUnits);
            _maxLifenetRecordCountTextBox.Text = Globals.Settings.Telemetry.MaxLifenetRecordCount.ToString();
            _lifenetRecordPollingIntervalTextBox.Text = Globals.Settings.Telemetry.LifenetRecordPollingInterval.ToString();
            // The duration is divided by 60.0 and rounded half up by adding 0.5 before truncating:
            // 90 gives 1.5 + 0.5 = 2.0, so 2, and 89 gives about 1.98, so 1.
            _maxLifenetRecordPollingDurationTextBox.Text = ((int)(Globals.Settings.Telemetry.MaxLifenetRecordPollingDuration / 60.0 + 0.5)).ToString();
            // The Corsium connection and polling values all come from _serverSettingsService; the
            // password goes into a password control.
            _corsiumBaseUrlTextBox.Text = _serverSettingsService.CorsiumBaseUrl;
            _corsiumUsernameTextBox.Text = _serverSettingsService.CorsiumUsername;
            _corsiumPasswordPasswordBox.Password = _serverSettingsService.CosriumPassword;
            _corsiumOrganizationNameTextBox.Text = _serverSettingsService.CorsiumOrganizationName;
            _corsiumMonitorSerialNumberTextBox.Text = _serverSettingsService.CorsiumMonitorSerialNumber;
            _maxCorsiumMonitorDataAgeInSecondsTextBox.Text = _serverSettingsService.MaxCorsiumMonitorDataAgeInSeconds.ToString();
            _maxCorsiumMonitorDataCountTextBox.Text = _serverSettingsService.MaxCorsiumMonitorDataCount.ToString();
            _corsiumMonitorDataPollingIntervalTextBox.Text = _serverSettingsService.CorsiumMonitorDataPollingIntervalInSeconds.ToString();
            _maxCorsiumMonitorDataPollingDurationTextBox.Text = _serverSettingsService.MaxCorsiumMonitorDataPollingDurationInSeconds.ToString();

            // Tracking
            _enableDemoModeCheckBox.IsChecked = Globals.Settings.Tracking.EnableDemoMode;
            // The window size and removal time are shown as stored numbers.
            _etaAverageWindowSizeTextBox.Text = Globals.Settings.Tracking.EtaRunningAverageWindowSize.ToString();
            _displayTrackingInSeparateWindowCheckBox.IsChecked = Globals.Settings.Tracking.ShowInSeparateWindow;
            _showMessageSubjectCheckBox.IsChecked = Globals.Settings.Tracking.ShowMessageSubject;
            _showArrivedDistanceThresholdOnMapCheckBox.IsChecked = Globals.Settings.Tracking.ShowArrivedDistanceThresholdOnMap;
            _timeToRemoveArrivedAmbulanceInSecondsTextBox.Text = Globals.Settings.Tracking.TimeToRemoveArrivedTripInSeconds.ToString();
            // The tracking proxy choice is another complementary radio pair.
            _trackingMidatraProxyRadioButton.IsChecked = Globals.Settings.Tracking.UseMidatraProxySettings;
            _trackingSystemProxyRadioButton.IsChecked = !Globals.Settings.Tracking.UseMidatraProxySettings;
            _showTrackingAfterReceivingTrackingMessageCheckBox.IsChecked = Globals.Settings.Tracking.ShowTrackingScreenAfterReceivingTrackingMessage;
            _showTrackingScreenAfterAmbulanceArrivesCheckBox.IsChecked = Globals.Settings.Tracking.ShowTrackingScreenAfterTripArrives;
            _mapProviderComboBox.Items.Clear();
            // Fixed list of provider names; the stored MapProvider is selected only if it equals
            // one of these strings exactly, including case.
            _mapProviderComboBox.Items.Add("ArcGIS_DarbAE_Q2_2011_NAVTQ_Eng_V5_Map");
            _mapProviderComboBox.Items.Add("ArcGIS_Imagery_World_2D_Map");
            _mapProviderComboBox.Items.Add("ArcGIS_ShadedRelief_World_2D_Map");
            _mapProviderComboBox.Items.Add("ArcGIS_StreetMap_World_2D_Map");
            _mapProviderComboBox.Items.Add("ArcGIS_Topo_US_2D_Map");
            _mapProviderComboBox.Items.Add("ArcGIS_World_Physical_Map");
            _mapProviderComboBox.Items.Add("ArcGIS_World_Shaded_Relief_Map");
            _mapProviderComboBox.Items.Add("ArcGIS_World_Street_Map");
            _mapProviderComboBox.Items.Add("ArcGIS_World_Terrain_Base_Map");
            _mapProviderComboBox.Items.Add("ArcGIS_World_Topo_Map");
            _mapProviderComboBox.Items.Add("BingMap");
            _mapProviderComboBox.Items.Add("BingHybridMap");
            _mapProviderComboBox.Items.Add("BingSatelliteMap");
            _mapProviderComboBox.Items.Add("CloudMadeMap");
            _mapProviderComboBox.Items.Add("GoogleMap");
            _mapProviderComboBox.Items.Add("GoogleHybridMap");
            _mapProviderComboBox.Items.Add("GoogleSatelliteMap");
            _mapProviderComboBox.Items.Add("GoogleTerrainMap");
            _mapProviderComboBox.Items.Add("MapBenderWMSdemoMap");
            _mapProviderComboBox.Items.Add("NearHybridMap");
            _mapProviderComboBox.Items.Add("NearMap");
            _mapProviderComboBox.Items.Add("OpenCycleMap");
            _mapProviderComboBox.Items.Add("OpenCycleLandscapeMap");
            _mapProviderComboBox.Items.Add("OpenCycleTransportMap");
            _mapProviderComboBox.Items.Add("OpenStreetMap");
            _mapProviderComboBox.Items.Add("OpenStreet4UMap");
            _mapProviderComboBox.Items.Add("OpenStreetMapQuest");
            _mapProviderComboBox.Items.Add("OpenStreetMapQuestHybrid");
            _mapProviderComboBox.Items.Add("OpenStreetMapQuestSattelite");
            _mapProviderComboBox.Items.Add("OpenSeaMapHybrid");
            _mapProviderComboBox.Items.Add("OviMap");
            _mapProviderComboBox.Items.Add("OviHybridMap");
            _mapProviderComboBox.Items.Add("OviSatelliteMap");
            _mapProviderComboBox.Items.Add("OviTerrainMap");
            _mapProviderComboBox.Items.Add("WikiMapiaMap");
            _mapProviderComboBox.Items.Add("YahooMap");
            _mapProviderComboBox.Items.Add("YahooHybridMap");
            _mapProviderComboBox.Items.Add("YahooSatelliteMap");
            _mapProviderComboBox.Items.Add("YandexMap");
            _mapProviderComboBox.Items.Add("YandexHybridMap");
            _mapProviderComboBox.Items.Add("YandexSatelliteMap");
            _mapProviderComboBox.SelectedItem = Globals.Settings.Tracking.MapProvider;
            // The ETA interval is counted in position updates, as its name says, not in seconds.
            _tripPositionUpdateIntervalInSecondsTextBox.Text = Globals.Settings.Tracking.TripPositionUpdateIntervalInSeconds.ToString();
            _tripEtaUpdateIntervalInTripPositionUpdates.Text = Globals.Settings.Tracking.TripEtaUpdateIntervalInTripPositionUpdates.ToString();
            _takeTrafficIntoAccountForEtaCheckBox.IsChecked = Globals.Settings.Tracking.TakeTrafficIntoAccountForEta;
            _useSnappedGpsCoordinatesForEtaCheckBox.IsChecked = Globals.Settings.Tracking.UseSnappedGpsCoordinatesForEta;
            _gpsSnapBufferSizeTextBox.Text = Globals.Settings.Tracking.GpsSnapBufferSize.ToString();
            _snapRadiusSizeTextBox.Text = Globals.Settings.Tracking.SnapRadiusSizeInMeters.ToString();
            _tidySnapGpsClustersCheckBox.IsChecked = Globals.Settings.Tracking.TidySnapGpsClusters;
            _alwaysShowLocalDevicePositionOnMapCheckBox.IsChecked = Globals.Settings.Tracking.AlwaysShowLocalDevicePositionOnMap;
            // Stored in seconds and shown in minutes by dividing by 60, so 1800 shows as 30.
            _outboundTrackingResumeTimeoutInMinutesTextBox.Text = (Globals.Settings.Tracking.OutboundTrackingResumeTimeoutInSeconds / 60).ToString();

            // Workflow
            _enableSettingTemplatesCheckBox.IsChecked = Globals.Settings.Workflow.EnableSettingTemplates;
            // The template GUID list is joined into one text line by Conversion.ListToString,
            // using a comma as the separator.
            _templateGuidsTextBox.Text = Conversion.ListToString(Globals.Settings.Workflow.TemplateGuids, ",");

            // The maximum case download age uses the friendly-unit split, with units listed from
            // years down and selected through SelectedValue.
            var friendlyMaxCaseToDownloadAgeTime = Time.SecondsToFriendlyUnit(_serverSettingsService.MaxCaseToDownloadAge);
            _maxCaseToDownloadAgeTextBox.Text = friendlyMaxCaseToDownloadAgeTime.Item1.ToString();
            _maxCaseToDownloadAgeUnitsComboBox.Items.Clear();
            _maxCaseToDownloadAgeUnitsComboBox.Items.Add(Time.UnitToName(Time.Unit.Years));
            _maxCaseToDownloadAgeUnitsComboBox.Items.Add(Time.UnitToName(Time.Unit.Months));
            _maxCaseToDownloadAgeUnitsComboBox.Items.Add(Time.UnitToName(Time.Unit.Days));
            _maxCaseToDownloadAgeUnitsComboBox.Items.Add(Time.UnitToName(Time.Unit.Hours));
            _maxCaseToDownloadAgeUnitsComboBox.Items.Add(Time.UnitToName(Time.Unit.Minutes));
            _maxCaseToDownloadAgeUnitsComboBox.Items.Add(Time.UnitToName(Time.Unit.Seconds));
            _maxCaseToDownloadAgeUnitsComboBox.SelectedValue = Time.UnitToName(friendlyMaxCaseToDownloadAgeTime.Item2);

            // The delete threshold for sent cases follows the same pattern and order as the
            // download age.
            var friendlyDeleteSentCasesTime = Time.SecondsToFriendlyUnit(_serverSettingsService.DeleteSentCasesTime);
            _caseDeleteThresholdTextBox.Text = friendlyDeleteSentCasesTime.Item1.ToString();
            _caseDeleteThresholdUnitsComboBox.Items.Clear();
            _caseDeleteThresholdUnitsComboBox.Items.Add(Time.UnitToName(Time.Unit.Years));
            _caseDeleteThresholdUnitsComboBox.Items.Add(Time.UnitToName(Time.Unit.Months));
            _caseDeleteThresholdUnitsComboBox.Items.Add(Time.UnitToName(Time.Unit.Days));
            _caseDeleteThresholdUnitsComboBox.Items.Add(Time.UnitToName(Time.Unit.Hours));
            _caseDeleteThresholdUnitsComboBox.Items.Add(Time.UnitToName(Time.Unit.Minutes));
            _caseDeleteThresholdUnitsComboBox.Items.Add(Time.UnitToName(Time.Unit.Seconds));
            _caseDeleteThresholdUnitsComboBox.SelectedValue = Time.UnitToName(friendlyDeleteSentCasesTime.Item2);

            // The retry and unsent-delete thresholds for cases list units from seconds up and
            // select through SelectedItem; either order matches by name.
            var friendlyRetryUnsentCasesTime = Time.SecondsToFriendlyUnit(_serverSettingsService.RetryUnsentCasesForTime);
            _caseRetryThresholdTextBox.Text = friendlyRetryUnsentCasesTime.Item1.ToString();
            _caseRetryThresholdUnitsComboBox.Items.Clear();
            _caseRetryThresholdUnitsComboBox.Items.Add(Time.UnitToName(Time.Unit.Seconds));
            _caseRetryThresholdUnitsComboBox.Items.Add(Time.UnitToName(Time.Unit.Minutes));
            _caseRetryThresholdUnitsComboBox.Items.Add(Time.UnitToName(Time.Unit.Hours));
            _caseRetryThresholdUnitsComboBox.Items.Add(Time.UnitToName(Time.Unit.Days));
            _caseRetryThresholdUnitsComboBox.Items.Add(Time.UnitToName(Time.Unit.Months));
            _caseRetryThresholdUnitsComboBox.Items.Add(Time.UnitToName(Time.Unit.Years));
            _caseRetryThresholdUnitsComboBox.SelectedItem = Time.UnitToName(friendlyRetryUnsentCasesTime.Item2);

            var friendlyDeleteUnsentCasesTime = Time.SecondsToFriendlyUnit(_serverSettingsService.DeleteUnsentCasesTime);
            _caseDeleteUnsentThresholdTextBox.Text = friendlyDeleteUnsentCasesTime.Item1.ToString();
            _caseDeleteUnsentThresholdUnitsComboBox.Items.Clear();
            _caseDeleteUnsentThresholdUnitsComboBox.Items.Add(Time.UnitToName(Time.Unit.Seconds));
            _caseDeleteUnsentThresholdUnitsComboBox.Items.Add(Time.UnitToName(Time.Unit.Minutes));
            _caseDeleteUnsentThresholdUnitsComboBox.Items.Add(Time.UnitToName(Time.Unit.Hours));
            _caseDeleteUnsentThresholdUnitsComboBox.Items.Add(Time.UnitToName(Time.Unit.Days));
            _caseDeleteUnsentThresholdUnitsComboBox.Items.Add(Time.UnitToName(Time.Unit.Months));
            _caseDeleteUnsentThresholdUnitsComboBox.Items.Add(Time.UnitToName(Time.Unit.Years));
            _caseDeleteUnsentThresholdUnitsComboBox.SelectedItem = Time.UnitToName(friendlyDeleteUnsentCasesTime.Item2);
            _displayDebugInfoInTitleBarCheckBox.IsChecked = Globals.Settings.Workflow.DisplayDebugInfoInWindowTitleBar;
            _makeAllCaseControlsVisibleCheckBox.IsChecked = Globals.Settings.Workflow.MakeAllCaseControlsVisible;
            _enablePreviewTemplateCheckBox.IsChecked = Globals.Settings.Workflow.EnablePreviewTemplate;
            // The preview roles are joined with commas the same way as the template GUIDs.
            _previewTemplateRolesTextBox.Text = Conversion.ListToString(Globals.Settings.Workflow.PreviewTemplateRoles, ",");
            _suppressNotificationsToLinkedAlarmDevicesCheckBox.IsChecked = Globals.Settings.Workflow.SuppressNotificationsToLinkedAlarmDevices;
            _workflowMidatraProxyRadioButton.IsChecked = Globals.Settings.Workflow.UseMidatraProxySettings;
            _workflowSystemProxyRadioButton.IsChecked = !Globals.Settings.Workflow.UseMidatraProxySettings;

            // Dashboard
            _enableDashboardCheckBox.IsChecked = Globals.Settings.Dashboard.Enable;
            _runInDashboardModeCheckBox.IsChecked = Globals.Settings.Dashboard.RunInDashboardMode;
            _makeDashboardWindowTopmostCheckBox.IsChecked = Globals.Settings.Dashboard.MakeDashboardWindowTopmost;
            _showDashboardInSeparateWindowCheckBox.IsChecked = Globals.Settings.Dashboard.ShowInSeparateWindow;
            _enableDashboardExportCheckBox.IsChecked = Globals.Settings.Dashboard.EnableExport;
            _dashboardExportPathTextBox.Text = Globals.Settings.Dashboard.ExportPath;
            _enableDashboardImportCheckBox.IsChecked = Globals.Settings.Dashboard.EnableImport;
            _dashboardImportPathTextBox.Text = Globals.Settings.Dashboard.ImportPath;
            _useLocalDashboardSortOrderCheckBox.IsChecked = Globals.Settings.Dashboard.UseLocalSortOrder;
            // The seconds are cast to double before dividing, so the fraction is kept, and "0.##"
            // trims it: 90 shows as 1.5, 100 as 1.67 and 120 as 2.
            _addCaseCardAgeThresholdInMinutesTextBox.Text = ((double)Globals.Settings.Dashboard.AddCaseCardAgeThresholdInSeconds / 60).ToString("0.##");
            // Called after the threshold is shown and before the header and content font spinners
            // are set.
            this.InitializeFonts();
            _dashboardHeaderFontSizeSpinner.Value = Globals.Settings.Dashboard.HeaderFontSize;
            _dashboardHeaderBoldCheckBox.IsChecked = Globals.Settings.Dashboard.IsHeaderFontBold;
            // The colors are copied as stored strings into plain text boxes.
            _dashboardHeaderFontColorTextBox.Text = Globals.Settings.Dashboard.HeaderFontColor;
            _dashboardContentFontSizeSpinner.Value = Globals.Settings.Dashboard.ContentFontSize;
            _dashboardContentBoldCheckBox.IsChecked = Globals.Settings.Dashboard.IsContentFontBold;
            _priorityDeterminesContentFontColorCheckBox.IsChecked = Globals.Settings.Dashboard.IsContentFontColorDeterminedByPriority;
            _dashboardContentFontColorTextBox.Text = Globals.Settings.Dashboard.ContentFontColor;
            _dashboardContentBackgroundColorTextBox.Text = Globals.Settings.Dashboard.ContentBackgroundColor;
            _dashboardHighlightColorTextBox.Text = Globals.Settings.Dashboard.HighlightColor;
            _dashboardHighlightOpacityPercentageSpinner.Value = Globals.Settings.Dashboard.HighlightOpacityPercentage;
            _useCaseEtaValuesCheckBox.IsChecked = Globals.Settings.Dashboard.UseCaseEtaValues;
            _showLocalCasesOnlyCheckBox.IsChecked = Globals.Settings.Dashboard.ShowLocalCasesOnly;
            _appendSubjectToAmbulance.IsChecked = Globals.Settings.Dashboard.AppendSubjectToAmbulance;
            _dashboardLocalDeviceIdTextBox.Text = Globals.Settings.Dashboard.LocalDeviceId;
            // The remote device ID list is joined with commas like the other lists, while the
            // local device ID is a single string.
            _dashboardRemoteDeviceIdsTextBox.Text = Conversion.ListToString(Globals.Settings.Dashboard.RemoteDeviceIds, ",");
        }
    }
}
