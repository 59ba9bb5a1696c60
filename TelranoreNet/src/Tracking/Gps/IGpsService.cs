/*
 * Declares a GPS source that can be started and stopped and reports positions and status through
 * settable Action callbacks. It exposes the last position and a recent list, and SetPosition sets
 * a position directly.
 */
using System;
using System.Collections.Generic;
using System.Device.Location;

namespace Telranor.eNet.Tracking.Gps
{
    public interface IGpsService
    {
        void Start(bool waitForPosition = false);
        void Stop();
        Action<GpsPoint> PositionChanged { get; set; }
        Action<GeoPositionStatus> StatusChanged { get; set; }
        GpsPoint LastPosition { get; }
        List<GpsPoint> GetRecentPositions();
        double MovementThresholdInMeters { get; set; }
        bool IsStarted { get; }
        void SetPosition(double latitude, double longitude);
    }
}
