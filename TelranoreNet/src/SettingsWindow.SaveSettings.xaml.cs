/*
 * Copies what the user entered in the settings window's controls into the global settings objects,
 * persists them, and reports the result in two ways. Settings that take effect only after a
 * restart set the local reinitializeRequired flag when their value actually changes, which ends in
 * a restart prompt. Audio device, mic level, Zoom and PTZ port or camera changes instead set flags
 * on a ChangedSettings object, which is handed to OnSettingsChanged subscribers. List-backed
 * settings (folder monitors, groups, group devices, users, quick messages, quick texts) are
 * cleared, refilled from the window's in-memory collections and saved as the method reaches them,
 * while Globals.Settings is saved once near the end, before the prompt and the event. Most other
 * values are written without a change check, so saving without edits rewrites them with what the
 * controls already show.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Telranor.Utilities;
using Telranor.eNet.Video;
using Telranor.eNet.Video.Settings;
using Telranor.eNet.Messenger;
using Telranor.eNet.Tracking;
using Telranor.eNet.Workflow;
using Telranor.eNet.Dashboard;
using Microsoft.Win32;

namespace Telranor.eNet
{
    /// <summary>
    /// Interaction logic for SettingsWindow.xaml
    /// </summary>
    public partial class SettingsWindow : Window
    {
        /// <summary>
        /// Applies and saves the settings; it takes no parameters, returns nothing and works only
        /// through the window's controls, its collections and dirty flags such as _folderMonitors,
        /// _groups, _users and _groupsAreDirty, and the Globals settings objects. It must run on
        /// the UI thread because it reads WPF controls and may show a MessageBox.
        /// </summary>
        private void SaveSettings()
        {
            // Collects whether any restart-only setting changed; it only decides whether the
            // restart message at the end is shown, and nothing is reinitialized here.
            bool reinitializeRequired = false;
            // Flags for changes that can be applied live; each flag is set only when its value
            // differs from the stored one, and the object is passed to OnSettingsChanged at the
            // end even if no flag was set.
            var changedSettings = new Video.Settings.ChangedSettings();

            // A null IsChecked (an indeterminate three-state checkbox) is treated as unchecked,
            // here and in every "?? false" below.
            Globals.Settings.General.LaunchOnStartup = _launchOnStartupCheckBox.IsChecked ?? false;
            // The combo box text goes through the settings object's own parser, so the displayed
            // item names must match what StringToStartupPosition accepts.
            Globals.Settings.General.StartupPosition = Globals.Settings.General.StringToStartupPosition(_startupPositionComboBox.Text);
            // TabPages.Home is passed as the fallback for text that NameToEnum cannot match.
            Globals.Settings.General.StartupTabPage = Globals.Settings.General.TabPageNames.NameToEnum(_startupTabComboBox.Text, TabPages.Home);
            Globals.Settings.Misc.EnableSettingsPassword = _enableSettingsPassword.IsChecked ?? false;
            // Inverted: the checkbox enables the close button while the stored setting disables
            // it, so a checked box stores false.
            Globals.Settings.Misc.DisableCloseButton = !(_enableCloseButtonCheckBox.IsChecked ?? false);
            Globals.Settings.Misc.EnableNewMessageButton = _enableNewMessageButtonCheckBox.IsChecked  ?? false;
            Globals.Settings.Misc.EnableReplyToMessageButton = _enableReplyToMessageButtonCheckBox.IsChecked ?? false;
            Globals.Settings.Misc.EnableForwardMessageButton = _enableForwardMessageButtonCheckBox.IsChecked ?? false;
            Globals.Settings.Misc.EnableDeleteMessageButton = _enableDeleteMessageButtonCheckBox.IsChecked ?? false;
            Globals.Settings.Misc.EnableQuickMessageButton = _enableQuickMessageButtonCheckBox.IsChecked ?? false;
            Globals.Settings.General.EnableWinClassicCompatibility = _enableWinClassicCompatibilityCheckBox.IsChecked ?? false;
            // The current width is passed as StringToDouble's default argument, unlike most
            // numeric fields further down, which call StringToInt with none.
            Globals.Settings.General.ScrollBarWidth = _scrollBarWidthTextBox.Text.StringToDouble(Globals.Settings.General.ScrollBarWidth);
            // An empty spinner has a null Value; in that case the stored height is kept rather
            // than overwritten. The same guard is used for every spinner in this method.
            if(_homeScreenButtonHeightSpinner.Value != null )
                Globals.Settings.General.HomeScreenButtonHeight = _homeScreenButtonHeightSpinner.Value.Value;
            if(_homeScreenFontSizeSpinner.Value != null )
                Globals.Settings.General.HomeScreenFontSize = _homeScreenFontSizeSpinner.Value.Value;
            if(_tabButtonSizeSpinner.Value != null )
                Globals.Settings.General.TabButtonSize = _tabButtonSizeSpinner.Value.Value;
            if(_tabButtonFontSizeSpinner.Value != null )
                Globals.Settings.General.TabButtonFontSize = _tabButtonFontSizeSpinner.Value.Value;
            if(_tabButtonImageSizeSpinner.Value != null )
                Globals.Settings.General.TabButtonImageSize = _tabButtonImageSizeSpinner.Value.Value;
            // These flags are written without a change check, so they never trigger the restart
            // prompt.
            Globals.Settings.General.LogOutWhenSwitchingWindowsUsers = _logOutWhenSwitchingWindowsUsersCheckBox.IsChecked ?? false;
            Globals.Settings.General.SwitchScreenOnNewCase = _switchScreenOnNewCaseCheckBox.IsChecked ?? false;
            Globals.Settings.General.UploadZippedLogFilesAsTxt = _uploadZippedLogFilesAsTxtCheckBox.IsChecked ?? false;
            Globals.Settings.General.IsRemoteAlarmSpeakerEnabled = _remoteAlarmSpeakerCheckBox.IsChecked ?? false;
            Globals.Settings.General.IsRemoteAlarmRelayEnabled = _remoteAlarmRelayCheckBox.IsChecked ?? false;
            Globals.Settings.General.IsAlertAudioBatchingEnabled = _enableAlertAudioBatchingCheckBox.IsChecked ?? false;

            // Parsed into a local first so the stored value can be compared before it is replaced;
            // the stored value is also the default argument for the parse.
            int pubNubPresenceTimeoutInSeconds = _pubNubPresenceTimeoutTextBox.Text.StringToInt(Globals.Settings.General.PubNubPresenceTimeoutInSeconds);
            // From here on, each restart-relevant setting follows one pattern: compare, and only
            // on a difference set reinitializeRequired and store the new value. Writing without
            // the check would lose the prompt, and setting the flag without comparing would show
            // it on every save.
            if (Globals.Settings.General.PubNubPresenceTimeoutInSeconds != pubNubPresenceTimeoutInSeconds)
            {
                reinitializeRequired = true;
                Globals.Settings.General.PubNubPresenceTimeoutInSeconds = pubNubPresenceTimeoutInSeconds;
            }
            // Only _pubNubMidatraProxyRadioButton is read; when it is unchecked, false is stored.
            // Switching in either direction counts as a change.
            if (Globals.Settings.General.PubNubUseMidatraProxySettings != (_pubNubMidatraProxyRadioButton.IsChecked ?? false))
            {
                reinitializeRequired = true;
                Globals.Settings.General.PubNubUseMidatraProxySettings = _pubNubMidatraProxyRadioButton.IsChecked ?? false;
            }
            if (Globals.Settings.General.ZoomUseMidatraProxySettings != (_zoomMidatraProxyRadioButton.IsChecked ?? false))
            {
                reinitializeRequired = true;
                Globals.Settings.General.ZoomUseMidatraProxySettings = _zoomMidatraProxyRadioButton.IsChecked ?? false;
            }
            // Turning a whole feature on or off (messenger, video calls, call history, tracking,
            // workflow) is treated as restart-only.
            if (Globals.Settings.Messenger.Enable != (_enableMessengerCheckBox.IsChecked ?? false))
            {
                reinitializeRequired = true;
                Globals.Settings.Messenger.Enable = _enableMessengerCheckBox.IsChecked ?? false;
            }
            if(Globals.Settings.Midatra.IsEnabled != (_enableVideoCallsCheckBox.IsChecked ?? false))
            {
                reinitializeRequired = true;
                Globals.Settings.Midatra.IsEnabled = _enableVideoCallsCheckBox.IsChecked ?? false;
            }
            if( Globals.Settings.Midatra.IsCallHistoryEnabled != (_enableCallHistoryCheckBox.IsChecked ?? false) )
            {
                reinitializeRequired = true;
                Globals.Settings.Midatra.IsCallHistoryEnabled = _enableCallHistoryCheckBox.IsChecked ?? false;
            }
            if (Globals.Settings.Tracking.Enable != (_enableTrackingCheckBox.IsChecked ?? false))
            {
                reinitializeRequired = true;
                Globals.Settings.Tracking.Enable = _enableTrackingCheckBox.IsChecked ?? false;
            }
            if (Globals.Settings.Workflow.Enable != (_enableWorkflowCheckbox.IsChecked ?? false))
            {
                reinitializeRequired = true;
                Globals.Settings.Workflow.Enable = _enableWorkflowCheckbox.IsChecked ?? false;
            }
            // A change to downloading settings from the server also requires a restart.
            if (Globals.Settings.Messenger.DownloadSettingsFromServer != (_downloadSettingsFromServerCheckBox.IsChecked ?? false))
            {
                reinitializeRequired = true;
                Globals.Settings.Messenger.DownloadSettingsFromServer = _downloadSettingsFromServerCheckBox.IsChecked ?? false;
            }

            // The demo-mode and AI settings are written unconditionally and never set a restart
            // flag.
            Globals.Settings.Midatra.EnableMrxDemoMode =  _enableMrxDemoModeCheckBox.IsChecked ?? false;
            Globals.Settings.General.DownloadHomeScreenConfigOnStartup = _downloadHomeScreenConfigOnStartupCheckBox.IsChecked ?? false;
            Globals.Settings.General.EnableAiDemoMode = _enableAiDemoModeCheckBox.IsChecked ?? false;
            // When no AI model is selected, SelectedItem is null and the current AiModel is kept;
            // otherwise the item's ToString text is stored.
            Globals.Settings.General.AiModel = _aiModelComboBox.SelectedItem?.ToString() ?? Globals.Settings.General.AiModel;
            // The keys are read from the controls' Password property, not from Text.
            Globals.Settings.General.AwsAccessKey = _awsAccessKeyTextBox.Password;
            Globals.Settings.General.AwsSecretKey = _awsSecretKeyTextBox.Password;
            // Token count, temperature and top-p each pass their current value to the parser as
            // its default.
            Globals.Settings.General.AiMaxResponseTokenCount = _aiMaxResponseTokenCountTextBox.Text.StringToInt(Globals.Settings.General.AiMaxResponseTokenCount);
            Globals.Settings.General.AiTemperature = _aiTemperatureTextBox.Text.StringToDouble(Globals.Settings.General.AiTemperature);
            Globals.Settings.General.AiTopp = _aiToppTextBox.Text.StringToDouble(Globals.Settings.General.AiTopp);
            Globals.Settings.General.AiFieldMappingPrompt = _aiFieldMappingPromptTextBox.Text;
            Globals.Settings.General.AiNarrativePrompt = _aiNarrativePromptTextBox.Text;
            // All proxy settings require a restart. They are compared one by one, so any single
            // difference, such as only the port, sets the flag.
            if (Globals.Settings.General.EnableProxy != (_enableProxyCheckBox.IsChecked ?? false))
            {
                reinitializeRequired = true;
                Globals.Settings.General.EnableProxy = _enableProxyCheckBox.IsChecked ?? false;
            }
            // Ordinal string comparison: a change in letter case alone counts as a change here,
            // unlike the dashboard path and ids compared further down.
            if (Globals.Settings.General.ProxyAddress != _proxyAddressTextBox.Text)
            {
                reinitializeRequired = true;
                Globals.Settings.General.ProxyAddress = _proxyAddressTextBox.Text;
            }
            // The port text is parsed twice, once for the comparison and once for the assignment.
            // Both calls see the same text, and StringToInt is called with no default here.
            if (Globals.Settings.General.ProxyPort != _proxyPortTextBox.Text.StringToInt())
            {
                reinitializeRequired = true;
                Globals.Settings.General.ProxyPort = _proxyPortTextBox.Text.StringToInt();
            }
            if (Globals.Settings.General.EnableProxyAuthentication != (_enableProxyAuthenticationCheckBox.IsChecked ?? false))
            {
                reinitializeRequired = true;
                Globals.Settings.General.EnableProxyAuthentication = _enableProxyAuthenticationCheckBox.IsChecked ?? false;
            }
            if (Globals.Settings.General.ProxyUserName != _proxyUserNameTextBox.Text)
            {
                reinitializeRequired = true;
                Globals.Settings.General.ProxyUserName = _proxyUserNameTextBox.Text;
            }
            // Compared against the stored password, so retyping the same password does not prompt
            // a restart.
            if (Globals.Settings.General.ProxyPassword != _proxyPasswordControl.Password)
            {
                reinitializeRequired = true;
                Globals.Settings.General.ProxyPassword = _proxyPasswordControl.Password;
            }
            // Request logging is treated as restart-only as well.
            if (Globals.Settings.General.LogServiceRequests != (_logMidatraServiceRequestsCheckBox.IsChecked ?? false))
            {
                reinitializeRequired = true;
                Globals.Settings.General.LogServiceRequests = _logMidatraServiceRequestsCheckBox.IsChecked ?? false;
            }

            // Alarm durations and intervals store whatever StringToInt returns for the raw text,
            // with no default argument and no range check.
            Globals.Settings.Alarm.InitialAlarmDuration = _initialAlarmDurationTextBox.Text.StringToInt();
            Globals.Settings.Alarm.RepeatAlarmDuration =_repeatAlarmDurationTextBox.Text.StringToInt();
            Globals.Settings.Alarm.RepeatAlarmInterval = _repeatAlarmIntervalTextBox.Text.StringToInt();
            Globals.Settings.Alarm.InitialAmbulanceAlarmDuration = _initialAmbulanceAlarmDurationTextBox.Text.StringToInt();
            Globals.Settings.Alarm.InitialIncomingCaseAlarmDuration = _initialIncomingCaseAlarmDurationTextBox.Text.StringToInt();
            Globals.Settings.Alarm.RepeatIncomingCaseAlarmDuration = _repeatIncomingCaseAlarmDurationTextBox.Text.StringToInt();
            Globals.Settings.Alarm.RepeatIncomingCaseAlarmInterval = _repeatIncomingCaseAlarmIntervalTextBox.Text.StringToInt();
            Globals.Settings.Alarm.InitialCaseNotificationAlarmDuration = _initialCaseNotificationAlarmDurationTextBox.Text.StringToInt();
            Globals.Settings.Alarm.RepeatCaseNotificationAlarmDuration = _repeatCaseNotificationAlarmDurationTextBox.Text.StringToInt();
            Globals.Settings.Alarm.RepeatCaseNotificationAlarmInterval = _repeatCaseNotificationAlarmIntervalTextBox.Text.StringToInt();
            Globals.Settings.Alarm.AutoDismissAmbulanceAlarmDelay = _autoDismissAmbulanceAlarmDelayTextBox.Text.StringToInt();
            // Entered as the box value and stored times 60, so 5 in the box stores 300. Unlike the
            // offset below, changing it never asks for a restart.
            Globals.Settings.Alarm.UnacknowledgedAlarmInterval = _unacknowledgedAlarmIntervalTextBox.Text.StringToInt() * 60;
            Globals.Settings.Alarm.UnacknowledgedAlarmDuration = _unacknowledgedAlarmDurationTextBox.Text.StringToInt();
            // The comparison uses the same ×60 conversion as the stored value, so a stored 600 and
            // a box showing 10 count as unchanged.
            if (Globals.Settings.Alarm.UnacknowledgedAlarmOffset != _unacknowlegedAlarmDelayTextBox.Text.StringToInt() * 60)
            {
                reinitializeRequired = true;
                Globals.Settings.Alarm.UnacknowledgedAlarmOffset = _unacknowlegedAlarmDelayTextBox.Text.StringToInt() * 60;
            }
            // Snooze is converted the same way: 3 in the box stores 180.
            Globals.Settings.Alarm.SnoozeDuration = _snoozeDurationTextBox.Text.StringToInt() * 60;
            // Each alarm type combo box's text is mapped through NameToAlarmType; the audio paths
            // below are stored exactly as typed.
            Globals.Settings.Alarm.LowPriorityAlarmType = Globals.Settings.Alarm.NameToAlarmType(_lowPriorityAlarmTypeComboBox.Text);
            Globals.Settings.Alarm.MediumPriorityAlarmType = Globals.Settings.Alarm.NameToAlarmType(_mediumPriorityAlarmTypeComboBox.Text);
            Globals.Settings.Alarm.HighPriorityAlarmType = Globals.Settings.Alarm.NameToAlarmType(_highPriorityAlarmTypeComboBox.Text);
            Globals.Settings.Alarm.AmbulanceArrivedAlarmType = Globals.Settings.Alarm.NameToAlarmType(_ambulanceArrivedAlarmTypeComboBox.Text);
            Globals.Settings.Alarm.IncomingCaseAlarmType = Globals.Settings.Alarm.NameToAlarmType(_incomingCaseAlarmTypeComboBox.Text);
            Globals.Settings.Alarm.CaseNotificationAlarmType = Globals.Settings.Alarm.NameToAlarmType(_caseNotificationAlarmTypeComboBox.Text);
            Globals.Settings.Alarm.LowPriorityAlarmAudioPath = _lowPriorityAlarmAudioPathTextBox.Text;
            Globals.Settings.Alarm.MediumPriorityAlarmAudioPath = _mediumPriorityAlarmAudioPathTextBox.Text;
            Globals.Settings.Alarm.HighPriorityAlarmAudioPath = _highPriorityAlarmAudioPathTextBox.Text;
            Globals.Settings.Alarm.AmbulanceArrivedAlarmAudioPath = _ambulanceArrivedAlarmAudioPathTextBox.Text;
            Globals.Settings.Alarm.IncomingCaseAlarmAudioPath = _incomingCaseAlarmAudioPathTextBox.Text;
            Globals.Settings.Alarm.CaseNotificationAlarmAudioPath = _caseNotificationAlarmAudioPathTextBox.Text;
            Globals.Settings.Alarm.UnacknowledgedAlarmAudioPath = _unacknowledgedAlarmAudioPathTextBox.Text;
            // Messenger capture devices are stored by the combo boxes' displayed text.
            Globals.Settings.Messenger.VideoDeviceName = _messengerVideoDeviceComboBox.Text;
            Globals.Settings.Messenger.AudioDeviceName = _messengerAudioDeviceComboBox.Text;
            // Duration, frame size, bit count and frame rate are stored as parsed integers with no
            // default argument.
            Globals.Settings.Messenger.MaxVideoDuration = _messengerMaxVideoDurationTextBox.Text.StringToInt();
            Globals.Settings.Messenger.FrameWidth = _messengerVideoWidthTextBox.Text.StringToInt();
            Globals.Settings.Messenger.FrameHeight = _messengerVideoHeightTextBox.Text.StringToInt();
            Globals.Settings.Messenger.BitCount = _messengerVideoBitCountTextBox.Text.StringToInt();
            Globals.Settings.Messenger.Framerate = _messengerVideoFramerateTextBox.Text.StringToInt();
            // For example, 512 in the box stores 512000.
            Globals.Settings.Messenger.VideoBitrate = _messengerVideoBitrateTextBox.Text.StringToInt() * 1000; // convert kbit/s to bit/s

            // When folder monitors are managed by the server, the local list, its dirty check and
            // its save are all skipped, and Globals.FolderMonitorSettings is left as it was.
            if( !IsFolderMonitorServerManaged )
            {
                // Dirty state is read before the list is copied, so any monitor edited in the
                // window prompts a restart; |= keeps an earlier true.
                reinitializeRequired |= _folderMonitors.Any(fm => fm.IsDirty);

                // Clearing and re-adding replaces the stored list with the window's list in its
                // current order, so removals and reordering are kept.
                Globals.FolderMonitorSettings.FolderMonitors.Clear();
                foreach (var folderMonitor in _folderMonitors)
                {
                    Globals.FolderMonitorSettings.FolderMonitors.Add(folderMonitor);
                }

                // Saved immediately and separately from Globals.Settings, which is saved only at
                // the end.
                Globals.FolderMonitorSettings.Save();
            }

            // Groups and group devices are replaced and saved on every call, whether or not they
            // were edited.
            Globals.GroupSettings.Facilities.Clear();
            foreach (var group in _groups)
            {
                Globals.GroupSettings.Facilities.Add(group);
            }

            Globals.GroupSettings.Devices.Clear();
            foreach (var groupDevice in _groupDevices)
            {
                Globals.GroupSettings.Devices.Add(groupDevice);
            }

            Globals.GroupSettings.Save();

            // A restart is requested only when _groupsAreDirty was set elsewhere in the window;
            // the rewrite above does not trigger it by itself.
            if (_groupsAreDirty)
            {
                reinitializeRequired = true;
            }

            // Polling intervals need a restart; the text is parsed twice, as with the proxy port.
            if (Globals.Settings.Messenger.CheckForNewMessagesInterval != _checkForNewMessagesIntervalTextBox.Text.StringToInt())
            {
                reinitializeRequired = true;
                Globals.Settings.Messenger.CheckForNewMessagesInterval = _checkForNewMessagesIntervalTextBox.Text.StringToInt();
            }

            if (Globals.Settings.Messenger.GetMessageStatusInterval != _getMessageStatusIntervalTextBox.Text.StringToInt())
            {
                reinitializeRequired = true;
                Globals.Settings.Messenger.GetMessageStatusInterval = _getMessageStatusIntervalTextBox.Text.StringToInt();
            }

            // Written without a check, so it applies without a restart.
            Globals.Settings.Messenger.MaximizeWhenAutoSending = _maximizeWhenAutoSendingCheckBox.IsChecked ?? false;

            if (Globals.Settings.Messenger.ServerAddress != _messengerServerAddressTextBox.Text)
            {
                reinitializeRequired = true;
                Globals.Settings.Messenger.ServerAddress = _messengerServerAddressTextBox.Text;
            }

            if (Globals.Settings.Messenger.UseMidatraProxySettings != (_messengerMidatraProxyRadioButton.IsChecked ?? false))
            {
                reinitializeRequired = true;
                Globals.Settings.Messenger.UseMidatraProxySettings = _messengerMidatraProxyRadioButton.IsChecked ?? false;
            }

            // Users are replaced and saved the same way as groups, and _usersAreDirty decides
            // whether a restart is requested.
            Globals.UserSettings.Users.Clear();
            foreach (var user in _users)
            {
                Globals.UserSettings.Users.Add(user);
            }

            Globals.UserSettings.Save();

            reinitializeRequired |= _usersAreDirty;

            // The login username filter applies without a restart.
            Globals.Settings.Messenger.EnableLoginUsernameFilter = _enableLoginUsernameFilterCheckBox.IsChecked ?? false;

            // Quick messages and quick texts are replaced and saved but never affect
            // reinitializeRequired.
            Globals.QuickMessageSettings.QuickMessages.Clear();
            foreach (var quickMessage in _quickMessages)
            {
                Globals.QuickMessageSettings.QuickMessages.Add(quickMessage);
            }
            Globals.QuickMessageSettings.Save();

            Globals.QuickTextSettings.QuickTexts.Clear();
            foreach (var quickText in _quickTexts)
            {
                Globals.QuickTextSettings.QuickTexts.Add(quickText);
            }
            Globals.QuickTextSettings.Save();

            Globals.Settings.Audio.RingToneWavPath = _ringTonePathTextBox.Text;
            Globals.Settings.Audio.EnableXpCompatibilityAudioMode = _enableXpCompatibilityAudioModeCheckBox.IsChecked ?? false;

            // Only the speakerphone radio button is read: checked means Speakerphone, and
            // unchecked or null means Headset.
            if (_speakerphoneRadioButton.IsChecked ?? false)
            {
                Globals.Settings.Audio.DefaultAudioMode = AudioSettings.Mode.Speakerphone;
            }
            else
            {
                Globals.Settings.Audio.DefaultAudioMode = AudioSettings.Mode.Headset;
            }

            // Device name changes set ChangedSettings.AudioDevice instead of requesting a restart.
            // A difference in any of the four names sets the same single flag.
            if (Globals.Settings.Audio.HeadsetMicName != _headsetMicComboBox.Text)
            {
                changedSettings.AudioDevice = true;
                Globals.Settings.Audio.HeadsetMicName = _headsetMicComboBox.Text;
            }

            if (Globals.Settings.Audio.HeadsetSpeakerName != _headsetSpeakerComboBox.Text)
            {
                changedSettings.AudioDevice = true;
                Globals.Settings.Audio.HeadsetSpeakerName = _headsetSpeakerComboBox.Text;
            }

            if (Globals.Settings.Audio.SpeakerPhoneMicName != _speakerphoneMicComboBox.Text)
            {
                changedSettings.AudioDevice = true;
                Globals.Settings.Audio.SpeakerPhoneMicName = _speakerphoneMicComboBox.Text;
            }

            if (Globals.Settings.Audio.SpeakerphoneSpeakerName != _speakerphoneSpeakerComboBox.Text)
            {
                changedSettings.AudioDevice = true;
                Globals.Settings.Audio.SpeakerphoneSpeakerName = _speakerphoneSpeakerComboBox.Text;
            }

            // The cast truncates the slider's double Value in both the comparison and the
            // assignment. 49.7 compares and stores as 49, so with 49 stored, a slider at 49.9 is
            // not a change.
            if (Globals.Settings.Audio.MicLevel != (int)_micLevelSlider.Value)
            {
                changedSettings.MicLevel = true;
                Globals.Settings.Audio.MicLevel = (int)_micLevelSlider.Value;
            }

            // The Zoom audio options share the ChangedSettings.Zoom flag with the Zoom video
            // options further down.
            if (Globals.Settings.Audio.EnableZoomAlwaysMuteMicWhenJoinVoip != (_zoomAlwaysMuteMicWhenJoinVoipCheckBox.IsChecked ?? false))
            {
                changedSettings.Zoom = true;
                Globals.Settings.Audio.EnableZoomAlwaysMuteMicWhenJoinVoip = _zoomAlwaysMuteMicWhenJoinVoipCheckBox.IsChecked ?? false;
            }

            if (Globals.Settings.Audio.EnableZoomAutoAdjustMic != (_zoomAutoAdjustMicCheckBox.IsChecked ?? false))
            {
                changedSettings.Zoom = true;
                Globals.Settings.Audio.EnableZoomAutoAdjustMic = _zoomAutoAdjustMicCheckBox.IsChecked ?? false;
            }

            if (Globals.Settings.Audio.EnableZoomAutoJoinAudio != (_zoomAutoJoinAudioCheckBox.IsChecked ?? false))
            {
                changedSettings.Zoom = true;
                Globals.Settings.Audio.EnableZoomAutoJoinAudio = _zoomAutoJoinAudioCheckBox.IsChecked ?? false;
            }

            if (Globals.Settings.Audio.EnableZoomHoldSpaceKeyToSpeak != (_zoomHoldSpaceKeyToSpeakCheckBox.IsChecked ?? false))
            {
                changedSettings.Zoom = true;
                Globals.Settings.Audio.EnableZoomHoldSpaceKeyToSpeak = _zoomHoldSpaceKeyToSpeakCheckBox.IsChecked ?? false;
            }

            if (Globals.Settings.Audio.EnableZoomMicOriginalInput != (_zoomMicOrginalInputCheckBox.IsChecked ?? false))
            {
                changedSettings.Zoom = true;
                Globals.Settings.Audio.EnableZoomMicOriginalInput = _zoomMicOrginalInputCheckBox.IsChecked ?? false;
            }

            if (Globals.Settings.Audio.EnableZoomStereoAudio != (_zoomStereoAudioCheckBox.IsChecked ?? false))
            {
                changedSettings.Zoom = true;
                Globals.Settings.Audio.EnableZoomStereoAudio = _zoomStereoAudioCheckBox.IsChecked ?? false;
            }



            // Written without a check, so switching protocol neither prompts a restart nor sets a
            // ChangedSettings flag.
            Globals.Settings.Video.UseLegacyZoomProtocol = _useLegacyZoomProtocolRadioButton.IsChecked ?? false;

            // Unlike the other Zoom options, switching to or from the customized Zoom requires a
            // restart.
            if (Globals.Settings.Video.UseCustomizedZoom != (_useZoomCustomizedRadioButton.IsChecked ?? false))
            {
                reinitializeRequired = true;
                Globals.Settings.Video.UseCustomizedZoom = _useZoomCustomizedRadioButton.IsChecked ?? false;
            }

            // Auto-answer and the PTZ enable switch are written without any flag.
            Globals.Settings.Misc.EnableAutoAnswer = _enableAutoAnswerCheckBox.IsChecked ?? false;
            Globals.Settings.Ptz.EnablePtz = _enablePtzCheckBox.IsChecked ?? false;

            // A change in either the port or the camera id sets CommPortOrCameraId. The camera IP,
            // credentials and speeds below are written without any flag.
            if (Globals.Settings.Ptz.CommPort != _commPortComboBox.Text)
            {
                changedSettings.CommPortOrCameraId = true;
                Globals.Settings.Ptz.CommPort = _commPortComboBox.Text;
            }

            if (Globals.Settings.Ptz.CameraId != _cameraIdTextBox.Text)
            {
                changedSettings.CommPortOrCameraId = true;
                Globals.Settings.Ptz.CameraId = _cameraIdTextBox.Text;
            }

            Globals.Settings.Ptz.CameraIp = _cameraIpTextBox.Text;
            Globals.Settings.Ptz.CameraUsername = _cameraUsernameTextBox.Text;
            Globals.Settings.Ptz.CameraPassword = _cameraPasswordTextBox.Password;
            Globals.Settings.Ptz.MinPanSpeed = _minPanSpeedTextBox.Text.StringToInt();
            Globals.Settings.Ptz.MaxPanSpeed = _maxPanSpeedTextBox.Text.StringToInt();
            Globals.Settings.Ptz.MinTiltSpeed = _minTiltSpeedTextBox.Text.StringToInt();
            Globals.Settings.Ptz.MaxTiltSpeed = _maxTiltSpeedTextBox.Text.StringToInt();
            Globals.Settings.Ptz.MinZoomSpeed = _minZoomSpeedTextBox.Text.StringToInt();
            Globals.Settings.Ptz.MaxZoomSpeed = _maxZoomSpeedTextBox.Text.StringToInt();
            Globals.Settings.Ptz.FlipLocalPtzXaxis = _flipLocalPtzXaxisCheckBox.IsChecked ?? false;
            Globals.Settings.Ptz.CameraModel = Globals.Settings.Ptz.StringToCameraModel(_cameraModelComboBox.Text);
            // Indexes 0 to 2 are used directly, so LocalPresets and RemotePresets must each hold
            // at least three entries.
            Globals.Settings.Ptz.LocalPresets[0].Name = _localPreset1NameTextBox.Text;
            Globals.Settings.Ptz.LocalPresets[1].Name = _localPreset2NameTextBox.Text;
            Globals.Settings.Ptz.LocalPresets[2].Name = _localPreset3NameTextBox.Text;
            Globals.Settings.Ptz.RemotePresets[0].Name = _remotePreset1NameTextBox.Text;
            Globals.Settings.Ptz.RemotePresets[1].Name = _remotePreset2NameTextBox.Text;
            Globals.Settings.Ptz.RemotePresets[2].Name = _remotePreset3NameTextBox.Text;

            // Each recording option is stored as its own bool from its own radio button's
            // IsChecked.
            Globals.Settings.Video.RecordLocal = _recordLocalVideoRadioButton.IsChecked ?? false;
            Globals.Settings.Video.RecordRemote = _recordRemoteVideoRadioButton.IsChecked ?? false;
            Globals.Settings.Video.RecordCombined = _recordCombinedVideoRadioButton.IsChecked ?? false;
            Globals.Settings.Video.RecordFolderLocation = _recordVideoFolderTextBox.Text;

            // The video device list is replaced here but not saved separately; it is part of
            // Globals.Settings, which is saved at the end.
            Globals.Settings.Video.Devices.Clear();
            foreach (var device in _videoDevices)
            {
                Globals.Settings.Video.Devices.Add(device);
            }

            Globals.Settings.Video.MaxVideoGridRowCount = _maxVideoGridRowCountTextBox.Text.StringToInt();
            Globals.Settings.Video.MaxVideoGridColumnCount = _maxVideoGridColumnCountTextBox.Text.StringToInt();

            // Same change-then-flag pattern as the Zoom audio options; assigning before setting
            // the flag does not change the outcome.
            if (Globals.Settings.Video.EnableZoomAlwaysShowNameOnVideo != (_zoomAlwaysShowNameOnVideoCheckBox.IsChecked ?? false))
            {
                Globals.Settings.Video.EnableZoomAlwaysShowNameOnVideo = _zoomAlwaysShowNameOnVideoCheckBox.IsChecked ?? false;
                changedSettings.Zoom = true;
            }
            if (Globals.Settings.Video.EnableZoomFaceBeautyEffect != (_zoomFaceBeautyEffectCheckBox.IsChecked ?? false))
            {
                Globals.Settings.Video.EnableZoomFaceBeautyEffect = _zoomFaceBeautyEffectCheckBox.IsChecked ?? false;
                changedSettings.Zoom = true;
            }
            if (Globals.Settings.Video.EnableZoomVideoMirrorEffect != (_zoomVideoMirrorEffectCheckBox.IsChecked ?? false))
            {
                Globals.Settings.Video.EnableZoomVideoMirrorEffect = _zoomVideoMirrorEffectCheckBox.IsChecked ?? false;
                changedSettings.Zoom = true;
            }
            if (Globals.Settings.Video.EnableZoomHardwareEncode != (_zoomHardwareEncodeCheckBox.IsChecked ?? false))
            {
                Globals.Settings.Video.EnableZoomHardwareEncode = _zoomHardwareEncodeCheckBox.IsChecked ?? false;
                changedSettings.Zoom = true;
            }
            if (Globals.Settings.Video.EnableZoomHdVideo != (_zoomHdVideoCheckBox.IsChecked ?? false))
            {
                Globals.Settings.Video.EnableZoomHdVideo = _zoomHdVideoCheckBox.IsChecked ?? false;
                changedSettings.Zoom = true;
            }


            // Telemetry values are written unconditionally and never prompt a restart.
            Globals.Settings.Telemetry.DestinationDirectory = _tlmDestinationDirectoryTextBox.Text;
            Globals.Settings.Telemetry.MonitorDiscoveryDuration = _monitorDiscoveryDurationTextBox.Text.StringToInt();
            Globals.Settings.Telemetry.MaxLifenetRecordAge = _maxLifenetRecordAgeTextBox.Text.StringToInt();
            // The units come from the combo box text through Time.NameToUnit and pair with the age
            // value above.
            Globals.Settings.Telemetry.MaxLifenetRecordAgeUnits =
                Telranor.Utilities.Time.NameToUnit(_maxLifenetRecordAgeUnitsComboBox.Text);
            Globals.Settings.Telemetry.MaxLifenetRecordCount = _maxLifenetRecordCountTextBox.Text.StringToInt();

            Globals.Settings.Telemetry.LifenetRecordPollingInterval = _lifenetRecordPollingIntervalTextBox.Text.StringToInt();
            // Entered as the box value and stored times 60: 2 in the box stores 120.
            Globals.Settings.Telemetry.MaxLifenetRecordPollingDuration = _maxLifenetRecordPollingDurationTextBox.Text.StringToInt() * 60;

            // Toggling tracking demo mode requires a restart.
            if (Globals.Settings.Tracking.EnableDemoMode != (_enableDemoModeCheckBox.IsChecked ?? false))
            {
                reinitializeRequired = true;
                Globals.Settings.Tracking.EnableDemoMode = _enableDemoModeCheckBox.IsChecked ?? false;
            }

            // Compared as text against the stored number's ToString, so the box is parsed only
            // when it differs from that form. With 3 stored, "3" is skipped, while "03" is parsed
            // again and gives 3.
            if (Globals.Settings.Tracking.EtaRunningAverageWindowSize.ToString() != _etaAverageWindowSizeTextBox.Text)
            {
                Globals.Settings.Tracking.EtaRunningAverageWindowSize = _etaAverageWindowSizeTextBox.Text.StringToInt();
            }
            // The clamp runs after the parse and also covers a value stored earlier: "0" or "-2"
            // in the box ends as 1, so the window size is at least 1 after every save.
            if(Globals.Settings.Tracking.EtaRunningAverageWindowSize <= 0)
            {
                Globals.Settings.Tracking.EtaRunningAverageWindowSize = 1;
            }

             if (Globals.Settings.Tracking.ShowInSeparateWindow != (_displayTrackingInSeparateWindowCheckBox.IsChecked ?? false))
            {
                reinitializeRequired = true;
                Globals.Settings.Tracking.ShowInSeparateWindow = _displayTrackingInSeparateWindowCheckBox.IsChecked ?? false;
            }

            if (Globals.Settings.Tracking.ShowMessageSubject != (_showMessageSubjectCheckBox.IsChecked ?? false))
            {
                reinitializeRequired = true;
                Globals.Settings.Tracking.ShowMessageSubject = _showMessageSubjectCheckBox.IsChecked ?? false;
            }

            // Stored without a restart flag; the comparison makes no difference to the result
            // here.
            if (Globals.Settings.Tracking.ShowArrivedDistanceThresholdOnMap != (_showArrivedDistanceThresholdOnMapCheckBox.IsChecked ?? false))
            {
                Globals.Settings.Tracking.ShowArrivedDistanceThresholdOnMap = _showArrivedDistanceThresholdOnMapCheckBox.IsChecked ?? false;
            }

            // Same text comparison as the ETA window size but with no lower bound, so 0 or a
            // negative number is stored as parsed.
            if (Globals.Settings.Tracking.TimeToRemoveArrivedTripInSeconds.ToString() != _timeToRemoveArrivedAmbulanceInSecondsTextBox.Text)
            {
                Globals.Settings.Tracking.TimeToRemoveArrivedTripInSeconds = _timeToRemoveArrivedAmbulanceInSecondsTextBox.Text.StringToInt();
            }

            if (Globals.Settings.Tracking.UseMidatraProxySettings != (_trackingMidatraProxyRadioButton.IsChecked ?? false))
            {
                reinitializeRequired = true;
                Globals.Settings.Tracking.UseMidatraProxySettings = _trackingMidatraProxyRadioButton.IsChecked ?? false;
            }

            // Provider names are compared ordinally, so a change in letter case alone also
            // requests a restart.
            if(Globals.Settings.Tracking.MapProvider != _mapProviderComboBox.Text)
            {
                Globals.Settings.Tracking.MapProvider = _mapProviderComboBox.Text;
                reinitializeRequired = true;
            }

            // This one and the next are stored without any flag, so they apply without a restart.
            if (Globals.Settings.Tracking.ShowTrackingScreenAfterReceivingTrackingMessage != (_showTrackingAfterReceivingTrackingMessageCheckBox.IsChecked ?? false))
            {
                Globals.Settings.Tracking.ShowTrackingScreenAfterReceivingTrackingMessage = _showTrackingAfterReceivingTrackingMessageCheckBox.IsChecked ?? false;
            }

            if (Globals.Settings.Tracking.ShowTrackingScreenAfterTripArrives != (_showTrackingScreenAfterAmbulanceArrivesCheckBox.IsChecked ?? false))
            {
                Globals.Settings.Tracking.ShowTrackingScreenAfterTripArrives = _showTrackingScreenAfterAmbulanceArrivesCheckBox.IsChecked ?? false;
            }

            // The tracking tuning values below apply without a restart. The outbound resume
            // timeout is entered as the box value and stored times 60 (10 stores 600).
            Globals.Settings.Tracking.TripPositionUpdateIntervalInSeconds = _tripPositionUpdateIntervalInSecondsTextBox.Text.StringToInt();
            Globals.Settings.Tracking.TripEtaUpdateIntervalInTripPositionUpdates = _tripEtaUpdateIntervalInTripPositionUpdates.Text.StringToInt();
            Globals.Settings.Tracking.TakeTrafficIntoAccountForEta = _takeTrafficIntoAccountForEtaCheckBox.IsChecked ?? false;
            Globals.Settings.Tracking.UseSnappedGpsCoordinatesForEta = _useSnappedGpsCoordinatesForEtaCheckBox.IsChecked ?? false;
            Globals.Settings.Tracking.AlwaysShowLocalDevicePositionOnMap = _alwaysShowLocalDevicePositionOnMapCheckBox.IsChecked ?? false;
            Globals.Settings.Tracking.OutboundTrackingResumeTimeoutInSeconds = _outboundTrackingResumeTimeoutInMinutesTextBox.Text.StringToInt() * 60;
            Globals.Settings.Tracking.GpsSnapBufferSize = _gpsSnapBufferSizeTextBox.Text.StringToInt();
            Globals.Settings.Tracking.SnapRadiusSizeInMeters = _snapRadiusSizeTextBox.Text.StringToInt();
            Globals.Settings.Tracking.TidySnapGpsClusters = _tidySnapGpsClustersCheckBox.IsChecked ?? false;

            // Workflow lists are split from the text with "," as separator and rebuilt on every
            // save.
            Globals.Settings.Workflow.EnableSettingTemplates = _enableSettingTemplatesCheckBox.IsChecked ?? false;
            Globals.Settings.Workflow.TemplateGuids = _templateGuidsTextBox.Text.StringToList(",");
            Globals.Settings.Workflow.CaseDeleteThreshold = _caseDeleteThresholdTextBox.Text.StringToInt();
            Globals.Settings.Workflow.CaseDeleteThresholdUnit = Time.NameToUnit(_caseDeleteThresholdUnitsComboBox.Text);
            Globals.Settings.Workflow.DisplayDebugInfoInWindowTitleBar = _displayDebugInfoInTitleBarCheckBox.IsChecked ?? false;
            Globals.Settings.Workflow.MakeAllCaseControlsVisible = _makeAllCaseControlsVisibleCheckBox.IsChecked ?? false;
            Globals.Settings.Workflow.EnablePreviewTemplate = _enablePreviewTemplateCheckBox.IsChecked ?? false;
            Globals.Settings.Workflow.PreviewTemplateRoles = _previewTemplateRolesTextBox.Text.StringToList(",");
            Globals.Settings.Workflow.SuppressNotificationsToLinkedAlarmDevices = _suppressNotificationsToLinkedAlarmDevicesCheckBox.IsChecked ?? false;

            // Only the workflow proxy choice, among the workflow settings, requires a restart.
            if (Globals.Settings.Workflow.UseMidatraProxySettings != (_workflowMidatraProxyRadioButton.IsChecked ?? false))
            {
                reinitializeRequired = true;
                Globals.Settings.Workflow.UseMidatraProxySettings = _workflowMidatraProxyRadioButton.IsChecked ?? false;
            }

            // Changes to dashboard enable, dashboard mode and separate window require a restart;
            // the topmost and export settings in between do not.
            if (Globals.Settings.Dashboard.Enable != (_enableDashboardCheckBox.IsChecked ?? false))
            {
                reinitializeRequired = true;
                Globals.Settings.Dashboard.Enable = _enableDashboardCheckBox.IsChecked ?? false;
            }

            if (Globals.Settings.Dashboard.RunInDashboardMode != (_runInDashboardModeCheckBox.IsChecked ?? false))
            {
                reinitializeRequired = true;
                Globals.Settings.Dashboard.RunInDashboardMode = _runInDashboardModeCheckBox.IsChecked ?? false;
            }
            Globals.Settings.Dashboard.MakeDashboardWindowTopmost = _makeDashboardWindowTopmostCheckBox.IsChecked ?? false;
            if (Globals.Settings.Dashboard.ShowInSeparateWindow != (_showDashboardInSeparateWindowCheckBox.IsChecked ?? false))
            {
                reinitializeRequired = true;
                Globals.Settings.Dashboard.ShowInSeparateWindow = _showDashboardInSeparateWindowCheckBox.IsChecked ?? false;
            }
            Globals.Settings.Dashboard.EnableExport = _enableDashboardExportCheckBox.IsChecked ?? false;
            Globals.Settings.Dashboard.ExportPath = _dashboardExportPathTextBox.Text;
            Globals.Settings.Dashboard.EnableImport = _enableDashboardImportCheckBox.IsChecked ?? false;
            // Case-insensitive comparison: changing only the letter case of the import path, such
            // as "Import" to "import", neither prompts a restart nor stores the new text, so the
            // old casing is kept.
            if (string.Compare(Globals.Settings.Dashboard.ImportPath, _dashboardImportPathTextBox.Text, StringComparison.InvariantCultureIgnoreCase) != 0)
            {
                reinitializeRequired = true;
                Globals.Settings.Dashboard.ImportPath = _dashboardImportPathTextBox.Text;
            }
            Globals.Settings.Dashboard.UseLocalSortOrder = _useLocalDashboardSortOrderCheckBox.IsChecked ?? false;
            // Minutes entered as a decimal become whole seconds, rounded to the nearest second for
            // positive values: 1.26 gives 75.6 + 0.5 = 76.1 and stores 76, while 0.99 gives 59.4 +
            // 0.5 and stores 59. With 0 passed as the parse default, the result is (int)0.5, which
            // is 0.
            Globals.Settings.Dashboard.AddCaseCardAgeThresholdInSeconds = (int)(_addCaseCardAgeThresholdInMinutesTextBox.Text.StringToDouble(0) * 60 + 0.5);
            Globals.Settings.Dashboard.HeaderFontName = _dashboardHeaderFontComboBox.Text;
            if(_dashboardHeaderFontSizeSpinner.Value != null )
                Globals.Settings.Dashboard.HeaderFontSize = _dashboardHeaderFontSizeSpinner.Value.Value;
            Globals.Settings.Dashboard.IsHeaderFontBold = _dashboardHeaderBoldCheckBox.IsChecked ?? false;
            // Colors are stored as typed text; nothing here checks their format.
            Globals.Settings.Dashboard.HeaderFontColor = _dashboardHeaderFontColorTextBox.Text;
            Globals.Settings.Dashboard.ContentFontName = _dashboardContentFontComboBox.Text;
            if(_dashboardContentFontSizeSpinner.Value != null )
                Globals.Settings.Dashboard.ContentFontSize = _dashboardContentFontSizeSpinner.Value.Value;
            Globals.Settings.Dashboard.IsContentFontBold = _dashboardContentBoldCheckBox.IsChecked ?? false;
            Globals.Settings.Dashboard.IsContentFontColorDeterminedByPriority = _priorityDeterminesContentFontColorCheckBox.IsChecked ?? false;
            Globals.Settings.Dashboard.ContentFontColor = _dashboardContentFontColorTextBox.Text;
            Globals.Settings.Dashboard.ContentBackgroundColor = _dashboardContentBackgroundColorTextBox.Text;
            Globals.Settings.Dashboard.HighlightColor = _dashboardHighlightColorTextBox.Text;
            if(_dashboardHighlightOpacityPercentageSpinner.Value != null )
                Globals.Settings.Dashboard.HighlightOpacityPercentage = _dashboardHighlightOpacityPercentageSpinner.Value.Value;
            Globals.Settings.Dashboard.UseCaseEtaValues = _useCaseEtaValuesCheckBox.IsChecked ?? false;
            Globals.Settings.Dashboard.ShowLocalCasesOnly = _showLocalCasesOnlyCheckBox.IsChecked ?? false;
            Globals.Settings.Dashboard.AppendSubjectToAmbulance = _appendSubjectToAmbulance.IsChecked ?? false;
            // Same case-insensitive rule as the import path: a change in letter case alone is
            // ignored and not stored.
            if (string.Compare(Globals.Settings.Dashboard.LocalDeviceId, _dashboardLocalDeviceIdTextBox.Text, StringComparison.InvariantCultureIgnoreCase) != 0)
            {
                reinitializeRequired = true;
                Globals.Settings.Dashboard.LocalDeviceId = _dashboardLocalDeviceIdTextBox.Text;
            }
            // The stored list is joined with "," and compared with the raw text, ignoring case.
            // Any other textual difference from the joined form counts as a change, and the list
            // is then split again from the text.
            if (string.Compare(Globals.Settings.Dashboard.RemoteDeviceIds.ListToString(","), _dashboardRemoteDeviceIdsTextBox.Text, StringComparison.InvariantCultureIgnoreCase) != 0)
            {
                reinitializeRequired = true;
                Globals.Settings.Dashboard.RemoteDeviceIds = _dashboardRemoteDeviceIdsTextBox.Text.StringToList(",");
            }
            // Persists Globals.Settings once, after all of its fields are written; the list-backed
            // settings objects were saved earlier.
            Globals.Settings.Save();

            // Shown only if at least one restart-only change was found; the application is not
            // restarted here.
            if (reinitializeRequired)
            {
                MessageBox.Show("Restart the application for changes to take effect.", "Settings", MessageBoxButton.OK, MessageBoxImage.Information);
            }

            // Raised after saving and after the modal message box is closed, so handlers see the
            // saved values; the null-conditional skips the call when nothing is subscribed.
            OnSettingsChanged?.Invoke( changedSettings );
        }
    }
}
