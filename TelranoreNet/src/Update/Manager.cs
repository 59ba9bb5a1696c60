/*
 * Sets up and starts the update manager, pointing it at a fixed server path and a settings file
 * under the application data folder, and turns its check results into status messages and its log
 * lines into NLog entries. Both handlers are attached before the settings are loaded and the
 * manager is started, so events raised during start-up reach them. Settings holds a single Enable
 * flag that defaults to true.
 */
using System;
using Delimon.Win32.IO;
using Telranor.Utilities;
using NLog;
using Path = Delimon.Win32.IO.Path;

namespace Telranor.eNet.Update
{
    internal class Manager
    {
        private static Logger _logger = LogManager.GetCurrentClassLogger();
        private IUpdateManager _updateManager;

        public void Initialize()
        {
            _logger.Log(LogLevel.Info, "");
            _logger.Log(LogLevel.Info, "");
            _logger.Log(LogLevel.Info, "");

            // A failure while building, configuring or starting the update manager is logged by
            // its message only and swallowed, so Initialize returns normally.
            try
            {
                _updateManager = new UpdateManager();
                _updateManager.OverrideServerPath = "https://updates.example/updates/e_bridge/wyserver.wys";
                _updateManager.UpdateCheckEvent += OnUpdateCheckEvent;
                _updateManager.UpdateLogEvent += OnUpdateLogEvent;
                
                // The settings file is <app data>\e-Net\Updates\Telranor.UpdateManager.config.
                var configDirectory = Path.Combine(Telranor.Utilities.Paths.GetGdAppDataDirectory(), "e-Net");
                configDirectory = Path.Combine(configDirectory, "Updates");
                var configPath = Path.Combine(configDirectory, "Telranor.UpdateManager.config");
                _updateManager.LoadSettings(configPath);
                _updateManager.Start();
            }
            catch (Exception ex)
            {
                _logger.Log(LogLevel.Error, "Error initializing UpdateManager: " + ex.Message);
            }
        }

        private void OnUpdateCheckEvent(object sender, UpdateCheckEventArgs e)
        {
            _logger.Log(LogLevel.Info, "Update Manager Result: " + e.Result);

            // Only NoUpdate and NewUpdate post a status; any other result is just logged above.
            switch (e.Result)
            {
                case UpdateCheckResult.NoUpdate:
                    Globals.StatusManager.AddStatus(Status.Ids.NoNewUpdatesFound);
                    break;
                case UpdateCheckResult.NewUpdate:
                    Globals.StatusManager.AddStatus(Status.Ids.NewUpdateFound);
                    break;
                default:
                    break;
            }
        }

        private void OnUpdateLogEvent(object sender, LogEventArgs e)
        {
            _logger.Log(LogLevel.Info, "Update Manager Log: " + e.Message);
        }
    }

    public class Settings
    {
        public bool Enable { get; set; }
        public Settings()
        {
            Enable = true;
        }
    }
}
