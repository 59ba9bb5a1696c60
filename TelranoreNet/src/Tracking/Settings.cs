/*
 * Tracking options with their default values; MapControl, Marker and TripCard read properties of
 * the same names through Globals.Settings.Tracking.
 */
namespace Telranor.eNet.Tracking
{
    public class Settings : ISettings
    {
        public bool Enable { get; set; }

        /// <summary>
        /// When false, TripCard shows "&lt;hidden&gt;" instead of the subject, except for
        /// ambulance-only trips.
        /// </summary>
        public bool ShowMessageSubject { get; set; } = true;

        public int StaleEtaTimeoutInSeconds { get; set; } = 60;

        public int EtaRunningAverageWindowSize { get; set; } = 10;

        public bool ShowInSeparateWindow { get; set; }
        /// <summary>
        /// MapControl reads this on each render to decide whether to draw the hospital arrival
        /// circles.
        /// </summary>
        public bool ShowArrivedDistanceThresholdOnMap { get; set; } = true;

        public int TimeToRemoveArrivedTripInSeconds { get; set; } = 600;
        public bool UseMidatraProxySettings { get; set; } = true;

        public string MapProvider { get; set; } = "BingMap";

        /// <summary>
        /// The address of the map service (directions and map matching).
        /// </summary>
        public string MapServiceUrl { get; set; } = "https://api.mapbox.com";

        public bool EnableAutoZoom { get; set; } = true;
        /// <summary>
        /// The default manual view uses the USA constants from TrackingControl.
        /// </summary>
        public double ManualZoomLatitude { get; set; } = TrackingControl.USA_LATITUDE;
        public double ManualZoomLongitude { get; set; } = TrackingControl.USA_LONGITUDE;

        public double ManualZoomLevel { get; set; } = TrackingControl.USA_ZOOM;

        /// <summary>
        /// Marker picks its animation step count from this flag.
        /// </summary>
        public bool EnableDemoMode { get; set; }

        public bool ShowTrackingScreenAfterReceivingTrackingMessage { get; set; } = true;

        public bool ShowTrackingScreenAfterTripArrives { get; set; } = true;
        public int TripPositionUpdateIntervalInSeconds { get; set; } = 30;
        public int TripEtaUpdateIntervalInTripPositionUpdates { get; set; } = 2;
        public bool TakeTrafficIntoAccountForEta { get; set; } = true;
        public bool UseSnappedGpsCoordinatesForEta { get; set; } = true;
        public int GpsSnapBufferSize { get; set; } = 3;
        public bool TidySnapGpsClusters { get; set; } = false;
        public int SnapRadiusSizeInMeters { get; set; } = 50;
        public int OutboundTrackingResumeTimeoutInSeconds { get; set; } = 3600;
        public bool AlwaysShowLocalDevicePositionOnMap { get; set; } = false;
    }
}
