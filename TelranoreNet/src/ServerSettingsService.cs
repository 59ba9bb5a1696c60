/*
 * Fetches configuration settings for a device from a server through _midatraService, caches the
 * raw name/value list to a JSON file on disk, and exposes the values as typed properties with
 * defaults. LoadSettings is the central path: it requests settings and falls back to the cached
 * file when the response carries none. It writes the list back to the file, then maps each named
 * setting through the Get*Setting helpers, which all read the shared _settings list. A few values
 * are mirrored into Globals.Settings and saved, and a server folder-monitor list can replace the
 * local one. A pushed update message triggers a reload, and a logout makes the next load raise
 * SettingsLoaded instead of SettingsChanged.
 */
using VelnoTor;
using VelnoTor.Settings;
using Telranor.eNet.Authorization;
using Telranor.eNet.Dashboard.Cards;
using Telranor.eNet.Messenger;
using Telranor.eNet.Telemetry;
using Telranor.Utilities;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;
using NLog;
using PubNubSdk;
using PubNubSdk.Messages;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Telranor.eNet
{
    public class ServerSettingsService
    {
        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

        private readonly IMidatraService _midatraService;
        private readonly IPubNubService _pubNubService;
        private readonly AuthService _authService;

        //server config
        private const int DEFAULT_IDLE_ZOOM_CALL_TIMEOUT_IN_SECONDS = 900;
        private const int DEFAULT_CLOSE_CHILD_WINDOW_TIME_IN_SECONDS = 3600;

        /// <summary>
        /// True until the first LoadSettings finishes and again after each logout; it decides
        /// whether SettingsLoaded or SettingsChanged fires at the end of a load.
        /// </summary>
        private bool _firstLoad = true;

        /// <summary>
        /// Raw settings from the server or the cache file. It is null before any load, and while it
        /// is null, or when a name is missing, every Get*Setting lookup returns its default.
        /// </summary>
        private List<Setting> _settings = null;

        private const string FOLDER_MONITOR_CONFIG_SETTING_NAME = "folder-monitor-config-json";

        // Populated from the server when "folder-monitor-config-json" exists and parses.
        // When non-null and DownloadSettingsFromServer is true, replaces the local monitors.
        private List<FolderMonitor> _serverFolderMonitors = null;

        /// <summary>
        /// Either service may be null, in which case its hook is skipped. ResetSettings runs while
        /// _settings is still null, so the properties hold defaults before any server load.
        /// </summary>
        public ServerSettingsService(IMidatraService midatraService, IPubNubService pubNubService, AuthService authService)
        {
            _midatraService = midatraService;
            _pubNubService = pubNubService;
            if (_pubNubService != null)
            {
                _pubNubService.ReceivedUpdateCachedDataMessage += OnReceivedUpdateCachedDataMessage;
            }
            _authService = authService;
            if (_authService != null)
            {
                _authService.AccountLoggedOut += (e) => _firstLoad = true;
            }

            ResetSettings();
            LoadSettingsFromFile();
        }
        /// <summary>
        /// Ignores messages without UpdateSettings. In dashboard mode with a numeric LocalDeviceId
        /// it loads by that device alone, so "42" gives LoadSettings(42, null, null). Otherwise,
        /// including a non-numeric id like "abc", it uses the device, facility and organization of
        /// the logged-in standard or parent account.
        /// </summary>
        private async void OnReceivedUpdateCachedDataMessage(UpdateCachedDataMessage message)
        {
            if (!message.UpdateSettings)
            {
                return;
            }

            if (Globals.Settings.Dashboard.RunInDashboardMode && int.TryParse(Globals.Settings.Dashboard.LocalDeviceId, out int deviceId))
            {
                await LoadSettings(deviceId, null, null);
            }
            else
            {
                await LoadSettings(deviceId: _authService.LoggedInStandardOrParentAccount.Device.Id, facilityId: _authService.LoggedInStandardOrParentAccount.Device.Facility.Id, organizationId: _authService.LoggedInStandardOrParentAccount.Device.OrganizationId);
            }
        }

        public string UpdateFileUrl { get; private set; }

        public int DeleteReceivedMessagesTime { get; private set; }

        public int DeleteSentMessagesTime { get; private set; }
        //Message-Follow-up
        public List<int> LinkedAlertDeviceIds { get; private set; }

        public int IdleSignOutTime { get; private set; }

        public bool RequireAdminPasswordToChangeDeviceAccount { get; private set; }

        public bool EnableEmailDestinations { get; private set; }

        public bool EnableSmsDestinations { get; private set; }

        public bool EnableSipDestinations { get; private set; }

        public int SmsOrEmailCallTimeoutInSeconds { get; private set; }

        public bool AutomaticallyLogInLastStandardOrParentUser { get; private set; }

        public string FormKeyValuePairs { get; private set; }

        public int NewMessagesAgeThresholdInSeconds { get; private set; }

        public bool EnableWorkflow { get; private set; }

        public bool EnableDashboard { get; private set; }

        public bool EnableTracking { get; private set; }

        public MonitorType MonitorType { get; private set; }

        public int IdleZoomCallTimeoutInSeconds { get; private set; }

        public int DeleteUnsentMessagesTime { get; private set; }

        public int DeleteUnsentCasesTime { get; private set; }

        public int DeleteSentCasesTime { get; private set; }

        public int RetryUnsentMessagesForTime { get; private set; }

        public int RetryUnsentCasesForTime { get; private set; }

        public int MaxCaseToDownloadAge { get; private set; }

        public bool EnableCaseOneTimeLink { get; private set; }

        public bool EnableTls1_0 { get; private set; }

        /// <summary>
        /// Unlike most properties here, this group has public setters, so other code can overwrite
        /// these values between loads.
        /// </summary>
        public int MaxRalberenMonitorDataAgeInSeconds { get; set; }

        public int MaxRalberenMonitorDataCount { get; set; }

        public int RalberenMonitorDataPollingIntervalInSeconds { get; set; }

        public int MaxRalberenMonitorDataPollingDurationInSeconds { get; set; }

        public string CorsiumBaseUrl { get; set; }

        public string CorsiumUsername { get; set; }

        public string CosriumPassword { get; set; }

        public string CorsiumOrganizationName { get; set; }

        public string CorsiumMonitorSerialNumber { get; set; }

        public int MaxCorsiumMonitorDataAgeInSeconds { get; set; }

        public int MaxCorsiumMonitorDataCount { get; set; }

        public int CorsiumMonitorDataPollingIntervalInSeconds { get; set; }

        public int MaxCorsiumMonitorDataPollingDurationInSeconds { get; set; }

        public int CloseMessageWindowAfterTimeInSeconds { get; private set; }

        public int CloseCaseWindowAfterTimeInSeconds { get; private set; }

        public bool EnableDeviceStorageFileAttachments { get; private set; }

        public bool EnableVideoAttachments { get; set; }

        public bool EnableAudioAttachments { get; set; }

        public bool EnablePhotoAttachments { get; set; }

        public bool EnableFormAttachments { get; set; }

        public bool EnableMonitorDataAttachments { get; set; }

        public int MfaDontAskDurationInSeconds { get; set; }

        public string DashboardConfigJson { get; set; }

        public DashboardConfig DashboardConfig { get; set; }

        public string FolderMonitorConfigJson { get; private set; }

        // True when the server published a non-empty folder monitor config AND DownloadSettingsFromServer is on
        // AND the config parsed. Tells the UI to hide folder-monitor management controls.
        public bool IsFolderMonitorConfigServerManaged { get; private set; }

        /// <summary>
        /// Restores built-in defaults and clears the cached list, so the GetDashboardConfig call
        /// below reads the default dashboard JSON. EnableWorkflow, EnableDashboard, EnableTracking,
        /// MonitorType, EnableTls1_0, and the delete, retry, case-age, close-window and numeric
        /// monitor settings are not touched. They keep their last loaded values, or zero/false on a
        /// fresh instance.
        /// </summary>
        public void ResetSettings()
        {
            _settings?.Clear();

            UpdateFileUrl = "";
            DeleteReceivedMessagesTime = 0;
            DeleteSentMessagesTime = 0;
            LinkedAlertDeviceIds = new List<int>();
            IdleSignOutTime = 0;
            RequireAdminPasswordToChangeDeviceAccount = false;
            EnableEmailDestinations = false;
            EnableSmsDestinations = false;
            EnableSipDestinations = false;
            EnableCaseOneTimeLink = false;
            SmsOrEmailCallTimeoutInSeconds = 600;
            AutomaticallyLogInLastStandardOrParentUser = true;
            FormKeyValuePairs = "";
            NewMessagesAgeThresholdInSeconds = 0;
            MfaDontAskDurationInSeconds = 0;
            CorsiumBaseUrl = null;
            CorsiumUsername = null;
            CosriumPassword = null;
            CorsiumOrganizationName = null;
            CorsiumMonitorSerialNumber = null;
            DashboardConfigJson = "";
            DashboardConfig = GetDashboardConfig();
            FolderMonitorConfigJson = "";
            IsFolderMonitorConfigServerManaged = false;
            _serverFolderMonitors = null;

            IdleZoomCallTimeoutInSeconds = DEFAULT_IDLE_ZOOM_CALL_TIMEOUT_IN_SECONDS;

            //Message-Attachments
            EnableDeviceStorageFileAttachments = true;
            EnableVideoAttachments = true;
            EnableAudioAttachments = true;
            EnablePhotoAttachments = true;
            EnableFormAttachments = true;
            EnableMonitorDataAttachments = true;
        }

        /// <summary>
        /// These are plain Action properties, so assigning one replaces any earlier handler. They
        /// are invoked only at the end of LoadSettings.
        /// </summary>
        public Action SettingsChanged { get; set; }
        public Action SettingsLoaded { get; set; }

        /// <summary>
        /// Falls back to the cache file when the response or its Settings list is null. If both
        /// sources give null, it logs and resets, and the TLS step and events below still run.
        /// _settings must be assigned before the mapping, because every Get*Setting call reads it.
        /// </summary>
        public async Task LoadSettings(int? deviceId, int? facilityId = null, int? organizationId = null)
        {
            GetSettingsResponse getSettingsResponse = await _midatraService.GetSettings(new GetSettingsRequest() {  DeviceId = deviceId, FacilityId = facilityId, OrganizationId = organizationId, IncludeSource = true});
            _settings = getSettingsResponse?.Settings ?? LoadSettingsFromFile();
            if (_settings == null)
            {
                _logger.Error("Error loading server settings!");
                ResetSettings();
            }
            else
            {
                // Runs before the mapping and also for a list that was just read from the file, so
                // the cache is rewritten on every successful load.
                SaveSettingsToFile(_settings);

                UpdateFileUrl = GetStringSetting("update-file-url");
                DeleteReceivedMessagesTime = GetIntSetting("delete-received-messages-time");
                DeleteSentMessagesTime = GetIntSetting("delete-sent-messages-time");
                //Message-Follow-up
                LinkedAlertDeviceIds = GetIntListSetting("linked-alert-device-ids");
                IdleSignOutTime = GetIntSetting("idle-sign-out-time");
                // When the setting is absent this becomes false, whereas ResetSettings sets it to
                // true. The attachment flags further down behave the same way.
                EnableDeviceStorageFileAttachments = GetBoolSetting("enable-device-storage-file-attachments");
                RequireAdminPasswordToChangeDeviceAccount = GetBoolSetting("require-admin-password-to-change-device-account");
                EnableEmailDestinations = GetBoolSetting("enable-email-destinations", false);
                EnableSmsDestinations = GetBoolSetting("enable-sms-destinations", false);
                EnableSipDestinations = GetBoolSetting("enable-sip-destinations", false);
                // An absent setting yields 0 here, not the 600 that ResetSettings sets.
                SmsOrEmailCallTimeoutInSeconds = GetIntSetting("sms-or-email-call-timeout-duration");
                AutomaticallyLogInLastStandardOrParentUser = GetBoolSetting("automatically-log-in-last-standard-or-parent-user");
                FormKeyValuePairs = GetStringSetting("form-key-value-pairs");
                NewMessagesAgeThresholdInSeconds = GetIntSetting("max-message-to-download-age");
                // These three default to the current Globals values, so a missing server setting
                // keeps the local choice.
                EnableWorkflow = GetBoolSetting("enable-workflow", Globals.Settings.Workflow.Enable);
                EnableDashboard = GetBoolSetting("enable-dashboard", Globals.Settings.Dashboard.Enable);
                EnableTracking = GetBoolSetting("enable-tracking", Globals.Settings.Tracking.Enable);
                MonitorType = StringToMonitorType(GetStringSetting("monitor-type"));
                EnableTls1_0 = GetBoolSetting("enable_tls_1_0");
                MaxRalberenMonitorDataAgeInSeconds = GetIntSetting("max-ralberen-monitor-data-age-in-seconds", DEFAULT_IDLE_ZOOM_CALL_TIMEOUT_IN_SECONDS);
                MaxRalberenMonitorDataCount = GetIntSetting("max-ralberen-monitor-data-count", 10);
                RalberenMonitorDataPollingIntervalInSeconds = GetIntSetting("ralberen-monitor-data-polling-interval-in-seconds", 30);
                MaxRalberenMonitorDataPollingDurationInSeconds = GetIntSetting("max-ralberen-monitor-data-polling-duration-in-seconds", 600);
                CorsiumBaseUrl = GetStringSetting("corsium-base-url");
                CorsiumUsername = GetStringSetting("corsium-username");
                CosriumPassword = GetStringSetting("corsium-password");
                CorsiumOrganizationName = GetStringSetting("corsium-organization-name");
                CorsiumMonitorSerialNumber = GetStringSetting("corsium-monitor-serial-number");
                MaxCorsiumMonitorDataAgeInSeconds = GetIntSetting("max-corsium-monitor-data-age-in-seconds");
                MaxCorsiumMonitorDataCount = GetIntSetting("max-corsium-monitor-data-count");
                CorsiumMonitorDataPollingIntervalInSeconds = GetIntSetting("corsium-monitor-data-polling-interval-in-seconds");
                MaxCorsiumMonitorDataPollingDurationInSeconds = GetIntSetting("max-corsium-monitor-data-polling-duration-in-seconds");
                IdleZoomCallTimeoutInSeconds = GetIntSetting("idle-zoom-call-timeout-in-seconds", DEFAULT_IDLE_ZOOM_CALL_TIMEOUT_IN_SECONDS);
                DeleteUnsentMessagesTime = GetIntSetting("delete-unsent-messages-time");
                DeleteUnsentCasesTime = GetIntSetting("delete-unsent-cases-time");
                DeleteSentCasesTime = GetIntSetting("delete-sent-cases-time");
                RetryUnsentMessagesForTime = GetIntSetting("retry-unsent-messages-for-time");
                RetryUnsentCasesForTime = GetIntSetting("retry-unsent-cases-for-time");
                MaxCaseToDownloadAge = GetIntSetting("max-case-to-download-age");
                EnableCaseOneTimeLink = GetBoolSetting("enable-case-one-time-link");
                // Both close-window times default to 3600 seconds when the setting is absent or
                // not an integer.
                CloseMessageWindowAfterTimeInSeconds = GetIntSetting("close-opened-message-window-time", DEFAULT_CLOSE_CHILD_WINDOW_TIME_IN_SECONDS);
                CloseCaseWindowAfterTimeInSeconds = GetIntSetting("close-opened-case-window-time", DEFAULT_CLOSE_CHILD_WINDOW_TIME_IN_SECONDS);

                //Message Attachments
                EnableVideoAttachments = GetBoolSetting("enable-video-clip-attachments");
                EnableAudioAttachments = GetBoolSetting("enable-audio-attachments");
                EnablePhotoAttachments = GetBoolSetting("enable-album-picture-attachments");
                EnableFormAttachments = GetBoolSetting("enable-form-attachments");
                EnableMonitorDataAttachments = GetBoolSetting("enable-monitor-data-attachments");

                //MFA
                MfaDontAskDurationInSeconds = GetIntSetting("mfa-do-not-ask-duration-in-seconds");

                DashboardConfig = GetDashboardConfig();

                // Must follow the _settings assignment, because it reads the folder-monitor JSON
                // through GetStringSetting.
                ResolveFolderMonitorConfig();

                // Globals are written and saved only when at least one of the five values differs.
                // For example, if the server sends enable-dashboard "false" while the local value
                // is true, all five are copied and Save runs once; otherwise no save happens.
                if (Globals.Settings.Midatra.AutomaticallyLogInLastStandardOrParentUser != AutomaticallyLogInLastStandardOrParentUser ||
                    Globals.Settings.Workflow.Enable != EnableWorkflow ||
                    Globals.Settings.Dashboard.Enable != EnableDashboard ||
                    Globals.Settings.Tracking.Enable != EnableTracking ||
                    Globals.Settings.Messenger.MfaDontAskDurationInSeconds != MfaDontAskDurationInSeconds)
                {
                    Globals.Settings.Midatra.AutomaticallyLogInLastStandardOrParentUser = AutomaticallyLogInLastStandardOrParentUser;
                    Globals.Settings.Workflow.Enable = EnableWorkflow;
                    Globals.Settings.Dashboard.Enable = EnableDashboard;
                    Globals.Settings.Tracking.Enable = EnableTracking;
                    Globals.Settings.Messenger.MfaDontAskDurationInSeconds = MfaDontAskDurationInSeconds;

                    Globals.Settings.Save();
                }
            }

            // Adds TLS 1.0 to the process-wide ServicePointManager protocols. This code never
            // removes it, so once added it stays for the life of the process.
            if (EnableTls1_0)
            {
                System.Net.ServicePointManager.SecurityProtocol |= System.Net.SecurityProtocolType.Tls;
            }

            // The first load after construction or logout raises SettingsLoaded and clears the
            // flag; later loads raise SettingsChanged.
            if (_firstLoad)
            {
                SettingsLoaded?.Invoke();
                _firstLoad = false;
            }
            else
            {
                SettingsChanged?.Invoke();
            }
        }

        private DashboardConfig GetDashboardConfig()
        {
            // Uses CardService.DefaultDashboardConfigJson whenever the setting is absent,
            // including when _settings is null or empty.
            return DashboardConfig.Deserialize(GetStringSetting("dashboard-config-json", CardService.DefaultDashboardConfigJson));
        }

        /// <summary>
        /// There are three outcomes. If the user turned off DownloadSettingsFromServer, or the
        /// server value is null or whitespace, the local monitors are used. If the JSON is present
        /// but Deserialize returns null, the error is logged and the local monitors are used.
        /// Otherwise the parsed list is kept and the config is marked as server-managed.
        /// </summary>
        private void ResolveFolderMonitorConfig()
        {
            FolderMonitorConfigJson = GetStringSetting(FOLDER_MONITOR_CONFIG_SETTING_NAME, "");

            if (!Globals.Settings.Messenger.DownloadSettingsFromServer || string.IsNullOrWhiteSpace(FolderMonitorConfigJson))
            {
                // User has opted out, or the admin has not published a config. Use whatever local state exists.
                _serverFolderMonitors = null;
                IsFolderMonitorConfigServerManaged = false;
                return;
            }

            List<FolderMonitor> parsed = FolderMonitorConfig.Deserialize(FolderMonitorConfigJson);
            if (parsed == null)
            {
                _logger.Error("Folder monitor server config present but failed to parse; falling back to local folder monitors.");
                _serverFolderMonitors = null;
                IsFolderMonitorConfigServerManaged = false;
                return;
            }

            _serverFolderMonitors = parsed;
            IsFolderMonitorConfigServerManaged = true;
        }

        /// <summary>
        /// Uses the server list only while IsFolderMonitorConfigServerManaged is true, which
        /// ResolveFolderMonitorConfig sets only after a successful parse. Otherwise it returns the
        /// locally stored monitors from Globals.FolderMonitorSettings.
        /// </summary>
        public List<FolderMonitor> GetEffectiveFolderMonitors()
        {
            if (IsFolderMonitorConfigServerManaged)
            {
                // Return the server's list directly.
                return _serverFolderMonitors;
            }
            return Globals.FolderMonitorSettings.FolderMonitors;
        }

        /// <summary>
        /// Only a missing name falls back to defaultValue; a present empty string is returned as it
        /// is.
        /// </summary>
        public string GetStringSetting(string settingName, string defaultValue = null)
        {
            return GetSettingValue(settingName) ?? defaultValue;
        }

        /// <summary>
        /// TryParse fails for a missing value, an empty string, non-numeric text or a number
        /// outside the int range, and each of these returns defaultValue. For example, "900" gives
        /// 900, while "3000000000" gives the default.
        /// </summary>
        public int GetIntSetting(string settingName, int defaultValue = 0)
        {
            string settingValue = GetSettingValue(settingName);
            if (!int.TryParse(settingValue, out int i))
            {
                return defaultValue;
            }
            return i;
        }

        /// <summary>
        /// bool.TryParse accepts "true" or "false" in any letter case, with surrounding whitespace.
        /// Values like "1" or "yes" fall back to defaultValue.
        /// </summary>
        public bool GetBoolSetting(string settingName, bool defaultValue = false)
        {
            string settingValue = GetSettingValue(settingName);
            if (!bool.TryParse(settingValue, out bool b))
            {
                return defaultValue;
            }
            return b;
        }

        /// <summary>
        /// A present value is split on commas by Conversion.StringToIntList. A missing one returns
        /// defaultValue, which is null when not given, so LinkedAlertDeviceIds becomes null rather
        /// than the empty list that ResetSettings sets.
        /// </summary>
        public List<int> GetIntListSetting(string settingName, List<int> defaultValue = null)
        {
            string settingValue = GetSettingValue(settingName);
            if (settingValue != null)
            {
                return Conversion.StringToIntList(settingValue, ",");
            }
            return defaultValue;
        }

        private string GetSettingValue(string settingName)
        {
            // Matches names exactly and case-sensitively and takes the first match, so later
            // duplicates of the same name are ignored.
            return _settings?.FirstOrDefault(s => s.Name == settingName)?.Value;
        }

        /// <summary>
        /// Lowercases the text before matching, so letter case in the server value does not matter.
        /// Several spellings map to the same type, and null or any unlisted text gives
        /// MonitorType.None.
        /// </summary>
        private MonitorType StringToMonitorType(string @string)
        {
            if (@string != null)
            {
                switch (@string.ToLower())
                {
                    case "lifenet":
                    case "stryker":
                        return MonitorType.Lifenet;
                    case "zentevik":
                        return MonitorType.Zentevik;
                    case "ralberen":
                        return MonitorType.Ralberen;
                    case "legacy ralberen":
                    case "legacyzoll":
                        return MonitorType.LegacyRalberen;
                }
            }
            return MonitorType.None;
        }

        /// <summary>
        /// Static, so it is computed once when the type initializes and is shared by every
        /// instance.
        /// </summary>
        private static readonly string SERVER_SETTINGS_DIRECTORY_PATH = Path.Combine(Paths.GetGdAppDataDirectory(), "e-Net", "Settings");

        /// <summary>
        /// Writes indented JSON with camel-case property names and enums as strings. The projection
        /// builds a new Setting for the password, so the in-memory _settings keeps the plain value.
        /// Any exception is logged and swallowed, so a failed write never stops LoadSettings.
        /// </summary>
        private void SaveSettingsToFile(List<Setting> settings)
        {
            try
            {
                Files.EnsureDirectoryExists(SERVER_SETTINGS_DIRECTORY_PATH);
                var filePath = GetServerSettingsFilePath();
                using (StreamWriter file = File.CreateText(filePath))
                {
                    JsonSerializer serializer = new JsonSerializer();
                    serializer.Formatting = Formatting.Indented;
                    serializer.ContractResolver = new CamelCasePropertyNamesContractResolver();
                    serializer.Converters.Add(new StringEnumConverter());
                    // The monitor service password is written encrypted like the local secrets.
                    serializer.Serialize(file, settings.Select(s => s.Name == "corsium-password" && s.Value != null ? new Setting { Name = s.Name, Value = new Crypto().EncryptText(s.Value) } : s));
                    _logger.Info($"Saved server settings to file: {filePath}");
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Error saving server settings to file!");
            }
        }

        /// <summary>
        /// Keeps one cache file per device. For example, device 17 gives "ServerSettings - 17.json"
        /// in the settings directory, and without an auth service the name is
        /// "ServerSettings.json".
        /// </summary>
        private string GetServerSettingsFilePath()
        {
            var fileName = "ServerSettings";
            if (_authService != null)
            {
                fileName += $" - {_authService.LoggedInStandardOrParentAccount.Device.Id}";
            }
            return $@"{SERVER_SETTINGS_DIRECTORY_PATH}\{fileName}.json";
        }

        /// <summary>
        /// Returns null when the file is missing or reading throws, and LoadSettings treats that
        /// null as having no settings. Json.NET matches property names case-insensitively when
        /// reading, so the camel-case file written by SaveSettingsToFile reads back into Setting.
        /// </summary>
        private List<Setting> LoadSettingsFromFile()
        {
            var filePath = GetServerSettingsFilePath();
            if (!File.Exists(filePath))
            {
                _logger.Error($"Error loading server settings from file (file does not exist): {filePath}");
                return null;
            }
            try
            {
                using (StreamReader file = File.OpenText(filePath))
                {
                    JsonSerializer serializer = new JsonSerializer();
                    var settings = (List<Setting>)serializer.Deserialize(file, typeof(List<Setting>));
                    // A cache written before holds the password plain, and that value is kept.
                    settings?.FindAll(s => s.Name == "corsium-password").ForEach(s => s.Value = new Crypto().DecryptText(s.Value, s.Value));
                    _logger.Info($"Loaded server settings from: {filePath}");
                    return settings;
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex, $"Error loading server settngs from file: {filePath}!");
                return null;
            }
        }
    }
}
