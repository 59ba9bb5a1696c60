using System;
using System.Linq;
using System.Timers;
using System.Reflection;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;

namespace Telranor
{
    /// <summary>
    /// Simplifies interfaceing with wyUpdate in your app if you want to do a silent update check
    /// and / or use the update manager in .NET service mode
    /// </summary>
    public class UpdateManager : IUpdateManager
    {
        /// <summary>
        /// Gets called when the current update check has completed
        /// </summary>
        public event EventHandler<UpdateCheckEventArgs> UpdateCheckEvent;

        /// <summary>
        /// Gets called when a log event occurs
        /// </summary>
        public event EventHandler<LogEventArgs> UpdateLogEvent;

        /// <summary>
        /// If set, overrides the wyUpdate update server path with what is in this variable
        /// </summary>
        public string OverrideServerPath { get; set; }

        /// <summary>
        /// Attempts to load settings from the default path "Telranor.UpdateManager.config"
        /// where "Telranor.UpdateManager.dll" is located
        /// </summary>
        public bool LoadSettings()
        {
            var assemblyPath = Assembly.GetAssembly(typeof(UpdateManager)).Location;
            var directory = Path.GetDirectoryName(assemblyPath);
            var path = Path.Combine(directory, "Telranor.UpdateManager.config");
            return LoadSettings(path);
        }

        /// <summary>
        /// Load the update settings from a file
        /// </summary>
        /// <param name="path">Fully qualified path to update settings file</param>
        public bool LoadSettings(string path)
        {
            // Logs the version before loading so it appears even when loading fails.
            LogVersion();

            // Copy the default settings file from Telranor.UpdateManager_sample.config to path if it doesn't exist
            HandleSampleSettingsFile(path);

            // Load the current settings
            var result = _settings.Load(path);
            if (result)
            {
                OnUpdateLogEvent("Success loading update settings from: " + path);
            }
            else
            {
                OnUpdateLogEvent("Error loading update settings from: " + path);
                OnUpdateLogEvent("Using default settings.");
            }
            // Logged on success and failure alike, so the log always shows the values actually in
            // use.
            LogSettings();

            return result;
        }

        /// <summary>
        /// Copy's Telranor.UpdateManager_sample.config to Telranor.UpdateManager.config
        /// if the settings file doesn't exist
        /// </summary>
        private void HandleSampleSettingsFile(string settingsPath)
        {
            if (File.Exists(settingsPath))
                return;

            OnUpdateLogEvent("Settings file doesn't exist: " + settingsPath);
            // Replace changes every ".config" in the path, including any in directory names, not
            // only the extension.
            var sampleFilePath = settingsPath.Replace(".config", "_sample.config");
            try
            {
                OnUpdateLogEvent("Copying sample settings file " + sampleFilePath + " to " + settingsPath);
                // overwrite false keeps an existing file; a missing sample only logs the error and
                // Load then uses defaults.
                File.Copy(sampleFilePath, settingsPath, overwrite: false);
            }
            catch (Exception exception)
            {
                OnUpdateLogEvent("Error copying sample settings file: " + exception.Message);
            }
        }

        /// <summary>
        /// Logs all the settings
        /// </summary>
        private void LogSettings()
        {
            OnUpdateLogEvent("Settings:");
            OnUpdateLogEvent("\tConfig Version: " + _settings.ConfigVersion);
            OnUpdateLogEvent("\tEnable updates: " + BoolToString(_settings.IsUpdateEnabled));
            OnUpdateLogEvent("\tUpdate on startup: " + BoolToString(_settings.UpdateOnStartup));
            OnUpdateLogEvent("\tUpdate time: " + _settings.UpdateTime.ToShortTimeString());
            OnUpdateLogEvent("\tMax random minute delay: " + _settings.MaxRandomMinuteDelay);
            OnUpdateLogEvent("\tService mode: " + BoolToString(_settings.IsServiceMode));
            OnUpdateLogEvent("\tEnable wyupdate log: " + BoolToString(_settings.IsWyUpdateLogEnabled));
            OnUpdateLogEvent("\tUse proxy: " + BoolToString(_settings.UseProxy));
            OnUpdateLogEvent("\tProxy server: " + _settings.ProxyServer);
            OnUpdateLogEvent("\tProxy user: " + _settings.ProxyUser);
            // Only whether a password is set is logged, never the value.
            OnUpdateLogEvent("\tProxy pass: " + (string.IsNullOrEmpty(_settings.ProxyPass) ? "" : "********"));
            OnUpdateLogEvent("\tIs proxy pass encrypted: " + BoolToString(_settings.IsProxyPassEncrypted));
            OnUpdateLogEvent("\tUse custom server path: " + BoolToString(_settings.UseCustomServerPath));
            OnUpdateLogEvent("\tCustom server path: " + _settings.CustomServerPath);
        }

        /// <summary>
        /// Converts a bool value into a YES or NO
        /// </summary>
        private string BoolToString(bool value)
        {
            if (value)
                return "YES";
            else
                return "NO";
        }

        /// <summary>
        /// Start the update check & updating (call last)
        /// </summary>
        public void Start()
        {
            // The startup check runs even when IsUpdateEnabled is false; that flag only controls
            // the daily timer.
            if (_settings.UpdateOnStartup)
                CheckForUpdatesAndUpdate();

            if (_settings.IsUpdateEnabled)
                ScheduleNextUpdateCheck();
        }

        /// <summary>
        /// Configures the update check to run with .NET update service mode
        /// </summary>
        /// <param name="set">true if running with .NET update service mode</param>
        public void SetServiceMode(bool set)
        {
            _settings.IsServiceMode = set;
        }

        /// <summary>
        /// Set this to enable or disable wyUpdate logging
        /// </summary>
        public void EnableLogging(bool enable)
        {
            _settings.IsWyUpdateLogEnabled = enable;
        }

        /// <summary>
        /// If you don't want everyone hitting your version interface at the same time, enter
        /// the max random minutes here so every user can be more evenly distributed
        /// </summary>
        public void SetRandomMinuteDelay(int maxMinuteDelay)
        {
            _settings.MaxRandomMinuteDelay = maxMinuteDelay;
        }

        /// <summary>
        /// Sets the time of day you want the daily update to check
        /// </summary>
        public void SetUpdateTime(DateTime time)
        {
            _settings.UpdateTime = time;
            OnUpdateLogEvent("Update check time set to: " + time.ToShortTimeString());
            // Reschedules the running timer at once, even if Start was never called.
            ScheduleNextUpdateCheck();
        }

		/// <summary>
		/// Logs the version of this assembly
		/// </summary>
		private void LogVersion()
		{
            string version = Assembly.GetAssembly(typeof(UpdateManager)).GetName().Version.ToString();

			OnUpdateLogEvent("UpdateManager.dll version: " + version);
		}

        /// <summary>
        /// Starts the timer that checks updates on a specifc time
        /// </summary>
        public void StartUpdateCheckTimer()
        {
            ScheduleNextUpdateCheck();
        }

        /// <summary>
        /// Call this when shutting down your app / service to stop the update check timer
        /// if it is running
        /// </summary>
        public void Stop()
        {
            // Stops only future checks; a wyUpdate process already running in the worker is not
            // cancelled.
            _updateCheckTimer.Stop();
            OnUpdateLogEvent("Update check timer stopped.");
        }

        protected virtual void OnUpdateCheckEvent(UpdateCheckResult result)
        {
            UpdateCheckEventArgs updateArgs = new UpdateCheckEventArgs();
            updateArgs.Result = result;
            if (UpdateCheckEvent != null)
            {
                UpdateCheckEvent(this, updateArgs);
            }
        }

        protected virtual void OnUpdateLogEvent(string message)
        {
            LogEventArgs logEventArgs = new LogEventArgs();
            logEventArgs.Message = message;
            if (UpdateLogEvent != null)
            {
                UpdateLogEvent(this, logEventArgs);
            }
        }

        #region Interface functions

        /// <summary>
        /// Checks if an update is available and if there is one available
        /// wyupdate will display the update window to the end user.
        /// 
        /// UpdateCheckEvent will be called when the update check is complete
        /// </summary>
        public bool CheckForUpdatesAndUpdate()
        {
            OnUpdateLogEvent("Checking for updates and updating if available...");
            // In service mode the check runs silently first and the service update only starts
            // when an update is found.
            if (_settings.IsServiceMode)
                return StartBackgroundProcess(UpdateType.CheckAndUpdateSerivce);
            return StartBackgroundProcess(UpdateType.CheckAndUpdate);
        }

        /// <summary>
        /// Just checks if an update is available, silently.
        /// If an update is avaliable, UpdateCheckEvent will be called with UpdateCheckResult.NewUpdate
        /// 
        /// UpdateCheckEvent will be called when the update check is complete
        /// </summary>
        public bool JustCheckForUpdates()
        {
            OnUpdateLogEvent("Just checking for updates...");
            return StartBackgroundProcess(UpdateType.JustCheck);
        }

        /// <summary>
        /// Updates the .NET service (if already checked for updates)
        /// </summary>
        public bool UpdateService()
        {
            OnUpdateLogEvent("Updating service...");
            return StartBackgroundProcess(UpdateType.UpdateService);
        }

        #endregion
        
        /// <summary>
        /// Fires once per scheduling; DelayTimerElapsed rearms it, giving one check a day.
        /// </summary>
        private Timer _updateCheckTimer = new Timer();

        /// <summary>
        /// Wraps StartBackgroundProcess() and RunWorkerCompleted() for the individual actions
        /// </summary>
        private BackgroundWorker _backgroundWorker = new BackgroundWorker();

        /// <summary>
        /// Holds the initial update check settings
        /// </summary>
        private Settings _settings = new Settings();

        public UpdateManager()
        {
            // Setup the timer that can be triggered at a set time every day
            _updateCheckTimer.AutoReset = false;
            _updateCheckTimer.Elapsed += DelayTimerElapsed;
        
            _backgroundWorker.DoWork += DoWork;
            _backgroundWorker.RunWorkerCompleted += RunWorkerCompleted;
        }

        /// <summary>
        /// Handles the various update operations
        /// </summary>
        private void DoWork(object sender, DoWorkEventArgs e)
        {
            // Check & update
            switch ((UpdateType)e.Argument)
            {
                case UpdateType.CheckAndUpdate:
                    e.Result = RunWyUpdate("/quickcheck /noerr");
                    break;

                case UpdateType.JustCheck:
                    e.Result = RunWyUpdate("/quickcheck /justcheck /noerr");
                    break;

                case UpdateType.UpdateService:
                    e.Result = RunWyUpdate("/fromservice");
                    break;

                // If the silent check reports anything other than NewUpdate, that result is
                // reported and no update is started.
                case UpdateType.CheckAndUpdateSerivce:
                    // First check silently
                    e.Result = RunWyUpdate("/quickcheck /justcheck /noerr");
                    
                    // If the check returns new update, run update as normal
                    if ((UpdateCheckResult)e.Result == UpdateCheckResult.NewUpdate)
                        e.Result = RunWyUpdate("/fromservice");
                    break;
            }
        }

        /// <summary>
        /// Hit after the update check has completed
        /// wyUpdate lets you know if an update is available and a summary of what changed
        /// if check for updates and update is called
        /// </summary>
        private void RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Raised on the thread that started the worker when it has a synchronization context;
            // otherwise on a pool thread.
            OnUpdateCheckEvent((UpdateCheckResult)e.Result);
        }

        /// <summary>
        /// Logs the update check result
        /// </summary>
        private void LogUpdateCheckResult(UpdateCheckResult result)
        {
            switch (result)
            {
                case UpdateCheckResult.Exception:
                    {
                        OnUpdateLogEvent("Exception checking for updates.");
                        break;
                    }

                case UpdateCheckResult.NoUpdate:
                    {
                        OnUpdateLogEvent("No new updates found.");
                        break;
                    }

                case UpdateCheckResult.Error:
                    {
                        OnUpdateLogEvent("Error checking for updates.");
                        break;
                    }

                case UpdateCheckResult.NewUpdate:
                    {
                        OnUpdateLogEvent("New update found.");
                        break;
                    }

                case UpdateCheckResult.UpdateCanceled:
                    {
                        OnUpdateLogEvent("Update canceled.");
                        break;
                    }

                default:
                    {
                        OnUpdateLogEvent("Uknown return code encountered: " + result);
                        break;
                    }
            }
        }

        /// <summary>
        /// Hit after the specified time has elapsed and sets up the next update check event
        /// </summary>
        private void DelayTimerElapsed(object sender, ElapsedEventArgs e)
        {
            // Update
            CheckForUpdatesAndUpdate();

            // Setup next update event
            ScheduleNextUpdateCheck();
        }

        /// <summary>
        /// Call this after the first update check to schedule a daily update check
        /// </summary>
        private void ScheduleNextUpdateCheck()
        {
            DateTime currentTime = DateTime.Now;
            // Today's date with the configured time of day; the date of UpdateTime is ignored.
            DateTime scheduledTime = new DateTime(currentTime.Year, DateTime.Now.Month, DateTime.Now.Day, _settings.UpdateTime.Hour, _settings.UpdateTime.Minute, _settings.UpdateTime.Second);

            // Schedule for the next day
            scheduledTime += TimeSpan.FromDays(1);

            // Multi-user update check
            scheduledTime += TimeSpan.FromMinutes(new Random().Next(_settings.MaxRandomMinuteDelay));

            // Get time span till start event
            var timeSpanTillStart = scheduledTime - DateTime.Now;
            // Guard so the timer interval is never zero or negative.
            if (timeSpanTillStart.TotalMilliseconds <= 0)
                timeSpanTillStart = TimeSpan.FromDays(1);

            OnUpdateLogEvent("Next update check scheduled for: " + (DateTime.Now + timeSpanTillStart));

            // Setup timer
            _updateCheckTimer.Interval = timeSpanTillStart.TotalMilliseconds;
            _updateCheckTimer.Start();
        }

        /// <summary>
        /// Starts updates in the background in a specific mode
        /// </summary>
        private bool StartBackgroundProcess(UpdateType updateType)
        {
            // Only one wyUpdate run at a time; a timer tick during a manual check is dropped and
            // returns false, not queued.
            if (_backgroundWorker.IsBusy)
            {
                OnUpdateLogEvent("Cannot run background process (another process in progress)!");
                return false;
            }

            _backgroundWorker.RunWorkerAsync(updateType);
            return true;
        }

        /// <summary>
        /// Removes double quotes so a value cannot break out of its quoted argument
        /// </summary>
        private static string StripQuotes(string value)
        {
            return value == null ? "" : value.Replace("\"", "");
        }

        /// <summary>
        /// Runs the actual wyUpdate check and update process
        /// </summary>
        private UpdateCheckResult RunWyUpdate(string commandLine)
        {
            string logCommandLine = commandLine;

            // Proxy
            if (_settings.UseProxy)
            {
                // Quotes are stripped from every value so none can close its quoted argument and
                // inject extra switches.
                string strProxy = string.Format(" -proxy:\"{0}\" -proxyp:\"{1}\" -proxyu:\"{2}\"",
                    StripQuotes(_settings.ProxyServer), StripQuotes(_settings.ProxyPass), StripQuotes(_settings.ProxyUser));

                commandLine += strProxy;
                // Same arguments with the password masked, used only for logging.
                logCommandLine += string.Format(" -proxy:\"{0}\" -proxyp:\"{1}\" -proxyu:\"{2}\"",
                    StripQuotes(_settings.ProxyServer), "********", StripQuotes(_settings.ProxyUser));
            }

            // Override the server file path
            string strServer = "";
            if (!string.IsNullOrEmpty(OverrideServerPath))
                strServer = string.Format(" -server=\"{0}\"", StripQuotes(OverrideServerPath));

            // Custom server path via config file
            if (_settings.UseCustomServerPath)
                strServer = string.Format(" -server=\"{0}\"", StripQuotes(_settings.CustomServerPath));
     

            // Add the server parameter
            if (!string.IsNullOrEmpty(strServer))
            {
                commandLine += strServer;
                logCommandLine += strServer;
            }

            var startInfo = new ProcessStartInfo();
            // wyUpdate.exe is expected beside this assembly; with UseShellExecute left at its
            // default the working directory is where it is found.
            startInfo.WorkingDirectory = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
            startInfo.FileName = "wyUpdate.exe";

            // Add wyUpdate logging if enabled (any general logging + update information from wyUpdate)
            if (_settings.IsWyUpdateLogEnabled)
            {
                AddLoggingToCommandLine(ref commandLine, startInfo.WorkingDirectory);
                // Both strings get the log switch so the logged command line matches the one run.
                AddLoggingToCommandLine(ref logCommandLine, startInfo.WorkingDirectory);
            }

            // Add the built up commandline
            startInfo.Arguments = commandLine;

            startInfo.WindowStyle = ProcessWindowStyle.Normal;

            try
            {
                OnUpdateLogEvent("Running: " + startInfo.WorkingDirectory + "\\" + startInfo.FileName);
                OnUpdateLogEvent("Command Line: " + logCommandLine);
                // Blocks the worker thread until wyUpdate exits, which in visible mode may wait on
                // the user.
                var process = Process.Start(startInfo);

                // Wait for the process to exit
                process.WaitForExit();

                // The exit code maps straight to UpdateCheckResult; codes outside the enum are
                // logged as unknown and passed on unchanged.
                UpdateCheckResult result = (UpdateCheckResult)process.ExitCode;
                LogUpdateCheckResult(result);

                return result;
            }
            catch (Exception e)
            {
                OnUpdateLogEvent("Update check excpetion: " + e.Message);
                // Covers launch failures such as a missing wyUpdate.exe, reported as Exception
                // (-1), never a real exit code.
                return UpdateCheckResult.Exception;
            }
        }

        /// <summary>
        /// Adds logging to a file in a specific directory
        /// </summary>
        private void AddLoggingToCommandLine(ref string commandLine, string directory)
        {
            string fileName;
            string wyCommandLogFile;

            // The /fromservice run logs through /logfile to its own file; check runs write update
            // details through /outputinfo.
            if (commandLine.Contains("/fromservice"))
            {
                fileName = "wyUpdateServiceLog.txt";
                wyCommandLogFile = " /logfile=\"";
            }
            else
            {
                fileName = "wyUpdateLog.txt";
                wyCommandLogFile = " /outputinfo=\"";
            }

            commandLine += wyCommandLogFile + Path.Combine(directory, fileName) + "\"";
        }
    }

    /// <summary>
    /// Selects the wyUpdate switches used in DoWork; passed to the worker as its argument.
    /// </summary>
    internal enum UpdateType
    {
        CheckAndUpdate,
        JustCheck,
        UpdateService,
        CheckAndUpdateSerivce,
    }

    /// <summary>
    /// Values equal the wyUpdate exit codes, except Exception, which is produced here when the
    /// process cannot run.
    /// </summary>
    public enum UpdateCheckResult
    {
        Exception = -1,
        NoUpdate = 0,                                   // No new updates were found
        Error = 1,
        NewUpdate = 2,                                  // When /justcheck, it means a new update is available
        UpdateCanceled = 3,                             // A new update was available, but the user dismisssed the update dialog.
    }

    public interface IUpdateManager
    {
        string OverrideServerPath { get; set; }

        event EventHandler<UpdateCheckEventArgs> UpdateCheckEvent;
        event EventHandler<LogEventArgs> UpdateLogEvent;

        bool LoadSettings();
        bool LoadSettings(string path);

        void Start();
        void SetServiceMode(bool set);
        void EnableLogging(bool enable);
        void SetRandomMinuteDelay(int maxMinuteDelay);
        void SetUpdateTime(DateTime time);
        void StartUpdateCheckTimer();
        void Stop();

        bool JustCheckForUpdates();
        bool UpdateService();
        bool CheckForUpdatesAndUpdate();
    }
}
