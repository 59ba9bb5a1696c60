/*
 * Holds the messenger options with their defaults, and turns the chosen server address into the
 * matching service endpoints. The constructor fills a table of named preset addresses and selects
 * the production one. GetServerType compares ServerAddress with the URL constants, and each
 * service getter switches on that result, so every endpoint follows from that one string. An
 * address that matches no constant exactly makes the URL getters return empty strings, while the
 * environment name falls back to development.
 */
using Telranor.Utilities;
using System.Collections.Generic;
using System.Security.Policy;

namespace Telranor.eNet.Messenger
{
    public class Settings
    {
        /// <summary>
        /// These base addresses are what GetServerType matches against. PRODUCTION and PRIMARY are
        /// different strings, so they give different server types, each with its own set of service
        /// hosts.
        /// </summary>
        private static readonly string PRODUCTION_SERVER_URL = "https://www.appserver.example/";
        private static readonly string PRIMARY_SERVER_URL = "https://production.appserver.example/";
        private static readonly string SECONDARY_SERVER_URL = "https://failover.appserver.example/";
        private static readonly string STAGING_SERVER_URL = "https://staging.appserver.example/";
        private static readonly string DEVELOPMENT_SERVER_URL = "https://development.appserver.example/";
        
        /// <summary>
        /// The local addresses use plain http. For Localhost, the midatra and workflow getters
        /// return a different port, 63803, rather than this one.
        /// </summary>
        private static readonly string LOCALHOST_SERVER_URL = "http://localhost:1794/";
        private static readonly string LOCAL_SERVER_URL = "http://local-midatra.appserver.example/";
        
        public bool Enable { get; set; }
        public string ServerAddress { get; set; }
        /// <summary>
        /// Maps display names to addresses. Dictionary.Add throws on a duplicate key, so each
        /// preset name can be added only once.
        /// </summary>
        public Dictionary<string, string> ServerAddressPresets { get; set; }
        public int CheckForNewMessagesInterval { get; set; }
        public int GetMessageStatusInterval { get; set; }
        public bool MaximizeWhenAutoSending { get; set; }

        public string VideoDeviceName { get; set; }
        public string AudioDeviceName { get; set; }
        public int MaxVideoDuration { get; set; }

        public int FrameWidth { get; set; }
        public int FrameHeight { get; set; }
        public int BitCount { get; set; }
        public int Framerate { get; set; }
        public int VideoBitrate { get; set; }
        public bool DownloadSettingsFromServer { get; set; }
        /// <summary>
        /// This is the only property with an initializer, and the constructor does not set it, so
        /// it starts as true.
        /// </summary>
        public bool UseMidatraProxySettings { get; set; } = true;
        /// <summary>
        /// This is a readonly field rather than a property, so it cannot be reassigned after
        /// construction.
        /// </summary>
        public readonly string PubNubAppName = "e-bridge-windows";
        public bool EnableLoginUsernameFilter { get; set; }
        public int MfaDontAskDurationInSeconds { get; set; }

        /// <summary>
        /// Sets the defaults that apply before anything else overwrites these properties.
        /// </summary>
        public Settings()
        {
            Enable = true;
            // Each instance builds its own dictionary, so changing one object's presets does not
            // affect another.
            ServerAddressPresets = new Dictionary<string, string>();
            // Choosing "None" sets ServerAddress to an empty string. That matches no constant, so
            // GetServerType returns Undefined and the URL getters return "".
            ServerAddressPresets.Add("None", "");
            ServerAddressPresets.Add("Production", PRODUCTION_SERVER_URL);
            ServerAddressPresets.Add("Staging", STAGING_SERVER_URL);
            ServerAddressPresets.Add("Development", DEVELOPMENT_SERVER_URL);
            ServerAddressPresets.Add("LocalHost", LOCALHOST_SERVER_URL);
            ServerAddressPresets.Add("Primary", PRIMARY_SERVER_URL);
            ServerAddressPresets.Add("Secondary", SECONDARY_SERVER_URL);
            // The stored address must equal one of the URL constants exactly, including the
            // trailing slash, for GetServerType to recognize it.
            ServerAddress = ServerAddressPresets["Production"];
            CheckForNewMessagesInterval = 17; // seconds
            GetMessageStatusInterval = 11; // seconds
            MaximizeWhenAutoSending = true;

            MaxVideoDuration = 30;

            FrameWidth = 640;
            FrameHeight = 480;
            BitCount = 12;
            Framerate = 30;
            // This value is in bits per second.
            VideoBitrate = 2000000; // 2 mbs
            DownloadSettingsFromServer = true;

            // 30 days = 30 * 24 * 3600 = 2592000 seconds.
            MfaDontAskDurationInSeconds = 2592000; // 30 days
        }

        /// <summary>
        /// This is an exact, case-sensitive string comparison. For example, the production address
        /// without its trailing slash gives Undefined, and every service URL getter then returns an
        /// empty string. LOCAL_SERVER_URL is not among the presets, so Local only results from an
        /// address set directly.
        /// </summary>
        public ServerType GetServerType()
        {
            if (ServerAddress == PRODUCTION_SERVER_URL)
            {
                return ServerType.Production;
            }

            if (ServerAddress == PRIMARY_SERVER_URL)
            {
                return ServerType.Primary;
            }

            if (ServerAddress == SECONDARY_SERVER_URL)
            {
                return ServerType.Secondary;
            }

            if (ServerAddress == STAGING_SERVER_URL)
            {
                return ServerType.Staging;
            }

            if (ServerAddress == DEVELOPMENT_SERVER_URL)
            {
                return ServerType.Development;
            }

            if (ServerAddress == LOCALHOST_SERVER_URL)
            {
                return ServerType.Localhost;
            }

            if (ServerAddress == LOCAL_SERVER_URL)
            {
                return ServerType.Local;
            }

            // A null or empty ServerAddress also ends up here, because neither compares equal to
            // any non-empty constant.
            return ServerType.Undefined;
        }

        public string GetMidatraServiceUrl()
        {
            // GetServerType runs again on every call, so a change to ServerAddress takes effect on
            // the next call with no cached value to clear.
            switch (GetServerType())
            {
                case ServerType.Production:
                    return "https://midatra.appserver.example";
                case ServerType.Primary:
                    return "https://production-midatra.appserver.example";
                case ServerType.Secondary:
                    return "https://failover-midatra.appserver.example";
                case ServerType.Staging:
                    return "https://staging-midatra.appserver.example";
                case ServerType.Development:
                    return "https://development-midatra.appserver.example";
                case ServerType.Localhost:
                    return "http://localhost:63803";
                case ServerType.Local:
                    return "http://local-midatra.appserver.example";
                case ServerType.Undefined:
                default:
                    // Undefined returns an empty string rather than null, so callers get "" when
                    // the address is not recognized.
                    return "";
            }
        }

        /// <summary>
        /// Localhost and Local share the development messaging host here. In the other service
        /// getters they get their own local addresses.
        /// </summary>
        public string GetSignalrServiceUrl()
        {
            switch (GetServerType())
            {
                case ServerType.Production:
                    return "https://messaging.appserver.example";
                case ServerType.Primary:
                    return "https://production-messaging.appserver.example";
                case ServerType.Secondary:
                    return "https://failover-messaging.appserver.example";
                case ServerType.Staging:
                    return "https://staging-messaging.appserver.example";
                case ServerType.Development:
                    return "https://development-messaging.appserver.example";
                case ServerType.Localhost:
                    return "https://development-messaging.appserver.example";
                case ServerType.Local:
                    return "https://development-messaging.appserver.example";
                case ServerType.Undefined:
                default:
                    return "";
            }
        }

        /// <summary>
        /// For Localhost and Local these cases return the same addresses as GetMidatraServiceUrl,
        /// so both services point at one local host.
        /// </summary>
        public string GetWorkflowServiceUrl()
        {
            switch (GetServerType())
            {
                case ServerType.Production:
                    return "https://workflow.appserver.example";
                case ServerType.Primary:
                    return "https://production-workflow.appserver.example";
                case ServerType.Secondary:
                    return "https://failover-workflow.appserver.example";
                case ServerType.Staging:
                    return "https://staging-workflow.appserver.example";
                case ServerType.Development:
                    return "https://development-workflow.appserver.example";
                case ServerType.Localhost:
                    return "http://localhost:63803";
                case ServerType.Local:
                    return "http://local-midatra.appserver.example";
                case ServerType.Undefined:
                default:
                    return "";
            }
        }

        /// <summary>
        /// The channel name is the environment name. For example, the Primary address gives the
        /// channel "production", the same channel as Production and Secondary.
        /// </summary>
        public string GetPubNubServerChannelName()
        {
            return GetPunNubEnvironmentName();
        }

        /// <summary>
        /// Primary and Secondary share the production environment. Localhost, Local and Undefined
        /// all fall through to development.
        /// </summary>
        public string GetPunNubEnvironmentName()
        {
            // Localhost has no case of its own. Like Development, it reaches the default branch
            // and gives "development".
            switch (GetServerType())
            {
                case ServerType.Production:
                case ServerType.Primary:
                case ServerType.Secondary:
                    return "production";
                case ServerType.Staging:
                    return "staging";
                case ServerType.Undefined:
                case ServerType.Local:
                default:
                    return "development";
            }
        }
    }
}
