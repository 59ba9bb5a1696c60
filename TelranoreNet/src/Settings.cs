/*
 * Holds every group of application settings as section objects and moves them to and from one XML
 * file through an XmlSettings store whose keys are slash-separated paths. The constructor creates
 * default section objects, makes sure the settings folder exists, renames a legacy file if one is
 * present, and binds the store to Settings.xml without reading it. Load then fills each property
 * from the file and falls back to the property's current value, decrypting stored secrets through
 * Crypto. Save clears the store, writes every property back with the same secrets encrypted, and
 * persists the file. Camera devices are merged and written by two list helpers, and a few methods
 * supply the window icon, title and logos.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Telranor.eNet.Messenger;
using Telranor.eNet.Video.Settings;
using Telranor.eNet.Video.Zoom;
using Telranor.eNet.Telemetry;
using Telranor.eNet.Dashboard;
using Conversion = Telranor.Utilities.Conversion;
using Paths = Telranor.Utilities.Paths;
using Device = Telranor.eNet.Video.Zoom.Device;

namespace Telranor.eNet
{
    /// <summary>
    /// Owns one section object per feature area plus the single store behind them. Callers read and
    /// change section properties directly. Nothing reaches disk until Save, and nothing comes from
    /// disk until Load. Within this class, section objects are created only in the constructor, and
    /// Load and Save assign into their properties. A reference a caller already holds to a section,
    /// such as Alarm, therefore still sees the loaded values. Video.Devices and the workflow and
    /// dashboard lists are the exception, because Load assigns them newly built lists.
    /// </summary>
    public class Settings
    {
        /// <summary>
        /// Load copies this into Version as its very last step. After any Load followed by Save,
        /// the file's version key holds this number, whatever it held before. No code here branches
        /// on the stored version.
        /// </summary>
        private const int SETTINGS_VERSION = 1;
        /// <summary>
        /// The store that every key goes through. Load asks it to read the file and then queries it
        /// key by key. Save clears it, sets every key again and then asks it to write. Each key
        /// string must be identical in Load and Save, or a value saved under one spelling is never
        /// read back.
        /// </summary>
        private XmlSettings _xmlSettings;
        /// <summary>
        /// Holds 0 after construction and SETTINGS_VERSION once Load has run. Save writes whichever
        /// is current, so saving an instance that was never loaded records 0.
        /// </summary>
        public int Version { get; set; }
        public GeneralSettings General { get; set; }
        public AlarmSettings Alarm { get; set; }
        public AudioSettings Audio { get; set; }
        /// <summary>
        /// Reads and writes its own messenger/ keys. The proxy keys that also start with messenger/
        /// belong to General, not to this section. DetermineModeAndFeatures can force Enable on.
        /// </summary>
        public Messenger.Settings Messenger { get; set; }
        public MiscSettings Misc { get; set; }
        public PtzSettings Ptz { get; set; }
        public SipAccountSettings SipAccount { get; set; }
        public Telemetry.Settings Telemetry { get; set; }
        public Tracking.Settings Tracking { get; set; }
        public Dashboard.Settings Dashboard { get; set; }
        public VideoSettings Video { get; set; }
        /// <summary>
        /// Backed by the midatra/ keys. DetermineModeAndFeatures can force IsEnabled on, in the
        /// same way as Messenger.Enable.
        /// </summary>
        public Video.Settings.Settings Midatra { get; set; }
        public Workflow.Settings Workflow { get; set; }
        /// <summary>
        /// Used in matching pairs: Save passes certain values through EncryptText and Load reverses
        /// them with DecryptText. Those values are the two AWS keys, the proxy password, the SIP
        /// password and the PTZ camera password. Removing the call on either side would leave those
        /// keys unreadable or stored as plain text.
        /// </summary>
        Crypto _crypto = new Crypto();

        /// <summary>
        /// The order here matters. Section objects come first, so that Load has defaults to fall
        /// back on. The folder and any legacy file are sorted out before the store is bound to the
        /// file path. The file itself is not read here.
        /// </summary>
        public Settings()
        {
            Version = 0;

            // These constructors decide what a fresh install gets. Load passes each current
            // property value as the fallback for keys missing from the file.
            Alarm = new AlarmSettings();
            Audio = new AudioSettings();
            General = new GeneralSettings();
            Messenger = new Messenger.Settings();
            Misc = new MiscSettings();
            Ptz = new PtzSettings();
            SipAccount = new SipAccountSettings();
            Telemetry = new Telemetry.Settings();
            Tracking = new Tracking.Settings();
            Dashboard = new Dashboard.Settings();
            Video = new VideoSettings();
            Midatra = new Video.Settings.Settings();
            Workflow = new Workflow.Settings();

            // The settings folder sits under the directory returned by
            // Paths.GetGdAppDataDirectory. Directory.CreateDirectory also creates any missing
            // parent folders. The Exists check only skips the call when the folder is already
            // there.
            var settingsFilesDir = Path.Combine(Paths.GetGdAppDataDirectory(), "e-Net", "Settings");
            if (!Directory.Exists(settingsFilesDir))
            {
                Directory.CreateDirectory(settingsFilesDir);
            }

            // Both paths are in the same folder, so the move below is a rename. No contents from
            // the two files are ever merged.
            var oldMidatraSettingsFilePath = Path.Combine(settingsFilesDir, "midaTraSettings.xml");
            var settingsFilePath = Path.Combine(settingsFilesDir, "Settings.xml");
            
            //This block of code ensures that a previously existing midaTraSettings.xml file is renamed Setting.xml
            if (File.Exists(oldMidatraSettingsFilePath))
            {
                // File.Move throws if Settings.xml already exists, and the empty catch swallows
                // that. When both files are present, the old midaTraSettings.xml stays on disk and
                // is not read, and Settings.xml is used as it is. Any other move failure, such as
                // a locked file, is swallowed the same way, and the class then starts from
                // whatever Settings.xml holds, or from the defaults.
                try
                {
                    File.Move(oldMidatraSettingsFilePath, settingsFilePath);
                }
                catch
                {
                }
            }

            // Only binds the store to the path. XmlSettings.Load is called from Load, so the
            // properties show defaults until a caller invokes Load.
            _xmlSettings = new XmlSettings(settingsFilePath);
        }

        /// <summary>
        /// Fills every section from the file. Each GetSetting call is given the property's current
        /// value as the default. A key absent from the file therefore leaves the property
        /// unchanged. For example, a file without alarm/snooze_duration keeps Alarm.SnoozeDuration
        /// at its constructor value. Values stored as text are parsed here with bool.Parse,
        /// int.Parse or double.Parse, and these throw FormatException on text they cannot read.
        /// Such an exception escapes Load after the earlier sections have been filled, leaving the
        /// later ones as they were.
        /// </summary>
        public void Load()
        {
            // Must run before any GetSetting below, since they all query what this call loaded.
            // When Load is called again, the file is re-read. Because the defaults are current
            // values, an in-memory change whose key is missing from the file survives the reload.
            _xmlSettings.Load();
            // The value read here is replaced by SETTINGS_VERSION at the end of this method.
            Version = _xmlSettings.GetSetting("version", Version);
            #region Alarm
            // Numeric fields take the GetSetting overload that matches the property's type, so no
            // parsing happens at this point. The current value is the fallback.
            Alarm.InitialAlarmDuration = _xmlSettings.GetSetting("alarm/initial_alarm_duration", Alarm.InitialAlarmDuration);
            Alarm.RepeatAlarmDuration = _xmlSettings.GetSetting("alarm/repeat_alarm_duration", Alarm.RepeatAlarmDuration);
            Alarm.RepeatAlarmInterval = _xmlSettings.GetSetting("alarm/repeat_alarm_interval", Alarm.RepeatAlarmInterval);
            Alarm.InitialAmbulanceAlarmDuration = _xmlSettings.GetSetting("alarm/initial_ambulance_alarm_duration", Alarm.InitialAmbulanceAlarmDuration);
            Alarm.InitialIncomingCaseAlarmDuration = _xmlSettings.GetSetting("alarm/initial_incoming_case_alarm_duration", Alarm.InitialIncomingCaseAlarmDuration);
            Alarm.RepeatIncomingCaseAlarmDuration = _xmlSettings.GetSetting("alarm/repeat_incoming_case_alarm_duration", Alarm.RepeatIncomingCaseAlarmDuration);
            Alarm.RepeatIncomingCaseAlarmInterval = _xmlSettings.GetSetting("alarm/repeat_incoming_case_alarm_interval", Alarm.RepeatIncomingCaseAlarmInterval);
            Alarm.InitialCaseNotificationAlarmDuration = _xmlSettings.GetSetting("alarm/initial_case_notification_alarm_duration", Alarm.InitialCaseNotificationAlarmDuration);
            Alarm.RepeatCaseNotificationAlarmDuration = _xmlSettings.GetSetting("alarm/repeat_case_notification_alarm_duration", Alarm.RepeatCaseNotificationAlarmDuration);
            Alarm.RepeatCaseNotificationAlarmInterval = _xmlSettings.GetSetting("alarm/repeat_case_notification_alarm_interval", Alarm.RepeatCaseNotificationAlarmInterval);
            Alarm.AutoDismissAmbulanceAlarmDelay = _xmlSettings.GetSetting("alarm/auto_dismiss_ambulance_alarm_delay", Alarm.AutoDismissAmbulanceAlarmDelay);
            Alarm.UnacknowledgedAlarmDuration = _xmlSettings.GetSetting("alarm/unacknowledged_alarm_duration", Alarm.UnacknowledgedAlarmDuration);
            Alarm.UnacknowledgedAlarmInterval = _xmlSettings.GetSetting("alarm/unacknowledged_alarm_interval", Alarm.UnacknowledgedAlarmInterval);
            Alarm.UnacknowledgedAlarmOffset = _xmlSettings.GetSetting("alarm/unacknowledged_alarm_offset", Alarm.UnacknowledgedAlarmOffset);
            Alarm.SnoozeDuration = _xmlSettings.GetSetting("alarm/snooze_duration", Alarm.SnoozeDuration);

            // These six do not fall back to the current property. A missing key hands an empty
            // name to NameToAlarmType, so the result is whatever that method maps it to, not the
            // constructor's value. Save writes the names produced by AlarmTypeToName, so the two
            // conversions must stay inverse to each other.
            Alarm.LowPriorityAlarmType = Alarm.NameToAlarmType(_xmlSettings.GetSetting("alarm/low_priority_alarm_audio_type", ""));
            Alarm.MediumPriorityAlarmType = Alarm.NameToAlarmType(_xmlSettings.GetSetting("alarm/medium_priority_alarm_audio_type", ""));
            Alarm.HighPriorityAlarmType = Alarm.NameToAlarmType(_xmlSettings.GetSetting("alarm/high_priority_alarm_audio_type", ""));
            Alarm.AmbulanceArrivedAlarmType = Alarm.NameToAlarmType(_xmlSettings.GetSetting("alarm/ambulance_arrived_alarm_audio_type", ""));
            Alarm.IncomingCaseAlarmType = Alarm.NameToAlarmType(_xmlSettings.GetSetting("alarm/incoming_case_alarm_audio_type", ""));
            Alarm.CaseNotificationAlarmType = Alarm.NameToAlarmType(_xmlSettings.GetSetting("alarm/case_notification_alarm_audio_type", ""));

            Alarm.LowPriorityAlarmAudioPath = _xmlSettings.GetSetting("alarm/low_priority_alarm_audio_path", Alarm.LowPriorityAlarmAudioPath);
            Alarm.MediumPriorityAlarmAudioPath = _xmlSettings.GetSetting("alarm/medium_priority_alarm_audio_path", Alarm.MediumPriorityAlarmAudioPath);
            Alarm.HighPriorityAlarmAudioPath = _xmlSettings.GetSetting("alarm/high_priority_alarm_audio_path", Alarm.HighPriorityAlarmAudioPath);
            Alarm.AmbulanceArrivedAlarmAudioPath = _xmlSettings.GetSetting("alarm/ambulance_arrived_alarm_audio_path", Alarm.AmbulanceArrivedAlarmAudioPath);
            Alarm.IncomingCaseAlarmAudioPath = _xmlSettings.GetSetting("alarm/incoming_case_alarm_audio_path", Alarm.IncomingCaseAlarmAudioPath);
            Alarm.CaseNotificationAlarmAudioPath = _xmlSettings.GetSetting("alarm/case_notification_alarm_audio_path", Alarm.CaseNotificationAlarmAudioPath);
            Alarm.UnacknowledgedAlarmAudioPath = _xmlSettings.GetSetting("alarm/unacknowledged_alarm_audio_path", Alarm.UnacknowledgedAlarmAudioPath);
            #endregion
            #region Audio
            Audio.RingToneWavPath = _xmlSettings.GetSetting("audio/ring_tone_path", Audio.RingToneWavPath);
            // Booleans round-trip as text. The fallback is the current value's ToString, which
            // gives True or False. Save writes the same ToString, so bool.Parse accepts anything
            // Save produced. Hand-edited text such as yes or 1 throws instead.
            Audio.EnableXpCompatibilityAudioMode = bool.Parse(_xmlSettings.GetSetting("audio/enable_xp_compatibility_audio_mode", Audio.EnableXpCompatibilityAudioMode.ToString()));
            // Unlike most lines, the fallback here is a fixed mode name rather than the current
            // DefaultAudioMode. A file without this key therefore resets the mode on every Load.
            Audio.DefaultAudioMode = Audio.StringToMode(_xmlSettings.GetSetting("audio/default_mode", "speakerphone")); // default is speaker phone
            Audio.HeadsetMicName = _xmlSettings.GetSetting("audio/headset_mic_name", Audio.HeadsetMicName);
            Audio.HeadsetSpeakerName = _xmlSettings.GetSetting("audio/headset_speaker_name", Audio.HeadsetSpeakerName);
            Audio.SpeakerPhoneMicName = _xmlSettings.GetSetting("audio/speakerphone_mic_name", Audio.SpeakerPhoneMicName);
            Audio.SpeakerphoneSpeakerName = _xmlSettings.GetSetting("audio/speakerphone_speaker_name", Audio.SpeakerphoneSpeakerName);
            // The fallback is a fixed 50, not the current MicLevel. A missing key sets the level
            // to 50 whatever the constructor chose.
            Audio.MicLevel = _xmlSettings.GetSetting("audio/mic_level", 50);
            Audio.EnableZoomAlwaysMuteMicWhenJoinVoip = bool.Parse(_xmlSettings.GetSetting("audio/enable_zoom_always_mute_mic_when_join_voip", Audio.EnableZoomAlwaysMuteMicWhenJoinVoip.ToString()));
            Audio.EnableZoomAutoAdjustMic = bool.Parse(_xmlSettings.GetSetting("audio/enable_zoom_auto_adjust_mic", Audio.EnableZoomAutoAdjustMic.ToString()));
            Audio.EnableZoomAutoJoinAudio = bool.Parse(_xmlSettings.GetSetting("audio/enable_zoom_auto_join_audio", Audio.EnableZoomAutoJoinAudio.ToString()));
            Audio.EnableZoomHoldSpaceKeyToSpeak = bool.Parse(_xmlSettings.GetSetting("audio/enable_zoom_hold_space_key_to_speak", Audio.EnableZoomHoldSpaceKeyToSpeak.ToString()));
            Audio.EnableZoomMicOriginalInput = bool.Parse(_xmlSettings.GetSetting("audio/enable_zoom_mic_original_input", Audio.EnableZoomMicOriginalInput.ToString()));
            Audio.EnableZoomStereoAudio = bool.Parse(_xmlSettings.GetSetting("audio/enable_zoom_stereo_audio", Audio.EnableZoomStereoAudio.ToString()));
            #endregion Audio
            #region Midatra
            // Every midatra/ value except the last-user name is a boolean stored as text. The name
            // is a plain string whose fallback is its current value.
            Midatra.IsEnabled = bool.Parse(_xmlSettings.GetSetting("midatra/enable", Midatra.IsEnabled.ToString()));
            Midatra.IsCallHistoryEnabled = bool.Parse(_xmlSettings.GetSetting("midatra/enable_call_history", Midatra.IsCallHistoryEnabled.ToString()));
            Midatra.EnableMrxDemoMode = bool.Parse(_xmlSettings.GetSetting("midatra/enable_mrx_demo_mode", Midatra.EnableMrxDemoMode.ToString()));
            Midatra.LastLoggedInStandardOrParentAccountUsername = _xmlSettings.GetSetting("midatra/last_logged_in_standard_or_parent_account_username", Midatra.LastLoggedInStandardOrParentAccountUsername);
            Midatra.AutomaticallyLogInLastStandardOrParentUser = bool.Parse(_xmlSettings.GetSetting("midatra/automatically_log_in_last_standard_or_parent_user", Midatra.AutomaticallyLogInLastStandardOrParentUser.ToString()));
            #endregion Midatra
            #region General
            // This key has no section prefix, so it sits at the top level of the key tree. Save
            // writes the same top-level key, and both places must change together.
            General.LaunchOnStartup = bool.Parse(_xmlSettings.GetSetting("launch_on_startup", General.LaunchOnStartup.ToString()));
            // The position is stored as a name. The fallback is built by converting the current
            // value with StartupPositionToString, and StringToStartupPosition turns the stored
            // name back. A missing key therefore keeps the current position.
            General.StartupPosition = General.StringToStartupPosition(_xmlSettings.GetSetting("general/startup_position", General.StartupPositionToString(General.StartupPosition)));
            // Both conversions receive TabPages.Home as an extra argument. Save passes the same
            // argument to EnumToName, so the name written and the name read back go through the
            // same mapping.
            General.StartupTabPage = General.TabPageNames.NameToEnum(_xmlSettings.GetSetting("general/startup_tab_page", General.TabPageNames.EnumToName(General.StartupTabPage, TabPages.Home)), TabPages.Home);  //default is home page
            General.EnableWinClassicCompatibility = bool.Parse(_xmlSettings.GetSetting("general/enable_win_classic_compatibility", General.EnableWinClassicCompatibility.ToString()));
            General.ScrollBarWidth = _xmlSettings.GetSetting("general/scroll_bar_width", General.ScrollBarWidth);
            General.HomeScreenButtonHeight = _xmlSettings.GetSetting("general/home_screen_button_height", General.HomeScreenButtonHeight);
            General.HomeScreenFontSize = _xmlSettings.GetSetting("general/home_screen_font_size", General.HomeScreenFontSize);
            General.TabButtonSize = _xmlSettings.GetSetting("general/tab_button_size", General.TabButtonSize);
            General.TabButtonFontSize = _xmlSettings.GetSetting("general/tab_button_font_size", General.TabButtonFontSize);
            General.TabButtonImageSize = _xmlSettings.GetSetting("general/tab_button_image_size", General.TabButtonImageSize);
            General.LogOutWhenSwitchingWindowsUsers = bool.Parse(_xmlSettings.GetSetting("general/log_out_when_switching_windows_users", General.LogOutWhenSwitchingWindowsUsers.ToString()));
            General.SwitchScreenOnNewCase = bool.Parse(_xmlSettings.GetSetting("general/switch_screen_on_new_case", General.SwitchScreenOnNewCase.ToString()));
            General.UploadZippedLogFilesAsTxt = bool.Parse(_xmlSettings.GetSetting("general/upload_zipped_log_files_as_txt", General.UploadZippedLogFilesAsTxt.ToString()));
            General.UploadUrl = _xmlSettings.GetSetting("general/upload_url", General.UploadUrl);
            General.IsRemoteAlarmSpeakerEnabled = bool.Parse(_xmlSettings.GetSetting("general/remote_alarm_speaker_enabled", General.IsRemoteAlarmSpeakerEnabled.ToString()));
            General.IsRemoteAlarmRelayEnabled = bool.Parse(_xmlSettings.GetSetting("general/remote_alarm_relay_enabled", General.IsRemoteAlarmRelayEnabled.ToString()));
            General.IsAlertAudioBatchingEnabled = bool.Parse(_xmlSettings.GetSetting("general/alert_audio_batching_enabled", General.IsAlertAudioBatchingEnabled.ToString()));
            General.PubNubPresenceTimeoutInSeconds = _xmlSettings.GetSetting("general/pubnub_presence_timeout_in_seconds", General.PubNubPresenceTimeoutInSeconds);
            General.PubNubUseMidatraProxySettings = bool.Parse(_xmlSettings.GetSetting("general/pubnub_use_midatra_proxy_settings", General.PubNubUseMidatraProxySettings.ToString()));
            General.DownloadHomeScreenConfigOnStartup = bool.Parse(_xmlSettings.GetSetting("general/download_home_screen_config_on_startup", General.DownloadHomeScreenConfigOnStartup.ToString()));
            General.AiModel = _xmlSettings.GetSetting("general/ai_model", General.AiModel);
            // Migrate deprecated claude-3-5-haiku to claude-haiku-4-5
            if (General.AiModel == "us.anthropic.claude-3-5-haiku-20241022-v1:0")
            {
                // Only this exact identifier is rewritten, and any other value passes through
                // unchanged. The new value exists only in memory until Save writes
                // general/ai_model. From then on, the file holds the new identifier and this
                // branch no longer fires.
                General.AiModel = "us.anthropic.claude-haiku-4-5-20251001-v1:0";
            }
            // These values are stored as text and parsed, with the current value's ToString as
            // fallback. A string that int.Parse or double.Parse cannot read throws, with the same
            // partial-load effect as a bad boolean.
            General.AiMaxResponseTokenCount = int.Parse(_xmlSettings.GetSetting("general/ai_max_response_token_count", General.AiMaxResponseTokenCount.ToString()));
            General.EnableAiDemoMode = bool.Parse(_xmlSettings.GetSetting("general/enable_ai_demo_mode", General.EnableAiDemoMode.ToString()));
            General.AiTemperature = double.Parse(_xmlSettings.GetSetting("general/ai_temperature", General.AiTemperature.ToString()));
            General.AiTopp = double.Parse(_xmlSettings.GetSetting("general/ai_topp", General.AiTopp.ToString()));
            General.AiFieldMappingPrompt = _xmlSettings.GetSetting("general/ai_field_mapping_prompt", General.AiFieldMappingPrompt);
            General.AiNarrativePrompt = _xmlSettings.GetSetting("general/ai_narrative_prompt", General.AiNarrativePrompt);
            // Stored encrypted. Save writes both keys through EncryptText, and they are decrypted
            // here on the way in, so between Load and Save the properties hold the decrypted text.
            General.AwsAccessKey = _crypto.DecryptText(_xmlSettings.GetSetting("general/aws_access_key", ""), "");
            General.AwsSecretKey = _crypto.DecryptText(_xmlSettings.GetSetting("general/aws_secret_key", ""), "");
            General.ZoomUseMidatraProxySettings = bool.Parse(_xmlSettings.GetSetting("general/zoom_use_midatra_proxy_settings", General.ZoomUseMidatraProxySettings.ToString()));
            // General's proxy fields live under messenger/ keys rather than general/. Save writes
            // them under the same messenger/ keys. Renaming the key on either side would strand
            // values already stored in existing files.
            General.EnableProxy = bool.Parse(_xmlSettings.GetSetting("messenger/enable_proxy", General.EnableProxy.ToString()));
            General.ProxyAddress = _xmlSettings.GetSetting("messenger/proxy_address", General.ProxyAddress);
            General.ProxyPort = _xmlSettings.GetSetting("messenger/proxy_port", General.ProxyPort);
            General.EnableProxyAuthentication = bool.Parse(_xmlSettings.GetSetting("messenger/enable_proxy_authentication", General.EnableProxyAuthentication.ToString()));
            General.ProxyUserName = _xmlSettings.GetSetting("messenger/proxy_username", General.ProxyUserName);
            // The proxy password is read raw and then decrypted in place on the next line. Save
            // encrypts the property again when writing, so the property holds decrypted text
            // between the two calls.
            General.ProxyPassword = _xmlSettings.GetSetting("messenger/proxy_password", General.ProxyPassword);
            General.ProxyPassword = _crypto.DecryptText(General.ProxyPassword, ""); 
            General.LogServiceRequests = bool.Parse(_xmlSettings.GetSetting("general/log_service_requests", General.LogServiceRequests.ToString()));
            #endregion
            #region Messenger
            // A plain mapping of messenger/ keys, each falling back to its current value.
            // DetermineModeAndFeatures may later force Enable on regardless of what is read here.
            Messenger.Enable = bool.Parse(_xmlSettings.GetSetting("messenger/enable", Messenger.Enable.ToString()));
            Messenger.ServerAddress = _xmlSettings.GetSetting("messenger/server_address", Messenger.ServerAddress);
            Messenger.DownloadSettingsFromServer = bool.Parse(_xmlSettings.GetSetting("messenger/download_settings_from_server", Messenger.DownloadSettingsFromServer.ToString()));
            Messenger.EnableLoginUsernameFilter = bool.Parse(_xmlSettings.GetSetting("messenger/enable_login_username_filter", Messenger.EnableLoginUsernameFilter.ToString()));
            Messenger.CheckForNewMessagesInterval = _xmlSettings.GetSetting("messenger/check_for_new_messages_interval", Messenger.CheckForNewMessagesInterval);
            Messenger.GetMessageStatusInterval = _xmlSettings.GetSetting("messenger/get_message_status_interval", Messenger.GetMessageStatusInterval);
            Messenger.MaximizeWhenAutoSending = bool.Parse(_xmlSettings.GetSetting("messenger/maximize_when_auto_sending", Messenger.MaximizeWhenAutoSending.ToString()));
            Messenger.VideoDeviceName = _xmlSettings.GetSetting("messenger/video_device", Messenger.VideoDeviceName);
            Messenger.AudioDeviceName = _xmlSettings.GetSetting("messenger/audio_device", Messenger.AudioDeviceName);
            Messenger.MaxVideoDuration = _xmlSettings.GetSetting("messenger/max_video_duration", Messenger.MaxVideoDuration);
            Messenger.FrameWidth = _xmlSettings.GetSetting("messenger/frame_width", Messenger.FrameWidth);
            Messenger.FrameHeight = _xmlSettings.GetSetting("messenger/frame_height", Messenger.FrameHeight);
            Messenger.BitCount = _xmlSettings.GetSetting("messenger/bit_count", Messenger.BitCount);
            Messenger.Framerate = _xmlSettings.GetSetting("messenger/framerate", Messenger.Framerate);
            Messenger.VideoBitrate = _xmlSettings.GetSetting("messenger/video_bitrate", Messenger.VideoBitrate);
            Messenger.UseMidatraProxySettings = bool.Parse(_xmlSettings.GetSetting("messenger/use_midatra_proxy_settings", Messenger.UseMidatraProxySettings.ToString()));
            Messenger.MfaDontAskDurationInSeconds = _xmlSettings.GetSetting("messenger/mfa_do_not_ask_duration_in_seconds", Messenger.MfaDontAskDurationInSeconds);
            #endregion Messenger
            #region Misc
            // Misc draws from three prefixes: call/, misc/ and gui/. Save writes them in three
            // separate places: the call/ lines, the gui/ lines inside the General region, and
            // misc/enable_settings_password in its own region. A new Misc field needs a read here
            // and a write in one of those places.
            Misc.EnableAutoAnswer = bool.Parse(_xmlSettings.GetSetting("call/enable_auto_answer", Misc.EnableAutoAnswer.ToString()));
            Misc.EnableSettingsPassword = bool.Parse(_xmlSettings.GetSetting("misc/enable_settings_password", Misc.EnableSettingsPassword.ToString()));
            Misc.SessionTimerDuration = _xmlSettings.GetSetting("call/session_timer_duration", Misc.SessionTimerDuration);
            Misc.EnableCustomSessionTimer = bool.Parse(_xmlSettings.GetSetting("call/enable_custom_session_timer", Misc.EnableCustomSessionTimer.ToString()));
            Misc.DisableCloseButton = bool.Parse(_xmlSettings.GetSetting("gui/disable_close_button", Misc.DisableCloseButton.ToString()));
            Misc.EnableNewMessageButton = bool.Parse(_xmlSettings.GetSetting("gui/enable_new_message_button", Misc.EnableNewMessageButton.ToString()));
            Misc.EnableReplyToMessageButton = bool.Parse(_xmlSettings.GetSetting("gui/enable_reply_to_message_button", Misc.EnableReplyToMessageButton.ToString()));
            Misc.EnableForwardMessageButton = bool.Parse(_xmlSettings.GetSetting("gui/enable_forward_message_button", Misc.EnableForwardMessageButton.ToString()));
            Misc.EnableDeleteMessageButton = bool.Parse(_xmlSettings.GetSetting("gui/enable_delete_message_button", Misc.EnableDeleteMessageButton.ToString()));
            Misc.EnableQuickMessageButton = bool.Parse(_xmlSettings.GetSetting("gui/enable_quick_message_button", Misc.EnableQuickMessageButton.ToString()));
            #endregion Misc
            #region PTZ
            // PTZ values mix current-value fallbacks with fixed ones. The comm port and camera
            // model fall back to literals, so a missing key replaces whatever the section held.
            Ptz.EnablePtz = bool.Parse(_xmlSettings.GetSetting("ptz/enable_ptz", Ptz.EnablePtz.ToString()));
            Ptz.CommPort = _xmlSettings.GetSetting("ptz/comm_port", "");
            Ptz.CameraId = _xmlSettings.GetSetting("ptz/camera_id", Ptz.CameraId);
            Ptz.CameraIp = _xmlSettings.GetSetting("ptz/camera_ip", Ptz.CameraIp);
            Ptz.CameraUsername = _xmlSettings.GetSetting("ptz/camera_username", Ptz.CameraUsername);
            // Read raw first. The next step turns the stored value into the working password, so
            // the raw text only lives in the property for one statement.
            Ptz.CameraPassword = _xmlSettings.GetSetting("ptz/camera_password", Ptz.CameraPassword);
            // Encrypted like the other secrets; a file written before holds it plain, and that
            // value is kept when it does not decrypt.
            Ptz.CameraPassword = _crypto.DecryptText(Ptz.CameraPassword, Ptz.CameraPassword);
            // The model is stored as the name produced by CameraModelToString in Save.
            // StringToCameraModel maps it back.
            Ptz.CameraModel = Ptz.StringToCameraModel(_xmlSettings.GetSetting("ptz/camera_model", ""));
            // The speed limits fall back to fixed numbers rather than current values, so a file
            // missing them yields 0 for each minimum and 100 for each maximum.
            Ptz.MinPanSpeed = _xmlSettings.GetSetting("ptz/min_pan_speed", 0);
            Ptz.MaxPanSpeed = _xmlSettings.GetSetting("ptz/max_pan_speed", 100);
            Ptz.MinTiltSpeed = _xmlSettings.GetSetting("ptz/min_tilt_speed", 0);
            Ptz.MaxTiltSpeed = _xmlSettings.GetSetting("ptz/max_tilt_speed", 100);
            Ptz.MinZoomSpeed = _xmlSettings.GetSetting("ptz/min_zoom_speed", 0);
            Ptz.MaxZoomSpeed = _xmlSettings.GetSetting("ptz/max_zoom_speed", 100);
            Ptz.FlipLocalPtzXaxis = bool.Parse(_xmlSettings.GetSetting("ptz/flip_local_ptz_x_axis", Ptz.FlipLocalPtzXaxis.ToString()));
            // Exactly three presets are read, so LocalPresets and RemotePresets must each have at
            // least three entries or the indexing throws. Save writes the same three.
            for (int i = 0; i < 3; i++)  // Initialize local presets with defaults, get settings file values loaded
            {
                // A local preset that was edited and not yet saved keeps its in-memory values on
                // reload. The remote preset name at the same index is guarded by this same local
                // flag, so it is skipped too.
                if (!Ptz.LocalPresets[i].HasChanged)
                {
                    // Keys are one-based while the array is zero-based. For i = 0, the key is
                    // ptz/local/preset_1/name and the fallback name is P1; for i = 2, the key is
                    // preset_3 and the fallback is P3. Positions fall back to 0.
                    Ptz.LocalPresets[i].Name = _xmlSettings.GetSetting("ptz/local/preset_" + (i+1) + "/name", "P" + (i+1));
                    Ptz.LocalPresets[i].PanPosition = _xmlSettings.GetSetting("ptz/local/preset_" + (i + 1) + "/pan_position", 0);
                    Ptz.LocalPresets[i].TiltPosition = _xmlSettings.GetSetting("ptz/local/preset_" + (i + 1) + "/tilt_position", 0);
                    Ptz.LocalPresets[i].ZoomPosition = _xmlSettings.GetSetting("ptz/local/preset_" + (i + 1) + "/zoom_position", 0);

                    Ptz.RemotePresets[i].Name = _xmlSettings.GetSetting("ptz/remote/preset_" + (i + 1) + "/name", "P" + (i + 1));
                }
            }
            #endregion
            #region SipAccount
            // Display name, username and authorization name fall back to literals rather than
            // current values, so a missing key clears whatever the section held. Domain, server
            // and proxy keep their current values when missing.
            SipAccount.DisplayName = _xmlSettings.GetSetting("sip_account/display_name", "");
            SipAccount.Username = _xmlSettings.GetSetting("sip_account/username", "");
            SipAccount.Password = _xmlSettings.GetSetting("sip_account/password", "");
            // Decrypted in place, like the proxy password. Save encrypts it again, so the file
            // never holds the password as typed once a Save has run.
            SipAccount.Password = _crypto.DecryptText(SipAccount.Password, "");
            SipAccount.Domain = _xmlSettings.GetSetting("sip_account/domain", SipAccount.Domain);
            SipAccount.AuthorizationName = _xmlSettings.GetSetting("sip_account/authorization_name", "");
            SipAccount.SipServer = _xmlSettings.GetSetting("sip_account/sip_server", SipAccount.SipServer);
            SipAccount.OutboundProxy = _xmlSettings.GetSetting("sip_account/outbound_proxy", SipAccount.OutboundProxy);
            #endregion
            #region Telemetry
            // Plain mapping of telemetry/ keys, each falling back to its current value.
            Telemetry.DestinationDirectory = _xmlSettings.GetSetting("telemetry/destination_directory", Telemetry.DestinationDirectory);
            Telemetry.MonitorDiscoveryDuration = _xmlSettings.GetSetting("telemetry/monitor_discovery_duration", Telemetry.MonitorDiscoveryDuration);
            Telemetry.MaxLifenetRecordAge = _xmlSettings.GetSetting("telemetry/max_lifenet_record_age", Telemetry.MaxLifenetRecordAge);
            // The unit is stored as the enum's integer value and cast back here. An enum cast does
            // not validate, so any integer in the file produces a value of that type, even one
            // with no named member.
            Telemetry.MaxLifenetRecordAgeUnits = (Utilities.Time.Unit)_xmlSettings.GetSetting("telemetry/max_lifenet_record_age_unit", (int)Telemetry.MaxLifenetRecordAgeUnits);
            Telemetry.MaxLifenetRecordCount = _xmlSettings.GetSetting("telemetry/max_lifenet_record_count", Telemetry.MaxLifenetRecordCount);
            Telemetry.LifenetRecordPollingInterval = _xmlSettings.GetSetting("telemetry/lifenet_record_polling_interval", Telemetry.LifenetRecordPollingInterval);
            Telemetry.MaxLifenetRecordPollingDuration = _xmlSettings.GetSetting("telemetry/max_lifenet_record_polling_duration", Telemetry.MaxLifenetRecordPollingDuration);
            #endregion
            #region Tracking
            // Plain mapping of tracking/ keys. Booleans are parsed from text and other values use
            // the typed overload, with current values as fallbacks.
            Tracking.Enable = bool.Parse(_xmlSettings.GetSetting("tracking/enable", Tracking.Enable.ToString()));
            Tracking.EnableDemoMode = bool.Parse(_xmlSettings.GetSetting("tracking/enable_demo_mode", Tracking.EnableDemoMode.ToString()));
            Tracking.EtaRunningAverageWindowSize = _xmlSettings.GetSetting("tracking/eta_running_average_window_size", Tracking.EtaRunningAverageWindowSize);
            Tracking.ShowInSeparateWindow = bool.Parse(_xmlSettings.GetSetting("tracking/display_in_separate_window", Tracking.ShowInSeparateWindow.ToString()));
            Tracking.ShowMessageSubject = bool.Parse(_xmlSettings.GetSetting("tracking/show_message_subject", Tracking.ShowMessageSubject.ToString()));
            Tracking.ShowArrivedDistanceThresholdOnMap = bool.Parse(_xmlSettings.GetSetting("tracking/show_arrived_distance_threshold_on_map", Tracking.ShowArrivedDistanceThresholdOnMap.ToString()));
            Tracking.TimeToRemoveArrivedTripInSeconds = _xmlSettings.GetSetting("tracking/time_to_remove_arrived_ambulance_in_seconds", Tracking.TimeToRemoveArrivedTripInSeconds);
            Tracking.MapProvider = _xmlSettings.GetSetting("tracking/map_provider", Tracking.MapProvider);
            Tracking.MapServiceUrl = _xmlSettings.GetSetting("tracking/map_service_url", Tracking.MapServiceUrl);
            Tracking.UseMidatraProxySettings = bool.Parse(_xmlSettings.GetSetting("tracking/use_midatra_proxy_settings", Tracking.UseMidatraProxySettings.ToString()));
            Tracking.EnableAutoZoom = bool.Parse(_xmlSettings.GetSetting("tracking/enable_auto_zoom", Tracking.EnableAutoZoom.ToString()));
            Tracking.ManualZoomLatitude = _xmlSettings.GetSetting("tracking/manual_zoom_latitude", Tracking.ManualZoomLatitude);
            Tracking.ManualZoomLongitude = _xmlSettings.GetSetting("tracking/manual_zoom_longitude", Tracking.ManualZoomLongitude);
            Tracking.ManualZoomLevel = _xmlSettings.GetSetting("tracking/manual_zoom_level", Tracking.ManualZoomLevel);
            Tracking.ShowTrackingScreenAfterReceivingTrackingMessage = bool.Parse(_xmlSettings.GetSetting("tracking/show_tracking_after_tracking_message", Tracking.ShowTrackingScreenAfterReceivingTrackingMessage.ToString()));
            Tracking.ShowTrackingScreenAfterTripArrives = bool.Parse(_xmlSettings.GetSetting("tracking/show_tracking_after_ambulance_arrives", Tracking.ShowTrackingScreenAfterTripArrives.ToString()));
            Tracking.TripPositionUpdateIntervalInSeconds = _xmlSettings.GetSetting("tracking/trip_position_update_interval_in_seconds", Tracking.TripPositionUpdateIntervalInSeconds);
            Tracking.TripEtaUpdateIntervalInTripPositionUpdates = _xmlSettings.GetSetting("tracking/trip_eta_update_interval_in_position_updates", Tracking.TripEtaUpdateIntervalInTripPositionUpdates);
            Tracking.TakeTrafficIntoAccountForEta = bool.Parse(_xmlSettings.GetSetting("tracking/take_traffic_into_account_for_eta", Tracking.TakeTrafficIntoAccountForEta.ToString()));
            Tracking.UseSnappedGpsCoordinatesForEta = bool.Parse(_xmlSettings.GetSetting("tracking/use_snapped_gps_coordinates_for_eta", Tracking.UseSnappedGpsCoordinatesForEta.ToString()));
            Tracking.GpsSnapBufferSize = _xmlSettings.GetSetting("tracking/gps_snap_buffer_size", Tracking.GpsSnapBufferSize);
            Tracking.SnapRadiusSizeInMeters = _xmlSettings.GetSetting("tracking/snap_radius_size_in_meters", Tracking.SnapRadiusSizeInMeters);
            Tracking.TidySnapGpsClusters = bool.Parse(_xmlSettings.GetSetting("tracking/tidy_snap_gps_clusters", Tracking.TidySnapGpsClusters.ToString()));
            Tracking.AlwaysShowLocalDevicePositionOnMap = bool.Parse(_xmlSettings.GetSetting("tracking/always_show_local_device_position_on_map", Tracking.AlwaysShowLocalDevicePositionOnMap.ToString()));
            Tracking.OutboundTrackingResumeTimeoutInSeconds = _xmlSettings.GetSetting("tracking/outbound_tracking_resume_timeout_in_seconds", Tracking.OutboundTrackingResumeTimeoutInSeconds);
            #endregion
            #region Video
            // The camera list is rebuilt by GetCameraList from the file, merged with the devices
            // already in memory. The rest are plain mappings.
            Video.UseCustomizedZoom = bool.Parse(_xmlSettings.GetSetting("video/use_customized_zoom", Video.UseCustomizedZoom.ToString()));
            Video.UseLegacyZoomProtocol = bool.Parse(_xmlSettings.GetSetting("video/use_legacy_zoom_protocol", Video.UseLegacyZoomProtocol.ToString()));
            // The current Devices list is passed in so that devices known in memory but absent
            // from the file are kept. The merged result replaces the property with a new list.
            Video.Devices = GetCameraList(Video.Devices);
            Video.MaxVideoGridRowCount = _xmlSettings.GetSetting("video/max_video_grid_row_count", Video.MaxVideoGridRowCount);
            Video.MaxVideoGridColumnCount = _xmlSettings.GetSetting("video/max_video_grid_column_count", Video.MaxVideoGridColumnCount);
            Video.EnableZoomAlwaysShowNameOnVideo = bool.Parse(_xmlSettings.GetSetting("video/enable_zoom_always_show_name_on_video", Video.EnableZoomAlwaysShowNameOnVideo.ToString()));
            Video.EnableZoomFaceBeautyEffect = bool.Parse(_xmlSettings.GetSetting("video/enable_zoom_face_beauty_effect", Video.EnableZoomFaceBeautyEffect.ToString()));
            Video.EnableZoomVideoMirrorEffect = bool.Parse(_xmlSettings.GetSetting("video/enable_zoom_video_mirror_effect", Video.EnableZoomVideoMirrorEffect.ToString()));
            Video.EnableZoomHardwareEncode = bool.Parse(_xmlSettings.GetSetting("video/enable_zoom_hardware_encode", Video.EnableZoomHardwareEncode.ToString()));
            Video.EnableZoomHdVideo = bool.Parse(_xmlSettings.GetSetting("video/enable_zoom_HD_video", Video.EnableZoomHdVideo.ToString()));
            Video.RecordLocal = bool.Parse(_xmlSettings.GetSetting("video/record_local", Video.RecordLocal.ToString()));
            Video.RecordRemote = bool.Parse(_xmlSettings.GetSetting("video/record_remote", Video.RecordRemote.ToString()));
            Video.RecordCombined = bool.Parse(_xmlSettings.GetSetting("video/record_combined", Video.RecordCombined.ToString()));
            Video.RecordFolderLocation = _xmlSettings.GetSetting("video/record_location", Video.RecordFolderLocation);
            #endregion
            #region Workflow
            Workflow.Enable = bool.Parse(_xmlSettings.GetSetting("workflow/enable", Workflow.Enable.ToString()));
            Workflow.EnableSettingTemplates = bool.Parse(_xmlSettings.GetSetting("workflow/enable_setting_templates", Workflow.EnableSettingTemplates.ToString()));
            // Lists are stored as one comma-joined string. The fallback is the current list joined
            // the same way, so a missing key gives back an equivalent of the current list. Load
            // and Save must use the same separator.
            Workflow.TemplateGuids = Conversion.StringToList(_xmlSettings.GetSetting("workflow/template_guids", Conversion.ListToString<string>(Workflow.TemplateGuids, ",")), ",");
            Workflow.CaseDeleteThreshold = _xmlSettings.GetSetting("workflow/case_delete_threshold", Workflow.CaseDeleteThreshold);
            // Cast from an integer like the telemetry unit, with the same lack of range checking.
            Workflow.CaseDeleteThresholdUnit = (Utilities.Time.Unit)_xmlSettings.GetSetting("workflow/case_delete_threshold_unit", (int)Workflow.CaseDeleteThresholdUnit);
            Workflow.DisplayDebugInfoInWindowTitleBar = bool.Parse(_xmlSettings.GetSetting("workflow/display_debug_info_in_window_title_bar", Workflow.DisplayDebugInfoInWindowTitleBar.ToString()));
            Workflow.MakeAllCaseControlsVisible = bool.Parse(_xmlSettings.GetSetting("workflow/make_all_case_controls_visible", Workflow.MakeAllCaseControlsVisible.ToString()));
            Workflow.EnablePreviewTemplate = bool.Parse(_xmlSettings.GetSetting("workflow/enable_preview_template", Workflow.EnablePreviewTemplate.ToString()));
            Workflow.PreviewTemplateRoles = Conversion.StringToList(_xmlSettings.GetSetting("workflow/preview_template_roles", Conversion.ListToString<string>(Workflow.PreviewTemplateRoles, ",")), ",");
            Workflow.SuppressNotificationsToLinkedAlarmDevices = bool.Parse(_xmlSettings.GetSetting("workflow/suppress_notifications_to_linked_alarm_devices", Workflow.SuppressNotificationsToLinkedAlarmDevices.ToString()));
            Workflow.UseMidatraProxySettings = bool.Parse(_xmlSettings.GetSetting("workflow/use_midatra_proxy_settings", Workflow.UseMidatraProxySettings.ToString()));
            #endregion
            #region Dashboard

            // Plain mapping of dashboard/ keys. Content font keys have no content_ prefix in the
            // file, for example dashboard/font_name. Save uses the same names.
            Dashboard.Enable = bool.Parse(_xmlSettings.GetSetting("dashboard/enable", Dashboard.Enable.ToString()));
            Dashboard.RunInDashboardMode = bool.Parse(_xmlSettings.GetSetting("dashboard/run_in_dashboard_mode", Dashboard.RunInDashboardMode.ToString()));
            Dashboard.MakeDashboardWindowTopmost = bool.Parse(_xmlSettings.GetSetting("dashboard/make_dashboard_window_topmost", Dashboard.MakeDashboardWindowTopmost.ToString()));
            Dashboard.ShowInSeparateWindow = bool.Parse(_xmlSettings.GetSetting("dashboard/show_in_separate_window", Dashboard.ShowInSeparateWindow.ToString()));
            Dashboard.EnableExport = bool.Parse(_xmlSettings.GetSetting("dashboard/enable_export", Dashboard.EnableExport.ToString()));
            Dashboard.ExportPath = _xmlSettings.GetSetting("dashboard/export_path", Dashboard.ExportPath);
            Dashboard.EnableImport = bool.Parse(_xmlSettings.GetSetting("dashboard/enable_import", Dashboard.EnableImport.ToString()));
            Dashboard.ImportPath = _xmlSettings.GetSetting("dashboard/import_path", Dashboard.ImportPath);
            Dashboard.UseLocalSortOrder = bool.Parse(_xmlSettings.GetSetting("dashboard/use_local_sort_order", Dashboard.UseLocalSortOrder.ToString()));
            Dashboard.AddCaseCardAgeThresholdInSeconds = _xmlSettings.GetSetting("dashboard/add_case_card_age_threshold_in_seconds", Dashboard.AddCaseCardAgeThresholdInSeconds);
            Dashboard.RemoveCaseCardAfterTripArrivalDelayInSeconds = _xmlSettings.GetSetting("dashboard/remove_case_card_after_ambulance_arrival_delay_in_seconds", Dashboard.RemoveCaseCardAfterTripArrivalDelayInSeconds);
            // Stored as the enum's integer value, so reordering or renumbering CardSortOrder
            // members changes what existing files mean.
            Dashboard.CardSortOrder = (CardSortOrder)_xmlSettings.GetSetting("dashboard/card_sort_order", (int)Dashboard.CardSortOrder);
            Dashboard.HeaderFontName = _xmlSettings.GetSetting("dashboard/header_font_name", Dashboard.HeaderFontName);
            Dashboard.HeaderFontSize = _xmlSettings.GetSetting("dashboard/header_font_size", Dashboard.HeaderFontSize);
            Dashboard.IsHeaderFontBold = bool.Parse(_xmlSettings.GetSetting("dashboard/is_header_font_bold", Dashboard.IsHeaderFontBold.ToString()));
            Dashboard.HeaderFontColor = _xmlSettings.GetSetting("dashboard/header_font_color", Dashboard.HeaderFontColor);
            Dashboard.ContentFontName = _xmlSettings.GetSetting("dashboard/font_name", Dashboard.ContentFontName);
            Dashboard.ContentFontSize = _xmlSettings.GetSetting("dashboard/font_size", Dashboard.ContentFontSize);
            Dashboard.IsContentFontBold = bool.Parse(_xmlSettings.GetSetting("dashboard/is_font_bold", Dashboard.IsContentFontBold.ToString()));
            Dashboard.ContentFontColor = _xmlSettings.GetSetting("dashboard/font_color", Dashboard.ContentFontColor);
            Dashboard.IsContentFontColorDeterminedByPriority = bool.Parse(_xmlSettings.GetSetting("dashboard/is_content_font_color_determined_by_priority", Dashboard.IsContentFontColorDeterminedByPriority.ToString()));
            Dashboard.ContentBackgroundColor = _xmlSettings.GetSetting("dashboard/content_background_color", Dashboard.ContentBackgroundColor);
            Dashboard.HighlightColor = _xmlSettings.GetSetting("dashboard/highlight_color", Dashboard.HighlightColor);
            Dashboard.HighlightOpacityPercentage = _xmlSettings.GetSetting("dashboard/highlight_opacity_percentage", Dashboard.HighlightOpacityPercentage);
            Dashboard.UseCaseEtaValues = bool.Parse(_xmlSettings.GetSetting("dashboard/use_case_eta_values", Dashboard.UseCaseEtaValues.ToString()));
            Dashboard.ShowLocalCasesOnly = bool.Parse(_xmlSettings.GetSetting("dashboard/show_local_cases_only", Dashboard.ShowLocalCasesOnly.ToString()));
            Dashboard.AppendSubjectToAmbulance = bool.Parse(_xmlSettings.GetSetting("dashboard/append_subject_to_ambulance", Dashboard.AppendSubjectToAmbulance.ToString()));
            Dashboard.LocalDeviceId= _xmlSettings.GetSetting("dashboard/local_device_id", Dashboard.LocalDeviceId);
            // Joined and split with a comma, like the workflow lists.
            Dashboard.RemoteDeviceIds = Conversion.StringToList(_xmlSettings.GetSetting("dashboard/remote_device_ids", Conversion.ListToString<string>(Dashboard.RemoteDeviceIds, ",")), ",");
            #endregion
            // Runs only when every read above succeeded. An exception earlier in Load leaves
            // Version at whatever the file held.
            Version = SETTINGS_VERSION;
        }
        /// <summary>
        /// Returns the text with its first character upper-cased by char.ToUpper in the current
        /// culture, leaving the rest as it was. For example, "camera" becomes "Camera". Null or
        /// empty input returns string.Empty.
        /// </summary>
        string UppercaseFirst(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return string.Empty;
            }
            else
            {
                return char.ToUpper(text[0]) + text.Substring(1);
            }
        }

        /// <summary>
        /// Writes every property back to the file. The store is cleared first, then every key is
        /// set from the current properties, and only then is it written to disk. Values that Load
        /// decrypted are encrypted again on the way out. Calling Save before Load writes the
        /// constructor defaults, and Version 0, over whatever the file held.
        /// </summary>
        public void Save()
        {
            // Clearing first means a key only survives in the file if it is set again below. A
            // setting that Load reads but Save does not write is lost after the next Save.
            _xmlSettings.Clear();
            _xmlSettings.SetSetting("version", this.Version);

            #region Alarm
            _xmlSettings.SetSetting("alarm/initial_alarm_duration", Alarm.InitialAlarmDuration);
            _xmlSettings.SetSetting("alarm/repeat_alarm_duration", Alarm.RepeatAlarmDuration);
            _xmlSettings.SetSetting("alarm/repeat_alarm_interval", Alarm.RepeatAlarmInterval);
            _xmlSettings.SetSetting("alarm/initial_ambulance_alarm_duration", Alarm.InitialAmbulanceAlarmDuration);
            _xmlSettings.SetSetting("alarm/initial_incoming_case_alarm_duration", Alarm.InitialIncomingCaseAlarmDuration);
            _xmlSettings.SetSetting("alarm/repeat_incoming_case_alarm_duration", Alarm.RepeatIncomingCaseAlarmDuration);
            _xmlSettings.SetSetting("alarm/repeat_incoming_case_alarm_interval", Alarm.RepeatIncomingCaseAlarmInterval);

            _xmlSettings.SetSetting("alarm/initial_case_notification_alarm_duration", Alarm.InitialCaseNotificationAlarmDuration);
            _xmlSettings.SetSetting("alarm/repeat_case_notification_alarm_duration", Alarm.RepeatCaseNotificationAlarmDuration);
            _xmlSettings.SetSetting("alarm/repeat_case_notification_alarm_interval", Alarm.RepeatCaseNotificationAlarmInterval);

            _xmlSettings.SetSetting("alarm/auto_dismiss_ambulance_alarm_delay", Alarm.AutoDismissAmbulanceAlarmDelay);

            _xmlSettings.SetSetting("alarm/unacknowledged_alarm_duration", Alarm.UnacknowledgedAlarmDuration);
            _xmlSettings.SetSetting("alarm/unacknowledged_alarm_interval", Alarm.UnacknowledgedAlarmInterval);
            _xmlSettings.SetSetting("alarm/unacknowledged_alarm_offset", Alarm.UnacknowledgedAlarmOffset);

            _xmlSettings.SetSetting("alarm/snooze_duration", Alarm.SnoozeDuration);

            // Each type is written as the name from AlarmTypeToName, which Load turns back with
            // NameToAlarmType.
            _xmlSettings.SetSetting("alarm/low_priority_alarm_audio_type", Alarm.AlarmTypeToName(Alarm.LowPriorityAlarmType));
            _xmlSettings.SetSetting("alarm/medium_priority_alarm_audio_type", Alarm.AlarmTypeToName(Alarm.MediumPriorityAlarmType));
            _xmlSettings.SetSetting("alarm/high_priority_alarm_audio_type", Alarm.AlarmTypeToName(Alarm.HighPriorityAlarmType));
            _xmlSettings.SetSetting("alarm/ambulance_arrived_alarm_audio_type", Alarm.AlarmTypeToName(Alarm.AmbulanceArrivedAlarmType));
            _xmlSettings.SetSetting("alarm/incoming_case_alarm_audio_type", Alarm.AlarmTypeToName(Alarm.IncomingCaseAlarmType));
            _xmlSettings.SetSetting("alarm/case_notification_alarm_audio_type", Alarm.AlarmTypeToName(Alarm.CaseNotificationAlarmType));

            _xmlSettings.SetSetting("alarm/low_priority_alarm_audio_path", Alarm.LowPriorityAlarmAudioPath);
            _xmlSettings.SetSetting("alarm/medium_priority_alarm_audio_path", Alarm.MediumPriorityAlarmAudioPath);
            _xmlSettings.SetSetting("alarm/high_priority_alarm_audio_path", Alarm.HighPriorityAlarmAudioPath);

            _xmlSettings.SetSetting("alarm/ambulance_arrived_alarm_audio_path", Alarm.AmbulanceArrivedAlarmAudioPath);
            _xmlSettings.SetSetting("alarm/incoming_case_alarm_audio_path", Alarm.IncomingCaseAlarmAudioPath);
            _xmlSettings.SetSetting("alarm/case_notification_alarm_audio_path", Alarm.CaseNotificationAlarmAudioPath);

            _xmlSettings.SetSetting("alarm/unacknowledged_alarm_audio_path", Alarm.UnacknowledgedAlarmAudioPath);
            #endregion
            #region Audio
            _xmlSettings.SetSetting("audio/ring_tone_path", Audio.RingToneWavPath);
            // Written with ToString, giving True or False, which is what bool.Parse expects in
            // Load.
            _xmlSettings.SetSetting("audio/enable_xp_compatibility_audio_mode", Audio.EnableXpCompatibilityAudioMode.ToString());
            // Written as a name through ModeToString, mirrored by StringToMode in Load.
            _xmlSettings.SetSetting("audio/default_mode", Audio.ModeToString(Audio.DefaultAudioMode));
            _xmlSettings.SetSetting("audio/headset_mic_name", Audio.HeadsetMicName);
            _xmlSettings.SetSetting("audio/headset_speaker_name", Audio.HeadsetSpeakerName);
            _xmlSettings.SetSetting("audio/speakerphone_mic_name", Audio.SpeakerPhoneMicName);
            _xmlSettings.SetSetting("audio/speakerphone_speaker_name", Audio.SpeakerphoneSpeakerName);
            _xmlSettings.SetSetting("audio/mic_level", Audio.MicLevel);
            _xmlSettings.SetSetting("audio/enable_zoom_always_mute_mic_when_join_voip", Audio.EnableZoomAlwaysMuteMicWhenJoinVoip.ToString());
            _xmlSettings.SetSetting("audio/enable_zoom_auto_adjust_mic", Audio.EnableZoomAutoAdjustMic.ToString());
            _xmlSettings.SetSetting("audio/enable_zoom_auto_join_audio", Audio.EnableZoomAutoJoinAudio.ToString());
            _xmlSettings.SetSetting("audio/enable_zoom_hold_space_key_to_speak", Audio.EnableZoomHoldSpaceKeyToSpeak.ToString());
            _xmlSettings.SetSetting("audio/enable_zoom_mic_original_input", Audio.EnableZoomMicOriginalInput.ToString());
            _xmlSettings.SetSetting("audio/enable_zoom_stereo_audio", Audio.EnableZoomStereoAudio.ToString());
            #endregion Audio
            #region Misc
            // These three Misc values go under call/. The gui/ values are written in the General
            // region below, and the settings-password flag is written in its own Misc region.
            _xmlSettings.SetSetting("call/enable_auto_answer", Misc.EnableAutoAnswer.ToString());
            _xmlSettings.SetSetting("call/session_timer_duration", Misc.SessionTimerDuration);
            _xmlSettings.SetSetting("call/enable_custom_session_timer", Misc.EnableCustomSessionTimer.ToString());
            #endregion Misc
            #region Midatra
            _xmlSettings.SetSetting("midatra/enable", Midatra.IsEnabled.ToString());
            _xmlSettings.SetSetting("midatra/enable_call_history", Midatra.IsCallHistoryEnabled.ToString());
            _xmlSettings.SetSetting("midatra/enable_mrx_demo_mode", Midatra.EnableMrxDemoMode.ToString());
            _xmlSettings.SetSetting("midatra/last_logged_in_standard_or_parent_account_username", Midatra.LastLoggedInStandardOrParentAccountUsername);
            _xmlSettings.SetSetting("midatra/automatically_log_in_last_standard_or_parent_user", Midatra.AutomaticallyLogInLastStandardOrParentUser.ToString());
            #endregion Midatra
            #region General
            // Top-level key with no section prefix, matching the read in Load.
            _xmlSettings.SetSetting("launch_on_startup", General.LaunchOnStartup.ToString());
            _xmlSettings.SetSetting("general/startup_position", General.StartupPositionToString(General.StartupPosition));
            _xmlSettings.SetSetting("general/startup_tab_page", General.TabPageNames.EnumToName(General.StartupTabPage, TabPages.Home));
            _xmlSettings.SetSetting("general/enable_win_classic_compatibility", General.EnableWinClassicCompatibility.ToString());
            _xmlSettings.SetSetting("general/scroll_bar_width", General.ScrollBarWidth);
            _xmlSettings.SetSetting("general/home_screen_button_height", General.HomeScreenButtonHeight);
            _xmlSettings.SetSetting("general/home_screen_font_size", General.HomeScreenFontSize);
            _xmlSettings.SetSetting("general/tab_button_size", General.TabButtonSize);
            _xmlSettings.SetSetting("general/tab_button_font_size", General.TabButtonFontSize);
            _xmlSettings.SetSetting("general/tab_button_image_size", General.TabButtonImageSize);
            _xmlSettings.SetSetting("general/log_out_when_switching_windows_users", General.LogOutWhenSwitchingWindowsUsers.ToString());
            _xmlSettings.SetSetting("general/switch_screen_on_new_case", General.SwitchScreenOnNewCase.ToString());
            _xmlSettings.SetSetting("general/upload_zipped_log_files_as_txt", General.UploadZippedLogFilesAsTxt.ToString());
            _xmlSettings.SetSetting("general/upload_url", General.UploadUrl);
            _xmlSettings.SetSetting("general/remote_alarm_speaker_enabled", General.IsRemoteAlarmSpeakerEnabled.ToString());
            _xmlSettings.SetSetting("general/remote_alarm_relay_enabled", General.IsRemoteAlarmRelayEnabled.ToString());
            _xmlSettings.SetSetting("general/alert_audio_batching_enabled", General.IsAlertAudioBatchingEnabled.ToString());
            _xmlSettings.SetSetting("general/pubnub_presence_timeout_in_seconds", General.PubNubPresenceTimeoutInSeconds);
            _xmlSettings.SetSetting("general/pubnub_use_midatra_proxy_settings", General.PubNubUseMidatraProxySettings.ToString());
            _xmlSettings.SetSetting("general/download_home_screen_config_on_startup", General.DownloadHomeScreenConfigOnStartup.ToString());
            _xmlSettings.SetSetting("general/enable_ai_demo_mode", General.EnableAiDemoMode.ToString());
            // Written after any migration Load performed, so a file holding the old model
            // identifier is rewritten with the new one on the first Save.
            _xmlSettings.SetSetting("general/ai_model", General.AiModel);
            _xmlSettings.SetSetting("general/ai_max_response_token_count", General.AiMaxResponseTokenCount);
            _xmlSettings.SetSetting("general/ai_temperature", General.AiTemperature.ToString());
            _xmlSettings.SetSetting("general/ai_topp", General.AiTopp);
            _xmlSettings.SetSetting("general/ai_field_mapping_prompt", General.AiFieldMappingPrompt);
            _xmlSettings.SetSetting("general/ai_narrative_prompt", General.AiNarrativePrompt);
            // Encrypted before writing. Load decrypts with DecryptText, so this pair must change
            // together.
            _xmlSettings.SetSetting("general/aws_access_key", _crypto.EncryptText(General.AwsAccessKey));
            _xmlSettings.SetSetting("general/aws_secret_key", _crypto.EncryptText(General.AwsSecretKey));
            _xmlSettings.SetSetting("general/zoom_use_midatra_proxy_settings", General.ZoomUseMidatraProxySettings.ToString());
            // General's proxy values go under messenger/ keys, matching the keys Load reads.
            _xmlSettings.SetSetting("messenger/enable_proxy", General.EnableProxy.ToString());
            _xmlSettings.SetSetting("messenger/proxy_address", General.ProxyAddress);
            _xmlSettings.SetSetting("messenger/proxy_port", General.ProxyPort);
            _xmlSettings.SetSetting("messenger/enable_proxy_authentication", General.EnableProxyAuthentication.ToString());
            _xmlSettings.SetSetting("messenger/proxy_username", General.ProxyUserName);
            // The in-memory password is decrypted text; only the encrypted form reaches the file.
            _xmlSettings.SetSetting("messenger/proxy_password", _crypto.EncryptText(General.ProxyPassword));
            _xmlSettings.SetSetting("general/log_service_requests", General.LogServiceRequests.ToString());

            // GUI
            _xmlSettings.SetSetting("gui/disable_close_button", Misc.DisableCloseButton.ToString());
            _xmlSettings.SetSetting("gui/enable_new_message_button", Misc.EnableNewMessageButton.ToString());
            _xmlSettings.SetSetting("gui/enable_reply_to_message_button", Misc.EnableReplyToMessageButton.ToString());
            _xmlSettings.SetSetting("gui/enable_forward_message_button", Misc.EnableForwardMessageButton.ToString());
            _xmlSettings.SetSetting("gui/enable_delete_message_button", Misc.EnableDeleteMessageButton.ToString());
            _xmlSettings.SetSetting("gui/enable_quick_message_button", Misc.EnableQuickMessageButton.ToString());

            #endregion General
            #region Messenger
            // Plain write-back of messenger/ keys.
            _xmlSettings.SetSetting("messenger/enable", Messenger.Enable.ToString());
            _xmlSettings.SetSetting("messenger/server_address", Messenger.ServerAddress);
            _xmlSettings.SetSetting("messenger/download_settings_from_server", Messenger.DownloadSettingsFromServer.ToString());
            _xmlSettings.SetSetting("messenger/enable_login_username_filter", Messenger.EnableLoginUsernameFilter.ToString());
            _xmlSettings.SetSetting("messenger/check_for_new_messages_interval", Messenger.CheckForNewMessagesInterval);
            _xmlSettings.SetSetting("messenger/get_message_status_interval", Messenger.GetMessageStatusInterval);
            _xmlSettings.SetSetting("messenger/maximize_when_auto_sending", Messenger.MaximizeWhenAutoSending.ToString());
            _xmlSettings.SetSetting("messenger/video_device", Messenger.VideoDeviceName);
            _xmlSettings.SetSetting("messenger/audio_device", Messenger.AudioDeviceName);
            _xmlSettings.SetSetting("messenger/max_video_duration", Messenger.MaxVideoDuration);
            _xmlSettings.SetSetting("messenger/frame_width", Messenger.FrameWidth);
            _xmlSettings.SetSetting("messenger/frame_height", Messenger.FrameHeight);
            _xmlSettings.SetSetting("messenger/bit_count", Messenger.BitCount);
            _xmlSettings.SetSetting("messenger/framerate", Messenger.Framerate);
            _xmlSettings.SetSetting("messenger/video_bitrate", Messenger.VideoBitrate);
            _xmlSettings.SetSetting("messenger/use_midatra_proxy_settings", Messenger.UseMidatraProxySettings.ToString());
            _xmlSettings.SetSetting("messenger/mfa_do_not_ask_duration_in_seconds", Messenger.MfaDontAskDurationInSeconds.ToString());
            #endregion Messenger
            #region Misc
            // The only misc/ key. The other Misc values were written above under call/ and gui/.
            _xmlSettings.SetSetting("misc/enable_settings_password", Misc.EnableSettingsPassword.ToString());

            #endregion
            #region PTZ
            // Fixed-name fields are written through their converters and the rest as they are.
            _xmlSettings.SetSetting("ptz/enable_ptz", Ptz.EnablePtz.ToString());
            _xmlSettings.SetSetting("ptz/comm_port", Ptz.CommPort);
            _xmlSettings.SetSetting("ptz/camera_id", Ptz.CameraId);
            _xmlSettings.SetSetting("ptz/camera_ip", Ptz.CameraIp);
            _xmlSettings.SetSetting("ptz/camera_username", Ptz.CameraUsername);
            // Always written encrypted. Load also accepts a plain value, so after one Save an
            // older plain-text password is stored encrypted.
            _xmlSettings.SetSetting("ptz/camera_password", _crypto.EncryptText(Ptz.CameraPassword));
            _xmlSettings.SetSetting("ptz/camera_model", Ptz.CameraModelToString(Ptz.CameraModel));
            _xmlSettings.SetSetting("ptz/min_pan_speed", Ptz.MinPanSpeed);
            _xmlSettings.SetSetting("ptz/max_pan_speed", Ptz.MaxPanSpeed);
            _xmlSettings.SetSetting("ptz/min_tilt_speed", Ptz.MinTiltSpeed);
            _xmlSettings.SetSetting("ptz/max_tilt_speed", Ptz.MaxTiltSpeed);
            _xmlSettings.SetSetting("ptz/min_zoom_speed", Ptz.MinZoomSpeed);
            _xmlSettings.SetSetting("ptz/max_zoom_speed", Ptz.MaxZoomSpeed);
            _xmlSettings.SetSetting("ptz/flip_local_ptz_x_axis", Ptz.FlipLocalPtzXaxis.ToString());
            // All three presets are written whether or not they changed. The same one-based key
            // names are used as in Load.
            for (int i = 0; i < 3; i++)  // Save preset values to the settings file
            {
                _xmlSettings.SetSetting("ptz/local/preset_" + (i + 1) + "/name", Ptz.LocalPresets[i].Name);
                _xmlSettings.SetSetting("ptz/local/preset_" + (i + 1) + "/pan_position", Ptz.LocalPresets[i].PanPosition);
                _xmlSettings.SetSetting("ptz/local/preset_" + (i + 1) + "/tilt_position", Ptz.LocalPresets[i].TiltPosition);
                _xmlSettings.SetSetting("ptz/local/preset_" + (i + 1) + "/zoom_position", Ptz.LocalPresets[i].ZoomPosition);


                _xmlSettings.SetSetting("ptz/remote/preset_" + (i + 1) + "/name", Ptz.RemotePresets[i].Name);
                // Clearing the flag after writing lets the next Load refresh this preset from the
                // file again. Only the local presets carry a flag reset here.
                Ptz.LocalPresets[i].HasChanged = false;

            }
            #endregion PTZ
            #region SipAccount
            _xmlSettings.SetSetting("sip_account/display_name", SipAccount.DisplayName);
            _xmlSettings.SetSetting("sip_account/username", SipAccount.Username);

            // Encrypted to match the decryption in Load.
            _xmlSettings.SetSetting("sip_account/password", _crypto.EncryptText(SipAccount.Password));
            _xmlSettings.SetSetting("sip_account/domain", SipAccount.Domain);
            _xmlSettings.SetSetting("sip_account/authorization_name", SipAccount.AuthorizationName);
            _xmlSettings.SetSetting("sip_account/sip_server", SipAccount.SipServer);
            _xmlSettings.SetSetting("sip_account/outbound_proxy", SipAccount.OutboundProxy);
            #endregion SipAccount
            #region Telemetry
            _xmlSettings.SetSetting("telemetry/destination_directory", Telemetry.DestinationDirectory);
            _xmlSettings.SetSetting("telemetry/monitor_discovery_duration", Telemetry.MonitorDiscoveryDuration);
            _xmlSettings.SetSetting("telemetry/max_lifenet_record_age", Telemetry.MaxLifenetRecordAge);
            // Written as the enum's integer value, which Load casts back.
            _xmlSettings.SetSetting("telemetry/max_lifenet_record_age_unit", (int)Telemetry.MaxLifenetRecordAgeUnits);
            _xmlSettings.SetSetting("telemetry/max_lifenet_record_count", Telemetry.MaxLifenetRecordCount);
            _xmlSettings.SetSetting("telemetry/lifenet_record_polling_interval", Telemetry.LifenetRecordPollingInterval);
            _xmlSettings.SetSetting("telemetry/max_lifenet_record_polling_duration", Telemetry.MaxLifenetRecordPollingDuration);
            #endregion Telemetry
            #region Tracking
            // Plain write-back of tracking/ keys.
            _xmlSettings.SetSetting("tracking/enable", Tracking.Enable.ToString());
            _xmlSettings.SetSetting("tracking/enable_demo_mode", Tracking.EnableDemoMode.ToString());
            _xmlSettings.SetSetting("tracking/eta_running_average_window_size", Tracking.EtaRunningAverageWindowSize);
            _xmlSettings.SetSetting("tracking/display_in_separate_window", Tracking.ShowInSeparateWindow.ToString());
            _xmlSettings.SetSetting("tracking/show_message_subject", Tracking.ShowMessageSubject.ToString());
            _xmlSettings.SetSetting("tracking/show_arrived_distance_threshold_on_map", Tracking.ShowArrivedDistanceThresholdOnMap.ToString());
            _xmlSettings.SetSetting("tracking/time_to_remove_arrived_ambulance_in_seconds", Tracking.TimeToRemoveArrivedTripInSeconds);
            _xmlSettings.SetSetting("tracking/map_provider", Tracking.MapProvider);
            _xmlSettings.SetSetting("tracking/map_service_url", Tracking.MapServiceUrl);
            _xmlSettings.SetSetting("tracking/use_midatra_proxy_settings", Tracking.UseMidatraProxySettings.ToString());

            _xmlSettings.SetSetting("tracking/enable_auto_zoom", Tracking.EnableAutoZoom.ToString());
            _xmlSettings.SetSetting("tracking/manual_zoom_latitude", Tracking.ManualZoomLatitude);
            _xmlSettings.SetSetting("tracking/manual_zoom_longitude", Tracking.ManualZoomLongitude);
            _xmlSettings.SetSetting("tracking/manual_zoom_level", Tracking.ManualZoomLevel);
            _xmlSettings.SetSetting("tracking/show_tracking_after_tracking_message", Tracking.ShowTrackingScreenAfterReceivingTrackingMessage.ToString());
            _xmlSettings.SetSetting("tracking/show_tracking_after_ambulance_arrives", Tracking.ShowTrackingScreenAfterTripArrives.ToString());

            _xmlSettings.SetSetting("tracking/trip_position_update_interval_in_seconds", Tracking.TripPositionUpdateIntervalInSeconds);
            _xmlSettings.SetSetting("tracking/trip_eta_update_interval_in_position_updates", Tracking.TripEtaUpdateIntervalInTripPositionUpdates);
            _xmlSettings.SetSetting("tracking/take_traffic_into_account_for_eta", Tracking.TakeTrafficIntoAccountForEta.ToString());

            _xmlSettings.SetSetting("tracking/use_snapped_gps_coordinates_for_eta", Tracking.UseSnappedGpsCoordinatesForEta.ToString());
            _xmlSettings.SetSetting("tracking/gps_snap_buffer_size", Tracking.GpsSnapBufferSize);
            _xmlSettings.SetSetting("tracking/snap_radius_size_in_meters", Tracking.SnapRadiusSizeInMeters);
            _xmlSettings.SetSetting("tracking/tidy_snap_gps_clusters", Tracking.TidySnapGpsClusters.ToString());

            _xmlSettings.SetSetting("tracking/always_show_local_device_position_on_map", Tracking.AlwaysShowLocalDevicePositionOnMap.ToString());
            _xmlSettings.SetSetting("tracking/outbound_tracking_resume_timeout_in_seconds", Tracking.OutboundTrackingResumeTimeoutInSeconds);
            #endregion Tracking
            #region Video
            _xmlSettings.SetSetting("video/use_customized_zoom", Video.UseCustomizedZoom.ToString());
            _xmlSettings.SetSetting("video/use_legacy_zoom_protocol", Video.UseLegacyZoomProtocol.ToString());
            // Writes the per-camera keys and the camera count into the freshly cleared store.
            SetCameraList(Video.Devices);
            _xmlSettings.SetSetting("video/max_video_grid_row_count", Video.MaxVideoGridRowCount.ToString());
            _xmlSettings.SetSetting("video/max_video_grid_column_count", Video.MaxVideoGridColumnCount.ToString());
            _xmlSettings.SetSetting("video/enable_zoom_always_show_name_on_video", Video.EnableZoomAlwaysShowNameOnVideo.ToString());
            _xmlSettings.SetSetting("video/enable_zoom_face_beauty_effect", Video.EnableZoomFaceBeautyEffect.ToString());
            _xmlSettings.SetSetting("video/enable_zoom_video_mirror_effect", Video.EnableZoomVideoMirrorEffect.ToString());
            _xmlSettings.SetSetting("video/enable_zoom_hardware_encode", Video.EnableZoomHardwareEncode.ToString());
            _xmlSettings.SetSetting("video/enable_zoom_HD_video", Video.EnableZoomHdVideo.ToString());
            _xmlSettings.SetSetting("video/record_local", Video.RecordLocal.ToString());
            _xmlSettings.SetSetting("video/record_remote", Video.RecordRemote.ToString());
            _xmlSettings.SetSetting("video/record_combined", Video.RecordCombined.ToString());
            _xmlSettings.SetSetting("video/record_location", Video.RecordFolderLocation);
            #endregion Video
            #region Workflow
            // Lists are joined with a comma, matching the split in Load.
            _xmlSettings.SetSetting("workflow/enable", Workflow.Enable.ToString());
            _xmlSettings.SetSetting("workflow/enable_setting_templates", Workflow.EnableSettingTemplates.ToString());
            _xmlSettings.SetSetting("workflow/template_guids", Conversion.ListToString<string>(Workflow.TemplateGuids, ","));
            _xmlSettings.SetSetting("workflow/case_delete_threshold", Workflow.CaseDeleteThreshold);
            _xmlSettings.SetSetting("workflow/case_delete_threshold_unit", (int)Workflow.CaseDeleteThresholdUnit);
            _xmlSettings.SetSetting("workflow/make_all_case_controls_visible", Workflow.MakeAllCaseControlsVisible.ToString());
            _xmlSettings.SetSetting("workflow/enable_preview_template", Workflow.EnablePreviewTemplate.ToString());
            _xmlSettings.SetSetting("workflow/preview_template_roles", Conversion.ListToString<string>(Workflow.PreviewTemplateRoles, ","));
            _xmlSettings.SetSetting("workflow/suppress_notifications_to_linked_alarm_devices", Workflow.SuppressNotificationsToLinkedAlarmDevices.ToString());

            _xmlSettings.SetSetting("workflow/display_debug_info_in_window_title_bar", Workflow.DisplayDebugInfoInWindowTitleBar.ToString());
            _xmlSettings.SetSetting("workflow/use_midatra_proxy_settings", Workflow.UseMidatraProxySettings.ToString());
            #endregion
            #region Dashboard

            _xmlSettings.SetSetting("dashboard/enable", Dashboard.Enable.ToString());
            _xmlSettings.SetSetting("dashboard/run_in_dashboard_mode", Dashboard.RunInDashboardMode.ToString());
            _xmlSettings.SetSetting("dashboard/make_dashboard_window_topmost", Dashboard.MakeDashboardWindowTopmost.ToString());
            _xmlSettings.SetSetting("dashboard/show_in_separate_window", Dashboard.ShowInSeparateWindow.ToString());
            _xmlSettings.SetSetting("dashboard/enable_export", Dashboard.EnableExport.ToString());
            _xmlSettings.SetSetting("dashboard/export_path", Dashboard.ExportPath);
            _xmlSettings.SetSetting("dashboard/enable_import", Dashboard.EnableImport.ToString());
            _xmlSettings.SetSetting("dashboard/import_path", Dashboard.ImportPath);
            _xmlSettings.SetSetting("dashboard/use_local_sort_order", Dashboard.UseLocalSortOrder.ToString());
            _xmlSettings.SetSetting("dashboard/add_case_card_age_threshold_in_seconds", Dashboard.AddCaseCardAgeThresholdInSeconds);
            _xmlSettings.SetSetting("dashboard/remove_case_card_after_ambulance_arrival_delay_in_seconds", Dashboard.RemoveCaseCardAfterTripArrivalDelayInSeconds);
            // Written as an integer, which Load casts back to CardSortOrder.
            _xmlSettings.SetSetting("dashboard/card_sort_order", (int)Dashboard.CardSortOrder);
            _xmlSettings.SetSetting("dashboard/header_font_name", Dashboard.HeaderFontName);
            _xmlSettings.SetSetting("dashboard/header_font_size", Dashboard.HeaderFontSize);
            _xmlSettings.SetSetting("dashboard/is_header_font_bold", Dashboard.IsHeaderFontBold.ToString());
            _xmlSettings.SetSetting("dashboard/header_font_color", Dashboard.HeaderFontColor);
            _xmlSettings.SetSetting("dashboard/font_name", Dashboard.ContentFontName);
            _xmlSettings.SetSetting("dashboard/font_size", Dashboard.ContentFontSize);
            _xmlSettings.SetSetting("dashboard/is_font_bold", Dashboard.IsContentFontBold.ToString());
            _xmlSettings.SetSetting("dashboard/font_color", Dashboard.ContentFontColor);
            _xmlSettings.SetSetting("dashboard/is_content_font_color_determined_by_priority", Dashboard.IsContentFontColorDeterminedByPriority.ToString());
            _xmlSettings.SetSetting("dashboard/content_background_color", Dashboard.ContentBackgroundColor);
            _xmlSettings.SetSetting("dashboard/highlight_color", Dashboard.HighlightColor);
            _xmlSettings.SetSetting("dashboard/highlight_opacity_percentage", Dashboard.HighlightOpacityPercentage);
            _xmlSettings.SetSetting("dashboard/use_case_eta_values", Dashboard.UseCaseEtaValues.ToString());
            _xmlSettings.SetSetting("dashboard/show_local_cases_only", Dashboard.ShowLocalCasesOnly.ToString());
            _xmlSettings.SetSetting("dashboard/append_subject_to_ambulance", Dashboard.AppendSubjectToAmbulance.ToString());
            _xmlSettings.SetSetting("dashboard/local_device_id", Dashboard.LocalDeviceId);
            _xmlSettings.SetSetting("dashboard/remote_device_ids", Conversion.ListToString<string>(Dashboard.RemoteDeviceIds, ","));
            #endregion
            // The only place this class writes the file. Every SetSetting above changes just the
            // in-memory store.
            _xmlSettings.Save();
        }
        /// <summary>
        /// Writes each device under an index starting at 0 and then records how many were written.
        /// With three devices, keys camera_0 to camera_2 are set and video/camera_count becomes 3.
        /// An empty list writes only a count of 0.
        /// </summary>
        void SetCameraList(List<Device> devices)
        {
            int deviceIndex = 0, actualDeviceCount = 0;
            foreach (Device dev in devices)
            {
                _xmlSettings.SetSetting("video/cameras/camera_" + deviceIndex + "/name", dev.Name);
                _xmlSettings.SetSetting("video/cameras/camera_" + deviceIndex + "/hardware_id", dev.HardwareId);
                _xmlSettings.SetSetting("video/cameras/camera_" + deviceIndex + "/is_selected", dev.IsSelected.ToString());
                _xmlSettings.SetSetting("video/cameras/camera_" + deviceIndex + "/is_enabled", dev.Enabled.ToString());
                // After each device, both counters advance by one, so the next device gets the
                // next index and deviceIndex ends equal to the number of devices.
                deviceIndex = actualDeviceCount = ++actualDeviceCount;
            }

            // GetCameraList reads exactly this many entries. The count and the camera_N keys must
            // stay consistent.
            _xmlSettings.SetSetting("video/camera_count", deviceIndex);
        }
        /// <summary>
        /// Builds a list from the devices stored in the file and then folds in the devices passed
        /// in. The file's devices come first, in stored order. Each passed-in device matched by
        /// hardware ID or name has Update called on the file's device with it. Unmatched passed-in
        /// devices are appended at the end. Example: file holds A (hw1) and B (hw2), memory holds
        /// hw2 and C (hw3). The result is A, B updated from the in-memory hw2, then C.
        /// </summary>
        List<Device> GetCameraList(List<Device> existingDeviceList)
        {
            List<Device> deviceList = new List<Device>();

            int deviceCount = 0;
            // A file with no camera count yields 0, so no devices are read from it and the result
            // is just the passed-in devices.
            deviceCount = _xmlSettings.GetSetting("video/camera_count", deviceCount);
            for (int i = 0; i < deviceCount; i++)
            {
                // Missing fields fall back to empty names and IDs and to False for both flags.
                Device dev = new Device
                {
                    Name = _xmlSettings.GetSetting("video/cameras/camera_" + i + "/name", ""),
                    HardwareId = _xmlSettings.GetSetting("video/cameras/camera_" + i + "/hardware_id", ""),
                    IsSelected = bool.Parse(_xmlSettings.GetSetting("video/cameras/camera_" + i + "/is_selected", bool.FalseString)),
                    Enabled = bool.Parse(_xmlSettings.GetSetting("video/cameras/camera_" + i + "/is_enabled", bool.FalseString)),
                };
                deviceList.Add(dev);
            }

            foreach (var existingDevice in existingDeviceList)
            {
                //check if hardware id or name match
                var device = deviceList?.FirstOrDefault(d => d.HardwareId == existingDevice?.HardwareId || d.Name == existingDevice?.Name);
                // Only the first file device that matches is updated. The match is on hardware ID
                // or name, so two devices that share a name but not an ID still count as a match.
                if (device != null)
                {
                    // update the new device with the current settings in the file if available
                    device.Update(existingDevice);
                }
                else {
                    // add existing device if not available
                    deviceList.Add(existingDevice);
                }
            }
            // A new list is returned even when nothing changed. Load assigns it to Video.Devices,
            // replacing the previous list object.
            return deviceList;
        }
        /// <summary>
        /// Static, so a single logger is shared by every instance.
        /// </summary>
        private static NLog.Logger _logger = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Turns on the messenger and video features when the global flags ask for them, persists
        /// the result and logs what is enabled. Because of the Save call, this should run after
        /// Load, or it writes defaults over the file. It returns true on every path that reaches
        /// the end.
        /// </summary>
        public bool DetermineModeAndFeatures()
        {
            // The OR assignment can only switch a feature on. A feature already enabled in the
            // file stays enabled even when the global flag is false.
            Messenger.Enable |= Globals._enableMessengerFeature;
            Midatra.IsEnabled |= Globals._enableVideoFeature;

            Save();

            // Logs one letter per enabled feature. With both on, the text ends in "mv"; with only
            // video, in "v"; with neither, it ends right after the colon and space.
            _logger.Log(NLog.LogLevel.Info, "Features enabled: " + (Messenger.Enable ? "m" : "") + (Midatra.IsEnabled ? "v" : ""));
            return true;
        }

        /// <summary>
        /// Static, so one decoded icon is shared by every Settings instance for the life of the
        /// process. Held as object, so that loading Settings needs no WPF assembly (the settings
        /// are also read where WPF cannot run, as in the tests); only GetIcon touches WPF.
        /// </summary>
        static object _iconBitmap = null;
        /// <summary>
        /// Decodes the icon on first use and hands out the cached first frame afterwards. If the
        /// icon has no frames, nothing is cached and null is returned. The next call then decodes
        /// again.
        /// </summary>
        public BitmapFrame GetIcon()
        {
            if (null == _iconBitmap)
            {
                string iconFilename = GetIconName();

                // A pack URI of this form resolves the file as a resource of the running WPF
                // application, so it only works where such an application is running.
                IconBitmapDecoder icon = new IconBitmapDecoder(new Uri(String.Format("pack://application:,,,/{0}", iconFilename),
                    UriKind.RelativeOrAbsolute),
                    BitmapCreateOptions.None, BitmapCacheOption.Default);

                // Only the first frame is kept. Any further sizes in the icon file are ignored.
                if (icon.Frames.Count > 0)
                {
                    _iconBitmap = icon.Frames[0];
                }
            }
            return (BitmapFrame)_iconBitmap;
        }

        /// <summary>
        /// Fixed file name, resolved by GetIcon as an application resource.
        /// </summary>
        string GetIconName()
        {
            return "midatra.ico";
        }

        /// <summary>
        /// Fixed text. No settings value affects it.
        /// </summary>
        public string GetTitle()
        {
            return "e-Bridge";
        }

        /// <summary>
        /// Builds a new BitmapImage on each call, with no caching, from a relative path into the
        /// images folder.
        /// </summary>
        public BitmapImage GetLogoImage()
        {
            string logoName = "gd_e_bridge_white_500x114_96dpi.png";

            var logo = new BitmapImage(new Uri(String.Format("/Resources/Images/{0}", logoName), UriKind.Relative));
            return logo;
        }

        /// <summary>
        /// Uses a full pack URI rather than the relative path the on-screen logo uses. Like that
        /// method, it creates a new image on every call.
        /// </summary>
        public BitmapImage GetPrintLogoImage()
        {
            string logoName = "gd_print_logo_dark_blue.png";

            BitmapImage logo = new BitmapImage(new Uri(String.Format("pack://application:,,,/Resources/Images/{0}", logoName)));
            return logo;
        }
    }
}
