/*
 * Code-behind for the dashboard view, which shows the cards held by DashboardService in a data
 * grid and lets the user remove, open and sort them. The constructor gives DashboardService a
 * reference back to this control and binds the grid to that service. It also watches the Cards
 * collection and the connection state, then waits for Loaded before setting button visibility and
 * full-screen mode. Full-screen state is kept both in _isFullScreen and in the application's
 * Settings.Default. The sort combo box re-sorts Cards, saves the chosen order in Globals.Settings
 * and exports the dashboard.
 */
using Telranor.eNet.Authorization;
using Telranor.eNet.Dashboard.Cards;
using Telranor.eNet.Dashboard.Dtos;
using Telranor.eNet.Dashboard.ViewModels;
using Telranor.eNet.Updates;
using Telranor.eNet.Uploads;
using Telranor.eNet.Windows;
using Telranor.eNet.Workflow.Database.Entities;
using NLog;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Card = Telranor.eNet.Dashboard.Dtos.Card;

namespace Telranor.eNet.Dashboard
{
    public partial class DashboardControl
    {
        /// <summary>
        /// Class-wide logger; manual card removals are recorded through it.
        /// </summary>
        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Owns the Cards collection that the grid shows; also holds a reference back to this
        /// control, set in the constructor.
        /// </summary>
        private readonly DashboardService _dashboardService;
        private readonly SettingsService _settingsService;
        private readonly UploadService _uploadService;
        private readonly AuthService _authService;
        private readonly UpdateService _updateService;
        private readonly CardService _cardService;

        /// <summary>
        /// Holds at most one remove prompt at a time: it is reused while open and rebuilt once
        /// closed, so repeated clicks never stack windows.
        /// </summary>
        private PromptWindow _deleteCardPrompt;
        private bool _isFullScreen;
        private int _dummyCaseId;
        /// <summary>
        /// Current state of the export and import buttons; it starts false, so the first
        /// Ctrl+right-click shows them.
        /// </summary>
        private bool _showDebugButtons;
        /// <summary>
        /// Follows the same single-window rule as _deleteCardPrompt.
        /// </summary>
        private InfoWindow _infoWindow;

        public DashboardControl(DashboardService dashboardService, SettingsService settingsService,
            UploadService uploadService, AuthService authService, UpdateService updateService,
            ServerSettingsService serverSettingsService)
        {
            // Must run before any named element such as _cardDataGrid or _noConnectionBorder is
            // used below.
            InitializeComponent();
            // Bindings for CardSortOrders and SelectedCardSortOrder resolve against this control,
            // while the grid is pointed at the service on its own.
            DataContext = this;

            _dashboardService = dashboardService;
            _dashboardService.DashboardControl = this;
            _settingsService = settingsService;
            _uploadService = uploadService;
            _authService = authService;
            _updateService = updateService;
            // Built here from the server settings rather than injected; it sets the grid columns
            // once those settings load.
            _cardService = new CardService(serverSettingsService);
            _cardDataGrid.DataContext = _dashboardService;

            // Keeps the "no cards" text in step with how many cards there are.
            _dashboardService.Cards.CollectionChanged += CardsOnCollectionChanged;

            // TryFindResource returns null when the resource is missing, hence the
            // null-conditional calls in the handler.
            var blinkingStoryboard = (Storyboard) TryFindResource("_blinkAnimation");
            // The banner and blinking animation show only while disconnected. A true value hides
            // the banner and stops the blink, and false shows it and starts it again.
            _dashboardService.OnConnected += (connected =>
            {
                if (connected)
                {
                    _noConnectionBorder.Visibility = Visibility.Hidden;
                    blinkingStoryboard?.Stop();
                }
                else
                {
                    _noConnectionBorder.Visibility = Visibility.Visible;
                    blinkingStoryboard?.Begin();
                }
            });

            // Fills the sort options and preselects the saved order before the window is shown.
            PopulateCardSortOrderComboBox();

            //need to wait for control is loaded to initialize control visibility
            Loaded += async (sender, args) =>
            {
                // Dashboard mode switches to full screen at once and checks for updates. Other
                // modes hide the info and settings buttons instead.
                if (Globals.Settings.Dashboard.RunInDashboardMode)
                {
                    EnterFullScreen();
                    await _updateService.CheckForUpdates(new UpdateOptions());
                }
                else
                {
                    _infoButton.Visibility = Visibility.Hidden;
                    _settingsButton.Visibility = Visibility.Hidden;
                }

                // When import is enabled, cards can't be removed by hand from this screen.
                if (DashboardService.IsImportEnabled())
                {
                    _removeButton.Visibility = Visibility.Hidden;
                }

                // The full-screen button is offered only in a separate window or in dashboard
                // mode. In those modes the saved full-screen flag from the last session is applied
                // again.
                if (!Globals.Settings.Dashboard.ShowInSeparateWindow && !Globals.Settings.Dashboard.RunInDashboardMode)  
                {
                    _fullScreenButton.Visibility = Visibility.Hidden;
                }
                else if (Telranor.eNet.Properties.Settings.Default.IsDashboardFullScreen)
                {
                    EnterFullScreen();
                }
            };

            // Runs on every SettingsLoaded event, so columns and the empty-state text follow the
            // latest server configuration.
            serverSettingsService.SettingsLoaded += () =>
            {
                _cardService.SetCardDataGridColumn(_cardDataGrid);
                _noAmbulancesTextBlock.Text = serverSettingsService.DashboardConfig.NoCardsText;
            };
        }

        /// <summary>
        /// Only Add, Remove and Reset can change the count, so Move and Replace are ignored. For
        /// example, removing the last card leaves Count 0 and makes the text visible.
        /// </summary>
        private void CardsOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add
                || e.Action == NotifyCollectionChangedAction.Remove
                || e.Action == NotifyCollectionChangedAction.Reset)
            {
                _noAmbulancesTextBlock.Visibility = _dashboardService.Cards.Count > 0 ? Visibility.Collapsed : Visibility.Visible;
            }
        }
        
        #region Controls Events

        /// <summary>
        /// A true result means the login window was shown, so the click stops there. A null
        /// _authService gives false and lets the prompt open.
        /// </summary>
        private void _removeButton_OnClick(object sender, RoutedEventArgs e)
        {
            if (_authService?.ShowLoginWindowIfStandardOrChildAccountNotLoggedIn() ?? false)
                return;

            ShowDeleteMessagePrompt();
        }

        /// <summary>
        /// Only ViewModels.Card items are taken from the selection. ToArray copies them first
        /// because removing cards from the bound collection can change SelectedItems during the
        /// loop.
        /// </summary>
        private void DeleteSelectedCards()
        {
            _logger.Info("Cards manually deleted from Dashboard screen");
            foreach (var c in _cardDataGrid.SelectedItems.OfType<ViewModels.Card>().ToArray())
            {
                _dashboardService.RemoveCard(c.CaseOrMessageId, "manual deletion");
            }
        }

        /// <summary>
        /// The wording uses the selection count at creation time, while Yes deletes whatever is
        /// selected when it is clicked.
        /// </summary>
        private void ShowDeleteMessagePrompt()
        {
            if (_deleteCardPrompt == null || _deleteCardPrompt.IsClosed)
            {
                int count = _cardDataGrid.SelectedItems.Count;

                _deleteCardPrompt = new PromptWindow
                {
                    Owner = Window.GetWindow(this),
                    Title = "Remove Card",
                };

                // With count 3 the prompt reads "Remove Cards" and asks about selected "cards?".
                // With count 1 both stay singular.
                if (count > 0)
                {
                    _deleteCardPrompt.Image = "/Resources/Buttons/HighResImages/delete_gray_64x64.png";
                    _deleteCardPrompt.Title += count > 1 ? "s" : "";
                    _deleteCardPrompt.Text = "Are you sure you want to remove selected card";
                    _deleteCardPrompt.Text += count > 1 ? "s?" : "?";
                    _deleteCardPrompt.ShowYesButton = true;
                    _deleteCardPrompt.ShowNoButton = true;
                    _deleteCardPrompt.YesButtonClicked += _deleteCardPrompt_YesButtonClicked;
                }
                else
                {
                    // With nothing selected the prompt only informs, offering OK and no Yes
                    // handler, so nothing can be deleted from it.
                    _deleteCardPrompt.Text = "No cards selected.";
                    _deleteCardPrompt.ShowOkButton = true;
                }

                _deleteCardPrompt.Show();
            }
            else
            {
                // An open prompt is brought to the front instead of opening a second one.
                _deleteCardPrompt.Activate();
            }
        }

        private void _deleteCardPrompt_YesButtonClicked(object sender, EventArgs e)
        {
            DeleteSelectedCards();
        }

        /// <summary>
        /// The preview (tunnelling) event runs before the grid handles the click. A press on a
        /// header or empty area clears the selection, while a press on a row leaves it alone.
        /// </summary>
        private void _cardDataGrid_OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (GetClickedCard(e.OriginalSource as DependencyObject) == null)
            {
                _cardDataGrid.SelectedItem = null;
            }
        }

        /// <summary>
        /// Double-clicks on headers or empty space are ignored, and opening a card needs the same
        /// login check as removal.
        /// </summary>
        private void _cardDataGrid_OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            ViewModels.Card clickedCard = GetClickedCard(e.OriginalSource as DependencyObject);

            if (clickedCard == null)
                return;

            if (_authService?.ShowLoginWindowIfStandardOrChildAccountNotLoggedIn() ?? false)
                return;

            _dashboardService.OpenCard(clickedCard);
        }

        /// <summary>
        /// Walks up the visual tree from the clicked element and stops at the first row, column
        /// header or the grid itself. Only a row whose item is a ViewModels.Card gives a result,
        /// and all other stops give null.
        /// </summary>
        private ViewModels.Card GetClickedCard(DependencyObject source)
        {
            while (source != null && !(source is DataGridRow) && !(source is DataGridColumnHeader) && !(source is DataGrid))
            {
                source = VisualTreeHelper.GetParent(source);
            }

            if (source is DataGridRow row)
            {
                return row.Item as ViewModels.Card;
            }

            return null;
        }

        private void _settingsButton_OnClick(object sender, RoutedEventArgs e)
        {
            _settingsService.ShowSettingsWindow(Window.GetWindow(this));
        }

        private void _fullScreenButton_OnClick(object sender, RoutedEventArgs e)
        {
            EnterFullScreen();
        }

        /// <summary>
        /// Safe to call from outside at any time; it does nothing unless this control is currently
        /// full screen.
        /// </summary>
        public void ExitFullScreen()
        {
            if (_isFullScreen)
            {
                EnterFullScreen(false);
            }
        }

        /// <summary>
        /// Passing false reverses every step. The toolbar, which holds the full-screen button, is
        /// collapsed while full screen, so leaving depends on ExitFullScreen.
        /// </summary>
        private void EnterFullScreen(bool enterFullScreen = true)
        {
            // Written here and read again by the Loaded handler to restore the mode.
            Telranor.eNet.Properties.Settings.Default.IsDashboardFullScreen = enterFullScreen;
            _isFullScreen = enterFullScreen;

            Window window = Window.GetWindow(this);
            if (window != null)
            {
                window.ResizeMode = enterFullScreen ? ResizeMode.NoResize : ResizeMode.CanResize;
                window.WindowStyle = enterFullScreen ? WindowStyle.None : WindowStyle.SingleBorderWindow;
                // The minimize-then-maximize round trip makes the window apply the maximized state
                // again under the new border style. Leaving full screen also ends maximized, with
                // a normal border.
                window.WindowState = WindowState.Minimized;
                window.WindowState = WindowState.Maximized;
            }

            _toolbarDockPanel.Visibility = enterFullScreen ? Visibility.Collapsed : Visibility.Visible;
        }

        private void _cardDataGrid_OnMouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
        }

        private void AddDummyCards()
        {
            _dashboardService.AddCard(new Card
            {
                CaseId = ++_dummyCaseId,
                CreatedTime = DateTime.UtcNow + TimeSpan.FromHours(5),
                Priority = Priority.High,
                EtaText = "1",
                DynamicProperties = new Dictionary<string, object>
                {
                    {Column.AMBULANCE_PROPERTY_NAME, "South County EMS A1"},
                    {"PodName", "A/B"},
                    {"RoomNumber", "201"},
                }
            }, "test");

            _dashboardService.AddCard(new Card
            {
                CaseId = ++_dummyCaseId,
                CreatedTime = DateTime.UtcNow + TimeSpan.FromHours(4),
                Priority = Priority.High,
                EtaText = "<1",
                DynamicProperties = new Dictionary<string, object>
                {
                    {Column.AMBULANCE_PROPERTY_NAME, "Longmeadow FD 3"},
                    {"PodName", "PEDI"},
                    {"RoomNumber", "103"},
                }
            }, "test");

            _dashboardService.AddCard(new Card
            {
                CaseId = ++_dummyCaseId,
                CreatedTime = DateTime.UtcNow + TimeSpan.FromHours(3),
                Priority = Priority.Medium,
                EtaText = "--",
                DynamicProperties = new Dictionary<string, object>
                {
                    {Column.AMBULANCE_PROPERTY_NAME, "AMR Cottage 5309"},
                    {"PodName", "C"},
                    {"RoomNumber", "32"},
                }
            }, "test");

            _dashboardService.AddCard(new Card
            {
                CaseId = ++_dummyCaseId,
                CreatedTime = DateTime.UtcNow + TimeSpan.FromHours(2),
                Priority = Priority.Low,
                EtaText = "4?",
                DynamicProperties = new Dictionary<string, object>
                {
                    {Column.AMBULANCE_PROPERTY_NAME, "AMR Page 222"},
                    {"PodName", "A/B"},
                    {"RoomNumber", "5"},
                }
            }, "test");

            _dashboardService.AddCard(new Card
            {
                CaseId = ++_dummyCaseId,
                CreatedTime = DateTime.UtcNow + TimeSpan.FromHours(1),
                Priority = Priority.Undefined,
                EtaText = "5",
                DynamicProperties = new Dictionary<string, object>
                {
                    {Column.AMBULANCE_PROPERTY_NAME, "AMR Greenfield 104"},
                    {"PodName", "D"},
                    {"RoomNumber", "39"},
                }
            }, "test");

            _dashboardService.AddCard(new Card
            {
                MessageId = ++_dummyCaseId,
                CreatedTime = DateTime.UtcNow + TimeSpan.FromHours(1),
                Priority = Priority.Medium,
                EtaText = "5",
                DynamicProperties = new Dictionary<string, object>
                {
                    {Column.AMBULANCE_PROPERTY_NAME, "John Sample"},
                    {Column.MESSAGE_SUBJECT_PROPERTY_NAME, "This is a test message"},
                }
            }, "test");
        }

        /// <summary>
        /// Ctrl plus right mouse button toggles the export and import buttons; a right-click
        /// without Ctrl does nothing here.
        /// </summary>
        private void UIElement_OnMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
            {
                _showDebugButtons = !_showDebugButtons;
                ShowDebugButtons(_showDebugButtons);
            }
        }

        private void ShowDebugButtons(bool show)
        {
            // Collapsed rather than hidden, so the toolbar takes back their space.
            _exportButton.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
            _importButton.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
        }

        private void _exportButton_OnClick(object sender, RoutedEventArgs e)
        {
            _dashboardService?.ExportDashboardWithRetries();
        }

        private void _importButton_OnClick(object sender, RoutedEventArgs e)
        {
            _dashboardService.ImportDashboardWithRetries();
        }

        /// <summary>
        /// Pairs each sort order with its display name for the combo box.
        /// </summary>
        public ObservableCollection<KeyValuePair<CardSortOrder, string>> CardSortOrders { get; set; }

        public KeyValuePair<CardSortOrder, string> SelectedCardSortOrder { get; set; }

        /// <summary>
        /// Entries keep the dictionary's enumeration order. If no entry matches the saved order,
        /// SelectedCardSortOrder stays the default pair.
        /// </summary>
        private void PopulateCardSortOrderComboBox()
        {
            CardSortOrders = new ObservableCollection<KeyValuePair<CardSortOrder, string>>();

            foreach (var sortOrder in Globals.Settings.Dashboard.CardSortOrderNameDictionary)
            {
                CardSortOrders.Add(sortOrder);
                if (sortOrder.Key == Globals.Settings.Dashboard.CardSortOrder)
                {
                    SelectedCardSortOrder = sortOrder;
                }
            }
        }

        private void _cardSortOrderComboBox_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The cards are re-sorted on every selection change, including changes that come from
            // import.
            _dashboardService?.Cards?.Sort(SelectedCardSortOrder.Key);

            // An import has already saved this order, so the save and export below are skipped.
            if (Globals.Settings.Dashboard.SortOrderChangedViaImport)
            {
                //This ComboBox' selection was changed via import, AND already was saved so don't need to save again
                return;
            }

            // A save and export happen only when the chosen order differs from the stored one, so
            // picking the current order writes nothing.
            if (SelectedCardSortOrder.Key != Globals.Settings.Dashboard.CardSortOrder)
            {
                Globals.Settings.Dashboard.CardSortOrder = SelectedCardSortOrder.Key;
                Globals.Settings.Save();

                _dashboardService?.ExportDashboardWithRetries(false);
            }
        }

        private void _infoButton_OnClick(object sender, RoutedEventArgs e)
        {
            // Keeps one info window at a time, reactivating it while open; null is passed for two
            // constructor arguments.
            if (_infoWindow == null || _infoWindow.IsClosed)
            {
                _infoWindow = new InfoWindow(null, _uploadService, null, _updateService)
                {
                    Owner = Window.GetWindow(this),
                };
                _infoWindow.Show();
            }
            else
            {
                _infoWindow.Activate();
            }
        }
        #endregion
    }
}
