/*
 * Keeps the home screen's button configuration current and runs its buttons. GetLatestConfig first
 * loads the copy cached on disk. It then downloads the latest config inside a Polly policy that
 * retries every 5 seconds until it succeeds or its token is canceled, saves the result, and
 * fetches the images, form templates and case templates the buttons need. A login starts this and
 * then refreshes the control, and a logout clears Config and cancels a pending retry; cached-data
 * messages from PubNub also restart it. Clicks and forwarding requests go through ExecuteButton to
 * messaging, cases, menus or video, and the config server icon is updated through the UI
 * dispatcher.
 */
using VelnoTor;
using VelnoTor.Config;
using VelnoTor.Forms;
using Telranor.eNet.Authorization;
using Telranor.eNet.Messenger;
using Telranor.eNet.Messenger.Forwarding;
using Telranor.eNet.ViewModels;
using Telranor.eNet.Video.Services;
using Telranor.eNet.Workflow;
using Telranor.eNet.Workflow.Service.Dtos;
using Telranor.Utilities;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using NLog;
using Polly;
using PubNubSdk;
using PubNubSdk.Messages;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using ActionButton = VelnoTor.Config.ActionButton;
using ActionType = VelnoTor.Config.ActionType;
using Config = VelnoTor.Config.Config;

namespace Telranor.eNet.HomeScreen
{
    public class HomeScreenService
    {
        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

        private readonly IMidatraService _midatraService;
        private readonly IMessageService _messageService;
        private ICaseService _caseService;
        private readonly IPubNubService _pubNubService;
        private readonly AuthService _authService;
        private readonly IVideoService _videoService;
        private readonly IMainWindow _mainWindow;
        private readonly HomeScreenControl _homeScreenControl;
        /// <summary>
        /// Handles every exception with a fixed 5-second wait and no retry limit, so only
        /// cancellation of the token passed to ExecuteAsync ends a failing run.
        /// </summary>
        private readonly AsyncPolicy _getConfigPolicy;
        private readonly Dispatcher _uiDispatcher;
        /// <summary>
        /// Replaced on each GetLatestConfig call; the logout handler cancels only the most recent
        /// one.
        /// </summary>
        private CancellationTokenSource _getConfigCancellationTokenSource;

        /// <summary>
        /// HomeScreenDirectoryPath adds a per-server suffix to this base, so each server type keeps
        /// its own cached Config.json and images.
        /// </summary>
        private const string DEFAULT_DIRECTORY_PATH = @"C:\ProgramData\Fabrikam\e-Net\Settings\Home Screen";
        private const string CONFIG_FILE_NAME = "Config.json";
        private const string IMAGE_DIRECTORY_NAME = "Images";
        private const string DEFAULT_FORM_DIRECTORY_PATH = @"C:\ProgramData\Fabrikam\e-Net\Forms\Templates";

        /// <summary>
        /// Rebuilt by DownloadConfigFormTemplates from the .gdt files on disk, plus any it
        /// downloads; it stays empty until that runs with a config that has buttons.
        /// </summary>
        public List<FormTemplate> LocalFormTemplates { get; private set; } = new List<FormTemplate>();

        public HomeScreenService(HomeScreenControl homeScreenControl,
                                 IMidatraService midatraService,
                                 IMessageService messageService,
                                 ICaseService caseService,
                                 IPubNubService pubNubService,
                                 AuthService authService,
                                 IMainWindow mainWindow,
                                 ForwardingManager forwardingManager,
                                 IVideoService videoService)
        {
            _homeScreenControl = homeScreenControl;
            _midatraService = midatraService;
            _messageService = messageService;
            _caseService = caseService;
            _pubNubService = pubNubService;
            _authService = authService;
            _videoService = videoService;
            _uiDispatcher = Application.Current.Dispatcher;

            if (_authService != null)
            {
                // The awaited call can run for as long as the retry policy keeps failing, so the
                // home screen refresh comes only after a download succeeds or is canceled.
                _authService.AccountLoggedIn += async account => await GetLatestConfigAndUpdateHomeScreen();
                _authService.AccountLoggedOut += (account) =>
                {
                    try
                    {
                        // With Config cleared, a forwarding request finds no button and template
                        // lookups see nothing until the next login reloads the config.
                        Config = null;
                        _getConfigCancellationTokenSource?.Cancel();
                    }
                    catch (Exception ex)
                    {
                        _logger.Error($"Cancel getting config. {ex.Message}");
                    }
                    // The dispatcher runs the button removal on the UI thread, whichever thread
                    // raised the logout event.
                    _uiDispatcher.Invoke(() => _homeScreenControl?.RemoveHomeScreenButtons());
                };
            }

            if (_pubNubService != null)
                _pubNubService.ReceivedUpdateCachedDataMessage += OnReceivedUpdateCachedDataMessage;

            _mainWindow = mainWindow;

            // Lets a forwarding request press a home screen button, matched by its text.
            forwardingManager.OnParsedForwardingInfo += ForwardingManager_OnParsedForwardingInfo;

            // The sleep provider ignores retryCount, so each wait is 5 seconds. The onRetry hook
            // turns the icon orange, so after a failed attempt set it red (an invalid response),
            // it shows orange during the wait before the next attempt.
            _getConfigPolicy = Policy
               .Handle<Exception>()
               .WaitAndRetryForeverAsync((retryCount, context) => TimeSpan.FromSeconds(5), (ex, retryCount, timeSpan, context) =>
               {
                   SetIconOrange();
                   _logger.Error($"Retry #{retryCount} for {context.OperationKey}, after waiting {timeSpan} seconds  {ex?.Message}");
               });
        }

        /// <summary>
        /// UpdateHomeScreen runs even when GetLatestConfig returns early (no account logged in) or
        /// was canceled, so the control is then drawn from whatever Config holds.
        /// </summary>
        public async Task GetLatestConfigAndUpdateHomeScreen(bool force = false)
        {
            await GetLatestConfig(force);
            UpdateHomeScreen();
        }

        /// <summary>
        /// Lets the case service be supplied after construction. It at once sends that service the
        /// case templates of the current Config without forcing, or an empty list when no config is
        /// loaded.
        /// </summary>
        public async Task SetCaseService(ICaseService caseService)
        {
            _caseService = caseService;
            await DownloadConfigCaseTemplatesAndUpdateCaseMenu();
        }

        public string FormDirectoryPath
        {
            get
            {
                // With per-account subdirectories enabled, the logged-in account's device id
                // becomes a subfolder; for device id 42 the path ends in "Templates\42".
                if (Globals.Settings.General.DownloadFormTemplatesToAccountSubdirectories)
                    return $@"{DEFAULT_FORM_DIRECTORY_PATH}\{_authService?.LoggedInStandardOrParentAccount.Device.Id}";
                else
                    return DEFAULT_FORM_DIRECTORY_PATH;
            }
        }
        /// <summary>
        /// For ServerType.Beta this gives "...\Home Screen - Staging", so ConfigPath ends in "Home
        /// Screen - Staging\Config.json".
        /// </summary>
        public string HomeScreenDirectoryPath => DEFAULT_DIRECTORY_PATH + GetServerSuffix();
        public string ConfigPath => HomeScreenDirectoryPath + @"\" + CONFIG_FILE_NAME;
        public string ImageDirectoryPath => HomeScreenDirectoryPath + @"\" + IMAGE_DIRECTORY_NAME;

        private string GetServerSuffix()
        {
            switch (_midatraService.ServerType)
            {
                case ServerType.Alpha: return " - Development";
                case ServerType.Beta: return " - Staging";
                case ServerType.Local1:case ServerType.Local2: return " - Local";
                // The default setting will have a filename with no suffix (Config.json)
                case ServerType.Default:
                default: return "";
            }
        }

        /// <summary>
        /// Set from the disk cache, replaced by a downloaded config, and set to null on logout.
        /// </summary>
        public Config Config { get; private set; }
        /// <summary>
        /// Called after a download pass succeeds, with the current Config and ConfigSource; it is
        /// not called when the pass is canceled.
        /// </summary>
        public Action<Config, string> LoadedConfig { get; set; }
        public string ConfigSource { get; set; }

        public async Task GetLatestConfig(bool force)
        {
            if (!_authService.IsStandardOrChildAccountLoggedIn)
                return;

            SetIconOrange();

            // The cached copy supplies the Id and Version that DownloadConfig sends, so the server
            // can leave Config empty when nothing is newer. It is also the only config used when
            // startup download is turned off.
            Config = LoadConfig();

            // The Context's operation key is what the retry log message prints, and the context
            // also carries the token source.
            _getConfigCancellationTokenSource = new CancellationTokenSource();
            Context context = new Context("GetLatestConfig");
            context.Add("CancellationTokenSource", _getConfigCancellationTokenSource);

            try
            {
                // The token is not passed into DownloadConfig, so a request already in flight runs
                // to its end. Cancellation takes effect in the policy's wait or before the next
                // attempt and surfaces as OperationCanceledException.
                await _getConfigPolicy.ExecuteAsync((context, cancellationToken) => DownloadConfig(force), context, _getConfigCancellationTokenSource.Token);
            }
            catch (OperationCanceledException)
            {
                // Returning here leaves the icon as the last attempt set it and skips SetIconGreen
                // and LoadedConfig.
                _logger.Error("Get Config retry Task was canceled.");
                return;
            }
            SetIconGreen();
            LoadedConfig?.Invoke(Config, ConfigSource);
        }

        private async Task DownloadConfig(bool force)
        {
            // When neither force nor the startup setting applies, no request is made, and the
            // images and templates below come from the cached Config only.
            if (force || (Globals.Settings.General.DownloadHomeScreenConfigOnStartup))
            {
                // Force sends null Id and Version so the server returns the full config whatever
                // is cached; otherwise the cached values are sent, for example Id 7 and Version 3.
                var configResponse = await _midatraService.GetConfig(new GetConfigRequest()
                {
                    DeviceId = _authService.LoggedInStandardOrParentAccount.Device.Id,
                    ConfigId = force ? null : Config?.Id,
                    Version = force ? null : Config?.Version
                });

                // A response counts as valid when any one of Config, ConfigSource or
                // IsNewerConfigAvailable is set. For example, {Config null, ConfigSource null,
                // IsNewerConfigAvailable false} passes and the cached config is kept. The throw
                // hands control back to the retry policy.
                if ((configResponse == null) || ((configResponse.Config == null) && (configResponse.ConfigSource == null) && !configResponse.IsNewerConfigAvailable.HasValue))
                {
                    SetIconRed();
                    _logger.Warn($"GetConfig returned null or invalid response, will retry");
                    throw new Exception("GetConfig returned null or invalid response");
                }

                // A valid response without Config keeps the current Config and leaves ConfigSource
                // unchanged.
                if (configResponse.Config != null)
                {
                    Config = configResponse.Config;
                    ConfigSource = configResponse.ConfigSource;
                    // SaveConfig logs its own errors and does not throw, so a failed write causes
                    // no retry, and the green icon set after the pass replaces the red one it
                    // sets.
                    SaveConfig(Config);
                }
            }
            
            // This will check any config images and download if they don't exist or have been deleted
            await DownloadConfigImages(force);

            // This will check any form templates and download if they don't exist or have been deleted
            //also updates LocalFormTemplates
            await DownloadConfigFormTemplates(force);

            // This runs even when no config exists, in which case the case service gets an empty
            // template list.
            await DownloadConfigCaseTemplatesAndUpdateCaseMenu(force);
        }

        /// <summary>
        /// Collects image ids from top-level buttons and their direct sub-buttons only; deeper
        /// levels are not scanned. The HashSet means an image shared by several buttons is fetched
        /// once. An exception from GetConfigImage propagates to the retry policy, which then
        /// repeats the whole DownloadConfig.
        /// </summary>
        private async Task DownloadConfigImages(bool force)
        {
            if (Config?.ActionButtons == null)
                return;

            Files.EnsureDirectoryExists(ImageDirectoryPath);

            var imageIDs = Config.ActionButtons.Where(ab => ab.ImageId != null).Select(ab => ab.ImageId.Value).ToHashSet();
            foreach (var ab in Config.ActionButtons)
            {
                if (ab.ActionButtons != null)
                    imageIDs.UnionWith(ab.ActionButtons.Where(ab => ab.ImageId != null).Select(ab => ab.ImageId.Value).ToHashSet());
            }

            foreach (var imageId in imageIDs)
            {
                // Each image is stored under its id, so image 12 becomes "Images\12.png"; force
                // fetches every image again even when the file exists.
                var localPath = Path.Combine(ImageDirectoryPath, $"{imageId}.png");
                if (force || !File.Exists(localPath))
                    await _midatraService.GetConfigImage(imageId, localPath);
            }
        }

        public void UpdateHomeScreen()
        {
            _homeScreenControl?.Update(this);
        }

        /// <summary>
        /// Dispatcher.Invoke blocks the calling thread until the UI thread has updated the icon.
        /// </summary>
        private void SetIconOrange() { _uiDispatcher.Invoke(() => _mainWindow.UpdateServerIcon(MainWindow.ServerType.Config, ServerStatus.Connecting)); }
        private void SetIconRed() { _uiDispatcher.Invoke(() => _mainWindow.UpdateServerIcon(MainWindow.ServerType.Config, ServerStatus.Error)); }
        private void SetIconGreen() { _uiDispatcher.Invoke(() => _mainWindow.UpdateServerIcon(MainWindow.ServerType.Config, ServerStatus.Connected)); }

        private void SaveConfig(Config config)
        {
            try
            {
                Files.EnsureDirectoryExists(HomeScreenDirectoryPath);

                // File.CreateText overwrites any existing Config.json.
                using (StreamWriter file = File.CreateText(ConfigPath))
                {
                    // The file is written with camelCase property names. LoadConfig's default
                    // Json.NET serializer matches property names without regard to case, so it
                    // reads them back.
                    var serializer = new JsonSerializer { Formatting = Formatting.Indented, ContractResolver = new CamelCasePropertyNamesContractResolver() };
                    serializer.Serialize(file, config);
                    _logger.Info($"Saved config: {config}");
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Error saving home screen config!");
                SetIconRed();
            }
        }
        private Config LoadConfig()
        {
            // A missing file and an unreadable or invalid file both return null, so
            // GetLatestConfig then sends no Id or Version.
            if (!File.Exists(ConfigPath))
                return null;

            try
            {
                using (StreamReader file = File.OpenText(ConfigPath))
                {
                    var serializer = new JsonSerializer();
                    var config = (Config)serializer.Deserialize(file, typeof(Config));
                    _logger.Info($"Loaded config: {config}");
                    return config;
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Error loading home screen config!");
                SetIconRed();
                return null;
            }
        }

        /// <summary>
        /// Config templates are matched to local files by Guid and Revision. On a match without
        /// force, the local path is written into the config's own FormTemplate object, which
        /// changes the screens that reference it. Local Guids are lower-cased with braces removed
        /// by ExtractFormTemplateInfoFromFile, so a config Guid matches only when written that way.
        /// Exceptions from GetFormTemplate propagate to the retry policy.
        /// </summary>
        private async Task DownloadConfigFormTemplates(bool force)
        {
            if (Config?.ActionButtons == null)
                return;

            Files.EnsureDirectoryExists(FormDirectoryPath);
            var configFormTemplates = GetConfigFormTemplates();
            LocalFormTemplates = GetLocalFormTemplates();
            foreach (var configFormTemplate in configFormTemplates)
            {
                // A downloaded template is added to LocalFormTemplates, so a later duplicate entry
                // in the config matches it and, without force, reuses its path.
                var existingFormTemplate = LocalFormTemplates.FirstOrDefault(lf => (lf.Guid == configFormTemplate.Guid && lf.Revision == configFormTemplate.Revision));
                if (existingFormTemplate != null)
                {
                    if (force)   //force download of all templates
                        LocalFormTemplates.Remove(existingFormTemplate);
                    else     //If force not enabled, update config item's Path and skip to the next Config form template
                    {
                        configFormTemplate.Path = existingFormTemplate.Path;
                        continue;
                    }
                }
                _logger.Info($"Downloading form template {configFormTemplate.Guid}, Rev{configFormTemplate.Revision}, because it does not exist locally");
                var downloadedFormTemplate = await _midatraService.GetFormTemplate(new GetFormTemplateRequest() { Guid = configFormTemplate.Guid, Revision = configFormTemplate.Revision });
                // If saving fails, Path becomes null; ExtractFormTemplateInfoFromFile then hits an
                // exception opening a null path and returns null, so nothing is added to
                // LocalFormTemplates.
                configFormTemplate.Path = SaveFormTemplate(downloadedFormTemplate);
                var downloadedFormTemplateAsConfigFormTemplate = ExtractFormTemplateInfoFromFile(configFormTemplate.Path);
                if (downloadedFormTemplateAsConfigFormTemplate != null)
                    LocalFormTemplates.Add(downloadedFormTemplateAsConfigFormTemplate);
            }
        }
        /// <summary>
        /// The file name comes from response.Name and must resolve inside FormDirectoryPath. A name
        /// of "Intake" gives "...\Templates\Intake.gdt" and passes, while "..\Intake" resolves to
        /// "...\Forms\Intake.gdt" and returns null. The separator is appended to the directory so
        /// that a sibling folder such as "Templates2" does not pass the prefix test.
        /// </summary>
        private string SaveFormTemplate(GetFormTemplateResponse response)
        {
            if (response == null)
                return null;

            try
            {
                var path = $@"{FormDirectoryPath}\{response.Name}.gdt";
                var directory = Path.GetFullPath(FormDirectoryPath).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
                if (!Path.GetFullPath(path).StartsWith(directory, StringComparison.OrdinalIgnoreCase))
                {
                    _logger.Error($"Error saving form template {response.Name}.gdt! Path is outside the form template directory.");
                    return null;
                }
                // An existing file with the same name is overwritten.
                File.WriteAllText(path, response.Xml);
                return path;
            }
            catch (Exception ex)
            {
                _logger.Error(ex, $"Error saving form template {response.Name}.gdt!");
                return null;
            }
        }
        /// <summary>
        /// Callers check Config.ActionButtons for null first. The list holds the config's own
        /// FormTemplate objects, which is what lets DownloadConfigFormTemplates set their Path, and
        /// it covers top-level buttons and one nested level.
        /// </summary>
        private List<FormTemplate> GetConfigFormTemplates()
        {
            var formTemplates = new List<FormTemplate>();
            formTemplates.AddRange(GetFormTemplatesFromButton(Config.ActionButtons));
            foreach (var ab in Config.ActionButtons)
            {
                formTemplates.AddRange(GetFormTemplatesFromButton(ab.ActionButtons));
            }
            return formTemplates;
        }
        private List<FormTemplate> GetFormTemplatesFromButton(List<ActionButton> actionButtons)
        {
            var formTemplates = new List<FormTemplate>();
            if (actionButtons == null)
                return formTemplates;

            foreach (var ab in actionButtons)
            {
                if (ab.QuickMessage != null)
                {
                    foreach (var screen in ab.QuickMessage.Screens)
                    {
                        // Only Form-type screens that have a template are collected; null screens
                        // are skipped.
                        if (screen != null && screen.Type == QuickMessageScreenType.Form && screen.FormTemplate != null)
                            formTemplates.Add(screen.FormTemplate);
                    }
                }
            }
            return formTemplates;
        }
        private List<FormTemplate> GetLocalFormTemplates()
        {
            var formTemplates = new List<FormTemplate>();
            // Only .gdt files directly in the folder are read; files from which neither Guid nor
            // Revision can be read are left out.
            var paths = Directory.EnumerateFiles(FormDirectoryPath, "*.gdt", SearchOption.TopDirectoryOnly);
            foreach (var path in paths)
            {
                var ft = ExtractFormTemplateInfoFromFile(path);
                if (ft != null)
                    formTemplates.Add(ft);
            }
            return formTemplates;
        }
        /// <summary>
        /// Reads only the first 256 characters, so attributes placed after them are not found. A
        /// shorter file leaves '\0' characters in the buffer, which the text search passes over. It
        /// returns null when both Guid and Revision are missing or on any exception. A Guid of
        /// "{AB12-CD}" is stored as "ab12-cd".
        /// </summary>
        private static FormTemplate ExtractFormTemplateInfoFromFile(string path)
        {
            try
            {
                using var fs = File.OpenRead(path);
                using var sr = new StreamReader(fs, Encoding.UTF8);
                var buffer = new char[256];
                sr.ReadBlock(buffer, 0, 256);
                var minimalXml = new string(buffer);

                var guid = ExtractXmlAttributeValueFromText(minimalXml, "Guid");
                var revision = ExtractXmlAttributeValueFromText(minimalXml, "Revision");

                if (guid == null && revision == null)
                    return null;

                return new FormTemplate()
                {
                    Name = ExtractXmlAttributeValueFromText(minimalXml, "Name"),
                    Guid = guid?.ToLower().Trim('{', '}'),
                    Revision = Conversion.StringToNullableInt(revision),
                    Path = path
                };
            }
            catch
            {
                return null;
            }
        }
        /// <summary>
        /// A plain text search that returns the first match, not an XML parse. For `&lt;Form
        /// Guid="{A1}" Revision="3"&gt;` and "Revision", i points at `Revision="`, adding 10 moves
        /// it onto 3, j finds the closing quote, and "3" is returned. A longer attribute name
        /// ending with the searched one, such as DisplayName for "Name", also matches if it comes
        /// first.
        /// </summary>
        private static string ExtractXmlAttributeValueFromText(string text, string attributeName)
        {
            if (text == null)
                return null;

            try
            {
                var i = text.IndexOf(attributeName + "=\"");
                if (i < 0)
                    return null;

                i += attributeName.Length + 2;

                var j = text.IndexOf("\"", i);
                if (j < 0)
                    return null;

                return text.Substring(i, j - i);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Does nothing until a case service is set; SetCaseService then performs this step itself.
        /// </summary>
        private async Task DownloadConfigCaseTemplatesAndUpdateCaseMenu(bool force = false)
        {
            if (_caseService != null)
            {
                var configCaseTemplates = GetConfigCaseTemplates();
                await _caseService.DownloadAndUpdateTemplateMenu(configCaseTemplates, force);
            }
        }
        private List<TemplateInfo> GetConfigCaseTemplates()
        {
            var caseTemplates = new List<TemplateInfo>();
            if (Config?.ActionButtons == null)
                return caseTemplates;

            caseTemplates.AddRange(GetCaseTemplatesFromButtons(Config.ActionButtons));
            foreach (var ab in Config.ActionButtons)
            {
                caseTemplates.AddRange(GetCaseTemplatesFromButtons(ab.ActionButtons));
            }
            return caseTemplates;
        }
        /// <summary>
        /// Each entry keeps the button's arguments and text, so cases can be started with the
        /// button's arguments and shown under its label.
        /// </summary>
        private List<TemplateInfo> GetCaseTemplatesFromButtons(List<ActionButton> actionButtons)
        {
            var caseTemplates = new List<TemplateInfo>();
            if (actionButtons == null)
                return caseTemplates;

            foreach (var ab in actionButtons)
            {
                if (ab.CaseTemplate != null)
                {
                    caseTemplates.Add(new TemplateInfo()
                    {
                        Guid = ab.CaseTemplate.Guid,
                        Revision = ab.CaseTemplate.Revision,
                        StartArguments = ab.Arguments,
                        DisplayName = ab.Text
                    });
                }
            }
            return caseTemplates;
        }

        public void OnButtonClicked(ActionButtonControl actionButtonControl)
        {
            // When this call returns true, the click is dropped.
            if (_authService.ShowLoginWindowIfStandardOrChildAccountNotLoggedIn())
                return;

            if (actionButtonControl != null)
                ExecuteButton(actionButtonControl.ActionButton, actionButtonControl);
        }

        /// <summary>
        /// Checks run in a fixed order: QuickMessage, then CaseTemplate, then Menu, then Call. A
        /// button with both a message and a case template only sends the message, and other types
        /// without either do nothing.
        /// </summary>
        private void ExecuteButton(ActionButton actionButton, ActionButtonControl actionButtonControl = null)
        {
            if (actionButton == null)
                return;

            if (actionButton.QuickMessage != null)
            {
                // A quick message with no screens and no destinations is reported to the user
                // instead of being sent.
                if (actionButton.QuickMessage.Screens.Count == 0 && actionButton.QuickMessage.Destinations.Count == 0)
                {
                    _homeScreenControl?.ShowNoActionPrompt("No action configured for this button");
                    return;
                }

                _messageService?.SendQuickMessage(actionButton.QuickMessage);
            }
            else if (actionButton.CaseTemplate != null)
            {
                _caseService?.ShowCaseWindow(actionButton.CaseTemplate.Guid, actionButton.CaseTemplate.Revision, actionButton.Arguments);
            }
            else if (actionButton.Type == ActionType.Menu)
            {
                // A menu needs the clicked control to place it, so a menu button pressed through
                // forwarding, which passes no control, does nothing.
                if(actionButtonControl != null)
                    _homeScreenControl.ShowButtonMenu(this, actionButton.ActionButtons, actionButtonControl);
            }
            else if (actionButton.Type == ActionType.Call)
            {
                if(actionButton.VideoCall != null)
                {
                    // A null or empty destination list opens the destination picker instead of
                    // dialing.
                    if (actionButton.VideoCall.Destinations?.Count > 0)
                    {
                        _videoService?.Dial(actionButton.VideoCall);
                    }
                    else
                    {
                        _logger.Warn("VideoCall ActionButton empty destinations list!");
                        _videoService.OpenVideoCallDestinations();
                    }
                }
                else
                {
                    _logger.Warn($"NULL VideoCall object in Call type ActionButton!");
                }
            }
        }

        private async void OnReceivedUpdateCachedDataMessage(UpdateCachedDataMessage message)
        {
            // UpdateConfig takes precedence, so a message with both flags set downloads without
            // forcing.
            if (message.UpdateConfig)
                await GetLatestConfigAndUpdateHomeScreen();
            else if (message.ForceUpdateConfig)
                await GetLatestConfigAndUpdateHomeScreen(true);
        }

        private void ForwardingManager_OnParsedForwardingInfo(Info forwardingInfo)
        {
            if (forwardingInfo.ForwardingType != Info.ForwardingTypes.ActionButton)
                return;

            _mainWindow.BringToFront();

            // Only top-level buttons are searched, and the first with matching text wins. With no
            // match, or no Config, ExecuteButton receives null and returns. Unlike
            // OnButtonClicked, no login check is made here.
            var actionButton = Config?.ActionButtons?.FirstOrDefault(ab => ab.Text == forwardingInfo.HomeScreenButtonText);
            ExecuteButton(actionButton);
        }
    }
}
