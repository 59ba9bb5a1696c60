/*
 * Turns a server-sent list of named settings for this device into typed properties, and keeps a
 * JSON copy on disk under a name that includes the device id. LoadSettings asks the Midatra
 * service for the list and falls back to the cached file if none comes back. It then rewrites the
 * cache and reads each value through the Get*Setting helpers, which return a default when a name
 * is missing or cannot be parsed. A few values are mirrored into Globals.Settings, which is saved
 * only when one of them differs. A PubNub update message can trigger a reload, and a logout makes
 * the next load raise SettingsLoaded instead of SettingsChanged.
 */
using Telranor.eNet.Authorization;
using Newtonsoft.Json;
using PubNubSdk.Messages;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Telranor.eNet
{
	public class ServerSettingsService
	{
		private readonly VelnoTor.IMidatraService _midatraService;
		private readonly PubNubSdk.IPubNubService _pubNubService;
		private readonly AuthService _authService;

		/// <summary>
		/// 900 seconds is 15 minutes; used both by ResetSettings and as the fallback when the
		/// server omits the idle call timeout.
		/// </summary>
		private const int DEFAULT_IDLE_ZOOM_CALL_TIMEOUT_IN_SECONDS = 900;
		/// <summary>
		/// 3600 seconds is one hour; the fallback for both auto-close window times.
		/// </summary>
		private const int DEFAULT_CLOSE_CHILD_WINDOW_TIME_IN_SECONDS = 3600;

		/// <summary>
		/// Null until a load succeeds. Every Get*Setting call reads from this list, so values read
		/// while it is null or empty come back as their defaults.
		/// </summary>
		private List<VelnoTor.Settings.Setting> _settings = null;
		private const string SERVER_SETTINGS_DIRECTORY_PATH = @"C:\ProgramData\Contoso Systems\e-Net\Settings";
		/// <summary>
		/// Chooses which callback LoadSettings raises. It is true at start and set true again on
		/// logout, so the first load after each sign-in counts as an initial load.
		/// </summary>
		private bool _firstLoad = true;

		public ServerSettingsService(VelnoTor.IMidatraService midatraService, PubNubSdk.IPubNubService pubNubService, AuthService authService)
		{
			this._midatraService = midatraService;
			this._pubNubService = pubNubService;

			// A null PubNub service simply means no push-triggered reloads.
			if (this._pubNubService != null)
				this._pubNubService.ReceivedUpdateCachedDataMessage += this.OnReceivedUpdateCachedDataMessage;

			this._authService = authService;

			if (this._authService != null)
			{
				// Only the flag is reset on logout; the property values stay as they were until
				// the next load.
				this._authService.AccountLoggedOut += (Account account) =>
				{
					_firstLoad = true;
				};
			}

			// ResetSettings runs first so every property has a defined value before any load.
			ResetSettings();
			LoadSettingsFromFile();
		}

		/// <summary>
		/// Reloads only when the message asks for settings. In dashboard mode with a numeric local
		/// device id, only the device id is sent. Otherwise the device, facility and organization
		/// ids all come from the logged-in standard or parent account.
		/// </summary>
		private async void OnReceivedUpdateCachedDataMessage(UpdateCachedDataMessage message)
		{
			if (message.UpdateSettings == false)
				return;

			if (Globals.Settings.Dashboard.RunInDashboardMode && int.TryParse(Globals.Settings.Dashboard.LocalDeviceId, out int deviceId))
			{
				await LoadSettings(deviceId: deviceId, facilityId: null, organizationId: null);
			}
			else
			{
				await LoadSettings(deviceId: _authService.LoggedInStandardOrParentAccount.Device.Id, facilityId: _authService.LoggedInStandardOrParentAccount.Device.Facility.Id, organizationId: _authService.LoggedInStandardOrParentAccount.Device.OrganizationId);
			}
		}

		public string UpdateFileUrl { get; private set; }
		public int DeleteReceivedMessagesTime { get; private set; }
		public int DeleteSentMessagesTime { get; private set; }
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
		public Telemetry.MonitorType MonitorType { get; private set; }
		public int IdleZoomCallTimeoutInSeconds { get; private set; }
		public int DeleteUnsentMessagesTime { get; private set; }
		public int DeleteUnsentCasesTime { get; private set; }
		public int DeleteSentCasesTime { get; private set; }
		public int RetryUnsentMessagesForTime { get; private set; }
		public int RetryUnsentCasesForTime { get; private set; }
		public int MaxCaseToDownloadAge { get; private set; }
		public bool EnableTls1_0 { get; private set; }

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
		public Dashboard.Cards.DashboardConfig DashboardConfig { get; set; }

		/// <summary>
		/// Puts the properties this method covers back to built-in values. The list is cleared in
		/// place before GetDashboardConfig runs, so the dashboard config always falls back to the
		/// default card JSON here. Workflow, tracking, monitor type, TLS and the delete/retry and
		/// Ralberen/Corsium limits are not touched.
		/// </summary>
		public void ResetSettings()
		{
			this._settings?.Clear();

			this.UpdateFileUrl = "";
			this.DeleteReceivedMessagesTime = 0;
			this.DeleteSentMessagesTime = 0;
			this.LinkedAlertDeviceIds = new List<int>();
			this.IdleSignOutTime = 0;
			this.RequireAdminPasswordToChangeDeviceAccount = false;
			this.EnableEmailDestinations = false;
			this.EnableSmsDestinations = false;
			this.EnableSipDestinations = false;
			this.SmsOrEmailCallTimeoutInSeconds = 600;
			this.AutomaticallyLogInLastStandardOrParentUser = true;
			this.FormKeyValuePairs = "";
			this.NewMessagesAgeThresholdInSeconds = 0;
			this.MfaDontAskDurationInSeconds = 0;
			this.CorsiumBaseUrl = null;
			this.CorsiumUsername = null;
			this.CosriumPassword = null;
			this.CorsiumOrganizationName = null;
			this.CorsiumMonitorSerialNumber = null;

			this.DashboardConfigJson = "";
			this.DashboardConfig = GetDashboardConfig();
			this.IdleZoomCallTimeoutInSeconds = DEFAULT_IDLE_ZOOM_CALL_TIMEOUT_IN_SECONDS;

			this.EnableDeviceStorageFileAttachments = true;
			this.EnableVideoAttachments = true;
			this.EnableAudioAttachments = true;
			this.EnablePhotoAttachments = true;
			this.EnableFormAttachments = true;
			this.EnableMonitorDataAttachments = true;
		}

		/// <summary>
		/// Raised after a later load, whether or not any value actually changed.
		/// </summary>
		public Action SettingsChanged { get; set; }
		/// <summary>
		/// Raised once per sign-in, after the first load completes, even when that load fell back
		/// to ResetSettings.
		/// </summary>
		public Action SettingsLoaded { get; set; }

		/// <summary>
		/// Callers can pass any mix of the three ids as null.
		/// </summary>
		public async System.Threading.Tasks.Task LoadSettings(int? deviceId, int? facilityId, int? organizationId)
		{
			var result = await this._midatraService.GetSettings(new VelnoTor.Settings.GetSettingsRequest { DeviceId = deviceId, FacilityId = facilityId, OrganizationId = organizationId, IncludeSource = true });

			// The file fallback is used only when the server result or its list is null. An empty
			// server list is accepted as is, and every setting then takes its default.
			this._settings = result?.Settings ?? LoadSettingsFromFile();

			// Null here means neither the server nor the file gave a list. ResetSettings does not
			// touch some properties (workflow, dashboard, tracking, monitor type, TLS,
			// delete/retry times, Ralberen/Corsium limits), so they keep their previous values.
			if (this._settings == null)
			{
				_logger.Error("Error loading server settings!");
				ResetSettings();
			}
			else
			{
				// Saving happens on every non-null list, including one just read from the cache.
				// This rewrites the file with the password encrypted again.
				SaveSettingsToFile(this._settings);

				this.UpdateFileUrl = GetStringSetting("update-file-url");
				this.DeleteReceivedMessagesTime = GetIntSetting("delete-received-messages-time");
				this.DeleteSentMessagesTime = GetIntSetting("delete-sent-messages-time");
				this.LinkedAlertDeviceIds = GetIntListSetting("linked-alert-device-ids");
				this.IdleSignOutTime = GetIntSetting("idle-sign-out-time");
				this.EnableDeviceStorageFileAttachments = GetBoolSetting("enable-device-storage-file-attachments");

				this.RequireAdminPasswordToChangeDeviceAccount = GetBoolSetting("require-admin-password-to-change-device-account");

				this.EnableEmailDestinations = GetBoolSetting("enable-email-destinations");
				this.EnableSmsDestinations = GetBoolSetting("enable-sms-destinations");
				this.EnableSipDestinations = GetBoolSetting("enable-sip-destinations");

				this.SmsOrEmailCallTimeoutInSeconds = GetIntSetting("sms-or-email-call-timeout-duration");
				this.AutomaticallyLogInLastStandardOrParentUser = GetBoolSetting("automatically-log-in-last-standard-or-parent-user");

				this.FormKeyValuePairs = GetStringSetting("form-key-value-pairs");

				this.NewMessagesAgeThresholdInSeconds = GetIntSetting("max-message-to-download-age");

				// These three default to the locally stored flags, so a server that omits them
				// leaves the local choice in effect.
				this.EnableWorkflow = GetBoolSetting("enable-workflow", Globals.Settings.Workflow.Enable);
				this.EnableDashboard = GetBoolSetting("enable-dashboard", Globals.Settings.Dashboard.Enable);
				this.EnableTracking = GetBoolSetting("enable-tracking", Globals.Settings.Tracking.Enable);
				this.MonitorType = StringToMonitorType(GetStringSetting("monitor-type"));

				// The key uses underscores, unlike the hyphenated names around it.
				this.EnableTls1_0 = GetBoolSetting("enable_tls_1_0");

				this.MaxRalberenMonitorDataAgeInSeconds = GetIntSetting("max-ralberen-monitor-data-age-in-seconds", DEFAULT_IDLE_ZOOM_CALL_TIMEOUT_IN_SECONDS);
				this.MaxRalberenMonitorDataCount = GetIntSetting("max-ralberen-monitor-data-count", 10);
				this.RalberenMonitorDataPollingIntervalInSeconds = GetIntSetting("ralberen-monitor-data-polling-interval-in-seconds", 30);
				this.MaxRalberenMonitorDataPollingDurationInSeconds = GetIntSetting("max-ralberen-monitor-data-polling-duration-in-seconds", 600);

				this.CorsiumBaseUrl = GetStringSetting("corsium-base-url");
				this.CorsiumUsername = GetStringSetting("corsium-username");
				this.CosriumPassword = GetStringSetting("corsium-password");
				this.CorsiumOrganizationName = GetStringSetting("corsium-organization-name");
				this.CorsiumMonitorSerialNumber = GetStringSetting("corsium-monitor-serial-number");
				this.MaxCorsiumMonitorDataAgeInSeconds = GetIntSetting("max-corsium-monitor-data-age-in-seconds");
				this.MaxCorsiumMonitorDataCount = GetIntSetting("max-corsium-monitor-data-count");
				this.CorsiumMonitorDataPollingIntervalInSeconds = GetIntSetting("corsium-monitor-data-polling-interval-in-seconds");
				this.MaxCorsiumMonitorDataPollingDurationInSeconds = GetIntSetting("max-corsium-monitor-data-polling-duration-in-seconds");

				// A missing or non-numeric value gives the 900 second default rather than 0.
				this.IdleZoomCallTimeoutInSeconds = GetIntSetting("idle-zoom-call-timeout-in-seconds", DEFAULT_IDLE_ZOOM_CALL_TIMEOUT_IN_SECONDS);

				this.DeleteUnsentMessagesTime = GetIntSetting("delete-unsent-messages-time");
				this.DeleteUnsentCasesTime = GetIntSetting("delete-unsent-cases-time");
				this.DeleteSentCasesTime = GetIntSetting("delete-sent-cases-time");

				this.RetryUnsentMessagesForTime = GetIntSetting("retry-unsent-messages-for-time");
				this.RetryUnsentCasesForTime = GetIntSetting("retry-unsent-cases-for-time");

				this.MaxCaseToDownloadAge = GetIntSetting("max-case-to-download-age");
				this.CloseMessageWindowAfterTimeInSeconds = GetIntSetting("close-opened-message-window-time", DEFAULT_CLOSE_CHILD_WINDOW_TIME_IN_SECONDS);
				this.CloseCaseWindowAfterTimeInSeconds = GetIntSetting("close-opened-case-window-time", DEFAULT_CLOSE_CHILD_WINDOW_TIME_IN_SECONDS);

				this.EnableVideoAttachments = GetBoolSetting("enable-video-clip-attachments");
				this.EnableAudioAttachments = GetBoolSetting("enable-audio-attachments");
				this.EnablePhotoAttachments = GetBoolSetting("enable-album-picture-attachments");
				this.EnableFormAttachments = GetBoolSetting("enable-form-attachments");
				this.EnableMonitorDataAttachments = GetBoolSetting("enable-monitor-data-attachments");

				this.MfaDontAskDurationInSeconds = GetIntSetting("mfa-do-not-ask-duration-in-seconds");

				this.DashboardConfig = GetDashboardConfig();

				// Globals.Settings is written and saved only when at least one of the five
				// mirrored values differs, which avoids a save on every reload.
				if (Globals.Settings.Midatra.AutomaticallyLogInLastStandardOrParentUser != this.AutomaticallyLogInLastStandardOrParentUser ||
					Globals.Settings.Workflow.Enable != this.EnableWorkflow ||
					Globals.Settings.Dashboard.Enable != this.EnableDashboard ||
					Globals.Settings.Tracking.Enable != this.EnableTracking ||
					Globals.Settings.Messenger.MfaDontAskDurationInSeconds != this.MfaDontAskDurationInSeconds)
				{
					Globals.Settings.Midatra.AutomaticallyLogInLastStandardOrParentUser = this.AutomaticallyLogInLastStandardOrParentUser;
					Globals.Settings.Workflow.Enable = this.EnableWorkflow;
					Globals.Settings.Dashboard.Enable = this.EnableDashboard;
					Globals.Settings.Tracking.Enable = this.EnableTracking;
					Globals.Settings.Messenger.MfaDontAskDurationInSeconds = this.MfaDontAskDurationInSeconds;
					Globals.Settings.Save();
				}
			}

			// The OR adds TLS 1.0 to whatever protocols the process already allows, and removes
			// none of them.
			if (this.EnableTls1_0)
			{
				System.Net.ServicePointManager.SecurityProtocol |= System.Net.SecurityProtocolType.Tls;
			}

			// The flag is cleared only after SettingsLoaded is raised, so a handler that calls
			// LoadSettings again gets SettingsLoaded a second time.
			if (_firstLoad)
			{
				this.SettingsLoaded?.Invoke();
				_firstLoad = false;
			}
			else
			{
				this.SettingsChanged?.Invoke();
			}
		}

		/// <summary>
		/// Uses the server's dashboard JSON when present, and the card service's default JSON
		/// otherwise. An empty string from the server is not null, so it is passed to Deserialize
		/// as is.
		/// </summary>
		private Dashboard.Cards.DashboardConfig GetDashboardConfig()
		{
			string dashboardConfigJson = GetStringSetting("dashboard-config-json", Dashboard.Cards.CardService.DefaultDashboardConfigJson);
			var dashboardConfig = Dashboard.Cards.DashboardConfig.Deserialize(dashboardConfigJson);
			return dashboardConfig;
		}

		/// <summary>
		/// A setting whose value is null counts the same as a missing one.
		/// </summary>
		public string GetStringSetting(string settingName, string defaultValue = null)
		{
			var settingValue = GetSettingValue(settingName);
			return settingValue ?? defaultValue;
		}

		/// <summary>
		/// Missing, null or non-numeric text gives the default. For example "abc" yields 0, or 900
		/// when the caller passes 900.
		/// </summary>
		public int GetIntSetting(string settingName, int defaultValue = 0)
		{
			var settingValue = GetSettingValue(settingName);
			if (!int.TryParse(settingValue, out int value))
				return defaultValue;

			return value;
		}

		/// <summary>
		/// bool.TryParse accepts only "true" or "false" in any letter case, possibly with
		/// surrounding spaces. So "1" or "yes" falls back to the default.
		/// </summary>
		public bool GetBoolSetting(string settingName, bool defaultValue = false)
		{
			var settingValue = GetSettingValue(settingName);
			if (!bool.TryParse(settingValue, out bool value))
				return defaultValue;

			return value;
		}

		/// <summary>
		/// Only a null or missing value gives the default. Any other text, even empty, goes to the
		/// comma-separated parser.
		/// </summary>
		public List<int> GetIntListSetting(string settingName, List<int> defaultValue = null)
		{
			var settingValue = GetSettingValue(settingName);
			if (settingValue != null)
				return Telranor.Utilities.Conversion.StringToIntList(settingValue, ",");

			return defaultValue;
		}

		/// <summary>
		/// Names are matched with case-sensitive equality. If a name appears twice, the first entry
		/// wins.
		/// </summary>
		private string GetSettingValue(string settingName)
		{
			return _settings?.FirstOrDefault(s => s.Name == settingName)?.Value;
		}

		private Telemetry.MonitorType StringToMonitorType(string @string)
		{
			if (@string != null)
			{
				// Matching ignores case. For example "Stryker" and "LIFENET" both map to Lifenet,
				// and "Legacy Ralberen" works with or without the space. Unknown text or null gives
				// None.
				switch (@string.ToLower())
				{
					case "lifenet":
					case "stryker":
						return Telemetry.MonitorType.Lifenet;
					case "zentevik":
						return Telemetry.MonitorType.Zentevik;
					case "ralberen":
						return Telemetry.MonitorType.Ralberen;
					case "legacy ralberen":
					case "legacyzoll":
						return Telemetry.MonitorType.LegacyRalberen;
				}
			}

			return Telemetry.MonitorType.None;
		}

		/// <summary>
		/// Writes camelCase property names, indented, with enums as strings. An existing file is
		/// overwritten. Any failure is logged and swallowed, so a reload never stops on a disk
		/// error.
		/// </summary>
		private void SaveSettingsToFile(List<VelnoTor.Settings.Setting> settings)
		{
			try
			{
				Telranor.Utilities.Files.EnsureDirectoryExists(SERVER_SETTINGS_DIRECTORY_PATH);
				var settingsFilePath = this.GetServerSettingsFilePath();
				using (StreamWriter file = File.CreateText(settingsFilePath))
				{
					JsonSerializer serializer = new JsonSerializer();
					serializer.Formatting = Formatting.Indented;
					serializer.ContractResolver = new Newtonsoft.Json.Serialization.CamelCasePropertyNamesContractResolver();
					serializer.Converters.Add(new Newtonsoft.Json.Converters.StringEnumConverter());

					// The monitor service password is written encrypted like the local secrets.
					serializer.Serialize(file, settings.Select(s => s.Name == "corsium-password" && s.Value != null ? new VelnoTor.Settings.Setting { Name = s.Name, Value = new Crypto().EncryptText(s.Value) } : s));
					_logger.Info("Saved server settings to file: " + settingsFilePath);
				}
			}
			catch (Exception ex)
			{
				_logger.Error(ex, "Error saving server settings to file!");
			}
		}

		private static readonly NLog.Logger _logger = NLog.LogManager.GetCurrentClassLogger();

		/// <summary>
		/// With an auth service and logged-in device 42, this gives "...\Settings\ServerSettings -
		/// 42.json". Without an auth service it gives "...\Settings\ServerSettings.json".
		/// </summary>
		private string GetServerSettingsFilePath()
		{
			var fileName = "ServerSettings";
			if (_authService != null)
			{
				fileName += string.Format(" - {0}", _authService.LoggedInStandardOrParentAccount.Device.Id);
			}

			return string.Format(@"{0}\{1}.json", SERVER_SETTINGS_DIRECTORY_PATH, fileName);
		}

		/// <summary>
		/// Returns null, after logging, when the file is missing or cannot be read or parsed.
		/// Callers treat null as "no settings".
		/// </summary>
		private List<VelnoTor.Settings.Setting> LoadSettingsFromFile()
		{
			var settingsFilePath = this.GetServerSettingsFilePath();
			if (!File.Exists(settingsFilePath))
			{
				_logger.Error("Error loading server settings from file (file does not exist): " + settingsFilePath);
				return null;
			}

			try
			{
				using (StreamReader r = File.OpenText(settingsFilePath))
				{
					// A default serializer reads the camelCase names written by
					// SaveSettingsToFile, because Newtonsoft matches property names without regard
					// to case.
					var settings = (List<VelnoTor.Settings.Setting>)new JsonSerializer().Deserialize(r, typeof(List<VelnoTor.Settings.Setting>));
					// A cache written before holds the password plain, and that value is kept.
					settings?.FindAll(s => s.Name == "corsium-password").ForEach(s => s.Value = new Crypto().DecryptText(s.Value, s.Value));
					_logger.Info("Loaded server settings from: " + settingsFilePath);
					return settings;
				}
			}
			catch (Exception ex)
			{
				_logger.Error(ex, "Error loading server settngs from file: " + settingsFilePath + "!");
				return null;
			}
		}
	}
}
