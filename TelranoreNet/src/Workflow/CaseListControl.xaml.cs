/*
 * Shows the case list grid and manages every case window opened from it. Login and logout show or
 * hide the grid and start or stop the case service, and the constructor subscribes to the
 * service's deleted-case, logout and acknowledge-timeout events. Windows are opened by OpenCase or
 * ShowCaseWindow and tracked in _openedCaseWindows from their Loaded to their Closed event. Every
 * lookup by local id, server id, client id or template guid searches that list. Case and chat
 * window sizes are read from user settings on first load, updated as windows resize and close, and
 * saved in OnClosing. A DispatcherTimer retries unsent cases every 60 seconds.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Threading;
using Telranor.eNet.Authorization;
using Telranor.eNet.Messenger;
using Telranor.eNet.Telemetry.Lifenet;
using Telranor.eNet.Telemetry.Zentevik;
using Telranor.eNet.Telemetry.Ralberen;
using Telranor.eNet.Tracking;
using Telranor.eNet.Windows;
using Telranor.eNet.Workflow.Acknowledge;
using Telranor.eNet.Workflow.Controls;
using Telranor.eNet.Workflow.Controls.Acknowledge;
using Telranor.eNet.Workflow.Controls.Epcr;
using Telranor.eNet.Workflow.Database;
using Telranor.eNet.Workflow.Database.Entities;
using Telranor.eNet.Workflow.Enums;
using Telranor.eNet.Workflow.Service;
using Telranor.eNet.Workflow.Service.Dtos;
using Telranor.Utilities;
using NLog;
using Case = Telranor.eNet.Workflow.Database.Entities.Case;
using CaseEvent = Telranor.eNet.Workflow.Database.Entities.CaseEvent;
using NotificationEvent = Telranor.eNet.Workflow.Database.Entities.NotificationEvent;
using Template = Telranor.eNet.Workflow.Database.Entities.Template;

namespace Telranor.eNet.Workflow
{
    /// <summary>
    /// Interaction logic for CaseListControl.xaml
    /// </summary>
    public partial class CaseListControl : ICaseListControl, ILoginCallbackTarget
    {
        /// <summary>
        /// One logger shared by all instances of the control.
        /// </summary>
        private static readonly NLog.Logger _logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Guards UserControl_Loaded, because WPF can raise Loaded more than once for the same
        /// control, for example when it re-enters the visual tree.
        /// </summary>
        private bool _isLoaded;
        private readonly MainWindow _mainWindow;
        private readonly MessageListControl _messageListControl;
        private readonly AuthService _authService;
        private readonly CaseService _caseService;
        private readonly CaseRepo _caseRepo;
        private readonly AcknowledgeService _acknowledgeService;
        private readonly LifenetService _lifenetService;
        private readonly EpcrService _epcrService;
        private readonly ZentevikService _zentevikService;
        private readonly RalberenService _ralberenService;
        private readonly ServerSettingsService _serverSettingsService;
        private readonly Video.Services.IVideoService _videoService;
        private readonly PatientDataImport.IPatientDataImporter _patientDataImporter;

        public ITrackingService TrackingService { get; set; }

        /// <summary>
        /// Created once by RunProcessCasesTimer, so a repeat call does not attach a second Tick
        /// handler.
        /// </summary>
        private DispatcherTimer _runProcessCasesTimer;
        /// <summary>
        /// Built on the first Loaded event only, from whatever TrackingService holds at that
        /// moment.
        /// </summary>
        private TrackingBanner _trackingBanner;

        /// <summary>
        /// Wires the services and subscribes to their events before InitializeComponent. The named
        /// XAML elements used at the end of the constructor exist only after InitializeComponent.
        /// </summary>
        public CaseListControl(
            MainWindow mainWindow, 
            MessageListControl messageListControl, 
            CaseService caseService, 
            AuthService authService, 
            CaseRepo caseRepo, 
            AcknowledgeService acknowledgeService, 
            LifenetService lifenetService, 
            EpcrService epcrService, 
            ZentevikService zentevikService,
            RalberenService ralberenService,
            ServerSettingsService serverSettingsService,
            Video.Services.IVideoService videoService,
            PatientDataImport.IPatientDataImporter patientDataImporter)
        {
            _mainWindow = mainWindow;

            _messageListControl = messageListControl;

            _authService = authService;
            _authService.AccountLoggedOut += OnAccountLoggedOut;

            _caseService = caseService;
            _caseService.DeletedCase += OnDeletedCase;
            // Hands the case service a reference back to this control.
            _caseService.SetCaseListControl(this);

            _caseRepo = caseRepo;

            _acknowledgeService = acknowledgeService;
            _acknowledgeService.AcknowledgeRequestTimedOut += OnAcknowledgeRequestTimedOut;

            _lifenetService = lifenetService;

            _epcrService = epcrService;

            _zentevikService = zentevikService;

            _ralberenService = ralberenService;

            _serverSettingsService = serverSettingsService;

            _videoService = videoService;
            // The video service gets the same back-reference as the case service.
            _videoService.SetCaseListControl(this);

            _patientDataImporter = patientDataImporter;

            // Creates _caseDataGrid, _previewTemplateButton and the other named elements, so it
            // must run before any of them is touched below.
            InitializeComponent();

            // XAML bindings resolve against this control, so CaseViewModels is the grid's source.
            DataContext = this;

            // The first CheckAndUploadCases runs here while CaseViewModels is still empty, so it
            // does nothing. Real retries start with the first timer tick, 60 seconds later.
            RunProcessCasesTimer();
            //Hide the grid until signed in
            _caseDataGrid.Visibility = Visibility.Collapsed;

            // The preview button is shown only when the workflow setting enables it.
            _previewTemplateButton.Visibility =
                Globals.Settings.Workflow.EnablePreviewTemplate ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Size and maximized state for new case and chat windows. They are loaded from settings on
        /// first Loaded, changed by CaseWindowOnSizeChanged and CaseWindowOnClosing, and written
        /// back by SaveUserSettings.
        /// </summary>
        private System.Windows.Size _caseWindowSize;
        private bool _isCaseWindowMaximized;
        private System.Windows.Size _chatWindowSize;
        private bool _isChatWindowMaximized;
        /// <summary>
        /// Rows of the grid; entries are added by AddOrUpdateCase and removed by OnDeletedCase and
        /// RemoveAllCases.
        /// </summary>
        public CaseViewModelCollection CaseViewModels { get; set; } = new CaseViewModelCollection();
        /// <summary>
        /// Replaced by SetTemplateMenu. Its count decides whether the create button opens a case
        /// directly or shows a menu.
        /// </summary>
        public readonly List<TemplateViewModel> MenuTemplates = new List<TemplateViewModel>();

        /// <summary>
        /// Holds windows in the order they raised Loaded. A window that is shown but not yet loaded
        /// is not found by the lookups, and LastOrDefault lookups return the most recently loaded
        /// match.
        /// </summary>
        private readonly List<CaseWindow> _openedCaseWindows = new List<CaseWindow>();

        /// <summary>
        /// This is called when someone logs in
        /// </summary>
        /// <param name="account"></param>
        public async void OnAccountLoggedIn(Account account)
        {
            // The grid is shown only for Standard and Child logins; other login types leave it
            // collapsed.
            if (account.Device.LoginType == LoginType.Standard || account.Device.LoginType == LoginType.Child)
            {
                _caseDataGrid.Visibility = Visibility.Visible;
            }

            // Child logins stop here, so they never start the case service.
            if (account.Device.LoginType == LoginType.Child)
            {
                return;
            }

            // start the service
            await _caseService.OnSignedIn(_messageListControl?.MessageService?.DeviceService, _messageListControl?.MessageService?.AttachmentManager);
        }

        /// <summary>
        /// This is called when someone logs out
        /// </summary>
        /// <param name="account"></param>
        public void OnAccountLoggedOut(Account account)
        {
            // The grid is hidden on every logout, whatever the login type.
            _caseDataGrid.Visibility = Visibility.Collapsed;

            // This mirrors OnAccountLoggedIn: a Child logout does not stop a service that its
            // login never started.
            if (account.Device.LoginType == LoginType.Child)
            {
                return;
            }

            _caseService?.OnSignedOut(); // stop the service

        }

        /// <summary>
        /// Forwards the workflow server status to the main window.
        /// </summary>
        public void UpdateServerStatus(ServerStatus status)
        {
            // tell the main window
            _mainWindow.UpdateWorkflowServerStatus(status);
        }

        /// <summary>
        /// Raised from AddOrUpdateCase for incoming cases; the main window decides how to announce
        /// them.
        /// </summary>
        private void OnIncomingCase(Case @case)
        {
            _mainWindow.CaseControl_OnIncomingCase(@case);
        }

        /// <summary>
        /// Passes audible notifications straight to the main window.
        /// </summary>
        public void OnReceivedAudibleNotification(NotificationEvent notificationEvent)
        {
            _mainWindow.CaseControl_OnIncomingNotification(notificationEvent);
        }

        /// <summary>
        /// On the first load only, it reads saved window sizes and builds the tracking banner.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (!_isLoaded)
            {
                _isLoaded = true;

                LoadUserSettings();

                // TrackingService must be assigned before the control first loads, because this is
                // the only point where the banner receives it.
                _trackingBanner = new TrackingBanner(TrackingService, _trackingDockPanel, _trackingTextBlock, _stopTrackingButton);
            }
        }

        /// <summary>
        /// Runs on the first Loaded. A case window opened before that gets 0 x 0 sizes, which
        /// ShowCaseWindow replaces with 800 x 600.
        /// </summary>
        private void LoadUserSettings()
        {
            _caseWindowSize.Width = Properties.Settings.Default.CaseWindowWidth;
            _caseWindowSize.Height = Properties.Settings.Default.CaseWindowHeight;
            _isCaseWindowMaximized = Properties.Settings.Default.CaseWindowMaximized;

            _chatWindowSize.Width = Properties.Settings.Default.ChatWindowWidth;
            _chatWindowSize.Height = Properties.Settings.Default.ChatWindowHeight;
            _isChatWindowMaximized = Properties.Settings.Default.ChatWindowMaximized;
        }

        /// <summary>
        /// Called when the host closes, so the last recorded window sizes persist.
        /// </summary>
        public void OnClosing()
        {
            SaveUserSettings();
        }

        private void SaveUserSettings()
        {
            Properties.Settings.Default.CaseWindowWidth = _caseWindowSize.Width;
            Properties.Settings.Default.CaseWindowHeight = _caseWindowSize.Height;
            Properties.Settings.Default.CaseWindowMaximized = _isCaseWindowMaximized;

            Properties.Settings.Default.ChatWindowWidth = _chatWindowSize.Width;
            Properties.Settings.Default.ChatWindowHeight = _chatWindowSize.Height;
            Properties.Settings.Default.ChatWindowMaximized = _isChatWindowMaximized;
            
            // Writes the six values to the user settings store; without this the assignments are
            // lost at exit.
            Properties.Settings.Default.Save();
        }

        private void _openCaseButton_Click(object sender, RoutedEventArgs e)
        {
            OpenSelectedCases(OpenCaseReason.OpenCaseButtonClicked);
        }

        /// <summary>
        /// Each case is added with initialLoadFromDatabase set to true, so no window update or
        /// incoming-case notice fires during a bulk load.
        /// </summary>
        public void AddCases(List<Case> cases)
        {
            cases.ForEach(c => AddOrUpdateCase(c, true));
        }

        /// <summary>
        /// Adds a view model only when none has the same Id. For an existing Id the row itself is
        /// untouched here; only the open window, if any, is refreshed.
        /// </summary>
        public void AddOrUpdateCase(Case @case, bool initialLoadFromDatabase = false)
        {
            if (CaseViewModels.All(cvm => cvm.Id != @case.Id))
            {
                CaseViewModels.Add(new CaseViewModel(@case));
            }

            // A database load stops here, before the window refresh and the incoming notice.
            if (initialLoadFromDatabase)
            {
                return;
            } // this method gets called when we are loading the cases from database at login

            // If the case window is open, notify it that we added/updated a case
            UpdateOpenedCaseWindow(@case.Id, @case.Name);

            // The incoming notice fires on every non-initial call for an incoming case, including
            // updates to a case already in the list.
            if (@case.Direction == CaseDirection.Incoming)
            {
                OnIncomingCase(@case);
            }
        }

        /// <summary>
        /// Does nothing when no window for this local case id is loaded. A null newCaseName is
        /// passed on to the info banner as is.
        /// </summary>
        public void UpdateOpenedCaseWindow(int caseId, string newCaseName = null)
        {
            // If the case window is open, update the title header
            CaseWindow caseWindow = GetCaseWindowByCaseId(caseId);
            caseWindow?.UpdateTitle();

            // notify the info bar with the new name
            caseWindow?.TemplateControl.InfoBanner.UpdateCaseName(newCaseName);

            // update the error banner
            caseWindow?.TemplateControl.ErrorBanner.Update();
        }

        public void RemoveAllCases()
        {
            CaseViewModels.Clear();
        }

        /// <summary>
        /// Looks the case up by its server id, not the local Id.
        /// </summary>
        public Case GetCaseWithoutEventsByServerId(int serverCaseId)
        {
            return _caseService.GetCaseWithoutEvents(serverCaseId, true);
        }

        /// <summary>
        /// Returns null when the case service has no case for this server id; otherwise it opens
        /// the case by entity.
        /// </summary>
        public CaseWindow OpenCase(int serverCaseId, OpenCaseReason reason, string nameOfControlToScrollTo = "")
        {
            Case caseWithoutEvents = _caseService.GetCaseWithoutEvents(serverCaseId, true);
            if (caseWithoutEvents == null)
            {
                return null;
            }

            return OpenCase(caseWithoutEvents, reason, nameOfControlToScrollTo);
        }

        /// <summary>
        /// Invoked for every non-null open request, before the check for an existing window, so it
        /// also fires when an already open window is just brought forward.
        /// </summary>
        public Action<Case> OpenedCase { get; set; } = null;
        /// <summary>
        /// Brings an existing window forward, or builds a new one. The new window gets the
        /// template, clears the unopened flag, loads events and refreshes the grid row. It returns
        /// null when the template or the events cannot be loaded.
        /// </summary>
        public CaseWindow OpenCase(Case caseWithoutEvents, OpenCaseReason reason, string nameOfControlToScrollTo = "")
        {
            if (caseWithoutEvents == null)
            {
                return null;
            }

            _logger.Info(
                $"Opening case due to {reason} (server id: {caseWithoutEvents.ServerId}; client id: {caseWithoutEvents.ClientId}; seq #: {caseWithoutEvents.SequenceNumber})");

            OpenedCase?.Invoke(caseWithoutEvents);

            _logger.Debug($"Checking if case #{caseWithoutEvents.SequenceNumber} already opened in a window");
            CaseWindow caseWindow = GetCaseWindowByCaseId(caseWithoutEvents.Id);
            if (caseWindow != null)
            {
                // Restores a minimized or maximized window to Normal before activating it.
                caseWindow.WindowState = WindowState.Normal;
                caseWindow.Activate();

                caseWindow.ScrollIntoView(nameOfControlToScrollTo);

                // refresh guests
                if (caseWithoutEvents.ServerId > 0)
                {
                    _caseService.RefreshOneTimeLinkGuestsForOpenCaseAsync(caseWithoutEvents.ServerId, caseWindow);
                }

                return caseWindow;
            }

            _logger.Debug($"Getting template for case #{caseWithoutEvents.SequenceNumber}");
            // Uses the template attached to the case when present; otherwise it loads one by
            // TemplateId.
            Template templateEntity = caseWithoutEvents.Template ?? _caseService.GetTemplate(caseWithoutEvents.TemplateId);
            if (templateEntity == null)
            {
                return null;
            } // should never happen

            // A template entity without Content is reloaded from the service, since
            // TemplateControl is built from it below.
            if (templateEntity.Content == null)
            {
                templateEntity = _caseService.GetTemplate(caseWithoutEvents.TemplateId);
            }

            _logger.Debug($"Marking case #{caseWithoutEvents.SequenceNumber} as opened in database");
            // The unopened flag is cleared before events are loaded, so it stays cleared even if
            // the case turns out to be deleted below.
            if (caseWithoutEvents.HasUnopenedEvents)
            {
                _caseService.SetHasUnopenedEvents(caseWithoutEvents.Id, false);
            }

            _logger.Debug($"Getting  events for case #{caseWithoutEvents.SequenceNumber}");
            // A null result means the case row no longer exists, which the prompt reports as
            // deleted by retention.
            Case caseWithEvents = _caseService.GetCaseWithEvents(caseWithoutEvents.Id);
            if (caseWithEvents == null)
            {
                ShowCaseWasDeletedPrompt();
                return null;
            }

            _logger.Debug($"Updating header for case #{caseWithoutEvents.SequenceNumber}");
            // The grid row is refreshed here. No window for this case is loaded yet, so the window
            // parts of UpdateCaseHeader find nothing.
            UpdateCaseHeader(caseWithEvents);
            
            // A case opened from the list passes null start arguments; only new cases from the
            // template menu pass them.
            caseWindow = ShowCaseWindow(
                new TemplateControl(
                    templateEntity,
                        _caseService,
                        caseWithEvents,
                        _authService,
                        _caseRepo,
                        _acknowledgeService,
                        _lifenetService,
                        _zentevikService,
                        _ralberenService,
                        _serverSettingsService,
                        _videoService,
                        _patientDataImporter,
                        null), 
                    nameOfControlToScrollTo);

            // refresh guests
            if (caseWindow != null && caseWithEvents.ServerId > 0)
            {
                _caseService.RefreshOneTimeLinkGuestsForOpenCaseAsync(caseWithEvents.ServerId, caseWindow);
            }

            return caseWindow;
        }

        /// <summary>
        /// Single instance: the first call creates and shows the prompt, and later calls activate
        /// that same instance.
        /// </summary>
        private PromptWindow _caseWasDeletedPrompt;
        private void ShowCaseWasDeletedPrompt()
        {
            if (_caseWasDeletedPrompt == null)
            {
                _caseWasDeletedPrompt = new PromptWindow
                {
                    Owner = Window.GetWindow(this),
                    Image = "/Resources/Buttons/HighResImages/error_gray_64x64.png",
                    Title = "Cannot open case",
                    Text = "Cannot open case: Deleted due to retention setting.",

                    ShowOkButton = true,
                };

                _caseWasDeletedPrompt.Show();
            }
            else
            {
                _caseWasDeletedPrompt.Activate();
            }
        }


        /// <summary>
        /// Period of the retry timer, in seconds.
        /// </summary>
        private const int AUTO_CHECK_AND_SEND_CASES_TIME = 60;  //run every 60 seconds
        /// <summary>
        /// Runs one check at once and then starts the timer. The null check keeps one timer and one
        /// Tick handler however often this is called.
        /// </summary>
        private void RunProcessCasesTimer()
        {
            CheckAndUploadCases();

            if (_runProcessCasesTimer == null)
            {
                _runProcessCasesTimer = new DispatcherTimer();
                _runProcessCasesTimer.Interval = TimeSpan.FromSeconds(AUTO_CHECK_AND_SEND_CASES_TIME);
                _runProcessCasesTimer.Tick += (sender, args) =>
                {
                    CheckAndUploadCases();
                };
            }
            _runProcessCasesTimer.Start();
        }

        /// <summary>
        /// Retries each case that is not uploaded or has unuploaded events, one at a time. With
        /// RetryUnsentCasesForTime at 3600, a case created two hours ago is skipped. Any exception
        /// is logged and ends this pass, and the next tick starts over.
        /// </summary>
        private async void CheckAndUploadCases()
        {
            try
            {
                foreach (CaseViewModel caseViewModel in CaseViewModels)
                {
                    if (!caseViewModel.IsUploaded || caseViewModel.HasUnuploadedEvents)
                    {
                        // Returns null for a case that was deleted meanwhile, which is skipped.
                        Case casesEvents = _caseService.GetCaseWithEvents(caseViewModel.Id);
                        if (casesEvents == null)
                            continue;

                        DateTime retryTimeAfter =
                            DateTime.UtcNow - TimeSpan.FromSeconds(_serverSettingsService.RetryUnsentCasesForTime);
                        if (casesEvents.CreatedTime < retryTimeAfter)
                            continue;

                        // try send 
                        CaseWindow caseWindow = GetCaseWindowByCaseId(casesEvents.Id);
                        // An open window's own EventService is used so the retry and the window
                        // work on the same state. Otherwise a temporary EventService is built for
                        // the case.
                        if (caseWindow != null)
                        {
                            await caseWindow.TemplateControl.EventService.RunCaseEvent();
                        }
                        else
                        {
                            EventService _newEventService = new EventService(_caseService, casesEvents, _authService, _caseRepo);
                            _logger.Debug($"Retry send unsent case with id {casesEvents.Id}.");
                            await _newEventService.RunCaseEvent();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                _logger.Error(e, "Error CheckAndUploadCases retry!");
            }
        }


        /// <summary>
        /// Returns false when no window for the case is loaded; otherwise the template control
        /// answers for the named chat control.
        /// </summary>
        public bool IsChatWindowOpen(int caseId, string chatControlName)
        {
            CaseWindow caseWindow = GetCaseWindowByCaseId(caseId);
            if (caseWindow == null)
            {
                return false;
            }

            return caseWindow.TemplateControl.IsChatWindowOpen(chatControlName);
        }

        /// <summary>
        /// A non-text column with no direction yet is marked Ascending before the grid's default
        /// sort runs. Because the default sort flips Ascending to Descending, the first click on
        /// such a column sorts descending.
        /// </summary>
        private void _caseDataGrid_Sorting(object sender, DataGridSortingEventArgs e)
        {
            if (!e.Column.SortDirection.HasValue && !(e.Column is DataGridTextColumn))
            {
                e.Column.SortDirection = ListSortDirection.Ascending;
            }
        }

        /// <summary>
        /// Enter or Space opens the selected rows, and Delete opens the delete prompt when the
        /// setting allows. Any other key returns without setting Handled, so the grid processes it
        /// normally.
        /// </summary>
        private void _caseDataGrid_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Space)
            {
                OpenSelectedCases(OpenCaseReason.CaseLogKeyClick);
            }   
            else if(e.Key == Key.Delete && Globals.Settings.Misc.EnableDeleteMessageButton)
            {
                ShowDeleteCasePrompt();
            }
            else
            {
                return;
            }

            e.Handled = true;
        }

        /// <summary>
        /// Stops if the login window had to be shown. Selecting TOO_MANY_CASE_WINDOWS_THRESHOLD or
        /// more rows asks first, and the Yes answer calls back here with the check skipped.
        /// </summary>
        private void OpenSelectedCases(OpenCaseReason reason, bool skipTooManyCasesPrompt = false)
        {
            if (_authService.ShowLoginWindowIfStandardOrChildAccountNotLoggedIn(null))
            { 
                return; 
            }

            // With the threshold of 5, selecting 5 rows shows the prompt while 4 rows open
            // directly.
            if (!skipTooManyCasesPrompt && _caseDataGrid.SelectedItems.Count >= TOO_MANY_CASE_WINDOWS_THRESHOLD)
            {
                ShowOpeningTooManyCasesPrompt(reason);
                return;
            }

            foreach (CaseViewModel caseViewModel in _caseDataGrid.SelectedItems)
            {
                OpenCase(caseViewModel.CaseWithoutEvents, reason);
            }
        }

        private const int TOO_MANY_CASE_WINDOWS_THRESHOLD = 5;
        PromptWindow _openingTooManyCasesPrompt;
        /// <summary>
        /// Reuses the prompt while it is still open. The Yes handler captures this call's reason
        /// and reopens the current selection, not the count shown in the text.
        /// </summary>
        private void ShowOpeningTooManyCasesPrompt(OpenCaseReason reason)
        {
            if (_openingTooManyCasesPrompt == null || _openingTooManyCasesPrompt.IsClosed)
            {
                int count = _caseDataGrid.SelectedItems.Count;
                _openingTooManyCasesPrompt = new PromptWindow
                {
                    Owner = Window.GetWindow(this),
                    Image = "/Resources/Buttons/HighResImages/open_message_gray_64x64.png",
                    Title = "Confirm Open",
                    Text = $"You are about to open {count.ToString()} cases.  This may slow down the application while the windows are opening.  Are you sure you want to continue?",

                    ShowYesButton = true,
                    ShowNoButton = true
                };

                _openingTooManyCasesPrompt.YesButtonClicked += (sender, args) =>
                {
                    OpenSelectedCases(reason, skipTooManyCasesPrompt:true);
                };

                _openingTooManyCasesPrompt.Show();
            }
            else
            {
                _openingTooManyCasesPrompt.Activate();
            }
        }

        /// <summary>
        /// Opens the row under the cursor; a double click on a header or empty area resolves to
        /// null and opens nothing.
        /// </summary>
        private void _caseDataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            CaseViewModel caseViewModel = GetDoubleClickedItem((DependencyObject)e.OriginalSource);
            if (caseViewModel != null)
            {
                OpenCase(caseViewModel.CaseWithoutEvents, OpenCaseReason.CaseLogDoubleClick);
            }
        }

        /// <summary>
        /// Walks up the visual tree until it reaches a row, a column header or the grid itself.
        /// Only a row yields an item; a click in a header stops at the header and returns null.
        /// </summary>
        private CaseViewModel GetDoubleClickedItem(DependencyObject source)
        {
            while (source != null)
            {
                if (source is DataGridRow || source is DataGridColumnHeader || source is DataGrid)
                    break;

                source = VisualTreeHelper.GetParent(source);
            }

            DataGridRow row = source as DataGridRow;
            return row?.Item as CaseViewModel;
        }

        private void _deleteCaseButton_Click(object sender, RoutedEventArgs e)
        {
            ShowDeleteCasePrompt();
        }
        
        /// <summary>
        /// Copies the selection to an array first, so the loop does not enumerate SelectedItems
        /// while deletions may change the list behind it.
        /// </summary>
        private void DeleteSelectedCases()
        {
            foreach (CaseViewModel caseViewModel in _caseDataGrid.SelectedItems.OfType<CaseViewModel>().ToArray())
            {
                DeleteCase(caseViewModel);
            }
        }

        /// <summary>
        /// Callback raised from OnDeletedCase before the row is removed.
        /// </summary>
        public Action<Case> DeletedCase { get; set; } = null;
        /// <summary>
        /// Only asks the service to delete. The row leaves the grid when the service raises
        /// DeletedCase and OnDeletedCase runs.
        /// </summary>
        private void DeleteCase(CaseViewModel caseViewModel)
        {
            _caseService.DeleteCase(caseViewModel.Id);
        }

        /// <summary>
        /// Runs for every case the service deletes, including deletions this control did not
        /// request.
        /// </summary>
        private void OnDeletedCase(Case @case)
        {
            DeletedCase?.Invoke(@case);

            CaseViewModel caseViewModel = CaseViewModels.FirstOrDefault(c => c.Id == @case.Id);
            CaseViewModels.Remove(caseViewModel);
        }

        private PromptWindow _deleteCasePrompt;
        /// <summary>
        /// Requires a logged-in account. A still-open prompt is activated instead of being rebuilt,
        /// and its count text is fixed when it is created.
        /// </summary>
        private void ShowDeleteCasePrompt()
        {
            if (_authService.ShowLoginWindowIfStandardOrChildAccountNotLoggedIn(null))
            {
                return;
            }

            if (_deleteCasePrompt == null || _deleteCasePrompt.IsClosed)
            {
                int count = _caseDataGrid.SelectedItems.Count;
                _deleteCasePrompt = new PromptWindow
                {
                    Owner = Window.GetWindow(this),
                    Title = "Delete Case"
                };

                // With 3 selected: title "Delete Cases" and text ending "cases?". With 1 selected
                // the singular is used. With 0 selected only an OK message appears.
                if (count > 0)
                {
                    _deleteCasePrompt.Image = "/Resources/Buttons/HighResImages/delete_gray_64x64.png";
                    _deleteCasePrompt.Title += count > 1 ? "s" : "";
                    _deleteCasePrompt.Text = "Are you sure you want to delete selected case";
                    _deleteCasePrompt.Text += count > 1 ? "s?" : "?";
                    _deleteCasePrompt.ShowYesButton = true;
                    _deleteCasePrompt.ShowNoButton = true;
                    _deleteCasePrompt.YesButtonClicked += _deleteCasePrompt_YesButtonClicked;
                }
                else
                {
                    _deleteCasePrompt.Text = "No cases selected.";
                    _deleteCasePrompt.ShowOkButton = true;
                }

                _deleteCasePrompt.Show();
            }
            else
            {
                _deleteCasePrompt.Activate();
            }
        }


        /// <summary>
        /// When the password has timed out, deletion waits for the password window's authorization
        /// callback; otherwise the current selection is deleted at once.
        /// </summary>
        private void _deleteCasePrompt_YesButtonClicked(object sender, EventArgs e)
        {
            if (Globals.PasswordManager.IsPasswordTimedOut)
            {
                _deleteCasePrompt.ActivateOwnerOnClose = false;
                ShowPasswordWindow();
            }
            else
            {
                DeleteSelectedCases();
            }
        }

        private PasswordWindow _passwordWindow;
        /// <summary>
        /// Reuses an open password window rather than stacking a second one.
        /// </summary>
        private void ShowPasswordWindow()
        {
	        if (_passwordWindow == null || _passwordWindow.IsClosed)
	        {
		        _passwordWindow = new PasswordWindow();
		        _passwordWindow.Owner = Window.GetWindow(this);
		        _passwordWindow.OnAuthorized += _passwordWindow_OnAuthorized;
		        _passwordWindow.Show();
	        }
	        else
	        {
		        _passwordWindow.Activate();
	        }
        }

        /// <summary>
        /// Any level other than None deletes the selection as it stands when authorization arrives.
        /// </summary>
        private void _passwordWindow_OnAuthorized(PasswordManager.AuthorizationLevels level)
        {
			if (level != PasswordManager.AuthorizationLevels.None)
            {
                DeleteSelectedCases();
            }
        }

        private bool _showDebugButtons;
        /// <summary>
        /// Ctrl plus right click toggles the debug controls; a plain right click does nothing.
        /// </summary>
        private void Rectangle_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
            {
                _showDebugButtons = !_showDebugButtons;

                ShowDebugButtons(_showDebugButtons);
            }
        }

        /// <summary>
        /// Only the poll button's visibility follows the toggle.
        /// </summary>
        private void ShowDebugButtons(bool show)
        {
            _pollForCasesButton.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
        }

        private void _pollForCasesButton_Click(object sender, RoutedEventArgs e)
        {
            // Starts a download pass without awaiting it.
            _caseService?.DownloadCasesOrEventsAsync(false);
        }

        private NotificationService _notificationService;
        /// <summary>
        /// Creates the notification service once. A later click does nothing, even if the first
        /// connection attempt failed.
        /// </summary>
        private async void _connectToSignalrButton_Click(object sender, RoutedEventArgs e)
        {
            if (_notificationService == null)
            {
                _notificationService = new NotificationService(Dispatcher.CurrentDispatcher);
                await _notificationService.ConnectToSignalrAsync(Globals.Settings.Messenger.GetWorkflowServiceUrl(), _authService.LoggedInStandardOrParentAccount.Device.Id);
            }
        }


        /// <summary>
        /// Sends a test notification only after the connect button has created the service.
        /// </summary>
        private async void _sendViaSignalrButton_Click(object sender, RoutedEventArgs e)
        {
            if (_notificationService != null)
            {
                await _notificationService.SendTestNotificationToDevice(_authService.LoggedInStandardOrParentAccount.Device.Id);
            }
        }

        /// <summary>
        /// Replaces the contents in place, because MenuTemplates is a readonly list shared with the
        /// menu window.
        /// </summary>
        public void SetTemplateMenu(List<TemplateViewModel> loadedTemplateEntities)
        {
            MenuTemplates.Clear();
            loadedTemplateEntities.ForEach(te => MenuTemplates.Add(te));
        }

        private void _createCaseButton_Click(object sender, RoutedEventArgs e)
        {
            OnCreateCaseButtonClicked();
        }

        private TemplateMenuWindow _templateMenuWindow;
        /// <summary>
        /// Passes a login callback, so Execute can rerun this method after login. Exactly one
        /// template opens a case directly; otherwise the menu window is toggled.
        /// </summary>
        private void OnCreateCaseButtonClicked()
        {
            if (_authService.ShowLoginWindowIfStandardOrChildAccountNotLoggedIn(new LoginCallback(this, LoginCallbackType.ClickCreateCaseButton)))
            {
                return; 
            }

            if (MenuTemplates.Count == 1)
            {
                ShowCaseWindow(new TemplateControl(MenuTemplates[0].TemplateEntity, _caseService, null, _authService, _caseRepo, _acknowledgeService, _lifenetService, _zentevikService, _ralberenService, _serverSettingsService, _videoService, _patientDataImporter, MenuTemplates[0].StartArguments));
            }
            else
            {
                if (_templateMenuWindow == null || _templateMenuWindow.IsClosed)
                {
                    _templateMenuWindow = new TemplateMenuWindow(MenuTemplates);
                    _templateMenuWindow.Owner = Window.GetWindow(this);
                    // Places the menu at the button's bottom-left corner, converted to screen
                    // coordinates and scaled by Dpi.Scale.
                    _templateMenuWindow.Position = Dpi.Scale(_createCaseButton.PointToScreen(new Point(0, _createCaseButton.ActualHeight)));

                    // The picked template opens through ShowCaseWindow.
                    _templateMenuWindow.OnTemplateClicked +=
                        ShowCaseWindow;

                    _templateMenuWindow.Show();
                }
                else
                {
                    // Clicking the button while the menu is open closes it.
                    _templateMenuWindow.Close();
                }
            }
        }

        /// <summary>
        /// Returns null when no menu template matches both guid and revision.
        /// </summary>
        public CaseWindow ShowCaseWindow(string templateGuid, int templateRevision, string startArguments = null)
        {
            Template templateEntity = MenuTemplates?.FirstOrDefault(mt => mt.TemplateEntity.Guid == templateGuid && mt.TemplateEntity.Revision == templateRevision)?.TemplateEntity;
            return ShowCaseWindow(templateEntity, startArguments);
        }

        /// <summary>
        /// A null template opens nothing and returns null.
        /// </summary>
        private CaseWindow ShowCaseWindow(Template templateEntity, string startArguments = null)
        {
            if (templateEntity != null)
            {
                return ShowCaseWindow(new TemplateControl(templateEntity, _caseService, null, _authService, _caseRepo, _acknowledgeService, _lifenetService, _zentevikService, _ralberenService, _serverSettingsService, _videoService, _patientDataImporter, startArguments));
            }

            return null;
        }

        /// <summary>
        /// Every case window is built here. Sizes come from the tracked settings, and a width below
        /// 100 or a height below 50 is replaced by 800 or 600; for example, never-saved 0 x 0 sizes
        /// give 800 x 600.
        /// </summary>
        private CaseWindow ShowCaseWindow(TemplateControl templateControl, string nameOfControlToScrollTo = "")
        {
            _logger.Debug("Creating case window");

            templateControl.MessageListControl = _messageListControl;
            templateControl.EpcrService = _epcrService;
            CaseWindow caseWindow = new CaseWindow(templateControl, _serverSettingsService)
            {
                Owner = Window.GetWindow(this),
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
                Width = _caseWindowSize.Width,
                Height = _caseWindowSize.Height,
                WindowState = _isCaseWindowMaximized ? WindowState.Maximized : WindowState.Normal,

                ChatWindowSize = _chatWindowSize,
                IsChatWindowMaximized = _isChatWindowMaximized
            };

            if (caseWindow.Width < 100)
            {
                caseWindow.Width = 800;
            }

            if (caseWindow.Height < 50)
            {
                caseWindow.Height = 600;
            }

            // All four handlers are detached again in CaseWindowOnClosed.
            caseWindow.Loaded += CaseWindowOnLoaded;
            caseWindow.Closed += CaseWindowOnClosed;
            caseWindow.Closing += CaseWindowOnClosing;
            caseWindow.SizeChanged += CaseWindowOnSizeChanged;

            _logger.Debug("Showing case window");
            caseWindow.Show();

            // Scrolling happens after Show, once the window's content exists.
            if (!string.IsNullOrEmpty(nameOfControlToScrollTo))
            {
                caseWindow.ScrollIntoView(nameOfControlToScrollTo);
            }

            return caseWindow;
        }

        /// <summary>
        /// Every resize records the new size and clears the maximized flag; CaseWindowOnClosing
        /// later records the real maximized state.
        /// </summary>
        private void CaseWindowOnSizeChanged(object o, SizeChangedEventArgs args)
        {
            _caseWindowSize.Width = args.NewSize.Width;
            _caseWindowSize.Height = args.NewSize.Height;

            _isCaseWindowMaximized = false;
        }

        /// <summary>
        /// The window becomes visible to the lookups only from this point.
        /// </summary>
        private void CaseWindowOnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            _openedCaseWindows.Add((CaseWindow)sender);
        }

        /// <summary>
        /// Drops the window from the list and detaches the handlers. It then collects, waits for
        /// finalizers and collects again, so objects freed by finalizers are reclaimed in the same
        /// call.
        /// </summary>
        private void CaseWindowOnClosed(object sender, EventArgs eventArgs)
        {
            CaseWindow caseWindow = (CaseWindow) sender;
            if (caseWindow == null) return; // should never happen

            _openedCaseWindows.Remove(caseWindow);

            caseWindow.Loaded -= CaseWindowOnLoaded;
            caseWindow.Closed -= CaseWindowOnClosed;
            caseWindow.Closing -= CaseWindowOnClosing;
            caseWindow.SizeChanged -= CaseWindowOnSizeChanged;

            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();
        }

        /// <summary>
        /// Skips the work if an earlier handler cancelled the close. Otherwise it detaches the
        /// owner and records the maximized and chat-window state for the next window.
        /// </summary>
        private void CaseWindowOnClosing(object sender, CancelEventArgs args)
        {
            if (!args.Cancel)
            {
                CaseWindow caseWindow = (CaseWindow)sender;
                if (caseWindow == null) 
                    return; // should never happen

                caseWindow.Owner = null; // ownership remains even after window closes (good to avoid sending activates to closing window)

                _isCaseWindowMaximized = caseWindow.WindowState == WindowState.Maximized;
                _chatWindowSize = caseWindow.ChatWindowSize;
                _isChatWindowMaximized = caseWindow.IsChatWindowMaximized;
            }
        }

        /// <summary>
        /// Applies events only to a loaded window for this local case id; without one, nothing
        /// happens.
        /// </summary>
        public void UpdateCase(Case caseWithoutEvents, List<CaseEvent> caseEvents)
        {
            CaseWindow caseWindow = GetCaseWindowByCaseId(caseWithoutEvents.Id);
            caseWindow?.TemplateControl.ApplyEvents(caseEvents);
        }

        /// <summary>
        /// Same lookup as UpdateCase, applying the mute state.
        /// </summary>
        public void MuteCase(Case caseWithoutEvents, bool isCaseMuted)
        {
            CaseWindow caseWindow = GetCaseWindowByCaseId(caseWithoutEvents.Id);
            caseWindow?.TemplateControl.ApplyCaseMuteStatus(isCaseMuted);
        }

        /// <summary>
        /// Refreshes the grid row, then the open window's error banner and expression evaluation.
        /// Each step is skipped when its target is absent.
        /// </summary>
        public void UpdateCaseHeader(Case caseWithoutEvents)
        {
            // get the case
            CaseViewModel cvm = CaseViewModels.FirstOrDefault(c => c.Id == caseWithoutEvents.Id);
            cvm?.Update(caseWithoutEvents);

            // get the case window
            CaseWindow caseWindow = GetCaseWindowByCaseId(caseWithoutEvents.Id);

            // update the error banner
            caseWindow?.TemplateControl.ErrorBanner.Update();

            caseWindow?.TemplateControl.CheckEvaluateExpressions();
        }

        /// <summary>
        /// Refreshes the grid row only, leaving any open window alone.
        /// </summary>
        public void UpdateCaseViewModel(Case caseWithoutEvents)
        {
            CaseViewModel cvm = CaseViewModels.FirstOrDefault(c => c.Id == caseWithoutEvents.Id);
            cvm?.Update(caseWithoutEvents); // update the case
        }

        /// <summary>
        /// A copy, so the caller (the PDF routing dialog) is not affected by windows that open or
        /// close meanwhile.
        /// </summary>
        public List<CaseWindow> GetOpenCaseWindows()
        {
            return _openedCaseWindows.ToList();
        }

        /// <summary>
        /// Matches on the local case Id.
        /// </summary>
        public bool IsCaseWindowOpened(int caseId)
        {
            return _openedCaseWindows.Any(cw => cw.TemplateControl.Case.Id == caseId);
        }

        /// <summary>
        /// Compares against the local Id by default, or against ServerId when isServerCaseId is
        /// true.
        /// </summary>
        public CaseWindow GetCaseWindowByCaseId(int caseId, bool isServerCaseId = false)
        {
            return _openedCaseWindows.FirstOrDefault(cw => caseId == (isServerCaseId ? cw.TemplateControl.Case.ServerId : cw.TemplateControl.Case.Id));
        }

        public CaseWindow GetCaseWindowByCaseClientId(string clientId)
        {
            return _openedCaseWindows.FirstOrDefault(cw => cw.TemplateControl.Case.ClientId == clientId);
        }

        /// <summary>
        /// Returns the most recently loaded window for this template whose case is not Closed.
        /// </summary>
        public CaseWindow GetLastCaseWindowByTemplateGuid(string guid)
        {
            return _openedCaseWindows.LastOrDefault(cw => cw.TemplateControl.Guid == guid && cw.TemplateControl.Case.StatusId != CaseStatusId.Closed);
        }
        
        /// <summary>
        /// Returns the most recently loaded window whose case is not Closed, or null when there is
        /// none.
        /// </summary>
        public CaseWindow GetLastActiveCaseWindow()
        {
            return _openedCaseWindows.LastOrDefault(cw => cw.TemplateControl.Case.StatusId != CaseStatusId.Closed);
        }

        /// <summary>
        /// Login callback; only ClickCreateCaseButton is handled, and any other type is ignored.
        /// </summary>
        public void Execute(LoginCallbackType loginCallbackType)
        {
            if (loginCallbackType == LoginCallbackType.ClickCreateCaseButton)
            {
                OnCreateCaseButtonClicked();
            }
        }
        
        /// <summary>
        /// Looks the window up by server case id.
        /// </summary>
        public void UpdateCaseViewStatuses(int caseId, List<CaseViewStatus> viewStatuses)
        {
            CaseWindow caseWindow = GetCaseWindowByCaseId(caseId, isServerCaseId: true);
            caseWindow?.TemplateControl.UpdateViewStatuses(viewStatuses);
        }

        /// <summary>
        /// Finds or opens the case by server id, then runs the not-received action of the
        /// acknowledge request with the same name. It does nothing when any link in the chain is
        /// null.
        /// </summary>
        private void OnAcknowledgeRequestTimedOut(PendingOutgoingRequest request)
        {
            TemplateControl templateControl = OpenTemplateControl(request.ServerCaseId, OpenCaseReason.AcknowledgeRequestTimeOut);
            templateControl?.AcknowledgeRequests?.FirstOrDefault(r => r.Name == request.Name)?.OnNotReceivedAcknowledge?.Execute(request);
        }
        
        /// <summary>
        /// A null id returns null. An already open window is preferred; otherwise the case is
        /// opened, which can bring a new window forward.
        /// </summary>
        private TemplateControl OpenTemplateControl(int? serverCaseId, OpenCaseReason reason)
        {
            if (serverCaseId == null) return null;

            CaseWindow caseWindow = GetCaseWindowByCaseId(serverCaseId.Value, isServerCaseId: true) ?? OpenCase(serverCaseId.Value, reason);
            if (caseWindow == null) return null;

            return caseWindow.TemplateControl;
        }
        
        /// <summary>
        /// Trips without an arrival path are ignored. Otherwise the linked case's cached OnArrived
        /// entry with the matching JsonPath is executed.
        /// </summary>
        public async Task OnTripArrived(Trip trip)
        {
            if (trip.OnArrivedJsonPath == null) return;

            OnArrived onArrived = OpenTemplateControl(trip.LinkedCaseId, OpenCaseReason.TripArrived)?.OnArrivedCache?.FirstOrDefault(oa => oa.JsonPath == trip.OnArrivedJsonPath);
            if (onArrived != null)
            {
                await onArrived.Execute();
            }
        }

        /// <summary>
        /// Trips without an ETA control name are ignored; otherwise the linked case is found or
        /// opened and given the new ETA.
        /// </summary>
        public void OnTripEtaUpdated(Trip trip)
        {
            if (trip.EtaControlName == null) return;

            OpenTemplateControl(trip.LinkedCaseId, OpenCaseReason.TripEtaUpdated)?.UpdateTripEta(trip);
        }

        /// <summary>
        /// Loads a template by a fixed guid and revision 1. If the lookup yields null,
        /// ShowCaseWindow returns null and no window opens.
        /// </summary>
        private void _previewTemplateButton_OnClick(object sender, RoutedEventArgs e)
        {
            Template temp = CaseRepo.GetTemplate("{00000000-0000-0000-0000-000000000000}", 1);
            ShowCaseWindow(temp);
        }
    }
}
