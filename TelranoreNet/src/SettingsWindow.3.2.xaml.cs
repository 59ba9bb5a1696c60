/*
 * Reloads every persisted settings store and copies each stored value into the settings window's
 * controls, so that the window shows what is currently saved. Values come from two places: the
 * Globals settings objects, which are reloaded here, and _serverSettingsService, which is read as
 * it stands. Choice lists are filled first, either from fixed lists, enum members or devices and
 * serial ports found when the method runs. The saved value is then selected by matching it against
 * those items. Time spans are shown as a number plus a unit, or divided into minutes, and list
 * settings are copied into the window's own collections after their store reloads.
 */
using Telranor.eNet.Messenger;
using Telranor.eNet.Misc;
using Telranor.eNet.Video.Settings;
using Telranor.eNet.Video.Zoom;
using System;
using System.ComponentModel;
using System.IO.Ports;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using MessageBox = System.Windows.MessageBox;
using TextBox = System.Windows.Controls.TextBox;
using UserControl = System.Windows.Controls.UserControl;
using Telranor.eNet.Replay;

namespace Telranor.eNet
{
    /// <summary>
    ///     Interaction logic for SettingsWindow.xaml
    /// </summary>
    public partial class SettingsWindow : Window, INotifyPropertyChanged
    {
        #region GUI Event Handlers

        /// <summary>
        /// Fills every control on the settings window from stored settings. It needs the window's
        /// named controls to exist already. The Globals stores are reloaded inside the method, so
        /// calling it again throws away unsaved edits and shows the persisted values. Nearly every
        /// combo box and collection is cleared before it is refilled, so that repeated calls do not
        /// stack duplicate entries. Selection always happens after a list is filled, because the
        /// saved value is looked up among items that must already be present.
        /// </summary>
        void LoadSettings()
        {
            // The main settings object is reloaded before anything is read from it. Every
            // Globals.Settings property used below depends on this call having run first.
            Globals.Settings.Load();

            _launchOnStartupCheckBox.IsChecked = Globals.Settings.General.LaunchOnStartup;

            // Nine display names are added, one per TabPages member listed, with LastUsed added
            // last. The list holds names rather than enum values, so each entry goes through
            // EnumToName.
            _startupTabComboBox.Items.Clear();
            _startupTabComboBox.Items.Add(Globals.Settings.General.TabPageNames.EnumToName(TabPages.Home));
            _startupTabComboBox.Items.Add(Globals.Settings.General.TabPageNames.EnumToName(TabPages.Messages));
            _startupTabComboBox.Items.Add(Globals.Settings.General.TabPageNames.EnumToName(TabPages.VideoCall));
            _startupTabComboBox.Items.Add(Globals.Settings.General.TabPageNames.EnumToName(TabPages.CallHistory));
            _startupTabComboBox.Items.Add(Globals.Settings.General.TabPageNames.EnumToName(TabPages.Telemetry));
            _startupTabComboBox.Items.Add(Globals.Settings.General.TabPageNames.EnumToName(TabPages.Tracking));
            _startupTabComboBox.Items.Add(Globals.Settings.General.TabPageNames.EnumToName(TabPages.Cases));
            _startupTabComboBox.Items.Add(Globals.Settings.General.TabPageNames.EnumToName(TabPages.Dashboard));
            _startupTabComboBox.Items.Add(Globals.Settings.General.TabPageNames.EnumToName(TabPages.LastUsed));
            // The selection is matched by display string, which is why the saved enum is passed
            // through the same EnumToName call. If the saved page's name is not among the nine
            // items, the combo box is left with no selection.
            _startupTabComboBox.SelectedItem = Globals.Settings.General.TabPageNames.EnumToName(
                Globals.Settings.General.StartupTabPage);

            // Only three startup positions are offered here. The saved one is selected through the
            // same StartupPositionToString conversion used to build the items, so that the strings
            // compare equal.
            _startupPositionComboBox.Items.Clear();
            _startupPositionComboBox.Items.Add(Globals.Settings.General.StartupPositionToString(
                GeneralSettings.StartupPositions.LastUsed));
            _startupPositionComboBox.Items.Add(Globals.Settings.General.StartupPositionToString(
                GeneralSettings.StartupPositions.Minimized));
            _startupPositionComboBox.Items.Add(Globals.Settings.General.StartupPositionToString(
                GeneralSettings.StartupPositions.Maximized));
            _startupPositionComboBox.SelectedItem = Globals.Settings.General.StartupPositionToString(
                Globals.Settings.General.StartupPosition);

            _enableSettingsPassword.IsChecked = Globals.Settings.Misc.EnableSettingsPassword;

            // The stored flag is worded the other way round from the checkbox. DisableCloseButton
            // true leaves the "enable" box unchecked, and false checks it.
            _enableCloseButtonCheckBox.IsChecked = !Globals.Settings.Misc.DisableCloseButton;
            _enableNewMessageButtonCheckBox.IsChecked = Globals.Settings.Misc.EnableNewMessageButton;
            _enableReplyToMessageButtonCheckBox.IsChecked = Globals.Settings.Misc.EnableReplyToMessageButton;
            _enableForwardMessageButtonCheckBox.IsChecked = Globals.Settings.Misc.EnableForwardMessageButton;
            _enableDeleteMessageButtonCheckBox.IsChecked = Globals.Settings.Misc.EnableDeleteMessageButton;
            _enableQuickMessageButtonCheckBox.IsChecked = Globals.Settings.Misc.EnableQuickMessageButton;
            _enableWinClassicCompatibilityCheckBox.IsChecked = Globals.Settings.General.EnableWinClassicCompatibility;
            // Numeric settings are shown in text boxes through string interpolation, so they
            // appear in the current culture's number format.
            _scrollBarWidthTextBox.Text = $"{Globals.Settings.General.ScrollBarWidth}";

            // The spinner controls take the numeric values directly through Value, with no text
            // conversion.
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
            // The presence timeout is shown in seconds, exactly as stored.
            _pubNubPresenceTimeoutTextBox.Text = $"{Globals.Settings.General.PubNubPresenceTimeoutInSeconds}";

            // Each proxy choice is a pair of radio buttons driven by one boolean. The system
            // button always gets the negation of the midatra flag, so exactly one of the pair is
            // checked.
            _pubNubMidatraProxyRadioButton.IsChecked = Globals.Settings.General.PubNubUseMidatraProxySettings;
            _pubNubSystemProxyRadioButton.IsChecked = !Globals.Settings.General.PubNubUseMidatraProxySettings;
            _zoomMidatraProxyRadioButton.IsChecked = Globals.Settings.General.ZoomUseMidatraProxySettings;
            _zoomSystemProxyRadioButton.IsChecked = !Globals.Settings.General.ZoomUseMidatraProxySettings;

            _enableMessengerCheckBox.IsChecked = Globals.Settings.Messenger.Enable;
            // The video calls checkbox reads Midatra.IsEnabled, while the messenger checkbox above
            // it reads the Messenger section.
            _enableVideoCallsCheckBox.IsChecked = Globals.Settings.Midatra.IsEnabled;
            // Server download and call history come from two different settings sections,
            // Messenger and Midatra, even though their checkboxes sit together.
            _downloadSettingsFromServerCheckBox.IsChecked = Globals.Settings.Messenger.DownloadSettingsFromServer;
            _enableCallHistoryCheckBox.IsChecked = Globals.Settings.Midatra.IsCallHistoryEnabled;

            // Unlike most combo boxes here, this one holds the enum values themselves rather than
            // display strings. The saved monitor type, read from the server settings service, is
            // therefore matched by enum equality.
            _monitorTypeComboBox.Items.Clear();
            _monitorTypeComboBox.Items.Add(Telemetry.MonitorType.None);
            _monitorTypeComboBox.Items.Add(Telemetry.MonitorType.Zentevik);
            _monitorTypeComboBox.Items.Add(Telemetry.MonitorType.Lifenet);
            _monitorTypeComboBox.Items.Add(Telemetry.MonitorType.Ralberen);
            _monitorTypeComboBox.Items.Add(Telemetry.MonitorType.LegacyRalberen);
            _monitorTypeComboBox.SelectedItem = _serverSettingsService.MonitorType;

            _enableMrxDemoModeCheckBox.IsChecked = Globals.Settings.Midatra.EnableMrxDemoMode;

            _enableTrackingCheckBox.IsChecked = Globals.Settings.Tracking.Enable;

            _enableWorkflowCheckbox.IsChecked = Globals.Settings.Workflow.Enable;

            _downloadHomeScreenConfigOnStartupCheckBox.IsChecked =
                Globals.Settings.General.DownloadHomeScreenConfigOnStartup;
            _enableAiDemoModeCheckBox.IsChecked = Globals.Settings.General.EnableAiDemoMode;

            // The model list is a fixed set of five identifier strings.
            _aiModelComboBox.Items.Add("us.anthropic.claude-haiku-4-5-20251001-v1:0");
            _aiModelComboBox.Items.Add("us.anthropic.claude-3-5-haiku-20241022-v1:0");
            _aiModelComboBox.Items.Add("anthropic.claude-3-haiku-20240307-v1:0");
            _aiModelComboBox.Items.Add("anthropic.claude-3-sonnet-20240229-v1:0");
            _aiModelComboBox.Items.Add("us.anthropic.claude-3-5-sonnet-20241022-v2:0");

            // The saved model is selected only if it equals one of the listed strings exactly. Any
            // other value leaves the combo box with no selection.
            _aiModelComboBox.SelectedItem = Globals.Settings.General.AiModel;
            // Both credentials go into password boxes through the Password property, so they load
            // masked.
            _awsAccessKeyTextBox.Password = Globals.Settings.General.AwsAccessKey;
            _awsSecretKeyTextBox.Password = Globals.Settings.General.AwsSecretKey;

            // Token count, temperature and top-p are shown as interpolated text. The fractional
            // values therefore use the current culture's decimal separator.
            _aiMaxResponseTokenCountTextBox.Text = $"{Globals.Settings.General.AiMaxResponseTokenCount}";
            _aiTemperatureTextBox.Text = $"{Globals.Settings.General.AiTemperature}";
            _aiToppTextBox.Text = $"{Globals.Settings.General.AiTopp}";
            _aiFieldMappingPromptTextBox.Text = Globals.Settings.General.AiFieldMappingPrompt;
            _aiNarrativePromptTextBox.Text = Globals.Settings.General.AiNarrativePrompt;

            // The application proxy block loads in this order: enable flag, address, port as text,
            // authentication flag, then the user name and a masked password.
            _enableProxyCheckBox.IsChecked = Globals.Settings.General.EnableProxy;
            _proxyAddressTextBox.Text = Globals.Settings.General.ProxyAddress;
            _proxyPortTextBox.Text = $"{Globals.Settings.General.ProxyPort}";
            _enableProxyAuthenticationCheckBox.IsChecked = Globals.Settings.General.EnableProxyAuthentication;
            _proxyUserNameTextBox.Text = Globals.Settings.General.ProxyUserName;
            _proxyPasswordControl.Password = Globals.Settings.General.ProxyPassword;

            _logMidatraServiceRequestsCheckBox.IsChecked = Globals.Settings.General.LogServiceRequests;
            // The TLS 1.0 flag is read from the server settings service and not from
            // Globals.Settings, like the other server-held values in this method.
            _enableTls1_0CheckBox.IsChecked = _serverSettingsService.EnableTls1_0;

            // These alarm durations and intervals are written exactly as stored, with no unit
            // conversion, unlike the unacknowledged-alarm and snooze values further down.
            _initialAlarmDurationTextBox.Text = $"{Globals.Settings.Alarm.InitialAlarmDuration}";
            _repeatAlarmDurationTextBox.Text = $"{Globals.Settings.Alarm.RepeatAlarmDuration}";
            _repeatAlarmIntervalTextBox.Text = $"{Globals.Settings.Alarm.RepeatAlarmInterval}";
            _initialAmbulanceAlarmDurationTextBox.Text = $"{Globals.Settings.Alarm.InitialAmbulanceAlarmDuration}";
            _initialIncomingCaseAlarmDurationTextBox.Text =
                $"{Globals.Settings.Alarm.InitialIncomingCaseAlarmDuration}";
            _repeatIncomingCaseAlarmDurationTextBox.Text =
                $"{Globals.Settings.Alarm.RepeatIncomingCaseAlarmDuration}";
            _repeatIncomingCaseAlarmIntervalTextBox.Text =
                $"{Globals.Settings.Alarm.RepeatIncomingCaseAlarmInterval}";
            _initialCaseNotificationAlarmDurationTextBox.Text =
                $"{Globals.Settings.Alarm.InitialCaseNotificationAlarmDuration}";
            _repeatCaseNotificationAlarmDurationTextBox.Text =
                $"{Globals.Settings.Alarm.RepeatCaseNotificationAlarmDuration}";
            _repeatCaseNotificationAlarmIntervalTextBox.Text =
                $"{Globals.Settings.Alarm.RepeatCaseNotificationAlarmInterval}";
            _autoDismissAmbulanceAlarmDelayTextBox.Text =
                $"{Globals.Settings.Alarm.AutoDismissAmbulanceAlarmDelay}";

            // Three of these four values are divided by 60 before display, so a stored 300 shows
            // as 5. UnacknowledgedAlarmDuration, in between, is shown unconverted.
            _unacknowledgedAlarmIntervalTextBox.Text =
                $"{Globals.Settings.Alarm.UnacknowledgedAlarmInterval / 60}";
            _unacknowledgedAlarmDurationTextBox.Text =
                $"{Globals.Settings.Alarm.UnacknowledgedAlarmDuration}";
            _unacknowlegedAlarmDelayTextBox.Text =
                $"{Globals.Settings.Alarm.UnacknowledgedAlarmOffset / 60}";
            _snoozeDurationTextBox.Text =
                $"{Globals.Settings.Alarm.SnoozeDuration / 60}";

            // Each of the six alarm-type combo boxes is filled by the same helper, which is given
            // the control and that alarm's saved type.
            PopulateAlarmTypeComboBox(_lowPriorityAlarmTypeComboBox, Globals.Settings.Alarm.LowPriorityAlarmType);
            PopulateAlarmTypeComboBox(_mediumPriorityAlarmTypeComboBox, Globals.Settings.Alarm.MediumPriorityAlarmType);
            PopulateAlarmTypeComboBox(_highPriorityAlarmTypeComboBox, Globals.Settings.Alarm.HighPriorityAlarmType);
            PopulateAlarmTypeComboBox(_ambulanceArrivedAlarmTypeComboBox,
                Globals.Settings.Alarm.AmbulanceArrivedAlarmType);
            PopulateAlarmTypeComboBox(_incomingCaseAlarmTypeComboBox, Globals.Settings.Alarm.IncomingCaseAlarmType);
            PopulateAlarmTypeComboBox(_caseNotificationAlarmTypeComboBox,
                Globals.Settings.Alarm.CaseNotificationAlarmType);

            // The seven alarm audio paths are plain text, loaded without any check that the files
            // exist.
            _lowPriorityAlarmAudioPathTextBox.Text = Globals.Settings.Alarm.LowPriorityAlarmAudioPath;
            _mediumPriorityAlarmAudioPathTextBox.Text = Globals.Settings.Alarm.MediumPriorityAlarmAudioPath;
            _highPriorityAlarmAudioPathTextBox.Text = Globals.Settings.Alarm.HighPriorityAlarmAudioPath;
            _ambulanceArrivedAlarmAudioPathTextBox.Text = Globals.Settings.Alarm.AmbulanceArrivedAlarmAudioPath;
            _incomingCaseAlarmAudioPathTextBox.Text = Globals.Settings.Alarm.IncomingCaseAlarmAudioPath;
            _caseNotificationAlarmAudioPathTextBox.Text = Globals.Settings.Alarm.CaseNotificationAlarmAudioPath;
            _unacknowledgedAlarmAudioPathTextBox.Text = Globals.Settings.Alarm.UnacknowledgedAlarmAudioPath;

            // The linked alert device IDs are read from the server settings service by a string
            // key, not through a typed property.
            _linkedAlarmDeviceIdsTextBox.Text = _serverSettingsService.GetStringSetting("linked-alert-device-ids", null);

            // Frame width, height, bit count and frame rate are shown as stored, with no
            // conversion.
            _messengerVideoWidthTextBox.Text = $"{Globals.Settings.Messenger.FrameWidth}";
            _messengerVideoHeightTextBox.Text = $"{Globals.Settings.Messenger.FrameHeight}";
            _messengerVideoBitCountTextBox.Text = $"{Globals.Settings.Messenger.BitCount}";
            _messengerVideoFramerateTextBox.Text = $"{Globals.Settings.Messenger.Framerate}";

            // Video devices are listed when the method runs, so the list reflects the devices
            // present right now.
            var videoDeviceNames = WebcamSdk.GetVideoDevices();

            _messengerVideoDeviceComboBox.Items.Clear();
            foreach (var videoDeviceName in videoDeviceNames) _messengerVideoDeviceComboBox.Items.Add(videoDeviceName);
            // Text is set to the saved device name rather than SelectedItem. When that name
            // matches a listed device, that device is shown.
            _messengerVideoDeviceComboBox.Text = Globals.Settings.Messenger.VideoDeviceName;

            // Audio devices follow the same pattern: they are listed now, the list is cleared and
            // refilled, and the saved name is set through Text.
            var audioDeviceNames = WebcamSdk.GetAudioDevices();

            _messengerAudioDeviceComboBox.Items.Clear();
            foreach (var audioDeviceName in audioDeviceNames) _messengerAudioDeviceComboBox.Items.Add(audioDeviceName);
            _messengerAudioDeviceComboBox.Text = Globals.Settings.Messenger.AudioDeviceName;

            _messengerMaxVideoDurationTextBox.Text = $"{Globals.Settings.Messenger.MaxVideoDuration}";
            // The bitrate is divided by 1000 for display, so a stored 256000 shows as 256.
            _messengerVideoBitrateTextBox.Text = $"{Globals.Settings.Messenger.VideoBitrate / 1000}";

            // The folder monitor store is reloaded and its entries are copied into the window's
            // collection.
            Globals.FolderMonitorSettings.Load();
            _folderMonitors.Clear();
            foreach (var folderMonitor in Globals.FolderMonitorSettings.FolderMonitors)
            {
                // Each monitor's IsDirty flag is cleared as it is copied in, so entries that were
                // just loaded count as unchanged until the user edits them.
                folderMonitor.IsDirty = false;
                _folderMonitors.Add(folderMonitor);
            }

            // One reload of the group store feeds two window collections: its facilities fill
            // _groups and its devices fill _groupDevices.
            Globals.GroupSettings.Load();
            _groups.Clear();
            foreach (var group in Globals.GroupSettings.Facilities) _groups.Add(group);
            _groupDevices.Clear();
            foreach (var device in Globals.GroupSettings.Devices) _groupDevices.Add(device);

            // Both message polling intervals are shown as stored.
            _checkForNewMessagesIntervalTextBox.Text = $"{Globals.Settings.Messenger.CheckForNewMessagesInterval}";
            _getMessageStatusIntervalTextBox.Text = $"{Globals.Settings.Messenger.GetMessageStatusInterval}";

            // SecondsToFriendlyUnit turns the server's stored time in seconds into a pair. Item1
            // is the number that goes into the text box, and Item2 is the unit whose name is
            // selected in the combo box beside it. The same pattern is repeated for the sent,
            // unsent and retry times below.
            var deleteIncomingMessagesTime = Telranor.Utilities.Time.SecondsToFriendlyUnit(
                _serverSettingsService.DeleteReceivedMessagesTime);
            _deleteIncomingMessagesDelayTextBox.Text = deleteIncomingMessagesTime.Item1.ToString();
            _deleteIncomingMessagesTimeUnitComboBox.Items.Clear();
            // Six unit names are added in order from seconds up to years. The names come from
            // UnitToName, so they are the same strings used for the selection below.
            _deleteIncomingMessagesTimeUnitComboBox.Items.Add(
                Telranor.Utilities.Time.UnitToName(Telranor.Utilities.Time.Unit.Seconds));
            _deleteIncomingMessagesTimeUnitComboBox.Items.Add(
                Telranor.Utilities.Time.UnitToName(Telranor.Utilities.Time.Unit.Minutes));
            _deleteIncomingMessagesTimeUnitComboBox.Items.Add(Telranor.Utilities.Time.UnitToName(Telranor.Utilities.Time.Unit.Hours));
            _deleteIncomingMessagesTimeUnitComboBox.Items.Add(Telranor.Utilities.Time.UnitToName(Telranor.Utilities.Time.Unit.Days));
            _deleteIncomingMessagesTimeUnitComboBox.Items.Add(
                Telranor.Utilities.Time.UnitToName(Telranor.Utilities.Time.Unit.Months));
            _deleteIncomingMessagesTimeUnitComboBox.Items.Add(
                Telranor.Utilities.Time.UnitToName(Telranor.Utilities.Time.Unit.Years));
            // The unit is selected by matching its name string. The order of the items therefore
            // only affects how the list looks, not which item gets chosen.
            _deleteIncomingMessagesTimeUnitComboBox.SelectedItem
                = Telranor.Utilities.Time.UnitToName(deleteIncomingMessagesTime.Item2);

            // Sent-message deletion time is split into a number and a unit in the same way as the
            // received-message time above.
            var deleteOutgoingMessagesTime =
                Telranor.Utilities.Time.SecondsToFriendlyUnit(_serverSettingsService.DeleteSentMessagesTime);
            _deleteOutgoingMessagesDelayTextBox.Text = deleteOutgoingMessagesTime.Item1.ToString();
            _deleteOutgoingMessagesTimeUnitComboBox.Items.Clear();
            _deleteOutgoingMessagesTimeUnitComboBox.Items.Add(
                Telranor.Utilities.Time.UnitToName(Telranor.Utilities.Time.Unit.Seconds));
            _deleteOutgoingMessagesTimeUnitComboBox.Items.Add(
                Telranor.Utilities.Time.UnitToName(Telranor.Utilities.Time.Unit.Minutes));
            _deleteOutgoingMessagesTimeUnitComboBox.Items.Add(Telranor.Utilities.Time.UnitToName(Telranor.Utilities.Time.Unit.Hours));
            _deleteOutgoingMessagesTimeUnitComboBox.Items.Add(Telranor.Utilities.Time.UnitToName(Telranor.Utilities.Time.Unit.Days));
            _deleteOutgoingMessagesTimeUnitComboBox.Items.Add(
                Telranor.Utilities.Time.UnitToName(Telranor.Utilities.Time.Unit.Months));
            _deleteOutgoingMessagesTimeUnitComboBox.Items.Add(
                Telranor.Utilities.Time.UnitToName(Telranor.Utilities.Time.Unit.Years));
            _deleteOutgoingMessagesTimeUnitComboBox.SelectedItem =
                Telranor.Utilities.Time.UnitToName(deleteOutgoingMessagesTime.Item2);

            // The unsent-message deletion time uses the same number-plus-unit split.
            var deleteUnsentMessagesTime =
                Telranor.Utilities.Time.SecondsToFriendlyUnit(_serverSettingsService.DeleteUnsentMessagesTime);
            _deleteUnsentMessagesDelayTextBox.Text = deleteUnsentMessagesTime.Item1.ToString();
            _deleteUnsentMessagesTimeUnitComboBox.Items.Clear();
            _deleteUnsentMessagesTimeUnitComboBox.Items.Add(
                Telranor.Utilities.Time.UnitToName(Telranor.Utilities.Time.Unit.Seconds));
            _deleteUnsentMessagesTimeUnitComboBox.Items.Add(
                Telranor.Utilities.Time.UnitToName(Telranor.Utilities.Time.Unit.Minutes));
            _deleteUnsentMessagesTimeUnitComboBox.Items.Add(Telranor.Utilities.Time.UnitToName(Telranor.Utilities.Time.Unit.Hours));
            _deleteUnsentMessagesTimeUnitComboBox.Items.Add(Telranor.Utilities.Time.UnitToName(Telranor.Utilities.Time.Unit.Days));
            _deleteUnsentMessagesTimeUnitComboBox.Items.Add(Telranor.Utilities.Time.UnitToName(Telranor.Utilities.Time.Unit.Months));
            _deleteUnsentMessagesTimeUnitComboBox.Items.Add(Telranor.Utilities.Time.UnitToName(Telranor.Utilities.Time.Unit.Years));
            _deleteUnsentMessagesTimeUnitComboBox.SelectedItem =
                Telranor.Utilities.Time.UnitToName(deleteUnsentMessagesTime.Item2);

            // The retry period for unsent messages uses the same split. Its unit list is added in
            // seconds-to-years order.
            var retrySendUnsentMessagesTime =
                Telranor.Utilities.Time.SecondsToFriendlyUnit(_serverSettingsService.RetryUnsentMessagesForTime);
            _retrySendUnsentMessagesDelayTextBox.Text = retrySendUnsentMessagesTime.Item1.ToString();
            _retrySendUnsentMessagesTimeUnitComboBox.Items.Clear();
            _retrySendUnsentMessagesTimeUnitComboBox.Items.Add(
                Telranor.Utilities.Time.UnitToName(Telranor.Utilities.Time.Unit.Seconds));
            _retrySendUnsentMessagesTimeUnitComboBox.Items.Add(
                Telranor.Utilities.Time.UnitToName(Telranor.Utilities.Time.Unit.Minutes));
            _retrySendUnsentMessagesTimeUnitComboBox.Items.Add(
                Telranor.Utilities.Time.UnitToName(Telranor.Utilities.Time.Unit.Hours));
            _retrySendUnsentMessagesTimeUnitComboBox.Items.Add(
                Telranor.Utilities.Time.UnitToName(Telranor.Utilities.Time.Unit.Days));
            _retrySendUnsentMessagesTimeUnitComboBox.Items.Add(
                Telranor.Utilities.Time.UnitToName(Telranor.Utilities.Time.Unit.Months));
            _retrySendUnsentMessagesTimeUnitComboBox.Items.Add(
                Telranor.Utilities.Time.UnitToName(Telranor.Utilities.Time.Unit.Years));
            _retrySendUnsentMessagesTimeUnitComboBox.SelectedItem =
                Telranor.Utilities.Time.UnitToName(retrySendUnsentMessagesTime.Item2);

            _maximizeWhenAutoSendingCheckBox.IsChecked = Globals.Settings.Messenger.MaximizeWhenAutoSending;

            // All six attachment-type flags are read from the server settings service and not from
            // the local Messenger settings.
            _enableDeviceStorageFileAttachments.IsChecked = _serverSettingsService.EnableDeviceStorageFileAttachments;
            _enableVideoAttachments.IsChecked = _serverSettingsService.EnableVideoAttachments;
            _enablePhotoAttachments.IsChecked = _serverSettingsService.EnablePhotoAttachments;
            _enableAudioAttachments.IsChecked = _serverSettingsService.EnableAudioAttachments;
            _enableFormAttachments.IsChecked = _serverSettingsService.EnableFormAttachments;
            _enableMonitorDataAttachments.IsChecked = _serverSettingsService.EnableMonitorDataAttachments;

            // This is the same paired radio pattern as the other proxy choices. The system option
            // is always the negation of the midatra flag.
            _messengerMidatraProxyRadioButton.IsChecked = Globals.Settings.Messenger.UseMidatraProxySettings;
            _messengerSystemProxyRadioButton.IsChecked = !Globals.Settings.Messenger.UseMidatraProxySettings;

            // The user store is reloaded and copied into _users, replacing whatever was there
            // before.
            Globals.UserSettings.Load();
            _users.Clear();
            foreach (var user in Globals.UserSettings.Users) _users.Add(user);

            // The server address text box shows the saved address. The preset combo box receives
            // only the preset keys, and no preset is selected here.
            _messengerServerAddressTextBox.Text = Globals.Settings.Messenger.ServerAddress;
            _messengerServerAddressPresetComboBox.Items.Clear();
            foreach (var preset in Globals.Settings.Messenger.ServerAddressPresets)
                _messengerServerAddressPresetComboBox.Items.Add(preset.Key);

            // The idle sign-out time is split into a number and a unit. The unit is not offered as
            // a choice: it is written into the label instead.
            var idleTimeoutTime =
                Telranor.Utilities.Time.SecondsToFriendlyUnit(_serverSettingsService.IdleSignOutTime);
            _idleTimeoutTextBox.Text = idleTimeoutTime.Item1.ToString();
            // The label text is built from the unit's name in lower case followed by a fixed
            // suffix, so that it names the same unit as the number in the text box.
            _idelTimeoutLabel.Content =
                $"{Telranor.Utilities.Time.UnitToName(idleTimeoutTime.Item2).ToLower()} of inactivity (0 = never).";

            _autoLogInLastUserCheckBox.IsChecked = Globals.Settings.Midatra.AutomaticallyLogInLastStandardOrParentUser;

            _enableLoginUsernameFilterCheckBox.IsChecked = Globals.Settings.Messenger.EnableLoginUsernameFilter;

            // Quick messages and, below, quick texts each reload their own store before being
            // copied into their window collections.
            Globals.QuickMessageSettings.Load();
            _quickMessages.Clear();
            foreach (var quickMessage in Globals.QuickMessageSettings.QuickMessages) _quickMessages.Add(quickMessage);

            Globals.QuickTextSettings.Load();
            _quickTexts.Clear();
            foreach (var quickText in Globals.QuickTextSettings.QuickTexts) _quickTexts.Add(quickText);

            _ringTonePathTextBox.Text = Globals.Settings.Audio.RingToneWavPath;
            _enableXpCompatibilityAudioModeCheckBox.IsChecked = Globals.Settings.Audio.EnableXpCompatibilityAudioMode;

            // Only Speakerphone checks the speakerphone button. Any other stored mode checks the
            // headset button.
            if (Globals.Settings.Audio.DefaultAudioMode == AudioManager.Modes.Speakerphone)
                _speakerphoneRadioButton.IsChecked = true;
            else
                _headsetRadioButton.IsChecked = true;

            _zoomAlwaysMuteMicWhenJoinVoipCheckBox.IsChecked =
                Globals.Settings.Audio.EnableZoomAlwaysMuteMicWhenJoinVoip;
            _zoomAutoAdjustMicCheckBox.IsChecked = Globals.Settings.Audio.EnableZoomAutoAdjustMic;
            _zoomAutoJoinAudioCheckBox.IsChecked = Globals.Settings.Audio.EnableZoomAutoJoinAudio;
            _zoomHoldSpaceKeyToSpeakCheckBox.IsChecked = Globals.Settings.Audio.EnableZoomHoldSpaceKeyToSpeak;
            _zoomStereoAudioCheckBox.IsChecked = Globals.Settings.Audio.EnableZoomStereoAudio;

            // This checkbox is collapsed so the user never sees it, but its checked state is still
            // loaded from the stored flag.
            _zoomMicOrginalInputCheckBox.Visibility = Visibility.Collapsed;
            _zoomMicOrginalInputCheckBox.IsChecked = Globals.Settings.Audio.EnableZoomMicOriginalInput;

            // Four combo boxes are filled by the same helper, each given a device list and a saved
            // name. The microphone list is shared by the speakerphone and headset microphone
            // boxes, and the speaker list by both speaker boxes.
            FillOutAudioComboBox(_speakerphoneMicComboBox, Globals.Settings.Audio.MicDevices,
                Globals.Settings.Audio.SpeakerPhoneMicName);
            FillOutAudioComboBox(_speakerphoneSpeakerComboBox, Globals.Settings.Audio.SpeakerDevices,
                Globals.Settings.Audio.SpeakerphoneSpeakerName);
            FillOutAudioComboBox(_headsetMicComboBox, Globals.Settings.Audio.MicDevices,
                Globals.Settings.Audio.HeadsetMicName);
            FillOutAudioComboBox(_headsetSpeakerComboBox, Globals.Settings.Audio.SpeakerDevices,
                Globals.Settings.Audio.HeadsetSpeakerName);

            // The microphone level goes straight into the slider's Value.
            _micLevelSlider.Value = Globals.Settings.Audio.MicLevel;

            // The two Zoom mode radio buttons are each set from their own flag, not as a
            // complementary pair like the proxy buttons.
            _useLegacyZoomProtocolRadioButton.IsChecked = Globals.Settings.Video.UseLegacyZoomProtocol;
            _useZoomCustomizedRadioButton.IsChecked = Globals.Settings.Video.UseCustomizedZoom;

            _enableAutoAnswerCheckBox.IsChecked = Globals.Settings.Misc.EnableAutoAnswer;

            // SMS, email and SIP destination flags and the SMS/email call timeout all come from
            // the server settings service.
            _enableSmsDestinationsCheckBox.IsChecked = _serverSettingsService.EnableSmsDestinations;
            _enableEmailDestinationsCheckBox.IsChecked = _serverSettingsService.EnableEmailDestinations;
            _enableSipDestinationsCheckBox.IsChecked = _serverSettingsService.EnableSipDestinations;
            _smsCallTimeoutTextBox.Text = $"{_serverSettingsService.SmsOrEmailCallTimeoutInSeconds}";

            _enablePtzCheckBox.IsChecked = Globals.Settings.Ptz.EnablePtz;

            // The port list holds the serial port names found when the method runs. A saved port
            // that is not present now leaves the combo box with no selection.
            _commPortComboBox.Items.Clear();
            var commPortNames = SerialPort.GetPortNames();
            foreach (var commPortName in commPortNames) _commPortComboBox.Items.Add(commPortName);
            _commPortComboBox.SelectedItem = Globals.Settings.Ptz.CommPort;

            // Camera ID, IP address and user name are plain text. The camera password goes into a
            // password box.
            _cameraIdTextBox.Text = Globals.Settings.Ptz.CameraId;
            _cameraIpTextBox.Text = Globals.Settings.Ptz.CameraIp;
            _cameraUsernameTextBox.Text = Globals.Settings.Ptz.CameraUsername;
            _cameraPasswordTextBox.Password = Globals.Settings.Ptz.CameraPassword;

            _cameraModelComboBox.Items.Clear();
            // Every member of the CameraModels enum is turned into a string and added, so a new
            // member shows up in the list without changes here. Selection then matches the saved
            // model through the same CameraModelToString call.
            foreach (var val in Enum.GetValues(typeof(PtzSettings.CameraModels)))
            {
                var cameraModelString = Globals.Settings.Ptz.CameraModelToString((PtzSettings.CameraModels)val);
                _cameraModelComboBox.Items.Add(cameraModelString);
            }

            _cameraModelComboBox.SelectedItem =
                Globals.Settings.Ptz.CameraModelToString(Globals.Settings.Ptz.CameraModel);

            // The pan, tilt and zoom speed limits are shown as stored.
            _minPanSpeedTextBox.Text = $"{Globals.Settings.Ptz.MinPanSpeed}";
            _maxPanSpeedTextBox.Text = $"{Globals.Settings.Ptz.MaxPanSpeed}";
            _minTiltSpeedTextBox.Text = $"{Globals.Settings.Ptz.MinTiltSpeed}";
            _maxTiltSpeedTextBox.Text = $"{Globals.Settings.Ptz.MaxTiltSpeed}";
            _minZoomSpeedTextBox.Text = $"{Globals.Settings.Ptz.MinZoomSpeed}";
            _maxZoomSpeedTextBox.Text = $"{Globals.Settings.Ptz.MaxZoomSpeed}";

            _flipLocalPtzXaxisCheckBox.IsChecked = Globals.Settings.Ptz.FlipLocalPtzXaxis;

            // Preset names are read at fixed indexes 0 to 2. Both LocalPresets and RemotePresets
            // must therefore hold at least three entries, or this indexing throws.
            _localPreset1NameTextBox.Text = Globals.Settings.Ptz.LocalPresets[0].Name;
            _localPreset2NameTextBox.Text = Globals.Settings.Ptz.LocalPresets[1].Name;
            _localPreset3NameTextBox.Text = Globals.Settings.Ptz.LocalPresets[2].Name;

            _remotePreset1NameTextBox.Text = Globals.Settings.Ptz.RemotePresets[0].Name;
            _remotePreset2NameTextBox.Text = Globals.Settings.Ptz.RemotePresets[1].Name;
            _remotePreset3NameTextBox.Text = Globals.Settings.Ptz.RemotePresets[2].Name;

            // There is no stored flag for "no recording". The none button is checked only when all
            // three recording flags are false.
            _noVideoRecordingRadioButton.IsChecked = Globals.Settings.Video.RecordLocal == false &&
                                                     Globals.Settings.Video.RecordRemote == false &&
                                                     Globals.Settings.Video.RecordCombined == false;
            // Each recording button is then set directly from its own flag.
            _recordLocalVideoRadioButton.IsChecked = Globals.Settings.Video.RecordLocal;
            _recordRemoteVideoRadioButton.IsChecked = Globals.Settings.Video.RecordRemote;
            _recordCombinedVideoRadioButton.IsChecked = Globals.Settings.Video.RecordCombined;
            _recordVideoFolderTextBox.Text = Globals.Settings.Video.RecordFolderLocation;

            // The video device collection is cleared and refilled from the settings, replacing any
            // entries already shown.
            _videoDevices.Clear();
            foreach (var device in Globals.Settings.Video.Devices) _videoDevices.Add(device);

            // The largest row and column counts for the video grid are shown as stored.
            _maxVideoGridRowCountTextBox.Text = $"{Globals.Settings.Video.MaxVideoGridRowCount}";
            _maxVideoGridColumnCountTextBox.Text = $"{Globals.Settings.Video.MaxVideoGridColumnCount}";

            _zoomAlwaysShowNameOnVideoCheckBox.IsChecked = Globals.Settings.Video.EnableZoomAlwaysShowNameOnVideo;
            _zoomFaceBeautyEffectCheckBox.IsChecked = Globals.Settings.Video.EnableZoomFaceBeautyEffect;
            _zoomVideoMirrorEffectCheckBox.IsChecked = Globals.Settings.Video.EnableZoomVideoMirrorEffect;
            _zoomHardwareEncodeCheckBox.IsChecked = Globals.Settings.Video.EnableZoomHardwareEncode;
            _zoomHdVideoCheckBox.IsChecked = Globals.Settings.Video.EnableZoomHdVideo;

            // The telemetry destination directory and monitor discovery duration come from local
            // settings.
            _tlmDestinationDirectoryTextBox.Text = Globals.Settings.Telemetry.DestinationDirectory;
            _monitorDiscoveryDurationTextBox.Text = $"{Globals.Settings.Telemetry.MonitorDiscoveryDuration}";
            // The Ralberen monitor limits and polling values are read from the server settings
            // service and shown in seconds, as stored.
            _maxRalberenMonitorDataAgeInSecondsTextBox.Text =
                $"{_serverSettingsService.MaxRalberenMonitorDataAgeInSeconds}";
            _maxRalberenMonitorDataCountTextBox.Text = $"{_serverSettingsService.MaxRalberenMonitorDataCount}";
            _ralberenMonitorDataPollingIntervalTextBox.Text =
                $"{_serverSettingsService.RalberenMonitorDataPollingIntervalInSeconds}";
            _maxRalberenMonitorDataPollingDurationTextBox.Text =
                $"{_serverSettingsService.MaxRalberenMonitorDataPollingDurationInSeconds}";
            // The Lifenet record age is stored as a number with its own separate unit, so no
            // SecondsToFriendlyUnit conversion is needed. Its unit list runs from years down to
            // seconds.
            _maxLifenetRecordAgeTextBox.Text = $"{Globals.Settings.Telemetry.MaxLifenetRecordAge}";
            _maxLifenetRecordAgeUnitsComboBox.Items.Clear();
            _maxLifenetRecordAgeUnitsComboBox.Items.Add(
                Telranor.Utilities.Time.UnitToName(Telranor.Utilities.Time.Unit.Years));
            _maxLifenetRecordAgeUnitsComboBox.Items.Add(
                Telranor.Utilities.Time.UnitToName(Telranor.Utilities.Time.Unit.Months));
            _maxLifenetRecordAgeUnitsComboBox.Items.Add(Telranor.Utilities.Time.UnitToName(Telranor.Utilities.Time.Unit.Days));
            _maxLifenetRecordAgeUnitsComboBox.Items.Add(Telranor.Utilities.Time.UnitToName(Telranor.Utilities.Time.Unit.Hours));
            _maxLifenetRecordAgeUnitsComboBox.Items.Add(Telranor.Utilities.Time.UnitToName(Telranor.Utilities.Time.Unit.Minutes));
            _maxLifenetRecordAgeUnitsComboBox.Items.Add(Telranor.Utilities.Time.UnitToName(Telranor.Utilities.Time.Unit.Seconds));
            // This combo box is set through SelectedValue. With plain string items and no value
            // path, that matches the item equal to the unit's name.
            _maxLifenetRecordAgeUnitsComboBox.SelectedValue =
                Telranor.Utilities.Time.UnitToName(Globals.Settings.Telemetry.MaxLifenetRecordAgeUnits);

            _maxLifenetRecordCountTextBox.Text = $"{Globals.Settings.Telemetry.MaxLifenetRecordCount}";
            _lifenetRecordPollingIntervalTextBox.Text = $"{Globals.Settings.Telemetry.LifenetRecordPollingInterval}";
            // The polling duration is converted to minutes and rounded to the nearest whole minute
            // by adding 0.5 before truncating. For example, 150 seconds gives 2.5 + 0.5 = 3, and
            // 89 seconds gives about 1.48 + 0.5, which truncates to 1.
            _maxLifenetRecordPollingDurationTextBox.Text =
                $"{(int)(Globals.Settings.Telemetry.MaxLifenetRecordPollingDuration / 60.0 + .5)}";
            // All Corsium connection details and limits are read from the server settings service.
            // The password is loaded into a password box.
            _corsiumBaseUrlTextBox.Text = _serverSettingsService.CorsiumBaseUrl;
            _corsiumUsernameTextBox.Text = _serverSettingsService.CorsiumUsername;
            _corsiumPasswordPasswordBox.Password = _serverSettingsService.CosriumPassword;
            _corsiumOrganizationNameTextBox.Text = _serverSettingsService.CorsiumOrganizationName;
            _corsiumMonitorSerialNumberTextBox.Text = _serverSettingsService.CorsiumMonitorSerialNumber;
            _maxCorsiumMonitorDataAgeInSecondsTextBox.Text =
                $"{_serverSettingsService.MaxCorsiumMonitorDataAgeInSeconds}";
            _maxCorsiumMonitorDataCountTextBox.Text = $"{_serverSettingsService.MaxCorsiumMonitorDataCount}";
            _corsiumMonitorDataPollingIntervalTextBox.Text =
                $"{_serverSettingsService.CorsiumMonitorDataPollingIntervalInSeconds}";
            _maxCorsiumMonitorDataPollingDurationTextBox.Text =
                $"{_serverSettingsService.MaxCorsiumMonitorDataPollingDurationInSeconds}";

            // The tracking options that follow, including demo mode, the ETA window size and the
            // display flags, come from the local Tracking settings.
            _enableDemoModeCheckBox.IsChecked = Globals.Settings.Tracking.EnableDemoMode;
            _etaAverageWindowSizeTextBox.Text = $"{Globals.Settings.Tracking.EtaRunningAverageWindowSize}";
            _displayTrackingInSeparateWindowCheckBox.IsChecked = Globals.Settings.Tracking.ShowInSeparateWindow;
            _showMessageSubjectCheckBox.IsChecked = Globals.Settings.Tracking.ShowMessageSubject;
            _showArrivedDistanceThresholdOnMapCheckBox.IsChecked =
                Globals.Settings.Tracking.ShowArrivedDistanceThresholdOnMap;
            _timeToRemoveArrivedAmbulanceInSecondsTextBox.Text =
                $"{Globals.Settings.Tracking.TimeToRemoveArrivedTripInSeconds}";

            // Tracking uses the same complementary midatra/system proxy radio pair as the other
            // sections.
            _trackingMidatraProxyRadioButton.IsChecked = Globals.Settings.Tracking.UseMidatraProxySettings;
            _trackingSystemProxyRadioButton.IsChecked = !Globals.Settings.Tracking.UseMidatraProxySettings;

            _showTrackingAfterReceivingTrackingMessageCheckBox.IsChecked =
                Globals.Settings.Tracking.ShowTrackingScreenAfterReceivingTrackingMessage;
            _showTrackingScreenAfterAmbulanceArrivesCheckBox.IsChecked =
                Globals.Settings.Tracking.ShowTrackingScreenAfterTripArrives;

            // The map provider list is a fixed set of provider name strings. The saved MapProvider
            // is selected only if it equals one of them exactly.
            _mapProviderComboBox.Items.Clear();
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

            // The trip ETA update interval is counted in position updates, not in seconds. For
            // example, a value of 3 means the ETA is refreshed on every third position update.
            _tripPositionUpdateIntervalInSecondsTextBox.Text =
                $"{Globals.Settings.Tracking.TripPositionUpdateIntervalInSeconds}";
            _tripEtaUpdateIntervalInTripPositionUpdates.Text =
                $"{Globals.Settings.Tracking.TripEtaUpdateIntervalInTripPositionUpdates}";
            _takeTrafficIntoAccountForEtaCheckBox.IsChecked =
                Globals.Settings.Tracking.TakeTrafficIntoAccountForEta;
            _useSnappedGpsCoordinatesForEtaCheckBox.IsChecked =
                Globals.Settings.Tracking.UseSnappedGpsCoordinatesForEta;
            // The GPS snap buffer size and snap radius in meters are shown as stored.
            _gpsSnapBufferSizeTextBox.Text = $"{Globals.Settings.Tracking.GpsSnapBufferSize}";
            _snapRadiusSizeTextBox.Text = $"{Globals.Settings.Tracking.SnapRadiusSizeInMeters}";
            _tidySnapGpsClustersCheckBox.IsChecked = Globals.Settings.Tracking.TidySnapGpsClusters;

            _alwaysShowLocalDevicePositionOnMapCheckBox.IsChecked =
                Globals.Settings.Tracking.AlwaysShowLocalDevicePositionOnMap;

            // The resume timeout is stored in seconds and shown in minutes, so 600 displays as 10.
            _outboundTrackingResumeTimeoutInMinutesTextBox.Text =
                $"{Globals.Settings.Tracking.OutboundTrackingResumeTimeoutInSeconds / 60}";

            _enableSettingTemplatesCheckBox.IsChecked = Globals.Settings.Workflow.EnableSettingTemplates;
            // The template GUID list is joined into a single comma-separated string for the text
            // box.
            _templateGuidsTextBox.Text =
                Telranor.Utilities.Conversion.ListToString(Globals.Settings.Workflow.TemplateGuids, ",");

            // The maximum case download age uses the number-plus-unit split, with its unit list
            // ordered from years down to seconds and the unit selected through SelectedValue.
            var maxCaseToDownloadTime = Telranor.Utilities.Time.SecondsToFriendlyUnit(_serverSettingsService.MaxCaseToDownloadAge);
            _maxCaseToDownloadAgeTextBox.Text = maxCaseToDownloadTime.Item1.ToString();
            _maxCaseToDownloadAgeUnitsComboBox.Items.Clear();
            _maxCaseToDownloadAgeUnitsComboBox.Items.Add(Telranor.Utilities.Time.UnitToName(Telranor.Utilities.Time.Unit.Years));
            _maxCaseToDownloadAgeUnitsComboBox.Items.Add(Telranor.Utilities.Time.UnitToName(Telranor.Utilities.Time.Unit.Months));
            _maxCaseToDownloadAgeUnitsComboBox.Items.Add(Telranor.Utilities.Time.UnitToName(Telranor.Utilities.Time.Unit.Days));
            _maxCaseToDownloadAgeUnitsComboBox.Items.Add(Telranor.Utilities.Time.UnitToName(Telranor.Utilities.Time.Unit.Hours));
            _maxCaseToDownloadAgeUnitsComboBox.Items.Add(Telranor.Utilities.Time.UnitToName(Telranor.Utilities.Time.Unit.Minutes));
            _maxCaseToDownloadAgeUnitsComboBox.Items.Add(Telranor.Utilities.Time.UnitToName(Telranor.Utilities.Time.Unit.Seconds));
            _maxCaseToDownloadAgeUnitsComboBox.SelectedValue = Telranor.Utilities.Time.UnitToName(maxCaseToDownloadTime.Item2);

            // The sent-case deletion time follows the same pattern: years-first unit order and
            // selection through SelectedValue.
            var caseDeleteTimeout = Telranor.Utilities.Time.SecondsToFriendlyUnit(_serverSettingsService.DeleteSentCasesTime);
            _caseDeleteThresholdTextBox.Text = caseDeleteTimeout.Item1.ToString();
            _caseDeleteThresholdUnitsComboBox.Items.Clear();
            _caseDeleteThresholdUnitsComboBox.Items.Add(Telranor.Utilities.Time.UnitToName(Telranor.Utilities.Time.Unit.Years));
            _caseDeleteThresholdUnitsComboBox.Items.Add(Telranor.Utilities.Time.UnitToName(Telranor.Utilities.Time.Unit.Months));
            _caseDeleteThresholdUnitsComboBox.Items.Add(Telranor.Utilities.Time.UnitToName(Telranor.Utilities.Time.Unit.Days));
            _caseDeleteThresholdUnitsComboBox.Items.Add(Telranor.Utilities.Time.UnitToName(Telranor.Utilities.Time.Unit.Hours));
            _caseDeleteThresholdUnitsComboBox.Items.Add(Telranor.Utilities.Time.UnitToName(Telranor.Utilities.Time.Unit.Minutes));
            _caseDeleteThresholdUnitsComboBox.Items.Add(Telranor.Utilities.Time.UnitToName(Telranor.Utilities.Time.Unit.Seconds));
            _caseDeleteThresholdUnitsComboBox.SelectedValue = Telranor.Utilities.Time.UnitToName(caseDeleteTimeout.Item2);

            // The case retry period and the unsent-case deletion time below list their units from
            // seconds up to years and select through SelectedItem. Both ways match the unit's name
            // string.
            var caseRetryTimeout = Telranor.Utilities.Time.SecondsToFriendlyUnit(_serverSettingsService.RetryUnsentCasesForTime);
            _caseRetryThresholdTextBox.Text = caseRetryTimeout.Item1.ToString();
            _caseRetryThresholdUnitsComboBox.Items.Clear();
            _caseRetryThresholdUnitsComboBox.Items.Add(Telranor.Utilities.Time.UnitToName(Telranor.Utilities.Time.Unit.Seconds));
            _caseRetryThresholdUnitsComboBox.Items.Add(Telranor.Utilities.Time.UnitToName(Telranor.Utilities.Time.Unit.Minutes));
            _caseRetryThresholdUnitsComboBox.Items.Add(Telranor.Utilities.Time.UnitToName(Telranor.Utilities.Time.Unit.Hours));
            _caseRetryThresholdUnitsComboBox.Items.Add(Telranor.Utilities.Time.UnitToName(Telranor.Utilities.Time.Unit.Days));
            _caseRetryThresholdUnitsComboBox.Items.Add(Telranor.Utilities.Time.UnitToName(Telranor.Utilities.Time.Unit.Months));
            _caseRetryThresholdUnitsComboBox.Items.Add(Telranor.Utilities.Time.UnitToName(Telranor.Utilities.Time.Unit.Years));
            _caseRetryThresholdUnitsComboBox.SelectedItem = Telranor.Utilities.Time.UnitToName(caseRetryTimeout.Item2);

            var caseDeleteUnsentThreshold = Telranor.Utilities.Time.SecondsToFriendlyUnit(_serverSettingsService.DeleteUnsentCasesTime);
            _caseDeleteUnsentThresholdTextBox.Text = caseDeleteUnsentThreshold.Item1.ToString();
            _caseDeleteUnsentThresholdUnitsComboBox.Items.Clear();
            _caseDeleteUnsentThresholdUnitsComboBox.Items.Add(Telranor.Utilities.Time.UnitToName(Telranor.Utilities.Time.Unit.Seconds));
            _caseDeleteUnsentThresholdUnitsComboBox.Items.Add(Telranor.Utilities.Time.UnitToName(Telranor.Utilities.Time.Unit.Minutes));
            _caseDeleteUnsentThresholdUnitsComboBox.Items.Add(Telranor.Utilities.Time.UnitToName(Telranor.Utilities.Time.Unit.Hours));
            _caseDeleteUnsentThresholdUnitsComboBox.Items.Add(Telranor.Utilities.Time.UnitToName(Telranor.Utilities.Time.Unit.Days));
            _caseDeleteUnsentThresholdUnitsComboBox.Items.Add(Telranor.Utilities.Time.UnitToName(Telranor.Utilities.Time.Unit.Months));
            _caseDeleteUnsentThresholdUnitsComboBox.Items.Add(Telranor.Utilities.Time.UnitToName(Telranor.Utilities.Time.Unit.Years));
            _caseDeleteUnsentThresholdUnitsComboBox.SelectedItem = Telranor.Utilities.Time.UnitToName(caseDeleteUnsentThreshold.Item2);

            _displayDebugInfoInTitleBarCheckBox.IsChecked =
                Globals.Settings.Workflow.DisplayDebugInfoInWindowTitleBar;
            _makeAllCaseControlsVisibleCheckBox.IsChecked = Globals.Settings.Workflow.MakeAllCaseControlsVisible;

            // The preview template roles are joined with commas, the same way as the template
            // GUIDs.
            _enablePreviewTemplateCheckBox.IsChecked = Globals.Settings.Workflow.EnablePreviewTemplate;
            _previewTemplateRolesTextBox.Text =
                Telranor.Utilities.Conversion.ListToString(Globals.Settings.Workflow.PreviewTemplateRoles, ",");

            _suppressNotificationsToLinkedAlarmDevicesCheckBox.IsChecked =
                Globals.Settings.Workflow.SuppressNotificationsToLinkedAlarmDevices;

            // Workflow uses the same complementary proxy radio pair as the other sections.
            _workflowMidatraProxyRadioButton.IsChecked = Globals.Settings.Workflow.UseMidatraProxySettings;
            _workflowSystemProxyRadioButton.IsChecked = !Globals.Settings.Workflow.UseMidatraProxySettings;

            // The dashboard flags and the import and export paths are copied directly from the
            // Dashboard settings.
            _enableDashboardCheckBox.IsChecked = Globals.Settings.Dashboard.Enable;
            _runInDashboardModeCheckBox.IsChecked = Globals.Settings.Dashboard.RunInDashboardMode;
            _makeDashboardWindowTopmostCheckBox.IsChecked = Globals.Settings.Dashboard.MakeDashboardWindowTopmost;
            _showDashboardInSeparateWindowCheckBox.IsChecked = Globals.Settings.Dashboard.ShowInSeparateWindow;
            _enableDashboardExportCheckBox.IsChecked = Globals.Settings.Dashboard.EnableExport;
            _dashboardExportPathTextBox.Text = Globals.Settings.Dashboard.ExportPath;
            _enableDashboardImportCheckBox.IsChecked = Globals.Settings.Dashboard.EnableImport;
            _dashboardImportPathTextBox.Text = Globals.Settings.Dashboard.ImportPath;
            _useLocalDashboardSortOrderCheckBox.IsChecked = Globals.Settings.Dashboard.UseLocalSortOrder;
            // The threshold is stored in seconds and shown in minutes with at most two decimals.
            // For example, 90 seconds shows as 1.5, and 100 seconds as 1.67.
            _addCaseCardAgeThresholdInMinutesTextBox.Text =
                $"{Globals.Settings.Dashboard.AddCaseCardAgeThresholdInSeconds / 60.0:0.##}";

            // InitializeFonts runs before the dashboard font fields below are filled from
            // settings.
            InitializeFonts();
            _dashboardHeaderFontSizeSpinner.Value = Globals.Settings.Dashboard.HeaderFontSize;
            _dashboardHeaderBoldCheckBox.IsChecked = Globals.Settings.Dashboard.IsHeaderFontBold;
            // Font and highlight colors are loaded as plain text strings. They are not checked as
            // colors here.
            _dashboardHeaderFontColorTextBox.Text = Globals.Settings.Dashboard.HeaderFontColor;
            _dashboardContentFontSizeSpinner.Value = Globals.Settings.Dashboard.ContentFontSize;
            _dashboardContentBoldCheckBox.IsChecked = Globals.Settings.Dashboard.IsContentFontBold;
            _priorityDeterminesContentFontColorCheckBox.IsChecked =
                Globals.Settings.Dashboard.IsContentFontColorDeterminedByPriority;
            _dashboardContentFontColorTextBox.Text = Globals.Settings.Dashboard.ContentFontColor;
            _dashboardContentBackgroundColorTextBox.Text = Globals.Settings.Dashboard.ContentBackgroundColor;
            _dashboardHighlightColorTextBox.Text = Globals.Settings.Dashboard.HighlightColor;
            // The highlight opacity goes into a spinner as a percentage value.
            _dashboardHighlightOpacityPercentageSpinner.Value =
                Globals.Settings.Dashboard.HighlightOpacityPercentage;
            _useCaseEtaValuesCheckBox.IsChecked = Globals.Settings.Dashboard.UseCaseEtaValues;
            _showLocalCasesOnlyCheckBox.IsChecked = Globals.Settings.Dashboard.ShowLocalCasesOnly;
            _appendSubjectToAmbulance.IsChecked = Globals.Settings.Dashboard.AppendSubjectToAmbulance;
            _dashboardLocalDeviceIdTextBox.Text = Globals.Settings.Dashboard.LocalDeviceId;
            // The remote device IDs are joined into one comma-separated string. The local device
            // ID above is a single plain value.
            _dashboardRemoteDeviceIdsTextBox.Text =
                Telranor.Utilities.Conversion.ListToString(Globals.Settings.Dashboard.RemoteDeviceIds, ",");
        }
        #endregion
    }
}
