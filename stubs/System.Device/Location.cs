// Stand-in for System.Device.Location (Mono has no System.Device): a coordinate with the distance
// between two coordinates, a timed position and its events, and a watcher with no location device
// behind it, so that it reports no data.
using System;

namespace System.Device.Location
{
    public class GeoCoordinate : IEquatable<GeoCoordinate>
    {
        private const double EARTH_RADIUS_IN_METERS = 6371000;

        public static readonly GeoCoordinate Unknown = new GeoCoordinate();

        public GeoCoordinate()
        {
        }

        /// <summary>
        /// This constructor takes any latitude and longitude. The .NET Framework class throws
        /// ArgumentOutOfRangeException for a latitude outside -90 to 90 or a longitude outside -180
        /// to 180.
        /// </summary>
        public GeoCoordinate(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        /// <summary>
        /// These setters check nothing. The .NET Framework class's setters reject out-of-range
        /// latitude, longitude, course, speed and accuracy values.
        /// </summary>
        public double Latitude { get; set; } = double.NaN;
        public double Longitude { get; set; } = double.NaN;
        public double Altitude { get; set; } = double.NaN;
        public double Course { get; set; } = double.NaN;
        public double Speed { get; set; } = double.NaN;
        public double HorizontalAccuracy { get; set; } = double.NaN;
        public double VerticalAccuracy { get; set; } = double.NaN;

        public bool IsUnknown => double.IsNaN(Latitude) || double.IsNaN(Longitude);

        /// <summary>
        /// The great-circle (haversine) distance in meters.
        /// </summary>
        public double GetDistanceTo(GeoCoordinate other)
        {
            if (ReferenceEquals(other, null) || IsUnknown || other.IsUnknown)
            {
                throw new ArgumentException("The coordinate is unknown.");
            }

            double lat1 = Latitude * Math.PI / 180;
            double lat2 = other.Latitude * Math.PI / 180;
            double dLat = lat2 - lat1;
            double dLng = (other.Longitude - Longitude) * Math.PI / 180;
            double a = Math.Sin(dLat / 2) * Math.Sin(dLat / 2) +
                       Math.Cos(lat1) * Math.Cos(lat2) * Math.Sin(dLng / 2) * Math.Sin(dLng / 2);
            return EARTH_RADIUS_IN_METERS * 2 * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a));
        }

        public bool Equals(GeoCoordinate other)
        {
            return !ReferenceEquals(other, null) && Latitude.Equals(other.Latitude) && Longitude.Equals(other.Longitude);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as GeoCoordinate);
        }

        public override int GetHashCode()
        {
            return Latitude.GetHashCode() ^ Longitude.GetHashCode();
        }

        public static bool operator ==(GeoCoordinate left, GeoCoordinate right)
        {
            return ReferenceEquals(left, null) ? ReferenceEquals(right, null) : left.Equals(right);
        }

        public static bool operator !=(GeoCoordinate left, GeoCoordinate right)
        {
            return !(left == right);
        }
    }

    public class GeoPosition<T>
    {
        public GeoPosition()
        {
        }

        public GeoPosition(DateTimeOffset timestamp, T location)
        {
            Timestamp = timestamp;
            Location = location;
        }

        public DateTimeOffset Timestamp { get; set; }
        public T Location { get; set; }
    }

    public class GeoPositionChangedEventArgs<T> : EventArgs
    {
        public GeoPositionChangedEventArgs(GeoPosition<T> position)
        {
            Position = position;
        }

        public GeoPosition<T> Position { get; }
    }

    public class GeoPositionStatusChangedEventArgs : EventArgs
    {
        public GeoPositionStatusChangedEventArgs(GeoPositionStatus status)
        {
            Status = status;
        }

        public GeoPositionStatus Status { get; }
    }

    public enum GeoPositionStatus
    {
        Ready,
        Initializing,
        NoData,
        Disabled
    }

    public enum GeoPositionAccuracy
    {
        Default,
        High
    }

    public enum GeoPositionPermission
    {
        Unknown,
        Granted,
        Denied
    }

    /// <summary>
    /// No location device stands behind this watcher: started, it reports NoData and an unknown
    /// position.
    /// </summary>
    public class GeoCoordinateWatcher : IDisposable
    {
        public GeoCoordinateWatcher(GeoPositionAccuracy desiredAccuracy)
        {
            DesiredAccuracy = desiredAccuracy;
        }

        public GeoPositionAccuracy DesiredAccuracy { get; }
        public double MovementThreshold { get; set; }
        public GeoPositionStatus Status { get; private set; } = GeoPositionStatus.Disabled;
        /// <summary>
        /// Always Unknown in this stub, whereas the .NET Framework watcher reports the permission
        /// the system grants.
        /// </summary>
        public GeoPositionPermission Permission => GeoPositionPermission.Unknown;
        public GeoPosition<GeoCoordinate> Position { get; } = new GeoPosition<GeoCoordinate>(DateTimeOffset.MinValue, GeoCoordinate.Unknown);

        /// <summary>
        /// Nothing in this stub raises PositionChanged, unlike the .NET Framework watcher.
        /// </summary>
        public event EventHandler<GeoPositionChangedEventArgs<GeoCoordinate>> PositionChanged;
        public event EventHandler<GeoPositionStatusChangedEventArgs> StatusChanged;

        /// <summary>
        /// suppressPermissionPrompt is ignored.
        /// </summary>
        public void Start(bool suppressPermissionPrompt)
        {
            SetStatus(GeoPositionStatus.NoData);
        }

        public void Stop()
        {
            SetStatus(GeoPositionStatus.Disabled);
        }

        public void Dispose()
        {
            Stop();
        }

        private void SetStatus(GeoPositionStatus status)
        {
            if (Status != status)
            {
                Status = status;
                StatusChanged?.Invoke(this, new GeoPositionStatusChangedEventArgs(status));
            }
        }
    }
}
