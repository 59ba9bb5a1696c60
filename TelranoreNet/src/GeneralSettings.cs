using System;
using System.Collections.Generic;
using System.Net;

namespace Telranor.eNet
{
    /// <summary>
    /// The general section of the local settings: start-up, layout sizes, the proxy of the
    /// server connections, PubNub, log uploads, alarms and the AI options. Settings.Load and Save
    /// read and write it; the size events tell open screens about a size changed in the settings
    /// window before it is saved.
    /// </summary>
    public class GeneralSettings
    {
        public enum StartupPositions
        {
            LastUsed,
            Minimized,
            Maximized
        }

        private const string LAST_USED_STRING = "Last Used";
        private const string MINIMIZED_STRING = "Minimized";
        private const string MAXIMIZED_STRING = "Maximized";

        public bool LaunchOnStartup { get; set; } = true;
        public StartupPositions StartupPosition { get; set; } = StartupPositions.LastUsed;
        public TabPages StartupTabPage { get; set; } = TabPages.Home;
        public TabPageNames TabPageNames { get; } = new TabPageNames();
        public bool EnableWinClassicCompatibility { get; set; }
        public double ScrollBarWidth { get; set; } = 17;
        public int HomeScreenButtonHeight { get; set; } = 60;
        public int HomeScreenFontSize { get; set; } = 16;
        public int TabButtonSize { get; set; } = 64;
        public int TabButtonFontSize { get; set; } = 12;
        public int TabButtonImageSize { get; set; } = 32;
        public Action<int> HomeScreenButtonHeightChanged { get; set; }
        public Action<int> HomeScreenFontSizeChanged { get; set; }
        public Action<int> TabButtonSizeChanged { get; set; }
        public Action<int> TabButtonFontSizeChanged { get; set; }
        public Action<int> TabButtonImageSizeChanged { get; set; }
        public bool LogOutWhenSwitchingWindowsUsers { get; set; }
        public bool SwitchScreenOnNewCase { get; set; } = true;
        public bool UploadZippedLogFilesAsTxt { get; set; }
        /// <summary>
        /// Where UploadService posts the zipped logs, settings and databases.
        /// </summary>
        public string UploadUrl { get; set; } = "https://uploads-host.example/logs";
        public bool IsRemoteAlarmSpeakerEnabled { get; set; }
        public bool IsRemoteAlarmRelayEnabled { get; set; }
        public bool IsAlertAudioBatchingEnabled { get; set; }
        public int PubNubPresenceTimeoutInSeconds { get; set; } = 120;
        public bool PubNubUseMidatraProxySettings { get; set; } = true;
        public bool ZoomUseMidatraProxySettings { get; set; } = true;
        public bool DownloadHomeScreenConfigOnStartup { get; set; } = true;
        public bool DownloadFormTemplatesToAccountSubdirectories { get; set; }
        public LoginMode LastLoginMode { get; set; } = LoginMode.GD;
        public bool LogServiceRequests { get; set; }

        public bool EnableProxy { get; set; }
        public string ProxyAddress { get; set; } = "";
        public int ProxyPort { get; set; }
        public bool EnableProxyAuthentication { get; set; }
        public string ProxyUserName { get; set; } = "";
        public string ProxyPassword { get; set; } = "";

        public bool EnableAiDemoMode { get; set; }
        public string AiModel { get; set; } = "us.anthropic.claude-haiku-4-5-20251001-v1:0";
        /// <summary>
        /// The models that the settings window offers for AiModel.
        /// </summary>
        public static readonly List<string> SupportedAiModels = new List<string>
        {
            "us.anthropic.claude-haiku-4-5-20251001-v1:0",
            "us.anthropic.claude-3-5-haiku-20241022-v1:0",
            "anthropic.claude-3-haiku-20240307-v1:0",
            "anthropic.claude-3-sonnet-20240229-v1:0",
            "us.anthropic.claude-3-5-sonnet-20241022-v2:0"
        };
        public int AiMaxResponseTokenCount { get; set; } = 4096;
        public double AiTemperature { get; set; } = 0;
        public double AiTopp { get; set; } = 1;
        public string AiFieldMappingPrompt { get; set; } = "";
        public string AiNarrativePrompt { get; set; } = "";
        public string AwsAccessKey { get; set; } = "";
        public string AwsSecretKey { get; set; } = "";

        public string StartupPositionToString(StartupPositions startupPosition)
        {
            switch (startupPosition)
            {
                case StartupPositions.Minimized:
                    return MINIMIZED_STRING;
                case StartupPositions.Maximized:
                    return MAXIMIZED_STRING;
                default:
                    return LAST_USED_STRING;
            }
        }

        public StartupPositions StringToStartupPosition(string text)
        {
            switch (text)
            {
                case MINIMIZED_STRING:
                    return StartupPositions.Minimized;
                case MAXIMIZED_STRING:
                    return StartupPositions.Maximized;
                default:
                    return StartupPositions.LastUsed;
            }
        }

        /// <summary>
        /// The proxy that the server connections use when set to the program's own proxy
        /// settings: none when the proxy is off, else the address and port, with the user name and
        /// password when proxy authentication is on.
        /// </summary>
        public IWebProxy GetMidatraProxy()
        {
            if (!EnableProxy || string.IsNullOrEmpty(ProxyAddress))
                return null;
            var proxy = ProxyPort > 0 ? new WebProxy(ProxyAddress, ProxyPort) : new WebProxy(ProxyAddress);
            if (EnableProxyAuthentication)
                proxy.Credentials = new NetworkCredential(ProxyUserName, ProxyPassword);
            return proxy;
        }
    }

    /// <summary>
    /// The names under which the tab pages are shown in the settings window and stored in the
    /// settings file.
    /// </summary>
    public class TabPageNames
    {
        private readonly Dictionary<TabPages, string> _names = new Dictionary<TabPages, string>
        {
            { TabPages.Home, "Home" },
            { TabPages.Messages, "Messages" },
            { TabPages.VideoCall, "Video Call" },
            { TabPages.CallHistory, "Call History" },
            { TabPages.Telemetry, "Telemetry" },
            { TabPages.Tracking, "EMS Tracking" },
            { TabPages.Cases, "Cases" },
            { TabPages.Dashboard, "Dashboard" },
            { TabPages.LastUsed, "Last Used" },
        };

        public string EnumToName(TabPages tabPage, TabPages defaultTabPage = TabPages.Home)
        {
            string name;
            return _names.TryGetValue(tabPage, out name) ? name : _names[defaultTabPage];
        }

        public TabPages NameToEnum(string name, TabPages defaultTabPage)
        {
            foreach (var pair in _names)
            {
                if (pair.Value == name)
                    return pair.Key;
            }
            return defaultTabPage;
        }
    }

    /// <summary>
    /// How the last standard or parent account signed in: with a user name and password (GD) or
    /// through single sign-on.
    /// </summary>
    public enum LoginMode
    {
        GD,
        Sso
    }
}
