/*
 * Hosts the tracking screen: a grid of trip cards and a map that shows an ambulance marker and a
 * hospital marker for each trip, both kept in step with the tracking service's add, update and
 * remove events. Each trip event updates the card list and the marker list, then may re-zoom the
 * map so all markers fit inside pixel margins, at most three passes per event. Markers is kept in
 * step with the map's own marker collection, one entry per device id, and a marker shared by
 * several trips stays until its last trip is removed. Zoom position, zoom level and the auto-zoom
 * flag are read from and written back to the global tracking settings. Login creates the map
 * before starting the service, and logout stops the service before disposing the map. A toolbar
 * click in demo mode steps three scripted ambulances through canned positions and ETAs.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Telranor.eNet.Authorization;
using Telranor.eNet.Dashboard;
using Telranor.eNet.Tracking.Mapbox;
using Telranor.eNet.Windows;
using GMap.NET;
using GMap.NET.MapProviders;
using NLog;

namespace Telranor.eNet.Tracking
{
    public partial class TrackingControl : UserControl
    {
        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// False until the first Loaded event, so only later Loaded events, when the control is
        /// shown again, re-run auto-zoom.
        /// </summary>
        private bool _isLoaded;

        private readonly AuthService _authService;
        private readonly TrackingService _trackingService;
        private readonly DashboardService _dashboardService;

        /// <summary>
        /// Null while no account is logged in; every map-touching method checks for null first and
        /// returns or skips when the map is absent.
        /// </summary>
        private MapControl _map;
        /// <summary>
        /// One prompt is reused while it is open, so repeated Remove clicks bring the same window
        /// forward instead of stacking prompts.
        /// </summary>
        private PromptWindow _deleteTripConfirmationPrompt;

        public const double USA_LATITUDE = 37.5445773208558;
        public const double USA_LONGITUDE = -95.7568359375;
        public const double USA_ZOOM = 5;

        /// <summary>
        /// Percent of the view that may be empty in both directions before the markers count as too
        /// small and auto-zoom tightens the view.
        /// </summary>
        private const int EMPTY_SPACE_ZOOM_THRESHOLD_PERCENTAGE = 66;
        /// <summary>
        /// Pixel gap kept between the markers and the left and right edges of the map view.
        /// </summary>
        private const double HORIZONTAL_MARGIN_PIXELS = 50D;
        /// <summary>
        /// Larger than the side margin, so markers stay clear of whatever is drawn across the top
        /// of the map.
        /// </summary>
        private const double TOP_MARGIN_PIXELS = 90D;
        /// <summary>
        /// Zero, so the bottom edge only requires the markers not to fall below the visible area.
        /// </summary>
        private const double BOTTOM_MARGIN_PIXELS = 0D;
        /// <summary>
        /// Auto-fit caps the zoom here, even though the map itself allows zooming up to 24.
        /// </summary>
        private const int MAXIMUM_NON_BLURRY_ZOOM = 20;
        public const int ZOOM_LEVEL_FOR_SINGLE_MARKER = 13;

        /// <summary>
        /// Bound by the data grid through DataContext; hospital-only trips never get a card.
        /// </summary>
        public ObservableCollection<TripCard> TripCards { get; } = new ObservableCollection<TripCard>();
        /// <summary>
        /// Mirrors the map's marker collection: each Marker here owns one GmapMarker added to the
        /// map, keyed by DeviceId.
        /// </summary>
        public List<Marker> Markers { get; } = new List<Marker>();

        public TrackingControl(AuthService authService, TrackingService trackingService, DashboardService dashboardService)
        {
            InitializeComponent();
            // The control is its own binding source, so XAML can bind to TripCards directly.
            DataContext = this;

            _authService = authService;
            // Logout is handled from the service event, while login arrives through the public
            // OnAccountLoggedIn call.
            _authService.AccountLoggedOut += OnAccountLoggedOut;

            _trackingService = trackingService;
            // Every trip change reaches this control through these three events, which drive both
            // the card list and the map markers.
            _trackingService.TripAdded += OnTripAdded;
            _trackingService.TripUpdated += OnTripUpdated;
            _trackingService.TripRemoved += OnTripRemoved;

            _dashboardService = dashboardService;

            Loaded += OnLoaded;
        }

        /// <summary>
        /// The first Loaded only records that loading happened; any later one, such as after the
        /// control was unloaded and shown again, re-checks whether the markers still fit.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            if (_isLoaded)
            {
                ZoomAndCenterIfRequired();
            }
            else
            {
                _isLoaded = true;
            }
        }

        public void OnAccountLoggedIn(Account account)
        {
            // Child logins get no tracking screen: the grid stays hidden, no map is created and
            // the service is not started.
            if (account.Device.LoginType == Messenger.LoginType.Child)
            {
                return;
            }
            
            // The map must exist before the service starts, because AddMarker returns without
            // doing anything while _map is null.
            _tripCardDataGrid.Visibility = Visibility.Visible;
            InitializeMap();
            _trackingService.OnAccountLoggedIn(account);
            _trackingService.Start();
        }

        /// <summary>
        /// Mirrors login in reverse: the service stops first so no trip events arrive while the map
        /// is being torn down.
        /// </summary>
        public void OnAccountLoggedOut(Account account)
        {
            if (account.Device.LoginType == Messenger.LoginType.Child)
            {
                return;
            }

            _tripCardDataGrid.Visibility = Visibility.Collapsed;
            _trackingService.Stop();
            UninitializeMap();
        }

        /// <summary>
        /// Creates the map, places it in the dock panel, applies proxy and provider settings, and
        /// restores the last saved manual view and auto-zoom state.
        /// </summary>
        private void InitializeMap()
        {
            try
            {
                _map = new MapControl(this);
                _mapDockPanel.Children.Add(_map);
            }
            catch (Exception e)
            {
                _logger.Error(e, "Error initializning map control!");
                // The error is logged and rethrown, so a failed map creation stops login setup
                // before the service is started.
                throw;
            }

            // Sets the proxy before the provider is assigned, so tile requests from that provider
            // already use it.
            InitializeMapProxy();
            
            _map.MaxZoom = 24;
            _map.MinZoom = 1;
            // The provider comes from a name stored in settings; unknown names fall back to Bing
            // (see ProviderNameToType).
            _map.MapProvider = ProviderNameToType(Globals.Settings.Tracking.MapProvider);
            _map.ShowCenter = false;
            _map.DragButton = MouseButton.Left;
            _map.MouseWheelZoomType = MouseWheelZoomType.MousePositionAndCenter;
            // Mouse-wheel zoom is not blocked when the pointer is over a marker.
            _map.IgnoreMarkerOnMouseWheel = true;

            // Any drag ends with a left button release, so the view the user panned to becomes the
            // stored manual view.
            _map.MouseLeftButtonUp += (sender, args) =>
            {
                SaveManualZoomPositionAndLevel();
            };

            //Handle mouse wheel zoom
            _map.MouseWheel += (sender, args) =>
            {
                SaveManualZoomPositionAndLevel();
            };

            // The saved manual view is restored before EnableAutoZoom runs, so when auto-zoom is
            // off the call below saves this same view back unchanged.
            _map.Position = new PointLatLng(Globals.Settings.Tracking.ManualZoomLatitude, Globals.Settings.Tracking.ManualZoomLongitude);
            _map.Zoom = Globals.Settings.Tracking.ManualZoomLevel;
            EnableAutoZoom(Globals.Settings.Tracking.EnableAutoZoom);
        }

        /// <summary>
        /// Removes and disposes the map and clears the field, which turns every later map operation
        /// into a no-op until the next login.
        /// </summary>
        private void UninitializeMap()
        {
            if (_map != null)
            {
                _mapDockPanel.Children.Remove(_map);
                _map.Dispose();
                _map = null;
            }
        }

        /// <summary>
        /// GMapProvider.WebProxy is a static shared by every GMap provider, so this choice applies
        /// to all map tile requests in the process.
        /// </summary>
        private static void InitializeMapProxy()
        {
            if (Globals.Settings.Tracking.UseMidatraProxySettings)
            {
                GMapProvider.WebProxy = Globals.Settings.General.GetMidatraProxy();
            }
            else
            {
                GMapProvider.WebProxy = WebRequest.GetSystemWebProxy();
                // The system proxy is used with the current Windows user's network credentials.
                GMapProvider.WebProxy.Credentials = CredentialCache.DefaultNetworkCredentials;
            }
        }

        /// <summary>
        /// Returns the first card with a matching trip guid, or null if there is none, for example
        /// for hospital-only trips.
        /// </summary>
        private TripCard GetTripCard(string tripGuid)
        {
            return TripCards.FirstOrDefault(card => card.TripGuid == tripGuid);
        }

        private void OnTripAdded(Trip trip)
        {
            // Hospital-only trips get map markers but no card in the grid.
            if (!trip.IsHospitalOnlyTrip)
            {
                var card = new TripCard(trip);
                // Subscribing here lets ETA text edits on the card reach the dashboard;
                // OnTripRemoved unsubscribes when the card goes.
                card.PropertyChanged += OnTripCardPropertyChanged;
                TripCards.Add(card);
            }
            AddMarkers(trip);
            // Recursive mode allows up to three fit passes, because each zoom changes the pixel
            // projection that the margin check relies on.
            ZoomAndCenterIfRequired(true);
        }

        private void OnTripUpdated(Trip trip)
        {
            var tripCard = GetTripCard(trip.Guid);
            // The card may be absent for a hospital-only trip, in which case only the markers are
            // updated.
            tripCard?.Update();

            // UpdateMarkers also creates a marker that does not exist yet, such as when a device
            // id appears only in a later update.
            UpdateMarkers(trip);
            ZoomAndCenterIfRequired(true);
        }

        private void OnTripRemoved(Trip trip)
        {
            var tripCard = GetTripCard(trip.Guid);
            if (tripCard != null)
            {
                tripCard.PropertyChanged -= OnTripCardPropertyChanged;
                TripCards.Remove(tripCard);
            }

            RemoveMarkers(trip);
            // When auto-zoom does not move the map, the map is invalidated so the removed marker
            // disappears from the drawn view.
            if (!ZoomAndCenterIfRequired(true))
            {
                _map?.InvalidateVisual();
            }
        }

        /// <summary>
        /// Only EtaBody changes are forwarded, together with the trip's linked case and message
        /// ids, so the dashboard can update the entry it holds for that trip.
        /// </summary>
        private void OnTripCardPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(TripCard.EtaBody))
            {
                var tripCard = (TripCard)sender;
                _dashboardService?.OnTripEtaBodyChanged(tripCard.Trip.LinkedCaseId, tripCard.Trip.LinkedMessageId, tripCard.EtaBody);
            }
        }

        /// <summary>
        /// Opens the case or message linked to the trip whose row was double-clicked; double-clicks
        /// outside a row do nothing.
        /// </summary>
        private void _tripCardDataGrid_OnMouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            var doubleClickedTripCard = GetDoubleClickedTripCard((DependencyObject)e.OriginalSource);
            if (doubleClickedTripCard == null)
            {
                return;
            }

            // When this call returns true the action stops here, so nothing is opened.
            if (_authService.ShowLoginWindowIfStandardOrChildAccountNotLoggedIn())
            {
                return;
            }

            _logger.Log(LogLevel.Trace, $"Double clicked trip card: TripGuid = {doubleClickedTripCard.TripGuid}");
            _trackingService.OpenLinkedCaseOrMessage(doubleClickedTripCard.Trip);
        }

        /// <summary>
        /// Walks up the visual tree from the clicked element. Reaching a column header or the grid
        /// itself stops the walk without a row, so the method returns null for header or empty-area
        /// clicks.
        /// </summary>
        private TripCard GetDoubleClickedTripCard(DependencyObject source)
        {
            while (source != null
                && !(source is DataGridRow)
                && !(source is DataGridColumnHeader)
                && !(source is DataGrid)) source = VisualTreeHelper.GetParent(source);

            return (source as DataGridRow)?.Item as TripCard;
        }

        private void _removeButton_OnClick(object sender, RoutedEventArgs e)
        {
            if (_authService.ShowLoginWindowIfStandardOrChildAccountNotLoggedIn())
            {
                return;
            }

            ShowDeleteTripConfirmationPrompt();
        }

        private void DeleteSelectedTrips()
        {
            _logger.Log(LogLevel.Trace, "Trip cards are being manually deleted from Tracking EMS screen");
            // The selection is copied to an array first, so the loop does not depend on the grid's
            // selection while trips are being removed.
            var selectedTripCards = _tripCardDataGrid.SelectedItems.OfType<TripCard>().ToArray();
            foreach (var selectedTripCard in selectedTripCards)
            {
                // Each removal goes through the service, whose TripRemoved event then removes the
                // card and markers here.
                _trackingService.RemoveTrip(selectedTripCard.TripGuid, TripRemovalReason.UserDeletedTrip);
            }
        }

        /// <summary>
        /// Builds a new prompt only when none exists or the previous one was closed; otherwise the
        /// open prompt is brought to the front.
        /// </summary>
        private void ShowDeleteTripConfirmationPrompt()
        {
            if (_deleteTripConfirmationPrompt == null || _deleteTripConfirmationPrompt.IsClosed)
            {
                // The count is read once, when the prompt is built. The Yes handler later deletes
                // whatever rows are selected at the moment it is clicked.
                int numberOfSelectedTrips = _tripCardDataGrid.SelectedItems.Count;
                _deleteTripConfirmationPrompt = new PromptWindow()
                {
                    Owner = Window.GetWindow(this),
                    Title = "Remove Ambulance"
                };
                if (numberOfSelectedTrips > 0)
                {
                    _deleteTripConfirmationPrompt.Image = "/Resources/Buttons/HighResImages/delete_gray_64x64.png";
                    // Pluralises for more than one row; with 3 selected the title reads "Remove
                    // Ambulances" and the text ends "ambulances?".
                    _deleteTripConfirmationPrompt.Title += numberOfSelectedTrips > 1 ? "s" : "";
                    _deleteTripConfirmationPrompt.Text = $"Are you sure you want to remove selected ambulance";
                    _deleteTripConfirmationPrompt.Text += numberOfSelectedTrips > 1 ? "s?" : "?";
                    _deleteTripConfirmationPrompt.ShowYesButton = true;
                    _deleteTripConfirmationPrompt.ShowNoButton = true;
                    _deleteTripConfirmationPrompt.YesButtonClicked += _deleteTripConfirmationPrompt_YesButtonClicked;
                }
                else
                {
                    _deleteTripConfirmationPrompt.Text = "No ambulances selected.";
                    _deleteTripConfirmationPrompt.ShowOkButton = true;
                }
                _deleteTripConfirmationPrompt.Show();
            }
            else
            {
                _deleteTripConfirmationPrompt.Activate();
            }
        }

        private void _deleteTripConfirmationPrompt_YesButtonClicked(object sender, EventArgs e)
        {
            DeleteSelectedTrips();
        }

        /// <summary>
        /// The hospital marker is added before the ambulance marker; AddMarker merges either one
        /// into an existing marker with the same device id.
        /// </summary>
        private void AddMarkers(Trip trip)
        {
            AddMarker(Marker.Create(trip, MarkerType.Hospital));
            AddMarker(Marker.Create(trip, MarkerType.Ambulance));
        }

        private void UpdateMarkers(Trip trip)
        {
            UpdateMarker(trip, MarkerType.Ambulance);
            UpdateMarker(trip, MarkerType.Hospital);
        }

        /// <summary>
        /// Looks up the marker by the trip's device id for this marker type and either creates it
        /// or refreshes its text, image and position.
        /// </summary>
        private void UpdateMarker(Trip trip, MarkerType type)
        {
            if (trip == null)
            {
                return;
            }
            var marker = GetMarker(trip.GetMarkerDeviceId(type));
            if (marker == null)
            {
                AddMarker(Marker.Create(trip, type));
            }
            else
            {
                UpdateMarker(marker, trip);
            }
        }

        /// <summary>
        /// Text and image are set first, then Move animates to the new position; the animation's
        /// end triggers a single-pass zoom check.
        /// </summary>
        private void UpdateMarker(Marker marker, Trip trip)
        {
            marker.Text = trip.GetMarkerText(marker.Type);
            marker.Image = trip.GetMarkerImage(marker.Type);
            marker.Move(trip.GetMarkerPosition(marker.Type));
        }

        /// <summary>
        /// Adds a new marker per device id. When another trip already uses that device, as when
        /// several trips share one hospital, the trip is appended to the existing marker and that
        /// marker is refreshed from the new trip.
        /// </summary>
        private void AddMarker(Marker marker)
        {
            // Marker.Create may yield null, and without a map there is nowhere to draw; in both
            // cases nothing is recorded, so Markers stays in step with the map.
            if (marker == null || _map == null)
            {
                return;
            }
            var existingMarker = GetMarker(marker.DeviceId);
            if (existingMarker == null)
            {
                // A completed move animation re-checks whether the markers still fit the view.
                marker.CompletedMoveAnimation += Marker_CompletedMoveAnimation;
                Markers.Add(marker);
                _map?.Markers.Add(marker.GmapMarker);
            }
            else
            {
                // A freshly created marker carries the single trip it was built from, so First()
                // is that trip.
                var newTrip = marker.Trips.First();
                if (!existingMarker.Trips.Contains(newTrip))
                {
                    // The containment check keeps a trip listed once even if its add is processed
                    // twice.
                    existingMarker.Trips.Add(newTrip);
                }

                // The shared marker's text, image and position come from the most recently added
                // trip.
                UpdateMarker(existingMarker, newTrip);
            }
        }

        private void Marker_CompletedMoveAnimation()
        {
            ZoomAndCenterIfRequired();
        }

        /// <summary>
        /// A null device id never matches, so trips without an id for a marker type get no lookup
        /// hit.
        /// </summary>
        private Marker GetMarker(int? deviceId)
        {
            if (deviceId == null)
            {
                return null;
            }
            return Markers.FirstOrDefault(m => m.DeviceId == deviceId);
        }

        /// <summary>
        /// Detaches the trip from both its ambulance and hospital markers; each marker goes away
        /// only when no other trip still uses it.
        /// </summary>
        private void RemoveMarkers(Trip trip)
        {
            if (trip == null)
            {
                return;
            }
            RemoveMarker(trip.AmbulanceDeviceId, trip.Guid);
            RemoveMarker(trip.HospitalDeviceId, trip.Guid);
        }

        /// <summary>
        /// A trip without an id for this marker type has no marker to detach.
        /// </summary>
        private void RemoveMarker(int? deviceId, string tripGuid)
        {
            if (deviceId.HasValue)
            {
                RemoveMarker(GetMarker(deviceId), tripGuid);
            }
        }

        /// <summary>
        /// Drops the trip from the marker's trip list. For example, a hospital marker shared by
        /// three trips keeps showing after one removal and disappears only after the third, or at
        /// once when tripGuid is null.
        /// </summary>
        private void RemoveMarker(Marker marker, string tripGuid)
        {
            if (marker == null)
            {
                return;
            }

            marker.Trips.RemoveAll(t => t.Guid == tripGuid);
            if (marker.Trips.Count == 0 || tripGuid == null)
            {
                Markers.Remove(marker);
                _map?.Markers.Remove(marker.GmapMarker);
            }
        }

        private void MoveMarker(Marker marker, GpsPoint newPosition)
        {
            marker?.Move(newPosition);
        }

        /// <summary>
        /// Fits the markers on request even when auto-zoom is off: up to three passes while the fit
        /// is still off, then the result is stored as the manual view.
        /// </summary>
        private void _zoomAndCenterMarkersButton_OnClick(object sender, RoutedEventArgs e)
        {
            int zoomAndCenterCountDown = 3;
            // The pre-decrement lets the counter run 2, 1, 0, so at most three passes run; at -1
            // the loop ends even if the fit is still off.
            while (IsZoomAndCenterRequired() && --zoomAndCenterCountDown >= 0)
            {
                ZoomAndCenterMarkers();
            }

            SaveManualZoomPositionAndLevel();
        }

        /// <summary>
        /// Runs one fit pass and logs the resulting zoom and center.
        /// </summary>
        private void ZoomAndCenterMarkers()
        {
            CustomZoomAndCenterMarkers();
            _logger.Log(LogLevel.Trace, $"ZoomAndCenterMarkers: Zoom = {_map?.Zoom}; Position = {_map?.Position.Lat},{_map?.Position.Lng}");
        }

        private void _zoomInButton_OnClick(object sender, RoutedEventArgs e)
        {
            if (_map != null)
            {
                // Manual zoom steps by one level, and the new level is stored as the manual view
                // below.
                _map.Zoom++;
            }

            SaveManualZoomPositionAndLevel();
            _logger.Log(LogLevel.Trace, $"Zoom In clicked: Zoom = {_map?.Zoom};");
        }

        private void _zoomOutButton_OnClick(object sender, RoutedEventArgs e)
        {
            if (_map != null)
            {
                _map.Zoom--;
            }

            SaveManualZoomPositionAndLevel();
            _logger.Log(LogLevel.Trace, $"Zoom Out clicked: Zoom = {_map?.Zoom};");
        }

        private void _enableAutoZoomButton_OnClick(object sender, RoutedEventArgs e)
        {
            EnableAutoZoom(true);
        }

        private void _disableAutoZoomButton_OnClick(object sender, RoutedEventArgs e)
        {
            EnableAutoZoom(false);
        }

        /// <summary>
        /// Only the button for the opposite action is shown, so with auto-zoom on only the disable
        /// button is visible.
        /// </summary>
        private void EnableAutoZoom(bool enable)
        {
            _enableAutoZoomButton.Visibility = enable ? Visibility.Collapsed : Visibility.Visible;
            _disableAutoZoomButton.Visibility = enable ? Visibility.Visible : Visibility.Collapsed;

            // The flag is written straight to settings, which ZoomAndCenterIfRequired reads on
            // every trip event.
            Globals.Settings.Tracking.EnableAutoZoom = enable;
            if (!enable)
            {
                // Turning auto-zoom off stores the current view as the manual view.
                SaveManualZoomPositionAndLevel();
            }
        }

        /// <summary>
        /// Copies the map's current center and zoom into settings; InitializeMap restores them on
        /// the next login.
        /// </summary>
        private void SaveManualZoomPositionAndLevel()
        {
            if (_map == null)
            {
                return;
            }
            Globals.Settings.Tracking.ManualZoomLatitude = _map.Position.Lat;
            Globals.Settings.Tracking.ManualZoomLongitude = _map.Position.Lng;
            Globals.Settings.Tracking.ManualZoomLevel = _map.Zoom;
        }

        /// <summary>
        /// Returns true only if at least one fit pass ran. OnTripRemoved uses a false result to
        /// force a redraw instead.
        /// </summary>
        private bool ZoomAndCenterIfRequired(bool recursiveZoom = false)
        {
            if (!Globals.Settings.Tracking.EnableAutoZoom)
            {
                return false;
            }

            bool zoomed = false;
            // Trip events use up to three passes; marker animation ends use one pass, since they
            // fire once per animated marker.
            if (recursiveZoom)
            {
                int zoomAndCenterCountDown = 3;
                // The counter runs 2, 1, 0 as in the button handler, so at most three fit passes
                // run per call.
                while (IsZoomAndCenterRequired() && --zoomAndCenterCountDown >= 0)
                {
                    zoomed = true;
                    ZoomAndCenterMarkers();
                }
            }
            else
            {
                if (IsZoomAndCenterRequired())
                {
                    zoomed = true;
                    ZoomAndCenterMarkers();
                }
            }

            return zoomed;
        }

        /// <summary>
        /// Decides whether a fit pass is needed: true when the marker bounds cross the pixel
        /// margins, or when they fill too little of the view.
        /// </summary>
        private bool IsZoomAndCenterRequired()
        {
            if (_map == null)
            {
                return false;
            }
            // ViewArea and the marker rectangle are geographic, so their corners are turned into
            // screen pixels below before the pixel margins are compared.
            var viewArea = _map.ViewArea;
            RectLatLng? markersOverlayRect = _map.GetRectOfAllMarkers();
            // A missing rectangle, as when there are no markers, means there is nothing to fit.
            if (markersOverlayRect == null)
            {
                return false;
            }

            var markersTopLeft = _map.FromLatLngToLocal(markersOverlayRect.Value.LocationTopLeft);
            var markersBottomRight = _map.FromLatLngToLocal(markersOverlayRect.Value.LocationRightBottom);
            var mapAreaBottomRight = _map.FromLatLngToLocal(viewArea.LocationRightBottom);
            // Example: marker bounds whose top-left falls at pixel (40, 120) fail the check
            // because 40 is less than the 50 px side margin; a top of 80 px fails the 90 px top
            // rule. With a zero bottom margin only markers below the bottom edge trigger the last
            // test.
            if (markersTopLeft.X < HORIZONTAL_MARGIN_PIXELS ||
                markersTopLeft.Y < TOP_MARGIN_PIXELS ||
                mapAreaBottomRight.X - markersBottomRight.X < HORIZONTAL_MARGIN_PIXELS ||
                mapAreaBottomRight.Y - markersBottomRight.Y < BOTTOM_MARGIN_PIXELS)
            {
                return true;
            }
            else
            {
                // When 1 marker in center of map at 1st and 2nd Zoom level, height and width of markers are 0
                // In that case, reset zoom back to 13
                // See https://stackoverflow.com/questions/38718402/google-maps-why-center-is-exactly-on-the-center-of-screen-when-zoom-is-1-or-2
                if (markersOverlayRect.Value.HeightLat == 0 && markersOverlayRect.Value.WidthLng == 0)
                {
                    // Only a change away from the fixed single-marker zoom counts as a reason to
                    // re-zoom, which stops the loops from re-zooming a lone marker.
                    return _map.Zoom != ZOOM_LEVEL_FOR_SINGLE_MARKER;
                }
                // Share of the view's height not covered by markers. Example: a view 0.10 degrees
                // tall with markers spanning 0.02 gives (0.10 - 0.02) / 0.10 * 100 = 80 percent.
                double heightOfEmptySpacePercentage = (viewArea.HeightLat - markersOverlayRect.Value.HeightLat) / viewArea.HeightLat * 100;
                double widthOfEmptySpacePercentage = (viewArea.WidthLng - markersOverlayRect.Value.WidthLng) / viewArea.WidthLng * 100;
                // Both dimensions must exceed 66 percent empty: 80 percent high and 75 percent
                // wide triggers a zoom-in, but 80 and 50 do not, since the markers already fill
                // one direction.
                return widthOfEmptySpacePercentage > EMPTY_SPACE_ZOOM_THRESHOLD_PERCENTAGE && heightOfEmptySpacePercentage > EMPTY_SPACE_ZOOM_THRESHOLD_PERCENTAGE;
            }
        }

        /// <summary>
        /// Fits the view to the markers plus the pixel margins. The margins are added in pixels at
        /// the current zoom, so the fit is approximate, which is why callers repeat it up to three
        /// times.
        /// </summary>
        private void CustomZoomAndCenterMarkers()
        {
            if (_map == null)
            {
                return;
            }

            if (_map.Markers?.Count == 0)
            {
                return;
            }

            // A single marker has no extent to fit, so it is centered at the fixed single-marker
            // zoom.
            if (_map.Markers?.Count == 1)
            {
                _map.Position = _map.Markers[0].Position;
                _map.Zoom = ZOOM_LEVEL_FOR_SINGLE_MARKER;
                return;
            }

            RectLatLng? markersOverlayRect = _map.GetRectOfAllMarkers();
            if (markersOverlayRect == null)
            {
                return;
            }

            var markersTopLeft = _map.FromLatLngToLocal(markersOverlayRect.Value.LocationTopLeft);
            var markersBottomRight = _map.FromLatLngToLocal(markersOverlayRect.Value.LocationRightBottom);
            // Pixel corners are pushed outward: for markers spanning pixels (200,300) to (600,500)
            // the extended box runs from (150,210) to (650,500), with nothing added at the bottom.
            var extendedMarkersTopLeft = _map.FromLocalToLatLng((int)(markersTopLeft.X - HORIZONTAL_MARGIN_PIXELS), (int)(markersTopLeft.Y - TOP_MARGIN_PIXELS));
            var extendedMarkersBottomRight = _map.FromLocalToLatLng((int)(markersBottomRight.X + HORIZONTAL_MARGIN_PIXELS), (int)(markersBottomRight.Y));

            // Absolute differences keep the size positive whichever way latitude and longitude
            // grow on screen.
            var extendedMarkersSize = new SizeLatLng(
                Math.Abs(extendedMarkersBottomRight.Lat - extendedMarkersTopLeft.Lat),
                Math.Abs(extendedMarkersBottomRight.Lng - extendedMarkersTopLeft.Lng)
            );

            var extendedMarkersOverlayRect = new RectLatLng(extendedMarkersTopLeft, extendedMarkersSize);

            // The zoom is fitted to the extended box, then the center is set to its middle: Lat is
            // the top edge, so half the height is subtracted, while half the width is added to the
            // left edge's longitude.
            _map.SetZoomToFitRect(extendedMarkersOverlayRect);
            _map.Position = new PointLatLng(extendedMarkersOverlayRect.Lat - extendedMarkersOverlayRect.HeightLat / 2,
                extendedMarkersOverlayRect.Lng + extendedMarkersOverlayRect.WidthLng / 2);
            // The cap applies only to auto-fit; the manual zoom buttons and wheel can still go
            // past it.
            if (_map.Zoom > MAXIMUM_NON_BLURRY_ZOOM)
            {
                _map.Zoom = MAXIMUM_NON_BLURRY_ZOOM;
            }
        }


        private void _toolbarRectangle_OnRightClick(object sender, RoutedEventArgs e)
        {
            IsZoomAndCenterRequired();
        }

        /// <summary>
        /// Shared index into all three demo step lists, so the lists must have the same length; it
        /// wraps back to 0 after the last step.
        /// </summary>
        private int _demoStepIndex = 0;

        /// <summary>
        /// Ten scripted steps for the first demo ambulance, with the ETA falling by 50 seconds per
        /// step from 450 to 0.
        /// </summary>
        private readonly List<DemoStep> _demoAmbulance1Steps = new List<DemoStep>
        {
            new DemoStep
            {
                Position = new GpsPoint(40.853801, -74.011591), Eta=new Eta{DurationInSeconds = 450, IsUsingSnappedCoordinates = true}
            },
            new DemoStep
            {
                Position = new GpsPoint(40.850329, -74.013046), Eta=new Eta{DurationInSeconds = 400, IsUsingSnappedCoordinates = true}
            },
            new DemoStep
            {
                Position = new GpsPoint(40.847975, -74.013776), Eta=new Eta{DurationInSeconds = 350, IsUsingSnappedCoordinates = true}
            },
            new DemoStep
            {
                Position = new GpsPoint(40.845694, -74.012295), Eta=new Eta{DurationInSeconds = 300, IsUsingSnappedCoordinates = true}
            },
            new DemoStep
            {
                Position = new GpsPoint(40.844639, -74.013389), Eta=new Eta{DurationInSeconds = 250, IsUsingSnappedCoordinates = true}
            },
            new DemoStep
            {
                Position = new GpsPoint(40.844274, -74.008894), Eta=new Eta{DurationInSeconds = 200, IsUsingSnappedCoordinates = true}
            },
            new DemoStep
            {
                Position = new GpsPoint(40.842902, -74.004914), Eta=new Eta{DurationInSeconds = 150, IsUsingSnappedCoordinates = true}
            },
            new DemoStep
            {
                Position = new GpsPoint(40.840386, -74.005869), Eta=new Eta{DurationInSeconds = 100, IsUsingSnappedCoordinates = true}
            },
            new DemoStep
            {
                Position = new GpsPoint(40.837951, -74.00721), Eta=new Eta{DurationInSeconds = 50, IsUsingSnappedCoordinates = true}
            },
            new DemoStep
            {
                Position = new GpsPoint(40.834749, -74.009125), Eta=new Eta{DurationInSeconds = 0, IsUsingSnappedCoordinates = true}
            }
        };

        /// <summary>
        /// Ten steps for the second demo ambulance, ETA falling from 1450 to 1000 seconds.
        /// </summary>
        private readonly List<DemoStep> _demoAmbulance2Steps = new List<DemoStep>
        {
            new DemoStep
            {
                Position = new GpsPoint(40.839542, -74.035465), Eta=new Eta{DurationInSeconds = 1450, IsUsingSnappedCoordinates = true}
            },
            new DemoStep
            {
                Position = new GpsPoint(40.842617, -74.037157), Eta=new Eta{DurationInSeconds = 1400, IsUsingSnappedCoordinates = true}
            },
            new DemoStep
            {
                Position = new GpsPoint(40.844603, -74.038228), Eta=new Eta{DurationInSeconds = 1350, IsUsingSnappedCoordinates = true}
            },
            new DemoStep
            {
                Position = new GpsPoint(40.846429, -74.039258), Eta=new Eta{DurationInSeconds = 1300, IsUsingSnappedCoordinates = true}
            },
            new DemoStep
            {
                Position = new GpsPoint(40.847589, -74.03628), Eta=new Eta{DurationInSeconds = 1250, IsUsingSnappedCoordinates = true}
            },
            new DemoStep
            {
                Position = new GpsPoint(40.847871, -74.032743), Eta=new Eta{DurationInSeconds = 1200, IsUsingSnappedCoordinates = true}
            },
            new DemoStep
            {
                Position = new GpsPoint(40.849316, -74.032984), Eta=new Eta{DurationInSeconds = 1150, IsUsingSnappedCoordinates = true}
            },
            new DemoStep
            {
                Position = new GpsPoint(40.850838, -74.033204), Eta=new Eta{DurationInSeconds = 1100, IsUsingSnappedCoordinates = true}
            },
            new DemoStep
            {
                Position = new GpsPoint(40.852538, -74.033832), Eta=new Eta{DurationInSeconds = 1050, IsUsingSnappedCoordinates = true}
            },
            new DemoStep
            {
                Position = new GpsPoint(40.851467, -74.030432), Eta=new Eta{DurationInSeconds = 1000, IsUsingSnappedCoordinates = true}
            }
        };

        /// <summary>
        /// Ten steps for the third demo ambulance, ETA falling from 950 to 500 seconds; several
        /// steps repeat the same position, so the marker stays still while the ETA keeps counting
        /// down.
        /// </summary>
        private readonly List<DemoStep> _demoAmbulance3Steps = new List<DemoStep>
        {
            new DemoStep
            {
                Position = new GpsPoint(40.855105, -74.034864), Eta=new Eta{DurationInSeconds = 950, IsUsingSnappedCoordinates = true}
            },
            new DemoStep
            {
                Position = new GpsPoint(40.853617, -74.034363), Eta=new Eta{DurationInSeconds = 900, IsUsingSnappedCoordinates = true}
            },
            new DemoStep
            {
                Position = new GpsPoint(40.852741, -74.033054), Eta=new Eta{DurationInSeconds = 850, IsUsingSnappedCoordinates = true}
            },
            new DemoStep
            {
                Position = new GpsPoint(40.852741, -74.033054), Eta=new Eta{DurationInSeconds = 800, IsUsingSnappedCoordinates = true}
            },
            new DemoStep
            {
                Position = new GpsPoint(40.852741, -74.033054), Eta=new Eta{DurationInSeconds = 750, IsUsingSnappedCoordinates = true}
            },
            new DemoStep
            {
                Position = new GpsPoint(40.852741, -74.033054), Eta=new Eta{DurationInSeconds = 700, IsUsingSnappedCoordinates = true}
            },
            new DemoStep
            {
                Position = new GpsPoint(40.850193, -74.025866), Eta=new Eta{DurationInSeconds = 650, IsUsingSnappedCoordinates = true}
            },
            new DemoStep
            {
                Position = new GpsPoint(40.849422, -74.023967), Eta=new Eta{DurationInSeconds = 600, IsUsingSnappedCoordinates = true}
            },
            new DemoStep
            {
                Position = new GpsPoint(40.848489, -74.021853), Eta=new Eta{DurationInSeconds = 550, IsUsingSnappedCoordinates = true}
            },
            new DemoStep
            {
                Position = new GpsPoint(40.847653, -74.019836), Eta=new Eta{DurationInSeconds = 500, IsUsingSnappedCoordinates = true}
            }
        };

        /// <summary>
        /// Each click in demo mode runs one demo step. On step 0 the three demo trips are removed
        /// and added again; every click then pushes the step's position and ETA to all three trips.
        /// </summary>
        private void _toolbarRectangle_OnClick(object sender, RoutedEventArgs e)
        {
            if (!Globals.Settings.Tracking.EnableDemoMode)
            {
                return;
            }

            _logger.Log(LogLevel.Trace, $"Tracking demo mode step: {_demoStepIndex}");

            // The steps are read before the index advances, so the updates below use the step this
            // click started on.
            var ambulance1Step = _demoAmbulance1Steps[_demoStepIndex];
            var ambulance2Step = _demoAmbulance2Steps[_demoStepIndex];
            var ambulance3Step = _demoAmbulance3Steps[_demoStepIndex];

            // Fixed trip guids let step 0 remove the demo trips left from the previous round
            // before adding them again.
            const string demoTrip1Guid = "dddddddd-1111-1111-1111-111111111111";
            const string demoTrip2Guid = "dddddddd-2222-2222-2222-222222222222";
            const string demoTrip3Guid = "dddddddd-3333-3333-3333-333333333333";
            if (_demoStepIndex == 0)
            {
                _trackingService.RemoveTrip(demoTrip1Guid, TripRemovalReason.Demo);
                _trackingService.RemoveTrip(demoTrip2Guid, TripRemovalReason.Demo);
                _trackingService.RemoveTrip(demoTrip3Guid, TripRemovalReason.Demo);

                // All three demo trips use the logged-in account's device as the hospital, so
                // their hospital markers merge into one marker listing three trips, while the
                // distinct ambulance ids keep three ambulance markers.
                var trip1 = new TripUpdate
                {
                    Protocol = TripMessageProtocol.None,
                    TripGuid = demoTrip1Guid,
                    TripType = TripType.Demo,
                    Priority = Messenger.Priorities.High,
                    MessageSubject = "STEMI Alert!",
                    HospitalDeviceId = _authService.LoggedInStandardOrParentAccount.Device.Id,
                    AmbulanceDeviceId = -1,
                    AmbulanceDisplayName = "EMS Unit #1",
                    AmbulancePosition = ambulance1Step.Position,
                    Eta = ambulance1Step.Eta,
                    IsArrived = false
                };
                _trackingService.AddTrip(trip1);

                var trip2 = new TripUpdate
                {
                    Protocol = TripMessageProtocol.None,
                    TripGuid = demoTrip2Guid,
                    TripType = TripType.Demo,
                    Priority = Messenger.Priorities.Medium,
                    MessageSubject = "70 Y/O Fall!",
                    AmbulanceDeviceId = -2,
                    HospitalDeviceId = _authService.LoggedInStandardOrParentAccount.Device.Id,
                    AmbulanceDisplayName = "EMS Unit #2",
                    AmbulancePosition = ambulance2Step.Position,
                    Eta = ambulance2Step.Eta,
                    IsArrived = false
                };
                _trackingService.AddTrip(trip2);

                var trip3 = new TripUpdate
                {
                    Protocol = TripMessageProtocol.None,
                    TripGuid = demoTrip3Guid,
                    TripType = TripType.Demo,
                    Priority = Messenger.Priorities.Low,
                    MessageSubject = "Impaired Pedestrian",
                    HospitalDeviceId = _authService.LoggedInStandardOrParentAccount.Device.Id,
                    AmbulanceDeviceId = -3,
                    AmbulanceDisplayName = "EMS Unit #3",
                    AmbulancePosition = ambulance3Step.Position,
                    Eta = ambulance3Step.Eta,
                    IsArrived = false
                };
                _trackingService.AddTrip(trip3);
            }

            // After the last of the ten steps the index wraps to 0, so the next click restarts the
            // demo with fresh trips.
            if (++_demoStepIndex >= _demoAmbulance1Steps.Count)
            {
                _demoStepIndex = 0;
            }

            // Updates carry only the guid, ETA and position, so the tracking service applies them
            // to the trip it already holds.
            var updatedTrip1 = new TripUpdate
            {
                TripGuid = demoTrip1Guid,
                Eta = ambulance1Step.Eta,
                AmbulancePosition = ambulance1Step.Position,
            };
            _trackingService.UpdateTrip(updatedTrip1);

            var updatedTrip2 = new TripUpdate
            {
                TripGuid = demoTrip2Guid,
                Eta = ambulance2Step.Eta,
                AmbulancePosition = ambulance2Step.Position,
            };
            _trackingService.UpdateTrip(updatedTrip2);

            var updatedTrip3 = new TripUpdate
            {
                TripGuid = demoTrip3Guid,
                Eta = ambulance3Step.Eta,
                AmbulancePosition = ambulance3Step.Position,
            };
            _trackingService.UpdateTrip(updatedTrip3);

            // The index has already advanced, so this runs on the clicks that used steps 3 to 5;
            // the appended text changes EtaBody, whose PropertyChanged handler forwards it to the
            // dashboard.
            if (_demoStepIndex >= 4 && _demoStepIndex <= 6)
            {
                var demoTrip3Card = GetTripCard(demoTrip3Guid);
                if (demoTrip3Card != null)
                {
                    demoTrip3Card.EtaBody += "?";
                }
            }
        }

        /// <summary>
        /// Maps a provider name from settings to the GMap provider of the same name by comparing
        /// with nameof. For example, "OpenStreetMap" returns that provider, while an unknown or
        /// null name falls to the default and returns Bing.
        /// </summary>
        private GMapProvider ProviderNameToType(string providerName)
        {
            switch (providerName)
            {
                case nameof(GMapProviders.EmptyProvider):
                    return GMapProviders.EmptyProvider;
                case nameof(GMapProviders.OpenStreetMap):
                    return GMapProviders.OpenStreetMap;
                case nameof(GMapProviders.OpenStreet4UMap):
                    return GMapProviders.OpenStreet4UMap;
                case nameof(GMapProviders.OpenCycleMap):
                    return GMapProviders.OpenCycleMap;
                case nameof(GMapProviders.OpenCycleLandscapeMap):
                    return GMapProviders.OpenCycleLandscapeMap;
                case nameof(GMapProviders.OpenCycleTransportMap):
                    return GMapProviders.OpenCycleTransportMap;
                case nameof(GMapProviders.OpenStreetMapQuest):
                    return GMapProviders.OpenStreetMapQuest;
                case nameof(GMapProviders.OpenStreetMapQuestSattelite):
                    return GMapProviders.OpenStreetMapQuestSattelite;
                case nameof(GMapProviders.OpenStreetMapQuestHybrid):
                    return GMapProviders.OpenStreetMapQuestHybrid;
                case nameof(GMapProviders.OpenSeaMapHybrid):
                    return GMapProviders.OpenSeaMapHybrid;
                case nameof(GMapProviders.WikiMapiaMap):
                    return GMapProviders.WikiMapiaMap;
                case nameof(GMapProviders.BingMap):
                    return GMapProviders.BingMap;
                case nameof(GMapProviders.BingSatelliteMap):
                    return GMapProviders.BingSatelliteMap;
                case nameof(GMapProviders.BingHybridMap):
                    return GMapProviders.BingHybridMap;
                case nameof(GMapProviders.YahooMap):
                    return GMapProviders.YahooMap;
                case nameof(GMapProviders.YahooSatelliteMap):
                    return GMapProviders.YahooSatelliteMap;
                case nameof(GMapProviders.YahooHybridMap):
                    return GMapProviders.YahooHybridMap;
                case nameof(GMapProviders.GoogleMap):
                    return GMapProviders.GoogleMap;
                case nameof(GMapProviders.GoogleSatelliteMap):
                    return GMapProviders.GoogleSatelliteMap;
                case nameof(GMapProviders.GoogleHybridMap):
                    return GMapProviders.GoogleHybridMap;
                case nameof(GMapProviders.GoogleTerrainMap):
                    return GMapProviders.GoogleTerrainMap;
                case nameof(GMapProviders.GoogleChinaMap):
                    return GMapProviders.GoogleChinaMap;
                case nameof(GMapProviders.GoogleChinaSatelliteMap):
                    return GMapProviders.GoogleChinaSatelliteMap;
                case nameof(GMapProviders.GoogleChinaHybridMap):
                    return GMapProviders.GoogleChinaHybridMap;
                case nameof(GMapProviders.GoogleChinaTerrainMap):
                    return GMapProviders.GoogleChinaTerrainMap;
                case nameof(GMapProviders.GoogleKoreaMap):
                    return GMapProviders.GoogleKoreaMap;
                case nameof(GMapProviders.GoogleKoreaSatelliteMap):
                    return GMapProviders.GoogleKoreaSatelliteMap;
                case nameof(GMapProviders.GoogleKoreaHybridMap):
                    return GMapProviders.GoogleKoreaHybridMap;
                case nameof(GMapProviders.NearMap):
                    return GMapProviders.NearMap;
                case nameof(GMapProviders.NearHybridMap):
                    return GMapProviders.NearHybridMap;
                case nameof(GMapProviders.OviMap):
                    return GMapProviders.OviMap;
                case nameof(GMapProviders.OviSatelliteMap):
                    return GMapProviders.OviSatelliteMap;
                case nameof(GMapProviders.OviHybridMap):
                    return GMapProviders.OviHybridMap;
                case nameof(GMapProviders.OviTerrainMap):
                    return GMapProviders.OviTerrainMap;
                case nameof(GMapProviders.YandexMap):
                    return GMapProviders.YandexMap;
                case nameof(GMapProviders.YandexSatelliteMap):
                    return GMapProviders.YandexSatelliteMap;
                case nameof(GMapProviders.YandexHybridMap):
                    return GMapProviders.YandexHybridMap;
                case nameof(GMapProviders.LithuaniaMap):
                    return GMapProviders.LithuaniaMap;
                case nameof(GMapProviders.Lithuania3dMap):
                    return GMapProviders.Lithuania3dMap;
                case nameof(GMapProviders.LithuaniaOrtoFotoMap):
                    return GMapProviders.LithuaniaOrtoFotoMap;
                case nameof(GMapProviders.LithuaniaOrtoFotoOldMap):
                    return GMapProviders.LithuaniaOrtoFotoOldMap;
                case nameof(GMapProviders.LithuaniaHybridMap):
                    return GMapProviders.LithuaniaHybridMap;
                case nameof(GMapProviders.LithuaniaHybridOldMap):
                    return GMapProviders.LithuaniaHybridOldMap;
                case nameof(GMapProviders.LithuaniaTOP50Map):
                    return GMapProviders.LithuaniaTOP50Map;
                case nameof(GMapProviders.LatviaMap):
                    return GMapProviders.LatviaMap;
                case nameof(GMapProviders.MapBenderWMSdemoMap):
                    return GMapProviders.MapBenderWMSdemoMap;
                case nameof(GMapProviders.TurkeyMap):
                    return GMapProviders.TurkeyMap;
                case nameof(GMapProviders.CloudMadeMap):
                    return GMapProviders.CloudMadeMap;
                case nameof(GMapProviders.SpainMap):
                    return GMapProviders.SpainMap;
                case nameof(GMapProviders.CzechMap):
                    return GMapProviders.CzechMap;
                case nameof(GMapProviders.CzechSatelliteMap):
                    return GMapProviders.CzechSatelliteMap;
                case nameof(GMapProviders.CzechHybridMap):
                    return GMapProviders.CzechHybridMap;
                case nameof(GMapProviders.CzechTuristMap):
                    return GMapProviders.CzechTuristMap;
                case nameof(GMapProviders.CzechHistoryMap):
                    return GMapProviders.CzechHistoryMap;
                case nameof(GMapProviders.ArcGIS_Imagery_World_2D_Map):
                    return GMapProviders.ArcGIS_Imagery_World_2D_Map;
                case nameof(GMapProviders.ArcGIS_ShadedRelief_World_2D_Map):
                    return GMapProviders.ArcGIS_ShadedRelief_World_2D_Map;
                case nameof(GMapProviders.ArcGIS_StreetMap_World_2D_Map):
                    return GMapProviders.ArcGIS_StreetMap_World_2D_Map;
                case nameof(GMapProviders.ArcGIS_Topo_US_2D_Map):
                    return GMapProviders.ArcGIS_Topo_US_2D_Map;
                case nameof(GMapProviders.ArcGIS_World_Physical_Map):
                    return GMapProviders.ArcGIS_World_Physical_Map;
                case nameof(GMapProviders.ArcGIS_World_Shaded_Relief_Map):
                    return GMapProviders.ArcGIS_World_Shaded_Relief_Map;
                case nameof(GMapProviders.ArcGIS_World_Street_Map):
                    return GMapProviders.ArcGIS_World_Street_Map;
                case nameof(GMapProviders.ArcGIS_World_Terrain_Base_Map):
                    return GMapProviders.ArcGIS_World_Terrain_Base_Map;
                case nameof(GMapProviders.ArcGIS_World_Topo_Map):
                    return GMapProviders.ArcGIS_World_Topo_Map;
                case nameof(GMapProviders.ArcGIS_DarbAE_Q2_2011_NAVTQ_Eng_V5_Map):
                    return GMapProviders.ArcGIS_DarbAE_Q2_2011_NAVTQ_Eng_V5_Map;
                default:
                    return GMapProviders.BingMap;
            }
        }

        /// <summary>
        /// One scripted demo position and ETA, applied to one ambulance per click.
        /// </summary>
        private class DemoStep
        {
            public GpsPoint Position { get; set; }
            public Eta Eta { get; set; }
        }
    }
}
