/*
 * Runs an external updater executable to check for and install updates, once a day and whenever a
 * push message asks for a check. A check first moves any earlier downloaded update file into a
 * temp folder and fills the update-file URL from server settings if the caller gave none. It then
 * builds the updater's command line from the options and waits for the process on a thread-pool
 * thread, so the dispatcher stays responsive. A quiet check that finds updates is repeated with
 * the GUI shown, and an "already running" result puts the moved update file back.
 */
using System.IO;
using System.Threading.Tasks;
using System.Windows.Threading;
using Telranor.Utilities;
using NLog;
using PubNubSdk;

namespace Telranor.eNet.Updates
{
    public class UpdateOptions
    {
        public UpdateOptions()
        {
        }

        public string UpdateFileUrl { get; set; }
        public bool ForceUpdate { get; set; }
        /// <summary>
        /// True selects the quiet "/justcheck" mode, unless ForceUpdate is set.
        /// </summary>
        public bool HideGuiWhenNoUpdatesAvailable { get; set; } = true;
    }

    public class UpdateService
    {
        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();
        private readonly ServerSettingsService _serverSettingsService;
        private readonly string _updaterPath;
        private readonly string _localUpdateFilePath;
        private readonly string _localUpdateTempFilePath;
        private readonly DispatcherTimer _updateTimer;

        public UpdateService(IPubNubService pubNubService, ServerSettingsService serverSettingsService)
        {
            _serverSettingsService = serverSettingsService;
            _updaterPath = Path.Combine(Paths.GetGdProgramFilesDirectory(), "e-Net", "midatra-updater.exe");
            _localUpdateFilePath = Path.Combine(Paths.GetGdAppDataDirectory(), "e-Net", "Updates", "updates.aiu");
            _localUpdateTempFilePath = Path.Combine(Paths.GetGdAppDataDirectory(), "e-Net", "Updates", "Temp", "updates.aiu");

            // The daily tick and push messages both start a check with fresh options, so nothing
            // from an earlier check carries over.
            _updateTimer = new DispatcherTimer { Interval = System.TimeSpan.FromDays(1) };
            _updateTimer.Start();
            _updateTimer.Tick += async (sender, args) => { await CheckForUpdates(new UpdateOptions()); };

            if (pubNubService != null)
            {
                pubNubService.ReceivedCheckForUpdateMessage += async message =>
                {
                    await CheckForUpdates(new UpdateOptions() { UpdateFileUrl = message.UpdateFileUrl, ForceUpdate = message.ForceUpdate });
                };
            }
        }

        public async Task Configure()
        {
            await RunUpdateProcessAsync("/configure");
        }

        public async Task<ReturnCode> CheckForUpdates(UpdateOptions options)
        {
            // The local update file is moved aside before each check, replacing an older temp
            // copy. RunUpdateProcess moves it back only when the updater reports it is already
            // running and no new file has been written.
            if (File.Exists(_localUpdateFilePath))
            {
                if (File.Exists(_localUpdateTempFilePath))
                {
                    File.Delete(_localUpdateTempFilePath);
                }
                else
                {
                    string directory = Path.Combine(Paths.GetGdAppDataDirectory(), "e-Net", "Updates", "Temp");
                    if (!Directory.Exists(directory))
                    {
                        Directory.CreateDirectory(directory);
                    }
                }

                File.Move(_localUpdateFilePath, _localUpdateTempFilePath);
            }

            if (!EnsureUpdateFileUrlIsPopulated(options))
            {
                return ReturnCode.ErrorGettingUpdateFileUrl;
            }

            string commandArgs = GetCommandArgs(options);
            ReturnCode returnCode = await RunUpdateProcessAsync(commandArgs);

            // With default options, "/justcheck -url ..." returns UpdatesAvailable, so the flag is
            // cleared and the check is repeated as "/checknow -url ...". The second call cannot
            // recurse again because the flag is now false.
            if (!options.ForceUpdate && options.HideGuiWhenNoUpdatesAvailable && returnCode == ReturnCode.UpdatesAvailable)
            {
                options.HideGuiWhenNoUpdatesAvailable = false;
                return await CheckForUpdates(options);
            }

            return returnCode;
        }

        private bool EnsureUpdateFileUrlIsPopulated(UpdateOptions options)
        {
            if (!string.IsNullOrEmpty(options.UpdateFileUrl))
            {
                return true;
            }

            // This changes the caller's options, so the recursive call reuses the URL already
            // found.
            options.UpdateFileUrl = _serverSettingsService.UpdateFileUrl;
            return !string.IsNullOrEmpty(options.UpdateFileUrl);
        }

        private string GetCommandArgs(UpdateOptions options)
        {
            string commandArgs = "";
            if (options.ForceUpdate)
            {
                commandArgs += "/silentall -nofreqcheck -showaitdlg";
            }
            else if (options.HideGuiWhenNoUpdatesAvailable)
            {
                commandArgs += "/justcheck";
            }
            else
            {
                commandArgs += "/checknow";
            }

            if (!string.IsNullOrEmpty(options.UpdateFileUrl))
            {
                // Double quotes are stripped so the URL cannot end the quoted argument early.
                commandArgs += " -url \"" + options.UpdateFileUrl.Replace("\"", "") + "\"";
            }

            return commandArgs;
        }

        private async Task<ReturnCode> RunUpdateProcessAsync(string commandArguments)
        {
            return await Task.Run(() =>
            {
                return RunUpdateProcess(commandArguments);
            });
        }

        private ReturnCode RunUpdateProcess(string commandArguments)
        {
            // Stays ErrorStartingProcess when the executable is missing, when Process.Start
            // returns null, or when starting throws.
            var returnCode = ReturnCode.ErrorStartingProcess;
            _logger.Info("Running update process " + _updaterPath + " " + commandArguments + "...");

            if (!File.Exists(_updaterPath))
            {
                _logger.Error("Cannot find update exe file!");
                return returnCode;
            }

            try
            {
                var process = System.Diagnostics.Process.Start(_updaterPath,
                    commandArguments);
                if (process != null)
                {
                    process.WaitForExit();
                    // Any exit code is cast to ReturnCode as is; codes not matched below are
                    // logged as errors.
                    returnCode = (ReturnCode)process.ExitCode;
                    process.Close();
                }
            }
            catch (System.Exception ex)
            {
                _logger.Error(ex, "Error start updater process!");
                returnCode = ReturnCode.ErrorStartingProcess;
            }

            switch (returnCode)
            {
                case ReturnCode.NoUpdatesAvailable:
                    _logger.Info("No updates available");
                    break;
                case ReturnCode.UpdatesAvailable:
                    _logger.Info("Updates available");
                    break;
                case ReturnCode.ErrorAlreadyRunning:
                    if (!File.Exists(_localUpdateFilePath) && File.Exists(_localUpdateTempFilePath))
                    {
                        File.Move(_localUpdateTempFilePath, _localUpdateFilePath);
                    }

                    break;
                default:
                    _logger.Error($"Error checking for updates: {returnCode}");
                    break;
            }

            return returnCode;
        }
    }
}
