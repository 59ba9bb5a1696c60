using System;
using System.Collections.Generic;
using System.Device.Location;
using System.Runtime.CompilerServices;
using System.Threading;
using Telranor.Utilities;
using NLog;

namespace Telranor.eNet.Tracking.Gps;

/// <summary>
/// This class is a wrapper around the built-in .NET <see cref="GeoCoordinateWatcher"/> class. It defines callbacks for <see cref="PositionChanged"/> 
/// and <see cref="StatusChanged"/> so that your application can update whenever the <see cref="GeoCoordinateWatcher"/> detects a change.
/// </summary>
public class GpsService : IGpsService
{
    private static readonly Logger _logger = LogManager.GetCurrentClassLogger();
    private readonly int _positionHistorySize;
    private readonly GeoCoordinateWatcher _watcher;
    /// <summary>
    /// Sized from the clamped history size, so it always has room for at least one point.
    /// </summary>
    private readonly RingBuffer<GpsPoint> _positionHistory;

    /// <summary>
    /// Called when the GPS position has changed.
    /// </summary>
    public Action<GpsPoint> PositionChanged { get; set; }

    /// <summary>
    /// Called when the <see cref="StatusChanged"/> property of the Gps Watcher
    /// is changed.
    /// </summary>
    public Action<GeoPositionStatus> StatusChanged { get; set; }

    /// <summary>
    /// The distance in meters the device has to move to report an update.
    /// </summary>
    public double MovementThresholdInMeters
    {
        get => _watcher.MovementThreshold;
        set => _watcher.MovementThreshold = value;
    }

    /// <summary>
    /// Is the gps service monitoring the GPS device.
    /// </summary>
    public bool IsStarted { get; private set; }

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="positionHistorySize">How many previous positions to keep</param>
    /// <param name="movementThresholdInMeters">How far apart in meters to be considered a moving change</param>
    /// <param name="desiredAccuracyHigh">Whether or not high accuracy is required</param>
    public GpsService(int positionHistorySize = 3, double movementThresholdInMeters = 0.0,
        bool desiredAccuracyHigh = false)
    {
        _logger.Info($"Initializing GPS service with position history size of {positionHistorySize}," +
            $" threshold of {movementThresholdInMeters} meters and desired accuracy" +
            (desiredAccuracyHigh ? " High" : " Default"));

        _positionHistorySize = positionHistorySize;
        // A size below 1 is raised to 1, e.g. 0 or -5 keeps only the latest position.
        if (_positionHistorySize < 1)
        {
            _positionHistorySize = 1;
        }

        // Accuracy is fixed here for the watcher's lifetime; only the movement threshold can be
        // changed later.
        _watcher = new GeoCoordinateWatcher(desiredAccuracyHigh ? GeoPositionAccuracy.High : GeoPositionAccuracy.Default)
        {
            MovementThreshold = movementThresholdInMeters
        };

        // Handlers are attached before any Start call so no early status or position event is
        // lost.
        _watcher.StatusChanged += OnStatusChanged;
        _watcher.PositionChanged += OnPositionChanged;
        _positionHistory = new RingBuffer<GpsPoint>(_positionHistorySize);
    }

    /// <summary>
    /// Changes whether or not the GPS service is currently monitoring the GPS device.
    /// </summary>
    public void Start(bool waitForPosition = false)
    {
        // Set before the watcher starts and stays true even if the initial position cannot be
        // read.
        IsStarted = true;
        _logger.Info("Starting GPS");

        // The argument false means the permission prompt is not suppressed.
        _watcher.Start(false);

        if (waitForPosition)
        {
            try
            {
                // Polls at most 10 times at 300 ms, blocking the calling thread for up to about 3
                // seconds, and stops early once status is Ready.
                const int READY_WAIT_COUNT = 10;
                for (var i = 0; _watcher.Status != GeoPositionStatus.Ready && i < READY_WAIT_COUNT; i++)
                {
                    Thread.Sleep(300);
                }

                // Read even after the wait runs out; only a known location is recorded, so
                // LastPosition is left unchanged otherwise.
                if (!_watcher.Position.Location.IsUnknown)
                {
                    LastPosition = new GpsPoint(_watcher.Position);
                    _positionHistory.Enqueue(LastPosition);
                }
                else
                {
                    _logger.Error($"Error getting initial position. Status: {_watcher.Status} " +
                        $"Permission: {_watcher.Permission}");
                }
            }
            catch (Exception exception)
            {
                _logger.Error(exception, "Error getting initial position");
            }
        }
    }

    /// <summary>
    /// Stops the current <see cref="GeoCoordinateWatcher"/> instance.
    /// </summary>
    public void Stop()
    {
        _logger.Info("Stopping GPS");
        _watcher.Stop();
        IsStarted = false;
    }

    /// <summary>
    /// The last position the GPS service read.
    /// </summary>
    public GpsPoint LastPosition { get; private set; }

    /// <summary>
    /// Called when the GPS position has changed. Parses the incoming <see cref="GeoPositionChangedEventArgs{T}"/>
    /// arguments and records the new position.
    /// </summary>
    /// <param name="sender">Reference to the [GeoCoordinateWatcher](http://msdn.microsoft.com/en-us/library/system.device.location.geocoordinatewatcher(v=vs.85).aspx) object that has new position information.</param>
    /// <param name="e">Arguments containing the coordinate</param>
    private void OnPositionChanged(object sender, GeoPositionChangedEventArgs<GeoCoordinate> e)
    {
        // Unknown positions are still stored in history and passed on, so subscribers must check
        // IsUnknown.
        LastPosition = new GpsPoint(e.Position);
        _positionHistory.Enqueue(LastPosition);

        if (LastPosition.IsUnknown)
        {
            _logger.Error("Unknown GPS position read");
        }
        else
        {
            _logger.Trace($"GPS position changed: Lat: {LastPosition.Latitude}; " + $"Long: {LastPosition.Longitude};" + $"Alt: {LastPosition.Altitude}; " +
                $"Speed: {LastPosition.Speed}; " + $"H-V Accuracy: {LastPosition.HorizontalAccuracy}, {LastPosition.VerticalAccuracy}; " + $"Course: {LastPosition.Course};");
        }

        PositionChanged?.Invoke(LastPosition);
    }
        
    /// <summary>
    /// Gets recent positions up to the size of the position history size.
    /// </summary>
    /// <returns></returns>
    public List<GpsPoint> GetRecentPositions()
    {
        return _positionHistory.Peek(_positionHistorySize);
    }

    /// <summary>
    /// Tracks changes in the status of the <see cref="GeoCoordinateWatcher"/> object.
    /// </summary>
    /// <param name="sender">Reference to the [GeoCoordinateWatcher](http://msdn.microsoft.com/en-us/library/system.device.location.geocoordinatewatcher(v=vs.85).aspx) object that has a status change.</param>
    /// <param name="e">Arguments containing the status</param>
    private void OnStatusChanged(object sender, GeoPositionStatusChangedEventArgs e)
    {
        _logger.Trace($"GPS status changed: {e.Status}");
        StatusChanged?.Invoke(e.Status);
    }

    /// <summary>
    /// Feeds a manual position through the same path as a sensor reading, stamped with the current
    /// UTC time and no altitude, speed or accuracy.
    /// </summary>
    public void SetPosition(double latitude, double longitude)
    {
        var position = new GeoPosition<GeoCoordinate>(DateTimeOffset.UtcNow,
            new GeoCoordinate(latitude, longitude));
            
        OnPositionChanged(null, new GeoPositionChangedEventArgs<GeoCoordinate>(position));
    }
}
