/*
 * Transfers the values shown in the settings window's controls into the shared Globals settings
 * objects and writes them to storage. SaveSettings tracks two results as it goes: a requireRestart
 * flag for changes that only take effect after a relaunch, and a ChangedSettings object whose
 * flags cover audio devices, mic level, Zoom options and the PTZ comm port or camera id. The
 * list-based stores (folder monitors, groups, users, quick messages, quick texts) are each
 * refilled from the window's own collections and saved on their own. Globals.Settings is saved
 * last, then the restart notice is shown if needed. The OnSettingsChanged callback receives the
 * ChangedSettings flags only after all saving is done.
 */
using AutoMapper;
using Telranor.eNet.Messenger;
using Telranor.eNet.Video;
using Telranor.eNet.Video.Settings;
using Telranor.eNet.Video.Zoom;
using Telranor.Utilities;
using Telranor.Utilities.Wpf;
using Microsoft.IdentityModel.Tokens;
using Microsoft.Win32;
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Management;
using System.Net.Http;
using System.Windows;
using System.Windows.Controls;
using DataGrid = System.Windows.Controls.DataGrid;
using Facility = Telranor.eNet.Messenger.Facility;
using MainWindow = Telranor.eNet.Video.MainWindow;
using MenuItem = System.Windows.Controls.MenuItem;
using MessageBoxResult = System.Windows.MessageBoxResult;
using Path = System.IO.Path;
using Settings = Telranor.eNet.Video.Zoom.Settings;
using TabItem = System.Windows.Controls.TabItem;

namespace Telranor.eNet
{
    public partial class SettingsWindow : Window, INotifyPropertyChanged
    {
        #region Private Methods

        /// <summary>
        /// Reads every control the method names and writes its value into the matching setting,
        /// with no validation pass beforehand. Many settings are written unconditionally, but those
        /// compared against their stored value first decide whether a restart is needed or a
        /// ChangedSettings flag is set. Settings written without a comparison never affect
        /// requireRestart.
        /// </summary>
        private void SaveSettings()
        {
            // Becomes true once any restart-sensitive setting differs from its stored value. After
            // that it is never cleared, so a single such change is enough to show the restart
            // notice once at the end.
            var requireRestart = false;
            // Collects flags for running-session changes that need no restart. It is handed to
            // OnSettingsChanged after everything is saved, so handlers can act on only the parts
            // that changed.
            var zoomSettingsChanged = new ChangedSettings();

            // From here the values are taken straight from the controls and overwrite the stored
            // settings, whether or not they changed.
            Globals.Settings.General.LaunchOnStartup = _launchOnStartupCheckBox.IsChecked.Value;
            // The combo box text is turned into a startup position by StringToStartupPosition on
            // the General settings object, so the text must match a name that method understands.
            Globals.Settings.General.StartupPosition = Globals.Settings.General.StringToStartupPosition(_startupPositionComboBox.Text);
            // TabPages.Home is passed as the second argument to NameToEnum alongside the tab combo
            // box text.
            Globals.Settings.General.StartupTabPage = Globals.Settings.General.TabPageNames.NameToEnum(_startupTabComboBox.Text, TabPages.Home);
            Globals.Settings.Misc.EnableSettingsPassword = _enableSettingsPassword.IsChecked.Value;
            // The setting is stored inverted: a checked "enable close button" box saves
            // DisableCloseButton as false.
            Globals.Settings.Misc.DisableCloseButton = !_enableCloseButtonCheckBox.IsChecked.Value;
            Globals.Settings.Misc.EnableNewMessageButton = _enableNewMessageButtonCheckBox.IsChecked.Value;
            Globals.Settings.Misc.EnableReplyToMessageButton = _enableReplyToMessageButtonCheckBox.IsChecked.Value;
            Globals.Settings.Misc.EnableForwardMessageButton = _enableForwardMessageButtonCheckBox.IsChecked.Value;
            Globals.Settings.Misc.EnableDeleteMessageButton = _enableDeleteMessageButtonCheckBox.IsChecked.Value;
            Globals.Settings.Misc.EnableQuickMessageButton = _enableQuickMessageButtonCheckBox.IsChecked.Value;
            Globals.Settings.General.EnableWinClassicCompatibility = _enableWinClassicCompatibilityCheckBox.IsChecked.Value;
            // The current ScrollBarWidth is passed as the second argument to StringToDouble, where
            // most numeric fields below pass 0.
            Globals.Settings.General.ScrollBarWidth = Conversion.StringToDouble(_scrollBarWidthTextBox.Text, Globals.Settings.General.ScrollBarWidth);
            // Each spinner is copied only when it holds a value. A cleared spinner leaves the
            // stored size unchanged instead of writing a default.
            if (_homeScreenButtonHeightSpinner.Value.HasValue)
                Globals.Settings.General.HomeScreenButtonHeight = _homeScreenButtonHeightSpinner.Value.Value;
            if (_homeScreenFontSizeSpinner.Value.HasValue)
                Globals.Settings.General.HomeScreenFontSize = _homeScreenFontSizeSpinner.Value.Value;
            if (_tabButtonSizeSpinner.Value.HasValue)
                Globals.Settings.General.TabButtonSize = _tabButtonSizeSpinner.Value.Value;
            if (_tabButtonFontSizeSpinner.Value.HasValue)
                Globals.Settings.General.TabButtonFontSize = _tabButtonFontSizeSpinner.Value.Value;
            if (_tabButtonImageSizeSpinner.Value.HasValue)
                Globals.Settings.General.TabButtonImageSize = _tabButtonImageSizeSpinner.Value.Value;
            Globals.Settings.General.LogOutWhenSwitchingWindowsUsers = _logOutWhenSwitchingWindowsUsersCheckBox.IsChecked.Value;
            Globals.Settings.General.SwitchScreenOnNewCase = _switchScreenOnNewCaseCheckBox.IsChecked.Value;
            Globals.Settings.General.UploadZippedLogFilesAsTxt = _uploadZippedLogFilesAsTxtCheckBox.IsChecked.Value;
            Globals.Settings.General.IsRemoteAlarmSpeakerEnabled = _remoteAlarmSpeakerCheckBox.IsChecked.Value;
            Globals.Settings.General.IsRemoteAlarmRelayEnabled = _remoteAlarmRelayCheckBox.IsChecked.Value;
            Globals.Settings.General.IsAlertAudioBatchingEnabled = _enableAlertAudioBatchingCheckBox.IsChecked.Value;

            // The timeout is parsed first into a local, with the current timeout as the second
            // argument, so it can be compared with the stored value before being written.
            var pubNubPresenceTimeoutInSeconds = Conversion.StringToInt(_pubNubPresenceTimeoutTextBox.Text,
                Globals.Settings.General.PubNubPresenceTimeoutInSeconds);
            // A restart is requested only when the parsed number differs. Re-saving the same
            // number, for example 30 over a stored 30, leaves requireRestart untouched.
            if (Globals.Settings.General.PubNubPresenceTimeoutInSeconds != pubNubPresenceTimeoutInSeconds)
            {
                requireRestart = true;
                Globals.Settings.General.PubNubPresenceTimeoutInSeconds = pubNubPresenceTimeoutInSeconds;
            }

            // This compares a bool with a nullable bool from the radio button, so the block runs
            // when the stored flag and the button's checked state differ.
            if (Globals.Settings.General.PubNubUseMidatraProxySettings != _pubNubMidatraProxyRadioButton.IsChecked)
            {
                requireRestart = true;
                Globals.Settings.General.PubNubUseMidatraProxySettings = _pubNubMidatraProxyRadioButton.IsChecked.Value;
            }
            if (Globals.Settings.General.ZoomUseMidatraProxySettings != _zoomMidatraProxyRadioButton.IsChecked)
            {
                requireRestart = true;
                Globals.Settings.General.ZoomUseMidatraProxySettings = _zoomMidatraProxyRadioButton.IsChecked.Value;
            }

            // Feature switches such as messenger, video calls, call history, tracking and workflow
            // all follow the same pattern: the value is written and requireRestart set only when
            // the checkbox state differs from the stored one.
            if (Globals.Settings.Messenger.Enable != _enableMessengerCheckBox.IsChecked.Value)
            {
                requireRestart = true;
                Globals.Settings.Messenger.Enable = _enableMessengerCheckBox.IsChecked.Value;
            }

            if (Globals.Settings.Midatra.IsEnabled != _enableVideoCallsCheckBox.IsChecked.Value)
            {
                requireRestart = true;
                Globals.Settings.Midatra.IsEnabled = _enableVideoCallsCheckBox.IsChecked.Value;
            }

            if (Globals.Settings.Midatra.IsCallHistoryEnabled != _enableCallHistoryCheckBox.IsChecked.Value)
            {
                requireRestart = true;
                Globals.Settings.Midatra.IsCallHistoryEnabled = _enableCallHistoryCheckBox.IsChecked.Value;
            }

            if (Globals.Settings.Tracking.Enable != _enableTrackingCheckBox.IsChecked.Value)
            {
                requireRestart = true;
                Globals.Settings.Tracking.Enable = _enableTrackingCheckBox.IsChecked.Value;
            }

            if (Globals.Settings.Workflow.Enable != _enableWorkflowCheckbox.IsChecked.Value)
            {
                requireRestart = true;
                Globals.Settings.Workflow.Enable = _enableWorkflowCheckbox.IsChecked.Value;
            }

            // Whether settings are downloaded from the server is also restart-sensitive, checked
            // the same way as the feature switches above.
            if (Globals.Settings.Messenger.DownloadSettingsFromServer != _downloadSettingsFromServerCheckBox.IsChecked.Value)
            {
                requireRestart = true;
                Globals.Settings.Messenger.DownloadSettingsFromServer = _downloadSettingsFromServerCheckBox.IsChecked.Value;
            }

            // These demo and AI options are written directly and never request a restart.
            Globals.Settings.Midatra.EnableMrxDemoMode = _enableMrxDemoModeCheckBox.IsChecked.Value;
            // The comparison with true maps an unchecked or indeterminate checkbox to false.
            Globals.Settings.General.DownloadHomeScreenConfigOnStartup = _downloadHomeScreenConfigOnStartupCheckBox.IsChecked == true;
            Globals.Settings.General.EnableAiDemoMode = _enableAiDemoModeCheckBox.IsChecked == true;
            // When nothing is selected in the model combo box, SelectedItem is null and the
            // current AiModel is kept.
            Globals.Settings.General.AiModel = _aiModelComboBox.SelectedItem?.ToString() ?? Globals.Settings.General.AiModel;
            // The AWS keys are read from password boxes through their Password property, not Text.
            Globals.Settings.General.AwsAccessKey = _awsAccessKeyTextBox.Password;
            Globals.Settings.General.AwsSecretKey = _awsSecretKeyTextBox.Password;
            // The current AI values are passed as the second argument to these conversions, unlike
            // the 0 used for most other numeric fields.
            Globals.Settings.General.AiMaxResponseTokenCount = Conversion.StringToInt(_aiMaxResponseTokenCountTextBox.Text, Globals.Settings.General.AiMaxResponseTokenCount);
            Globals.Settings.General.AiTemperature = Conversion.StringToDouble(_aiTemperatureTextBox.Text, Globals.Settings.General.AiTemperature);
            Globals.Settings.General.AiTopp = Conversion.StringToDouble(_aiToppTextBox.Text, Globals.Settings.General.AiTopp);
            Globals.Settings.General.AiFieldMappingPrompt = _aiFieldMappingPromptTextBox.Text;
            Globals.Settings.General.AiNarrativePrompt = _aiNarrativePromptTextBox.Text;
            // Each proxy field is restart-sensitive, including the user name and password, so
            // editing any one of them triggers the restart notice.
            if (Globals.Settings.General.EnableProxy != _enableProxyCheckBox.IsChecked.Value)
            {
                requireRestart = true;
                Globals.Settings.General.EnableProxy = _enableProxyCheckBox.IsChecked.Value;
            }

            if (Globals.Settings.General.ProxyAddress != _proxyAddressTextBox.Text)
            {
                requireRestart = true;
                Globals.Settings.General.ProxyAddress = _proxyAddressTextBox.Text;
            }

            // The port text is parsed once for the comparison and again for the assignment, both
            // with 0 as the second argument.
            if (Globals.Settings.General.ProxyPort != Conversion.StringToInt(_proxyPortTextBox.Text, 0))
            {
                requireRestart = true;
                Globals.Settings.General.ProxyPort = Conversion.StringToInt(_proxyPortTextBox.Text, 0);
            }

            if (Globals.Settings.General.EnableProxyAuthentication != _enableProxyAuthenticationCheckBox.IsChecked.Value)
            {
                requireRestart = true;
                Globals.Settings.General.EnableProxyAuthentication = _enableProxyAuthenticationCheckBox.IsChecked.Value;
            }

            if (Globals.Settings.General.ProxyUserName != _proxyUserNameTextBox.Text)
            {
                requireRestart = true;
                Globals.Settings.General.ProxyUserName = _proxyUserNameTextBox.Text;
            }

            // The stored proxy password is compared with the password box's current Password, so
            // retyping the same password triggers no restart.
            if (Globals.Settings.General.ProxyPassword != _proxyPasswordControl.Password)
            {
                requireRestart = true;
                Globals.Settings.General.ProxyPassword = _proxyPasswordControl.Password;
            }

            // Whether service requests are logged is also treated as restart-sensitive.
            if (Globals.Settings.General.LogServiceRequests != _logMidatraServiceRequestsCheckBox.IsChecked.Value)
            {
                requireRestart = true;
                Globals.Settings.General.LogServiceRequests = _logMidatraServiceRequestsCheckBox.IsChecked.Value;
            }

            // The alarm durations and intervals are written as parsed, with no unit conversion.
            // The fields further down multiplied by 60 differ from these.
            Globals.Settings.Alarm.InitialAlarmDuration = Conversion.StringToInt(_initialAlarmDurationTextBox.Text, 0);
            Globals.Settings.Alarm.RepeatAlarmDuration = Conversion.StringToInt(_repeatAlarmDurationTextBox.Text, 0);
            Globals.Settings.Alarm.RepeatAlarmInterval = Conversion.StringToInt(_repeatAlarmIntervalTextBox.Text, 0);
            Globals.Settings.Alarm.InitialAmbulanceAlarmDuration = Conversion.StringToInt(_initialAmbulanceAlarmDurationTextBox.Text, 0);
            Globals.Settings.Alarm.InitialIncomingCaseAlarmDuration = Conversion.StringToInt(_initialIncomingCaseAlarmDurationTextBox.Text, 0);
            Globals.Settings.Alarm.RepeatIncomingCaseAlarmDuration = Conversion.StringToInt(_repeatIncomingCaseAlarmDurationTextBox.Text, 0);
            Globals.Settings.Alarm.RepeatIncomingCaseAlarmInterval = Conversion.StringToInt(_repeatIncomingCaseAlarmIntervalTextBox.Text, 0);
            Globals.Settings.Alarm.InitialCaseNotificationAlarmDuration = Conversion.StringToInt(_initialCaseNotificationAlarmDurationTextBox.Text, 0);
            Globals.Settings.Alarm.RepeatCaseNotificationAlarmDuration = Conversion.StringToInt(_repeatCaseNotificationAlarmDurationTextBox.Text, 0);
            Globals.Settings.Alarm.RepeatCaseNotificationAlarmInterval = Conversion.StringToInt(_repeatCaseNotificationAlarmIntervalTextBox.Text, 0);
            Globals.Settings.Alarm.AutoDismissAmbulanceAlarmDelay = Conversion.StringToInt(_autoDismissAmbulanceAlarmDelayTextBox.Text, 0);
            // The text box holds minutes and the setting stores seconds, so an entry of 5 is saved
            // as 300.
            Globals.Settings.Alarm.UnacknowledgedAlarmInterval = Conversion.StringToInt(_unacknowledgedAlarmIntervalTextBox.Text, 0) * 60;
            Globals.Settings.Alarm.UnacknowledgedAlarmDuration = Conversion.StringToInt(_unacknowledgedAlarmDurationTextBox.Text, 0);

            // The offset is compared after the same minutes-to-seconds conversion. An entry of 3
            // becomes 180, and if 180 is already stored, no restart is requested.
            if (Globals.Settings.Alarm.UnacknowledgedAlarmOffset != Conversion.StringToInt(_unacknowlegedAlarmDelayTextBox.Text, 0) * 60)
            {
                requireRestart = true;
                Globals.Settings.Alarm.UnacknowledgedAlarmOffset = Conversion.StringToInt(_unacknowlegedAlarmDelayTextBox.Text, 0) * 60;
            }

            // Snooze is also entered in minutes and stored in seconds. For example, 10 becomes
            // 600.
            Globals.Settings.Alarm.SnoozeDuration = Conversion.StringToInt(_snoozeDurationTextBox.Text, 0) * 60;
            // Each priority's alarm type is resolved from its combo box text by NameToAlarmType on
            // the Alarm settings object.
            Globals.Settings.Alarm.LowPriorityAlarmType = Globals.Settings.Alarm.NameToAlarmType(_lowPriorityAlarmTypeComboBox.Text);
            Globals.Settings.Alarm.MediumPriorityAlarmType = Globals.Settings.Alarm.NameToAlarmType(_mediumPriorityAlarmTypeComboBox.Text);
            Globals.Settings.Alarm.HighPriorityAlarmType = Globals.Settings.Alarm.NameToAlarmType(_highPriorityAlarmTypeComboBox.Text);
            Globals.Settings.Alarm.AmbulanceArrivedAlarmType = Globals.Settings.Alarm.NameToAlarmType(_ambulanceArrivedAlarmTypeComboBox.Text);
            Globals.Settings.Alarm.IncomingCaseAlarmType = Globals.Settings.Alarm.NameToAlarmType(_incomingCaseAlarmTypeComboBox.Text);
            Globals.Settings.Alarm.CaseNotificationAlarmType = Globals.Settings.Alarm.NameToAlarmType(_caseNotificationAlarmTypeComboBox.Text);
            // The audio paths are stored as typed, with no check that the files exist.
            Globals.Settings.Alarm.LowPriorityAlarmAudioPath = _lowPriorityAlarmAudioPathTextBox.Text;
            Globals.Settings.Alarm.MediumPriorityAlarmAudioPath = _mediumPriorityAlarmAudioPathTextBox.Text;
            Globals.Settings.Alarm.HighPriorityAlarmAudioPath = _highPriorityAlarmAudioPathTextBox.Text;
            Globals.Settings.Alarm.AmbulanceArrivedAlarmAudioPath = _ambulanceArrivedAlarmAudioPathTextBox.Text;
            Globals.Settings.Alarm.IncomingCaseAlarmAudioPath = _incomingCaseAlarmAudioPathTextBox.Text;
            Globals.Settings.Alarm.CaseNotificationAlarmAudioPath = _caseNotificationAlarmAudioPathTextBox.Text;
            Globals.Settings.Alarm.UnacknowledgedAlarmAudioPath = _unacknowledgedAlarmAudioPathTextBox.Text;

            // The messenger capture devices are saved by their display names from the combo boxes.
            Globals.Settings.Messenger.VideoDeviceName = _messengerVideoDeviceComboBox.Text;
            Globals.Settings.Messenger.AudioDeviceName = _messengerAudioDeviceComboBox.Text;
            Globals.Settings.Messenger.MaxVideoDuration = Conversion.StringToInt(_messengerMaxVideoDurationTextBox.Text, 0);
            Globals.Settings.Messenger.FrameWidth = Conversion.StringToInt(_messengerVideoWidthTextBox.Text, 0);
            Globals.Settings.Messenger.FrameHeight = Conversion.StringToInt(_messengerVideoHeightTextBox.Text, 0);
            Globals.Settings.Messenger.BitCount = Conversion.StringToInt(_messengerVideoBitCountTextBox.Text, 0);
            Globals.Settings.Messenger.Framerate = Conversion.StringToInt(_messengerVideoFramerateTextBox.Text, 0);
            // The bitrate is entered in thousands and stored as a raw count, so an entry of 500 is
            // saved as 500000.
            Globals.Settings.Messenger.VideoBitrate = Conversion.StringToInt(_messengerVideoBitrateTextBox.Text, 0) * 1000;
            // This has to run before the folder monitor list below is cleared and refilled,
            // because it reads the IsDirty state of the window's own collection.
            requireRestart |= _folderMonitors.Any(fm => fm.IsDirty);
            // The global list is emptied and repopulated from the window's collection, so its
            // order and contents match the window exactly, and removed entries disappear.
            Globals.FolderMonitorSettings.FolderMonitors.Clear();
            foreach (var item in _folderMonitors)
            {
                Globals.FolderMonitorSettings.FolderMonitors.Add(item);
            }

            // Folder monitors are persisted immediately through their own store, separately from
            // Globals.Settings.Save at the end.
            Globals.FolderMonitorSettings.Save();

            // Facilities and devices are both refilled before the single GroupSettings.Save, so
            // the two lists are saved together.
            Globals.GroupSettings.Facilities.Clear();
            foreach (var item in _groups)
            {
                Globals.GroupSettings.Facilities.Add(item);
            }

            Globals.GroupSettings.Devices.Clear();
            foreach (var item in _groupDevices)
            {
                Globals.GroupSettings.Devices.Add(item);
            }

            Globals.GroupSettings.Save();

            // Group edits are tracked by the window's _groupsAreDirty flag rather than by
            // comparing lists. This check only affects the restart notice, not what gets saved.
            if (_groupsAreDirty)
            {
                requireRestart = true;
            }

            // Changes to either messenger polling interval are restart-sensitive and compared as
            // parsed integers.
            if (Globals.Settings.Messenger.CheckForNewMessagesInterval != Conversion.StringToInt(_checkForNewMessagesIntervalTextBox.Text, 0))
            {
                requireRestart = true;
                Globals.Settings.Messenger.CheckForNewMessagesInterval = Conversion.StringToInt(_checkForNewMessagesIntervalTextBox.Text, 0);
            }

            if (Globals.Settings.Messenger.GetMessageStatusInterval != Conversion.StringToInt(_getMessageStatusIntervalTextBox.Text, 0))
            {
                requireRestart = true;
                Globals.Settings.Messenger.GetMessageStatusInterval = Conversion.StringToInt(_getMessageStatusIntervalTextBox.Text, 0);
            }

            Globals.Settings.Messenger.MaximizeWhenAutoSending = _maximizeWhenAutoSendingCheckBox.IsChecked.Value;

            // The server address is compared as exact text, so even a change in letter case counts
            // as a change and requests a restart.
            if (Globals.Settings.Messenger.ServerAddress != _messengerServerAddressTextBox.Text)
            {
                requireRestart = true;
                Globals.Settings.Messenger.ServerAddress = _messengerServerAddressTextBox.Text;
            }

            if (Globals.Settings.Messenger.UseMidatraProxySettings != _messengerMidatraProxyRadioButton.IsChecked)
            {
                requireRestart = true;
                Globals.Settings.Messenger.UseMidatraProxySettings = _messengerMidatraProxyRadioButton.IsChecked.Value;
            }

            // Users follow the same clear, refill and save sequence, and _usersAreDirty decides
            // the restart just as the group flag does.
            Globals.UserSettings.Users.Clear();
            foreach (var item in _users)
            {
                Globals.UserSettings.Users.Add(item);
            }

            Globals.UserSettings.Save();

            if (_usersAreDirty)
            {
                requireRestart = true;
            }

            Globals.Settings.Messenger.EnableLoginUsernameFilter = _enableLoginUsernameFilterCheckBox.IsChecked.Value;

            // Quick messages and quick texts are replaced wholesale and each saved through its own
            // store.
            Globals.QuickMessageSettings.QuickMessages.Clear();
            foreach (var item in _quickMessages)
            {
                Globals.QuickMessageSettings.QuickMessages.Add(item);
            }

            Globals.QuickMessageSettings.Save();

            Globals.QuickTextSettings.QuickTexts.Clear();
            foreach (var item in _quickTexts)
            {
                Globals.QuickTextSettings.QuickTexts.Add(item);
            }

            Globals.QuickTextSettings.Save();

            Globals.Settings.Audio.RingToneWavPath = _ringTonePathTextBox.Text;
            Globals.Settings.Audio.EnableXpCompatibilityAudioMode = _enableXpCompatibilityAudioModeCheckBox.IsChecked.Value;

            // Only an explicitly checked speakerphone button selects Speakerphone. Any other
            // state, including null, selects Headset.
            if (_speakerphoneRadioButton.IsChecked == true)
            {
                Globals.Settings.Audio.DefaultAudioMode = eNet.Video.Settings.AudioSettings.Mode.Speakerphone;
            }
            else
            {
                Globals.Settings.Audio.DefaultAudioMode = eNet.Video.Settings.AudioSettings.Mode.Headset;
            }

            // Audio device name changes set the AudioDevice flag instead of requesting a restart,
            // so the running session can switch devices through OnSettingsChanged.
            if (Globals.Settings.Audio.HeadsetMicName != _headsetMicComboBox.Text)
            {
                zoomSettingsChanged.AudioDevice = true;
                Globals.Settings.Audio.HeadsetMicName = _headsetMicComboBox.Text;
            }

            if (Globals.Settings.Audio.HeadsetSpeakerName != _headsetSpeakerComboBox.Text)
            {
                zoomSettingsChanged.AudioDevice = true;
                Globals.Settings.Audio.HeadsetSpeakerName = _headsetSpeakerComboBox.Text;
            }

            if (Globals.Settings.Audio.SpeakerPhoneMicName != _speakerphoneMicComboBox.Text)
            {
                zoomSettingsChanged.AudioDevice = true;
                Globals.Settings.Audio.SpeakerPhoneMicName = _speakerphoneMicComboBox.Text;
            }

            if (Globals.Settings.Audio.SpeakerphoneSpeakerName != _speakerphoneSpeakerComboBox.Text)
            {
                zoomSettingsChanged.AudioDevice = true;
                Globals.Settings.Audio.SpeakerphoneSpeakerName = _speakerphoneSpeakerComboBox.Text;
            }

            // The slider value is truncated to an int before comparing, so a slider at 72.8
            // matches a stored 72 and raises no MicLevel flag.
            if (Globals.Settings.Audio.MicLevel != (int)_micLevelSlider.Value)
            {
                zoomSettingsChanged.MicLevel = true;
                Globals.Settings.Audio.MicLevel = (int)_micLevelSlider.Value;
            }

            // Each Zoom audio option that changes sets the shared Zoom flag. The flag does not say
            // which option changed.
            if (Globals.Settings.Audio.EnableZoomAlwaysMuteMicWhenJoinVoip != _zoomAlwaysMuteMicWhenJoinVoipCheckBox.IsChecked)
            {
                zoomSettingsChanged.Zoom = true;
                Globals.Settings.Audio.EnableZoomAlwaysMuteMicWhenJoinVoip = _zoomAlwaysMuteMicWhenJoinVoipCheckBox.IsChecked.Value;
            }

            if (Globals.Settings.Audio.EnableZoomAutoAdjustMic != _zoomAutoAdjustMicCheckBox.IsChecked)
            {
                zoomSettingsChanged.Zoom = true;
                Globals.Settings.Audio.EnableZoomAutoAdjustMic = _zoomAutoAdjustMicCheckBox.IsChecked.Value;
            }

            if (Globals.Settings.Audio.EnableZoomAutoJoinAudio != _zoomAutoJoinAudioCheckBox.IsChecked)
            {
                zoomSettingsChanged.Zoom = true;
                Globals.Settings.Audio.EnableZoomAutoJoinAudio = _zoomAutoJoinAudioCheckBox.IsChecked.Value;
            }

            if (Globals.Settings.Audio.EnableZoomHoldSpaceKeyToSpeak != _zoomHoldSpaceKeyToSpeakCheckBox.IsChecked)
            {
                zoomSettingsChanged.Zoom = true;
                Globals.Settings.Audio.EnableZoomHoldSpaceKeyToSpeak = _zoomHoldSpaceKeyToSpeakCheckBox.IsChecked.Value;
            }

            if (Globals.Settings.Audio.EnableZoomMicOriginalInput != _zoomMicOrginalInputCheckBox.IsChecked)
            {
                zoomSettingsChanged.Zoom = true;
                Globals.Settings.Audio.EnableZoomMicOriginalInput = _zoomMicOrginalInputCheckBox.IsChecked.Value;
            }

            if (Globals.Settings.Audio.EnableZoomStereoAudio != _zoomStereoAudioCheckBox.IsChecked)
            {
                zoomSettingsChanged.Zoom = true;
                Globals.Settings.Audio.EnableZoomStereoAudio = _zoomStereoAudioCheckBox.IsChecked.Value;
            }

            // The legacy protocol choice is written without any flag, while the customized-Zoom
            // choice just below requires a restart.
            Globals.Settings.Video.UseLegacyZoomProtocol = _useLegacyZoomProtocolRadioButton.IsChecked.Value;

            if (Globals.Settings.Video.UseCustomizedZoom != _useZoomCustomizedRadioButton.IsChecked.Value)
            {
                requireRestart = true;
                Globals.Settings.Video.UseCustomizedZoom = _useZoomCustomizedRadioButton.IsChecked.Value;
            }

            Globals.Settings.Misc.EnableAutoAnswer = _enableAutoAnswerCheckBox.IsChecked.Value;
            Globals.Settings.Ptz.EnablePtz = _enablePtzCheckBox.IsChecked.Value;

            // Changing either the comm port or the camera id sets the single CommPortOrCameraId
            // flag.
            if (Globals.Settings.Ptz.CommPort != _commPortComboBox.Text)
            {
                zoomSettingsChanged.CommPortOrCameraId = true;
                Globals.Settings.Ptz.CommPort = _commPortComboBox.Text;
            }

            if (Globals.Settings.Ptz.CameraId != _cameraIdTextBox.Text)
            {
                zoomSettingsChanged.CommPortOrCameraId = true;
                Globals.Settings.Ptz.CameraId = _cameraIdTextBox.Text;
            }

            // The remaining PTZ connection and speed fields are written directly and raise no
            // flag.
            Globals.Settings.Ptz.CameraIp = _cameraIpTextBox.Text;
            Globals.Settings.Ptz.CameraUsername = _cameraUsernameTextBox.Text;
            Globals.Settings.Ptz.CameraPassword = _cameraPasswordTextBox.Password;
            Globals.Settings.Ptz.MinPanSpeed = Conversion.StringToInt(_minPanSpeedTextBox.Text, 0);
            Globals.Settings.Ptz.MaxPanSpeed = Conversion.StringToInt(_maxPanSpeedTextBox.Text, 0);
            Globals.Settings.Ptz.MinTiltSpeed = Conversion.StringToInt(_minTiltSpeedTextBox.Text, 0);
            Globals.Settings.Ptz.MaxTiltSpeed = Conversion.StringToInt(_maxTiltSpeedTextBox.Text, 0);
            Globals.Settings.Ptz.MinZoomSpeed = Conversion.StringToInt(_minZoomSpeedTextBox.Text, 0);
            Globals.Settings.Ptz.MaxZoomSpeed = Conversion.StringToInt(_maxZoomSpeedTextBox.Text, 0);
            Globals.Settings.Ptz.FlipLocalPtzXaxis = _flipLocalPtzXaxisCheckBox.IsChecked.Value;
            Globals.Settings.Ptz.CameraModel = Globals.Settings.Ptz.StringToCameraModel(_cameraModelComboBox.Text);
            // This requires LocalPresets and RemotePresets to each hold at least three entries,
            // because indexes 0 to 2 are written unconditionally.
            Globals.Settings.Ptz.LocalPresets[0].Name = _localPreset1NameTextBox.Text;
            Globals.Settings.Ptz.LocalPresets[1].Name = _localPreset2NameTextBox.Text;
            Globals.Settings.Ptz.LocalPresets[2].Name = _localPreset3NameTextBox.Text;
            Globals.Settings.Ptz.RemotePresets[0].Name = _remotePreset1NameTextBox.Text;
            Globals.Settings.Ptz.RemotePresets[1].Name = _remotePreset2NameTextBox.Text;
            Globals.Settings.Ptz.RemotePresets[2].Name = _remotePreset3NameTextBox.Text;

            // The three recording radio buttons are stored as three separate booleans.
            Globals.Settings.Video.RecordLocal = _recordLocalVideoRadioButton.IsChecked.Value;
            Globals.Settings.Video.RecordRemote = _recordRemoteVideoRadioButton.IsChecked.Value;
            Globals.Settings.Video.RecordCombined = _recordCombinedVideoRadioButton.IsChecked.Value;
            Globals.Settings.Video.RecordFolderLocation = _recordVideoFolderTextBox.Text;
            // The video devices are copied into Globals.Settings.Video itself, so they are
            // persisted by the final Globals.Settings.Save rather than a separate store.
            Globals.Settings.Video.Devices.Clear();
            foreach (var item in _videoDevices)
            {
                Globals.Settings.Video.Devices.Add(item);
            }

            // The grid limits are parsed with 0 as the second argument, the same as the other
            // plain numeric fields.
            Globals.Settings.Video.MaxVideoGridRowCount = Conversion.StringToInt(_maxVideoGridRowCountTextBox.Text, 0);
            Globals.Settings.Video.MaxVideoGridColumnCount = Conversion.StringToInt(_maxVideoGridColumnCountTextBox.Text, 0);

            // Zoom video options set the value first and then the Zoom flag. The order within
            // these blocks does not matter, since the flag is only read at the end.
            if (Globals.Settings.Video.EnableZoomAlwaysShowNameOnVideo != _zoomAlwaysShowNameOnVideoCheckBox.IsChecked)
            {
                Globals.Settings.Video.EnableZoomAlwaysShowNameOnVideo = _zoomAlwaysShowNameOnVideoCheckBox.IsChecked.Value;
                zoomSettingsChanged.Zoom = true;
            }

            if (Globals.Settings.Video.EnableZoomFaceBeautyEffect != _zoomFaceBeautyEffectCheckBox.IsChecked)
            {
                Globals.Settings.Video.EnableZoomFaceBeautyEffect = _zoomFaceBeautyEffectCheckBox.IsChecked.Value;
                zoomSettingsChanged.Zoom = true;
            }

            if (Globals.Settings.Video.EnableZoomVideoMirrorEffect != _zoomVideoMirrorEffectCheckBox.IsChecked)
            {
                Globals.Settings.Video.EnableZoomVideoMirrorEffect = _zoomVideoMirrorEffectCheckBox.IsChecked.Value;
                zoomSettingsChanged.Zoom = true;
            }

            if (Globals.Settings.Video.EnableZoomHardwareEncode != _zoomHardwareEncodeCheckBox.IsChecked)
            {
                Globals.Settings.Video.EnableZoomHardwareEncode = _zoomHardwareEncodeCheckBox.IsChecked.Value;
                zoomSettingsChanged.Zoom = true;
            }

            if (Globals.Settings.Video.EnableZoomHdVideo != _zoomHdVideoCheckBox.IsChecked)
            {
                Globals.Settings.Video.EnableZoomHdVideo = _zoomHdVideoCheckBox.IsChecked.Value;
                zoomSettingsChanged.Zoom = true;
            }

            // Telemetry values are written directly. Only the polling duration below is converted
            // from minutes to seconds, for example 2 becomes 120.
            Globals.Settings.Telemetry.DestinationDirectory = _tlmDestinationDirectoryTextBox.Text;
            Globals.Settings.Telemetry.MonitorDiscoveryDuration = Conversion.StringToInt(_monitorDiscoveryDurationTextBox.Text, 0);
            Globals.Settings.Telemetry.MaxLifenetRecordAge = Conversion.StringToInt(_maxLifenetRecordAgeTextBox.Text, 0);
            // The record age units come from the combo box text through Time.NameToUnit.
            Globals.Settings.Telemetry.MaxLifenetRecordAgeUnits = Time.NameToUnit(_maxLifenetRecordAgeUnitsComboBox.Text);
            Globals.Settings.Telemetry.MaxLifenetRecordCount = Conversion.StringToInt(_maxLifenetRecordCountTextBox.Text, 0);
            Globals.Settings.Telemetry.LifenetRecordPollingInterval = Conversion.StringToInt(_lifenetRecordPollingIntervalTextBox.Text, 0);
            Globals.Settings.Telemetry.MaxLifenetRecordPollingDuration = Conversion.StringToInt(_maxLifenetRecordPollingDurationTextBox.Text, 0) * 60;

            // Turning the tracking demo mode on or off is restart-sensitive.
            if (Globals.Settings.Tracking.EnableDemoMode != _enableDemoModeCheckBox.IsChecked.Value)
            {
                requireRestart = true;
                Globals.Settings.Tracking.EnableDemoMode = _enableDemoModeCheckBox.IsChecked.Value;
            }

            // The window size is reparsed only when its text differs from the stored number's
            // string form. Typing "08" over a stored 8 therefore reparses to the same 8.
            if (Globals.Settings.Tracking.EtaRunningAverageWindowSize.ToString() != _etaAverageWindowSizeTextBox.Text)
            {
                Globals.Settings.Tracking.EtaRunningAverageWindowSize = Conversion.StringToInt(_etaAverageWindowSizeTextBox.Text, 0);
            }

            // The window size is clamped to at least 1 whether or not it was reparsed. For
            // example, an entry of 0, or a negative entry, is stored as 1.
            if (Globals.Settings.Tracking.EtaRunningAverageWindowSize <= 0)
            {
                Globals.Settings.Tracking.EtaRunningAverageWindowSize = 1;
            }

            if (Globals.Settings.Tracking.ShowInSeparateWindow != _displayTrackingInSeparateWindowCheckBox.IsChecked.Value)
            {
                requireRestart = true;
                Globals.Settings.Tracking.ShowInSeparateWindow = _displayTrackingInSeparateWindowCheckBox.IsChecked.Value;
            }

            if (Globals.Settings.Tracking.ShowMessageSubject != _showMessageSubjectCheckBox.IsChecked.Value)
            {
                requireRestart = true;
                Globals.Settings.Tracking.ShowMessageSubject = _showMessageSubjectCheckBox.IsChecked.Value;
            }

            // This comparison only guards the assignment. Unlike the restart-sensitive blocks
            // around it, it never sets requireRestart, and the same is true of the two "show
            // tracking screen" blocks below.
            if (Globals.Settings.Tracking.ShowArrivedDistanceThresholdOnMap != _showArrivedDistanceThresholdOnMapCheckBox.IsChecked.Value)
            {
                Globals.Settings.Tracking.ShowArrivedDistanceThresholdOnMap = _showArrivedDistanceThresholdOnMapCheckBox.IsChecked.Value;
            }

            // The removal time is reparsed only when its text differs from the stored number's
            // string form, and unlike the ETA window size it is not clamped.
            if (Globals.Settings.Tracking.TimeToRemoveArrivedTripInSeconds.ToString() != _timeToRemoveArrivedAmbulanceInSecondsTextBox.Text)
            {
                Globals.Settings.Tracking.TimeToRemoveArrivedTripInSeconds = Conversion.StringToInt(_timeToRemoveArrivedAmbulanceInSecondsTextBox.Text, 0);
            }

            if (Globals.Settings.Tracking.UseMidatraProxySettings != _trackingMidatraProxyRadioButton.IsChecked)
            {
                requireRestart = true;
                Globals.Settings.Tracking.UseMidatraProxySettings = _trackingMidatraProxyRadioButton.IsChecked.Value;
            }

            // Changing the map provider text, letter case included, requests a restart.
            if (Globals.Settings.Tracking.MapProvider != _mapProviderComboBox.Text)
            {
                Globals.Settings.Tracking.MapProvider = _mapProviderComboBox.Text;
                requireRestart = true;
            }

            if (Globals.Settings.Tracking.ShowTrackingScreenAfterReceivingTrackingMessage != _showTrackingAfterReceivingTrackingMessageCheckBox.IsChecked.Value)
            {
                Globals.Settings.Tracking.ShowTrackingScreenAfterReceivingTrackingMessage = _showTrackingAfterReceivingTrackingMessageCheckBox.IsChecked.Value;
            }

            if (Globals.Settings.Tracking.ShowTrackingScreenAfterTripArrives != _showTrackingScreenAfterAmbulanceArrivesCheckBox.IsChecked.Value)
            {
                Globals.Settings.Tracking.ShowTrackingScreenAfterTripArrives = _showTrackingScreenAfterAmbulanceArrivesCheckBox.IsChecked.Value;
            }

            // The ETA update interval is counted in position updates, not in seconds.
            Globals.Settings.Tracking.TripPositionUpdateIntervalInSeconds = Conversion.StringToInt(_tripPositionUpdateIntervalInSecondsTextBox.Text, 0);
            Globals.Settings.Tracking.TripEtaUpdateIntervalInTripPositionUpdates = Conversion.StringToInt(_tripEtaUpdateIntervalInTripPositionUpdates.Text, 0);
            Globals.Settings.Tracking.TakeTrafficIntoAccountForEta = _takeTrafficIntoAccountForEtaCheckBox.IsChecked.Value;
            Globals.Settings.Tracking.UseSnappedGpsCoordinatesForEta = _useSnappedGpsCoordinatesForEtaCheckBox.IsChecked.Value;
            Globals.Settings.Tracking.AlwaysShowLocalDevicePositionOnMap = _alwaysShowLocalDevicePositionOnMapCheckBox.IsChecked.Value;
            // The text box holds minutes and the setting stores seconds, so an entry of 15 is
            // saved as 900.
            Globals.Settings.Tracking.OutboundTrackingResumeTimeoutInSeconds = Conversion.StringToInt(_outboundTrackingResumeTimeoutInMinutesTextBox.Text, 0) * 60;
            Globals.Settings.Tracking.GpsSnapBufferSize = Conversion.StringToInt(_gpsSnapBufferSizeTextBox.Text, 0);
            Globals.Settings.Tracking.SnapRadiusSizeInMeters = Conversion.StringToInt(_snapRadiusSizeTextBox.Text, 0);
            Globals.Settings.Tracking.TidySnapGpsClusters = _tidySnapGpsClustersCheckBox.IsChecked.Value;

            Globals.Settings.Workflow.EnableSettingTemplates = _enableSettingTemplatesCheckBox.IsChecked.Value;
            // The template GUIDs and preview roles are split from comma-separated text into lists
            // by Conversion.StringToList.
            Globals.Settings.Workflow.TemplateGuids = Conversion.StringToList(_templateGuidsTextBox.Text, ",");
            Globals.Settings.Workflow.CaseDeleteThreshold = Conversion.StringToInt(_caseDeleteThresholdTextBox.Text, 0);
            Globals.Settings.Workflow.CaseDeleteThresholdUnit = Time.NameToUnit(_caseDeleteThresholdUnitsComboBox.Text);
            Globals.Settings.Workflow.DisplayDebugInfoInWindowTitleBar = _displayDebugInfoInTitleBarCheckBox.IsChecked.Value;
            Globals.Settings.Workflow.MakeAllCaseControlsVisible = _makeAllCaseControlsVisibleCheckBox.IsChecked.Value;
            Globals.Settings.Workflow.EnablePreviewTemplate = _enablePreviewTemplateCheckBox.IsChecked.Value;
            Globals.Settings.Workflow.PreviewTemplateRoles = Conversion.StringToList(_previewTemplateRolesTextBox.Text, ",");
            Globals.Settings.Workflow.SuppressNotificationsToLinkedAlarmDevices = _suppressNotificationsToLinkedAlarmDevicesCheckBox.IsChecked.Value;

            if (Globals.Settings.Workflow.UseMidatraProxySettings != _workflowMidatraProxyRadioButton.IsChecked)
            {
                requireRestart = true;
                Globals.Settings.Workflow.UseMidatraProxySettings = _workflowMidatraProxyRadioButton.IsChecked.Value;
            }

            // The dashboard enable, dashboard mode and separate-window options are
            // restart-sensitive, while topmost and export settings are written directly.
            if (Globals.Settings.Dashboard.Enable != _enableDashboardCheckBox.IsChecked)
            {
                requireRestart = true;
                Globals.Settings.Dashboard.Enable = _enableDashboardCheckBox.IsChecked.Value;
            }

            if (Globals.Settings.Dashboard.RunInDashboardMode != _runInDashboardModeCheckBox.IsChecked)
            {
                requireRestart = true;
                Globals.Settings.Dashboard.RunInDashboardMode = _runInDashboardModeCheckBox.IsChecked.Value;
            }

            Globals.Settings.Dashboard.MakeDashboardWindowTopmost = _makeDashboardWindowTopmostCheckBox.IsChecked.Value;
            if (Globals.Settings.Dashboard.ShowInSeparateWindow != _showDashboardInSeparateWindowCheckBox.IsChecked)
            {
                requireRestart = true;
                Globals.Settings.Dashboard.ShowInSeparateWindow = _showDashboardInSeparateWindowCheckBox.IsChecked.Value;
            }

            Globals.Settings.Dashboard.EnableExport = _enableDashboardExportCheckBox.IsChecked.Value;
            Globals.Settings.Dashboard.ExportPath = _dashboardExportPathTextBox.Text;
            Globals.Settings.Dashboard.EnableImport = _enableDashboardImportCheckBox.IsChecked.Value;
            // The import path is compared ignoring case with the invariant culture, so changing
            // only its case neither requests a restart nor stores the new spelling.
            if (String.Compare(Globals.Settings.Dashboard.ImportPath, _dashboardImportPathTextBox.Text, StringComparison.InvariantCultureIgnoreCase) != 0)
            {
                requireRestart = true;
                Globals.Settings.Dashboard.ImportPath = _dashboardImportPathTextBox.Text;
            }

            Globals.Settings.Dashboard.UseLocalSortOrder = _useLocalDashboardSortOrderCheckBox.IsChecked.Value;
            // Minutes are converted to seconds and rounded by adding 0.5 before truncating. For
            // example, 2.5 becomes 150.5 and is stored as 150, and 1.255 becomes 75.8 and is
            // stored as 75.
            Globals.Settings.Dashboard.AddCaseCardAgeThresholdInSeconds = (int)((Conversion.StringToDouble(_addCaseCardAgeThresholdInMinutesTextBox.Text, 0) * 60) + 0.5);
            Globals.Settings.Dashboard.HeaderFontName = _dashboardHeaderFontComboBox.Text;
            // As with the general spinners, an empty font size or opacity spinner keeps the stored
            // value.
            if (_dashboardHeaderFontSizeSpinner.Value.HasValue)
                Globals.Settings.Dashboard.HeaderFontSize = _dashboardHeaderFontSizeSpinner.Value.Value;
            Globals.Settings.Dashboard.IsHeaderFontBold = _dashboardHeaderBoldCheckBox.IsChecked.Value;
            Globals.Settings.Dashboard.HeaderFontColor = _dashboardHeaderFontColorTextBox.Text;
            Globals.Settings.Dashboard.ContentFontName = _dashboardContentFontComboBox.Text;
            if (_dashboardContentFontSizeSpinner.Value.HasValue)
                Globals.Settings.Dashboard.ContentFontSize = _dashboardContentFontSizeSpinner.Value.Value;
            Globals.Settings.Dashboard.IsContentFontBold = _dashboardContentBoldCheckBox.IsChecked.Value;
            Globals.Settings.Dashboard.IsContentFontColorDeterminedByPriority = _priorityDeterminesContentFontColorCheckBox.IsChecked.Value;
            Globals.Settings.Dashboard.ContentFontColor = _dashboardContentFontColorTextBox.Text;
            Globals.Settings.Dashboard.ContentBackgroundColor = _dashboardContentBackgroundColorTextBox.Text;
            Globals.Settings.Dashboard.HighlightColor = _dashboardHighlightColorTextBox.Text;
            if (_dashboardHighlightOpacityPercentageSpinner.Value.HasValue)
                Globals.Settings.Dashboard.HighlightOpacityPercentage = _dashboardHighlightOpacityPercentageSpinner.Value.Value;
            Globals.Settings.Dashboard.UseCaseEtaValues = _useCaseEtaValuesCheckBox.IsChecked.Value;
            Globals.Settings.Dashboard.ShowLocalCasesOnly = _showLocalCasesOnlyCheckBox.IsChecked.Value;
            Globals.Settings.Dashboard.AppendSubjectToAmbulance = _appendSubjectToAmbulance.IsChecked.Value;
            // The local device id is compared ignoring case, so an id differing only in case is
            // not saved and triggers no restart.
            if (String.Compare(Globals.Settings.Dashboard.LocalDeviceId, _dashboardLocalDeviceIdTextBox.Text, StringComparison.InvariantCultureIgnoreCase) != 0)
            {
                requireRestart = true;
                Globals.Settings.Dashboard.LocalDeviceId = _dashboardLocalDeviceIdTextBox.Text;
            }

            // The stored remote ids are joined with commas and compared ignoring case with the
            // text box. Only a difference in that joined text replaces the list and requests a
            // restart.
            if (String.Compare(Conversion.ListToString(Globals.Settings.Dashboard.RemoteDeviceIds, ","), _dashboardRemoteDeviceIdsTextBox.Text, StringComparison.InvariantCultureIgnoreCase) != 0)
            {
                requireRestart = true;
                Globals.Settings.Dashboard.RemoteDeviceIds = Conversion.StringToList(_dashboardRemoteDeviceIdsTextBox.Text, ",");
            }

            // Globals.Settings is saved only after every field above has been assigned, and after
            // the separate list stores have already been written.
            Globals.Settings.Save();

            // The restart notice is a modal message box, so the steps below wait until the user
            // dismisses it.
            if (requireRestart)
            {
                MessageBox.Show("Restart the application for changes to take effect.", "Settings", MessageBoxButton.OK, MessageBoxImage.Information);
            }

            // The callback runs after all saves and even when no ChangedSettings flag is set, so
            // handlers must check the flags themselves.
            if (OnSettingsChanged != null)
            {
                OnSettingsChanged(zoomSettingsChanged);
            }
        }
        #endregion
    }
}
