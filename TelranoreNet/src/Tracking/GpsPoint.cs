/*
 * Extends GeoCoordinate with a timestamp. Points are built either from a plain latitude/longitude
 * pair or from a location reading, and distances convert between meters and feet. ToString gives
 * the "lat,long" form that appears in TripUpdate log text.
 */
using System;
using System.Device.Location;

namespace Telranor.eNet.Tracking
{
    public class GpsPoint : GeoCoordinate
    {
        public DateTimeOffset Timestamp { get; set; }

        public GpsPoint(double latitude, double longitude)
            : base(latitude, longitude) { }

        /// <summary>
        /// Copies the reading's timestamp and each of the seven location fields onto this point, so
        /// nothing from the reading is lost.
        /// </summary>
        public GpsPoint(GeoPosition<GeoCoordinate> geoPosition)
        {
            // GeoPosition<GeoCoordinate>
            Timestamp = geoPosition.Timestamp;
            // GeoCoordinate
            GeoCoordinate loc = geoPosition.Location;
            Altitude = loc.Altitude;
            Course = loc.Course;
            HorizontalAccuracy = loc.HorizontalAccuracy;
            Latitude = loc.Latitude;
            Longitude = loc.Longitude;
            Speed = loc.Speed;
            VerticalAccuracy = loc.VerticalAccuracy;
        }

        /// <summary>
        /// GetDistanceTo yields meters, converted here; e.g. 3048.0061 m becomes 10000 ft.
        /// </summary>
        public double GetDistanceToInFeet(GpsPoint destination)
        {
            return MetersToFeet(GetDistanceTo(destination));
        }

        public static double MetersToFeet(double meters)
        {
            // Divides by the same factor that FeetToMeters multiplies by, so the two conversions
            // undo each other.
            return meters / .30480061;
        }

        public static double FeetToMeters(double feet)
        {
            return feet * .30480061;
        }

        public override string ToString()
        {
            return $"{Latitude},{Longitude}";
        }
    }
}
