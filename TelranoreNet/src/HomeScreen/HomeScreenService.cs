/*
 * Runs a home screen of configurable action buttons whose layout comes from a server-provided
 * config. Login or a pub/sub update message first loads the locally cached JSON config. It then
 * downloads the latest config under a retry loop that repeats every five seconds until it succeeds
 * or is cancelled, saves any new config, and fetches the button images, form templates and case
 * templates the buttons reference before refreshing the control. A server status icon turns orange
 * while fetching, red on errors and green on success. Logout clears the config, cancels the retry
 * loop through the shared cancellation token source and removes the buttons. Button clicks and
 * forwarding messages both go through ExecuteButton, which opens a quick message, a case window, a
 * submenu or a video call.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Telranor.Utilities;
using Telranor.eNet.Authorization;
using Telranor.eNet.Messenger;
using Telranor.eNet.Messenger.Forwarding;
using Telranor.eNet.Workflow;
using Telranor.eNet.Workflow.Service.Dtos;
using VelnoTor;
using VelnoTor.Config;
using VelnoTor.Forms;
using Newtonsoft.Json;
using NLog;
using Polly;
using PubNubSdk;
using PubNubSdk.Messages;
using Telranor.eNet.Video.Services;
using Config = VelnoTor.Config.Config;

namespace Telranor.eNet.HomeScreen
{
    /// <summary>
    /// Must be constructed on a thread where Application.Current is set, because the constructor
    /// captures its dispatcher for all later UI work.
    /// </summary>
    public class HomeScreenService
    {
        private readonly IMidatraService _midatraService;
        private readonly IMessageService _messageService;
        private readonly IPubNubService _pubNubService;
        private readonly AuthService _authService;
        private readonly IVideoService _videoService;
        private readonly IMainWindow _mainWindow;
        private readonly HomeScreenControl _homeScreenControl;
        /// <summary>
        /// Retries any exception forever at a fixed five-second interval, so cancelling the token
        /// passed to ExecuteAsync is the only way to end a failing loop.
        /// </summary>
        private readonly Polly.AsyncPolicy _getConfigPolicy;
        /// <summary>
        /// Captured once so icon updates and button removal can be marshalled from background
        /// continuations onto the UI thread.
        /// </summary>
        private readonly System.Windows.Threading.Dispatcher _uiDispatcher;
        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// After a form template download it holds one entry per distinct guid and revision the
        /// config references that exists on disk, and nothing else.
        /// </summary>
        public List<FormTemplate> LocalFormTemplates { get; private set; } = new List<FormTemplate>();
        /// <summary>
        /// Replaced on every GetLatestConfig call, so logout cancels only the most recently started
        /// download loop.
        /// </summary>
        private CancellationTokenSource _getConfigCancellationTokenSource;
        /// <summary>
        /// Base directory for the config and images; HomeScreenDirectoryPath appends a server-type
        /// suffix to it.
        /// </summary>
        private static readonly string DEFAULT_DIRECTORY_PATH = Path.Combine(Paths.GetGdAppDataDirectory(), "e-Net", "Settings", "Home Screen");
        private const string CONFIG_FILE_NAME = "Config.json";
        private const string IMAGE_DIRECTORY_NAME = "Images";
        private static readonly string DEFAULT_FORM_DIRECTORY_PATH = Path.Combine(Paths.GetGdAppDataDirectory(), "e-Net", "Forms", "Templates");

        public HomeScreenService(
            HomeScreenControl homeScreenControl,
            IMidatraService midatraService,
            IMessageService messageService,
            ICaseService caseService,
            IPubNubService pubNubService,
            AuthService authService,
            IMainWindow mainWindow,
            ForwardingManager forwardingManager,
            IVideoService videoService
            )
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
                // Each login starts a full config download and screen refresh, and the event
                // raiser does not wait for it to finish.
                _authService.AccountLoggedIn += async (account) =>
                {
                    await GetLatestConfigAndUpdateHomeScreen();
                };
                _authService.AccountLoggedOut += (account) =>
                {
                    try
                    {
                        // Clearing Config here means a later download sends no cached Id or
                        // Version. Cancelling ends a pending retry loop with
                        // OperationCanceledException, which GetLatestConfig catches before it sets
                        // the icon green or raises LoadedConfig.
                        Config = null;
                        _getConfigCancellationTokenSource?.Cancel();
                    }
                    catch (Exception ex)
                    {
                        _logger.Error($"Cancel getting config. {ex.Message}");
                    }                    
                    // Invoke blocks until the buttons are removed on the UI thread, so the logout
                    // handler returns only after the screen is cleared.
                    _uiDispatcher.Invoke(() => 
                    {
                        _homeScreenControl?.RemoveHomeScreenButtons();
                    });                    
                };
            }
            if (_pubNubService != null)
            {
                _pubNubService.ReceivedUpdateCachedDataMessage += OnReceivedUpdateCachedDataMessage;
            }
            _mainWindow = mainWindow;
            // forwardingManager is dereferenced without a check, so it must be non-null.
            forwardingManager.OnParsedForwardingInfo += ForwardingManager_OnParsedForwardingInfo;
            // Any exception thrown by DownloadConfig, including the deliberate one for an invalid
            // response, leads to another attempt five seconds later, and onRetry turns the icon
            // back to orange. For example, an invalid response sets red, then onRetry sets orange,
            // then the whole download runs again.
            _getConfigPolicy = Policy.Handle<Exception>().WaitAndRetryForeverAsync(
                    sleepDurationProvider: (retryCount, context) => TimeSpan.FromSeconds(5),
                    onRetry: (ex, retryCount, timeSpan, context) =>
                    {
                        SetIconOrange();
                        _logger.Error($"Retry #{retryCount} for {context.OperationKey}, after waiting {timeSpan} seconds  {ex?.Message}");
                    });
        }

        /// <summary>
        /// UpdateHomeScreen runs even when GetLatestConfig returned early (not logged in, or
        /// cancelled), so the control is redrawn from whatever Config currently holds, which may be
        /// null.
        /// </summary>
        public async Task GetLatestConfigAndUpdateHomeScreen(bool force = false)
        {
            await GetLatestConfig(force);
            UpdateHomeScreen();
        }

        #region Workflow
        /// <summary>
        /// Can be null at first and supplied later through SetCaseService; until then case template
        /// downloads are skipped.
        /// </summary>
        private ICaseService _caseService;

        /// <summary>
        /// Setting the service immediately pushes the current config's case templates to it without
        /// forcing. With no Config loaded it receives an empty list.
        /// </summary>
        public async Task SetCaseService(ICaseService caseService)
        {
            _caseService = caseService;
            await DownloadConfigCaseTemplatesAndUpdateCaseMenu();
        }
        #endregion

        #region Filesystem
        public string FormDirectoryPath
        {
            get
            {
                // With this setting enabled, each device gets its own subfolder, e.g.
                // Templates\<device id>, so accounts on one PC do not share cached templates.
                if (Globals.Settings.General.DownloadFormTemplatesToAccountSubdirectories)
                {
                    return $@"{DEFAULT_FORM_DIRECTORY_PATH}\{_authService?.LoggedInStandardOrParentAccount.Device.Id}";
                }
                else
                {
                    return DEFAULT_FORM_DIRECTORY_PATH;
                }
            }
        }

        /// <summary>
        /// The absolute path of where the home screen directory should be located
        /// </summary>
        public string HomeScreenDirectoryPath
        {
            // The suffix is appended directly to the folder name, e.g. Staging gives "...\Home
            // Screen - Staging", so each server type keeps a separate sibling directory.
            get { return DEFAULT_DIRECTORY_PATH + GetServerSuffix(); }
        }

        /// <summary>
        /// The absolute path of where the local config is stored
        /// </summary>
        public string ConfigPath
        {
            get { return HomeScreenDirectoryPath + $@"\{CONFIG_FILE_NAME}"; }
        }

        /// <summary>
        /// The absolute path of where the images are stored
        /// </summary>
        public string ImageDirectoryPath
        {
            get { return HomeScreenDirectoryPath + $@"\{IMAGE_DIRECTORY_NAME}"; }
        }

        private string GetServerSuffix()
        {
            // Localhost and Local share one directory. Production and any unlisted type use no
            // suffix.
            switch (_midatraService.ServerType)
            {
                case VelnoTor.ServerType.Development:
                    return " - Development";
                case VelnoTor.ServerType.Staging:
                    return " - Staging";
                case VelnoTor.ServerType.Production:
                    return "";
                case VelnoTor.ServerType.Localhost:
                case VelnoTor.ServerType.Local:
                    return " - Local";
                default:
                    return "";
            }
        }
        #endregion

        /// <summary>
        /// Null until a local or downloaded config is loaded, and reset to null on logout.
        /// </summary>
        public Config Config { get; private set; }
        /// <summary>
        /// Raised only after a download loop completes without cancellation, with the config and
        /// its source.
        /// </summary>
        public Action<Config, string> LoadedConfig { get; set; }
        /// <summary>
        /// Updated only when the server returns a config, so a response without one keeps the
        /// previous source.
        /// </summary>
        public string ConfigSource { get; set; }

        /// <summary>
        /// Does nothing unless a standard or child account is logged in. Otherwise it shows the
        /// connecting icon, seeds Config from the disk cache, runs DownloadConfig under the retry
        /// policy and, on success, sets the icon green and raises LoadedConfig.
        /// </summary>
        public async Task GetLatestConfig(bool force)
        {
            if (_authService.IsStandardOrChildAccountLoggedIn == false)
            {
                return;
            }
            SetIconOrange();
            // The cached config is loaded first so its Id and Version can be reported to the
            // server and so assets can still be resolved when the server is not asked. It is null
            // when no file exists or the file cannot be read.
            Config = LoadConfig();
            _getConfigCancellationTokenSource = new CancellationTokenSource();
            // The token source is stored in the Polly context under a key as well as being passed
            // as the token for ExecuteAsync.
            var context = new Context(nameof(GetLatestConfig))
            {
                { "CancellationTokenSource", _getConfigCancellationTokenSource }
            };
            try
            {
                await _getConfigPolicy.ExecuteAsync(
                    (ctx, cancellationToken) => DownloadConfig(force),
                    context,
                    _getConfigCancellationTokenSource.Token);
            }
            catch (OperationCanceledException)
            {
                _logger.Error("Get Config retry Task was canceled.");
                return;
            }
            SetIconGreen();
            LoadedConfig?.Invoke(Config, ConfigSource);
        }

        /// <summary>
        /// Asks the server only when forced or when the startup-download setting is on; otherwise
        /// it works from the locally loaded Config. Because the whole method runs inside the retry
        /// policy, a failure in any later asset download also repeats the config request.
        /// </summary>
        private async Task DownloadConfig(bool force)
        {
            if (force || Globals.Settings.General.DownloadHomeScreenConfigOnStartup)
            {
                // A forced request leaves ConfigId and Version at their defaults instead of
                // reporting the cached ones.
                var configResponse = await _midatraService.GetConfig(new GetConfigRequest
                {
                    DeviceId = _authService.LoggedInStandardOrParentAccount.Device.Id,
                    ConfigId = force ? default : Config?.Id,
                    Version = force ? default : Config?.Version
                });

                // A response counts as valid if any one of Config, ConfigSource or
                // IsNewerConfigAvailable is set. For example, one carrying only
                // IsNewerConfigAvailable with a null Config keeps the cached config and moves on
                // to the asset downloads.
                if (configResponse == null || (configResponse.Config == null && configResponse.ConfigSource == null && configResponse.IsNewerConfigAvailable == null))
                {
                    SetIconRed();
                    _logger.Warn($"GetConfig returned null or invalid response, will retry");

                    // Throwing hands control back to the retry policy, which waits five seconds
                    // and calls this method again.
                    throw new Exception("GetConfig returned null or invalid response");
                }

                if (configResponse.Config != null)
                {
                    Config = configResponse.Config;
                    ConfigSource = configResponse.ConfigSource;
                    // Only a newly received config is written to disk. A save failure is logged
                    // and does not stop the asset downloads that follow.
                    SaveConfig(Config);
                }
            }

            // Runs in this order after Config is settled, since all three read the buttons from
            // it.
            await DownloadConfigImages(force);
            await DownloadConfigFormTemplates(force);
            await DownloadConfigCaseTemplatesAndUpdateCaseMenu(force);
        }

        /// <summary>
        /// Image ids are gathered from top-level buttons and one nested level, and the HashSet
        /// removes duplicates. For example, three buttons sharing ImageId 7 cause one download to
        /// 7.png.
        /// </summary>
        private async Task DownloadConfigImages(bool force)
        {
            if (Config?.ActionButtons != null)
            {
                Files.EnsureDirectoryExists(ImageDirectoryPath);
                var imageIds = Config.ActionButtons.Where(ab => ab.ImageId.HasValue)
                                .Select(ab => ab.ImageId.Value)
                                .ToHashSet();

                foreach (var actionButton in Config.ActionButtons)
                {
                    if (actionButton.ActionButtons != null)
                    {
                        imageIds.UnionWith(actionButton.ActionButtons.Where(ab => ab.ImageId.HasValue)
                                        .Select(ab => ab.ImageId.Value)
                                        .ToHashSet());
                    }
                }

                foreach (var imageId in imageIds)
                {
                    var imagePath = Path.Combine(ImageDirectoryPath, $"{imageId}.png");
                    // Images already on disk are reused unless the download is forced, in which
                    // case every image is fetched again.
                    if (!force && File.Exists(imagePath))
                    {
                        continue;
                    }
                    await _midatraService.GetConfigImage(imageId, imagePath);
                }
            }
        }

        public void UpdateHomeScreen()
        {
            _homeScreenControl?.Update(this);
        }

        private void SetIconOrange()
        {
            // Invoke runs synchronously on the UI thread, so the icon has changed before the
            // caller continues.
            _uiDispatcher.Invoke(() =>
            {
                _mainWindow.UpdateServerIcon(MainWindow.ServerType.Config, ServerStatus.Connecting);
            });

        }

        private void SetIconRed()
        {
            _uiDispatcher.Invoke(() =>
            {
                _mainWindow.UpdateServerIcon(MainWindow.ServerType.Config, ServerStatus.Error);
            });
        }

        private void SetIconGreen()
        {
            _uiDispatcher.Invoke(() =>
            {
                _mainWindow.UpdateServerIcon(MainWindow.ServerType.Config, ServerStatus.Connected);
            });
        }

        #region Save/Load Local Config 
        /// <summary>
        /// Saves the config from memory to the local PC storage.
        /// </summary>
        /// <param name="config"></param>
        private void SaveConfig(Config config)
        {
            try
            {
                Files.EnsureDirectoryExists(HomeScreenDirectoryPath);
                using (StreamWriter sw = File.CreateText(ConfigPath))
                {
                    JsonSerializer serializer = new JsonSerializer { Formatting = Newtonsoft.Json.Formatting.Indented, ContractResolver = new Newtonsoft.Json.Serialization.CamelCasePropertyNamesContractResolver() };
                    serializer.Serialize(sw, config);
                    _logger.Info($"Saved config: {config}");
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Error saving home screen config!");
                SetIconRed();
            }
        }


        /// <summary>
        /// Loads local storage to memory
        /// </summary>
        /// <returns>The locally stored config, or null if there is none or it could not be read</returns>
        private Config LoadConfig()
        {
            // Reads with default serializer settings; Newtonsoft matches property names
            // case-insensitively by default, so the camelCase names written by SaveConfig map back
            // onto the properties.
            if (!File.Exists(ConfigPath))
            {
                return null;
            }
            try
            {

                using (StreamReader sr = File.OpenText(ConfigPath))
                {
                    JsonSerializer serializer = new JsonSerializer();
                    Config config = (Config)serializer.Deserialize(sr, typeof(Config));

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
        #endregion


        #region FormTemplates
        /// <summary>
        /// Compares the templates the config references with the .gdt files already on disk,
        /// downloads the ones that are missing (or all of them when forced), and then narrows
        /// LocalFormTemplates to the templates the config uses.
        /// </summary>
        private async Task DownloadConfigFormTemplates(bool force)
        {
            if (Config?.ActionButtons != null)
            {
                Files.EnsureDirectoryExists(FormDirectoryPath);
                List<FormTemplate> configFormTemplates = GetConfigFormTemplates();
                // Get local form templates to cache
                LocalFormTemplates = GetLocalFormTemplates();
                // Check local cache for config button form templates
                foreach (var configFormTemplate in configFormTemplates)
                {
                    // Matches on normalized guid and exact revision, so "{ABC}" on disk and "abc"
                    // in the config count as the same template, but revision 2 does not match
                    // revision 3.
                    var localFormTemplate = LocalFormTemplates.FirstOrDefault(lf => NormalizeFormTemplateGuid(lf.Guid) == NormalizeFormTemplateGuid(configFormTemplate.Guid) && lf.Revision == configFormTemplate.Revision);

                    if (localFormTemplate != null)
                    {
                        if(force)
                        {
                            // When forced, the cached entry is dropped so the fresh download below
                            // overwrites the file and re-adds the entry.
                            LocalFormTemplates.Remove(localFormTemplate);
                        }
                        else
                        {
                            // The config's template is pointed at the existing file so no download
                            // happens.
                            configFormTemplate.Path = localFormTemplate.Path;
                            continue;
                        }
                    }
                    _logger.Info($"Downloading form template {configFormTemplate.Guid}, Rev{configFormTemplate.Revision}, because it does not exist locally");
                    var getFormTemplateResponse = await _midatraService.GetFormTemplate(new GetFormTemplateRequest { Guid = configFormTemplate.Guid, Revision = configFormTemplate.Revision });
                    // Path is null if saving failed. Extraction then fails inside its own try and
                    // returns null, so nothing is added.
                    configFormTemplate.Path = SaveFormTemplate(getFormTemplateResponse);
                    var localFormInfo = ExtractFormTemplateInfoFromFile(configFormTemplate.Path);
                    if (localFormInfo != null)
                    {
                        LocalFormTemplates.Add(localFormInfo);
                    }
                }

                // Don't cache duplicate form templates!
                var seenFormKeys = new HashSet<string>();
                var allLocalForms = LocalFormTemplates;
                // Keeps the first occurrence of each guid and revision in config order and maps it
                // to the last matching local entry, which is the freshly downloaded one when one
                // was appended. For example, a config listing X rev 2 twice yields a single entry.
                // Disk files the config does not reference are left out of the list.
                LocalFormTemplates = configFormTemplates
                    .Where(cf => seenFormKeys.Add($"{NormalizeFormTemplateGuid(cf.Guid)}|{cf.Revision}"))
                    .Select(cf => allLocalForms.LastOrDefault(lf => NormalizeFormTemplateGuid(lf.Guid) == NormalizeFormTemplateGuid(cf.Guid) && lf.Revision == cf.Revision))
                    .Where(lf => lf != null).ToList();
            }
        }

        /// <summary>
        /// Writes the response XML to &lt;Name&gt;.gdt in the form directory and returns the full
        /// path, or null on a null response, a rejected name or a write error.
        /// </summary>
        private string SaveFormTemplate(GetFormTemplateResponse response)
        {
            if (response == null)
            {
                return null;
            }
            try
            {
                // The trailing separator makes the prefix check exact, so a name resolving into a
                // sibling folder such as "Templates2" does not pass as being inside "Templates".
                var directory = Path.GetFullPath(FormDirectoryPath).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
                var path = Path.GetFullPath(FormDirectoryPath + "\\" + response.Name + ".gdt");
                // A name like "..\x" resolves outside the directory and is rejected here before
                // anything is written.
                if (!path.StartsWith(directory, StringComparison.OrdinalIgnoreCase))
                {
                    _logger.Error($"Error saving form template {response.Name}.gdt! The path is outside the form template directory.");
                    return null;
                }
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
        /// Collects form templates from the top-level buttons and from the children of enabled
        /// top-level buttons. The caller has already checked that Config and ActionButtons are
        /// non-null, and duplicates are kept for the caller to remove.
        /// </summary>
        private List<FormTemplate> GetConfigFormTemplates()
        {
            List<FormTemplate> ftList = new List<FormTemplate>();
            ftList.AddRange(GetFormTemplatesFromButton(Config.ActionButtons));
            foreach (var function in Config.ActionButtons)
            {
                if (function.Enabled)
                {
                    ftList.AddRange(GetFormTemplatesFromButton(function.ActionButtons));
                }
            }
            return ftList;
        }

        private List<FormTemplate> GetFormTemplatesFromButton(List<ActionButton> actionButtons)
        {
            List<FormTemplate> ftList = new List<FormTemplate>();
            if (actionButtons == null)
            {
                return ftList;
            }
            foreach (var button in actionButtons)
            {
                if (button.Enabled && button.QuickMessage != null)
                {
                    // Only enabled buttons with a quick message are searched, and each one's
                    // Screens list must be non-null.
                    foreach (var screen in button.QuickMessage.Screens)
                    {
                        if (screen != null && screen.Type == QuickMessageScreenType.Form && screen.FormTemplate != null)
                        {
                            ftList.Add(screen.FormTemplate);
                        }
                    }
                }
            }
            return ftList;
        }

        private List<FormTemplate> GetLocalFormTemplates()
        {
            var localForms = new List<FormTemplate>();

            // Only .gdt files directly in the folder are read; files whose header cannot be parsed
            // are skipped.
            foreach (string file in Directory.EnumerateFiles(FormDirectoryPath, "*.gdt", SearchOption.TopDirectoryOnly))
            {
                var info = ExtractFormTemplateInfoFromFile(file);
                if (info != null)
                {
                    localForms.Add(info);
                }
            }
            return localForms;
        }

        private static string NormalizeFormTemplateGuid(string guid)
        {
            // For example, "{ABC-1}" becomes "abc-1"; null stays null.
            return guid?.ToLowerInvariant().Trim('{', '}');
        }

        /// <summary>
        /// The XML header will always be in the first 256 bytes because we write it ourselves.
        /// We can grab everything we need from the XML header to build our FormTemplate object.
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        private static FormTemplate ExtractFormTemplateInfoFromFile(string path)
        {
            try
            {
                using (var fileStream = File.OpenRead(path))
                {
                    using (var textReader = new StreamReader(fileStream, Encoding.UTF8))
                    {
                        // Reads up to 256 characters. A shorter file leaves null characters at the
                        // end of the buffer, and these do not affect the attribute search.
                        char[] chars = new char[256];
                        textReader.ReadBlock(chars, 0, 256);
                        string text = new string(chars);

                        var guid = ExtractXmlAttributeValueFromText(text, "Guid");
                        var revision = ExtractXmlAttributeValueFromText(text, "Revision");
                        // A template is built when at least one of Guid or Revision is present. A
                        // non-numeric revision is passed to Conversion.StringToNullableInt as is.
                        if (guid == null && revision == null)
                        {
                            // You can't have a FormTemplate without a Guid or Revision
                            return null;
                        }
                        return new FormTemplate
                        {
                            Name = ExtractXmlAttributeValueFromText(text, "Name"),
                            Guid = NormalizeFormTemplateGuid(guid),
                            Revision = Conversion.StringToNullableInt(revision),
                            Path = path
                        };
                    }
                }
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Extracts the value of an XML attribute with the specified name
        /// </summary>
        /// <param name="text"></param>
        /// <param name="attributeName"></param>
        /// <returns></returns>
        private static string ExtractXmlAttributeValueFromText(string text, string attributeName)
        {
            if (text == null)
            {
                return null;
            }
            try
            {
                // Finds the first occurrence of name=" and returns the text up to the next quote.
                // For example, for Revision in Revision="3", the start moves 8 + 2 = 10 characters
                // past the match and the result is "3". An unterminated value returns null.
                var startIndex = text.IndexOf(attributeName + "=\"");
                if (startIndex >= 0)
                {
                    startIndex += attributeName.Length + 2;
                    var endIndex = text.IndexOf("\"", startIndex);
                    if (endIndex >= 0)
                    {
                        return text.Substring(startIndex, endIndex - startIndex);
                    }
                }
                return null;
            }
            catch
            {
                return null;
            }
        }
        #endregion

        #region CaseTemplates
        private async Task DownloadConfigCaseTemplatesAndUpdateCaseMenu(bool force = false)
        {
            if (_caseService != null)
            {
                // Calls from SetCaseService use the default of false, so only downloads triggered
                // by the config loop can be forced.
                await _caseService.DownloadAndUpdateTemplateMenu(GetConfigCaseTemplates(), force);
            }
        }

        /// <summary>
        /// Walks the same two levels as the form templates: top-level buttons plus the children of
        /// enabled top-level buttons.
        /// </summary>
        private List<TemplateInfo> GetConfigCaseTemplates()
        {
            var templateInfoList = new List<TemplateInfo>();
            if (Config?.ActionButtons == null)
            {
                return templateInfoList;
            }
            templateInfoList.AddRange(GetCaseTemplatesFromButtons(Config.ActionButtons));
            foreach (var function in Config.ActionButtons)
            {
                if (function.Enabled)
                {
                    templateInfoList.AddRange(GetCaseTemplatesFromButtons(function.ActionButtons));
                }
            }
            return templateInfoList;
        }

        private List<TemplateInfo> GetCaseTemplatesFromButtons(List<ActionButton> actionButtons)
        {
            var templateInfoList = new List<TemplateInfo>();
            if (actionButtons == null)
            {
                return templateInfoList;
            }
            foreach (var actionButton in actionButtons)
            {
                if (actionButton.Enabled && actionButton.CaseTemplate != null)
                {
                    // Each enabled button with a case template becomes a menu entry labelled with
                    // the button text and carrying its start arguments.
                    templateInfoList.Add(new TemplateInfo
                    {
                        Guid = actionButton.CaseTemplate.Guid,
                        Revision = actionButton.CaseTemplate.Revision,
                        StartArguments = actionButton.Arguments,
                        DisplayName = actionButton.Text
                    });
                }
            }
            return templateInfoList;
        }
        #endregion

        public void OnButtonClicked(ActionButtonControl actionButtonControl)
        {
            // When no account is logged in, the login window is shown and the click is dropped.
            if (_authService.ShowLoginWindowIfStandardOrChildAccountNotLoggedIn(null))
            {
                return;
            }
            if (actionButtonControl != null)
            {
                ExecuteButton(actionButtonControl.ActionButton, actionButtonControl: actionButtonControl);
            }
        }

        /// <summary>
        /// Checks the cases in priority order: a quick message wins over a case template, which
        /// wins over the button type. For example, a button with both a quick message and a case
        /// template only sends the message.
        /// </summary>
        private void ExecuteButton(ActionButton actionButton, ActionButtonControl actionButtonControl = null)
        {
            if (actionButton == null)
            {
                return;
            }
            if (actionButton.QuickMessage != null)
            {
                // A quick message with neither screens nor destinations shows a prompt instead of
                // sending. Both lists must be non-null.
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
            else if (actionButton.Type == ActionType.Function)
            {
                // The submenu needs the clicked control to anchor to. Forwarded executions pass
                // none, so Function buttons do nothing in that case.
                if (actionButtonControl != null)
                {
                    _homeScreenControl.ShowButtonMenu(this, actionButton.ActionButtons, actionButtonControl);
                }
            }
            else if (actionButton.Type == ActionType.Call)
            {
                if (actionButton.VideoCall != null)
                {
                    // The null-conditional makes a null destination list take the else branch as
                    // well, which opens the destination picker.
                    if (actionButton.VideoCall.Destinations?.Count > 0)
                    {
                        _videoService?.Dial(actionButton.VideoCall);
                    }
                    else
                    {
                        // Empty Destinations List
                        _logger.Warn("VideoCall ActionButton empty destinations list!");
                        _videoService.OpenVideoCallDestinations();
                    }
                }
                else
                {
                    _logger.Warn("NULL VideoCall object in Call type ActionButton!");
                }
            }
        }

        private async void OnReceivedUpdateCachedDataMessage(UpdateCachedDataMessage message)
        {
            // UpdateConfig is checked first, so a message with both flags set runs the non-forced
            // refresh.
            if (message.UpdateConfig)
            {
                await GetLatestConfigAndUpdateHomeScreen();
            }
            else if (message.ForceUpdateConfig)
            {
                await GetLatestConfigAndUpdateHomeScreen(true);
            }
        }

        private void ForwardingManager_OnParsedForwardingInfo(Messenger.Forwarding.Info forwardingInfo)
        {
            // Only forwarding messages aimed at an action button are handled; all other types are
            // ignored.
            if (forwardingInfo.ForwardingType != Messenger.Forwarding.Info.ForwardingTypes.ActionButton)
            {
                return;
            }
            _mainWindow.BringToFront();
            // Searches only top-level buttons for the first exact text match. With no match or no
            // config, ExecuteButton receives null and returns.
            ExecuteButton(Config?.ActionButtons?.FirstOrDefault(ab => ab.Text == forwardingInfo.HomeScreenButtonText));
        }

    }
}
