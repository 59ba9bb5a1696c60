using System;
using System.Xml.Linq;

namespace Telranor
{
    /// <summary>
    /// Holds the update options, starting from built-in defaults; Load overwrites only the values
    /// whose elements are present and parse.
    /// </summary>
    internal class Settings
    {
        public int ConfigVersion { get; set; }

        public bool IsUpdateEnabled { get; set; }

        public bool UpdateOnStartup { get; set; }

        public DateTime UpdateTime { get; set; }

        public int MaxRandomMinuteDelay { get; set; }

        public bool IsServiceMode { get; set; }

        public bool IsWyUpdateLogEnabled { get; set; }

        public bool UseProxy { get; set; }

        public string ProxyServer { get; set; }

        public string ProxyUser { get; set; }

        public bool IsProxyPassEncrypted { get; set; }

        public string ProxyPass { get; set; }

        public bool UseCustomServerPath { get; set; }

        public string CustomServerPath { get; set; } 

        private XElement _xmlSettings;

        /// <summary>
        /// Init with default values
        /// </summary>
        public Settings()
        {
            ConfigVersion = 0;
            IsUpdateEnabled = true;
            UpdateOnStartup = true;
            // Only the hour, minute and second are used for scheduling, so the date part carries
            // no meaning.
            UpdateTime = new DateTime(2013, 02, 20, 9, 0, 0);
            // Upper bound for the random delay; Random.Next excludes it, so 60 gives 0 to 59 extra
            // minutes.
            MaxRandomMinuteDelay = 60;
            IsServiceMode = false;
            IsWyUpdateLogEnabled = false;
            UseProxy = false;
            ProxyServer = "";
            ProxyUser = "";
            IsProxyPassEncrypted = false;
            ProxyPass = "";
            UseCustomServerPath = false;
            CustomServerPath = "";
        }

        /// <summary>
        /// Loads the settings from an xml settings file
        /// </summary>
        public bool Load(string path)
        {
            // Any failure, such as a missing file or malformed XML, returns false and keeps every
            // default, since the whole load shares one catch.
            try
            {
                // Settings are read as direct child elements of the root, so nested elements are
                // not found.
                _xmlSettings = XElement.Load(path);

                ConfigVersion = Get("config_version", ConfigVersion);
                IsUpdateEnabled = Get("enable_updates", IsUpdateEnabled);
                UpdateOnStartup = Get("update_on_startup", UpdateOnStartup);
                UpdateTime = Get("update_time", UpdateTime);
                MaxRandomMinuteDelay = Get("max_random_delay", MaxRandomMinuteDelay);
                IsServiceMode = Get("service_mode", IsServiceMode);
                IsWyUpdateLogEnabled = Get("enable_wyupdate_log", IsWyUpdateLogEnabled);
                UseProxy = Get("use_proxy", UseProxy);
                ProxyServer = Get("proxy_server", ProxyServer);
                ProxyUser = Get("proxy_user", ProxyUser);
                IsProxyPassEncrypted = Get("is_proxy_pass_encrypted", IsProxyPassEncrypted);
                ProxyPass = Get("proxy_pass", ProxyPass);
                UseCustomServerPath = Get("use_custom_server_path", UseCustomServerPath);
                CustomServerPath = Get("custom_server_path", CustomServerPath);

                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Gets a false / true value from the XML settings file, if it exists, otherwise returns the default value
        /// </summary>
        public bool Get(string settingName, bool defaultValue)
        {
            // A missing element makes Element return null, and reading Value then throws, which is
            // how the default is chosen.
            try
            {
                var stringValue = _xmlSettings.Element(settingName).Value;
                return StringToBool(stringValue);
            }
            catch
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// Converts a string value into a bool
        /// </summary>
        /// <param name="value">"yes", "true", "1"</param>
        private bool StringToBool(string value)
        {
            // Any text other than yes, true or 1 (case-insensitive for the words) reads as false,
            // so a present but misspelled value is false rather than the default.
            if (string.Compare(value, "YES", ignoreCase: true) == 0 || 
                string.Compare(value, "TRUE", ignoreCase: true) == 0 ||
                value == "1")
                return true;
            return false;
        }

        /// <summary>
        /// Gets a DateTime value from the XML settings file, if it exists, otherwise returns the default value
        /// </summary>
        public DateTime Get(string settingName, DateTime defaultValue)
        {
            try
            {
                var stringValue = _xmlSettings.Element(settingName).Value;
                // Parsed with the current culture, so a time written for one locale may fail
                // elsewhere and fall back to the default.
                return DateTime.Parse(stringValue);
            }
            catch
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// Gets an int value from the XML settings file, if it exists, otherwise returns the default value
        /// </summary>
        public int Get(string settingName, int defaultValue)
        {
            try
            {
                var stringValue = _xmlSettings.Element(settingName).Value;
                // Non-numeric or out-of-range text throws and falls back to the default.
                return int.Parse(stringValue);
            }
            catch
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// Gets a string value from the XML settings file, if it exists, otherwise returns the default value
        /// </summary>
        public string Get(string settingName, string defaultValue)
        {
            try
            {
                // An empty element returns an empty string, not the default.
                return _xmlSettings.Element(settingName).Value;
            }
            catch
            {
                return defaultValue;
            }
        }
    }
}
