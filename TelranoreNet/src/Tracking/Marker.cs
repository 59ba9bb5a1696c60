/*
 * Represents one device on the map by wrapping a GMap marker whose shape is a MarkerControl
 * showing a caption and an image, and keeps the stored GpsPoint in step with it. Markers come from
 * a Trip through Create, or from hospital data through CreateLocalHospital. Move precomputes a
 * straight-line series of points, and a DispatcherTimer then steps the marker through them,
 * raising CompletedMoveAnimation at the end. Move, the tick handler and CalculateMoveSteps share
 * the step list, the step index and the timer.
 */
using System;
using System.Collections.Generic;
using System.Device.Location;
using System.Windows.Threading;
using GMap.NET.WindowsPresentation;

namespace Telranor.eNet.Tracking
{
    public class Marker
    {
        public int DeviceId { get; set; }
        public MarkerType Type { get; set; }
        public GMapMarker GmapMarker { get; }
        public string Text
        {
            get => _markerControl.Caption;
            set => _markerControl.Caption = value;
        }

        public string Image
        {
            get => _image;
            set
            {
                // An unchanged name is ignored; a new one is mapped under Resources/Images for the
                // control.
                if (value != _image)
                {
                    _image = value;
                    _markerControl.Image = $"Resources/Images/{value}";
                }
            }
        }
        private string _image;

        public GpsPoint Position
        {
            get => _position;
            set
            {
                _position = value;
                // Setting Position moves the GMap marker at once; the animation uses this for each
                // step.
                GmapMarker.Position = new GMap.NET.PointLatLng(value.Latitude, value.Longitude);
            }
        }
        private GpsPoint _position;

        public double? ArrivedRadiusInFeet { get; set; }

        /// <summary>
        /// Returns null unless the trip exists and supplies both a position and a device id for
        /// this marker type. The new marker starts with this trip as its only entry in Trips.
        /// </summary>
        public static Marker Create(Trip trip, MarkerType type)
        {
            if (trip == null)
            {
                return null;
            }

            GpsPoint position = trip.GetMarkerPosition(type);
            if (position == null)
            {
                return null;
            }

            int? deviceId = trip.GetMarkerDeviceId(type);
            if (!deviceId.HasValue)
            {
                return null;
            }

            return new Marker(deviceId.Value, position, trip.GetMarkerText(type), trip.GetMarkerImage(type))
            {
                Type = type,
                ArrivedRadiusInFeet = trip.HospitalArrivedRadiusInFeet,
                Trips = {trip}
            };
        }
        /// <summary>
        /// Leaves ArrivedRadiusInFeet null, so MapControl draws no arrival circle for this marker.
        /// </summary>
        public static Marker CreateLocalHospital(int hospitalDeviceId, GpsPoint hospitalPosition, string hospitalName, string tripGuid)
        {
            if (hospitalPosition == null)
            {
                return null;
            }
            return new Marker(hospitalDeviceId, hospitalPosition, hospitalName, "hospital_pin_blue_128x128.png")
            {
                Type = MarkerType.Hospital,
            };
        }
        public List<Trip> Trips { get; set; } = new List<Trip>();

        private readonly DispatcherTimer _moveTimer = new DispatcherTimer();
        private readonly MarkerControl _markerControl;
        private readonly List<GpsPoint> _moveSteps = new List<GpsPoint>();
        public Action CompletedMoveAnimation;
        /// <summary>
        /// Counts down from 0, so each marker created gets a lower ZIndex than the one before it.
        /// </summary>
        private static int _nextZIndex;

        private int _currentStepIndex;
        private const int ANIMATION_STEP_COUNT = 20;
        private const int DEMO_ANIMATION_STEP_COUNT = 20;

        private Marker(int deviceId, GpsPoint position, string text, string image)
        {
            DeviceId = deviceId;
            _position = position;
            GmapMarker = new GMapMarker(new GMap.NET.PointLatLng(position.Latitude, position.Longitude));
            GmapMarker.ZIndex = _nextZIndex--;
            _markerControl = new MarkerControl(GmapMarker);
            Text = text;
            Image = image;
            GmapMarker.Shape = _markerControl;
            // The marker advances one step at each nominal 10 ms tick.
            _moveTimer.Interval = TimeSpan.FromMilliseconds(10);
            _moveTimer.Tick += MoveTimerOnTick;
        }

        public void Move(GpsPoint newPosition)
        {
            if (newPosition == null || Position == null)
            {
                return;
            }

            // Stopping first abandons any animation in progress, so a new target replaces the old
            // path, starting from the current point.
            _moveTimer.Stop();

            // An equal target leaves the timer stopped, and CompletedMoveAnimation is not raised.
            if (newPosition.Equals(Position))
            {
                return;
            }

            CalculateMoveSteps(newPosition);
            _currentStepIndex = 0;
            _moveTimer.Start();
        }

        private void MoveTimerOnTick(object sender, EventArgs eventArgs)
        {
            // Index 0 holds the start point, so the first tick goes straight to index 1. With 20
            // steps there are 19 moves, and the 20th tick stops the timer and raises
            // CompletedMoveAnimation.
            _currentStepIndex++;
            if (_currentStepIndex >= _moveSteps.Count)
            {
                _moveTimer.Stop();
                CompletedMoveAnimation?.Invoke();
                return;
            }
            Position = _moveSteps[_currentStepIndex];
        }

        private void CalculateMoveSteps(GpsPoint finalPosition)
        {
            _moveSteps.Clear();
            // Both counts are 20, so demo mode does not change the animation.
            int stepCount = Globals.Settings.Tracking.EnableDemoMode? DEMO_ANIMATION_STEP_COUNT: ANIMATION_STEP_COUNT;
            double latDiff = (finalPosition.Latitude - Position.Latitude) / stepCount;
            double longDiff = (finalPosition.Longitude - Position.Longitude) / stepCount;
            _moveSteps.Add(Position);
            // The list holds the start point, then steps 1 to stepCount-2, then the final point,
            // giving stepCount entries; e.g. latitude 0 to 2 with 20 steps gives 0, 0.1 … 1.8,
            // then 2.
            for (int step = 1; step < stepCount - 1; step++)
            {
                _moveSteps.Add(new GpsPoint(Position.Latitude + (latDiff * step), Position.Longitude + (longDiff * step)));
            }
            _moveSteps.Add(finalPosition);
        }

    }
}
