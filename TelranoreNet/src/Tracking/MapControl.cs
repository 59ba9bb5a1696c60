/*
 * Map control that first does the normal map rendering. When the ShowArrivedDistanceThresholdOnMap
 * setting is on, it then overlays a translucent circle around each hospital marker that has an
 * arrival radius. Markers come from the TrackingControl given at construction. Each circle's
 * radius in feet is turned into pixels at the current zoom by projecting a point that far north of
 * the center.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using GMap.NET;
using GMap.NET.WindowsPresentation;

namespace Telranor.eNet.Tracking
{
    public class MapControl : GMapControl
    {
        private readonly TrackingControl _trackingControl;

        public MapControl(TrackingControl trackingControl)
        {
            _trackingControl = trackingControl;
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            // The base map is drawn first so the circles sit on top of it.
            base.OnRender(drawingContext);
            if (Globals.Settings.Tracking.ShowArrivedDistanceThresholdOnMap)
            {
                DrawHospitalArrivedRadiusCircles(drawingContext);
            }
        }

        private void DrawHospitalArrivedRadiusCircles(DrawingContext drawingContext)
        {
            foreach (Marker marker in _trackingControl.Markers.Where(m => m.Type == MarkerType.Hospital && m.ArrivedRadiusInFeet.HasValue))
            {
                DrawCircle(drawingContext, marker.Position.Latitude, marker.Position.Longitude, marker.ArrivedRadiusInFeet.Value);
            }
        }

        private void DrawCircle(DrawingContext drawingContext, double? centerLatitude, double? centerLongitude, double radiusInFeet)
        {
            // No circle is drawn for a zero or negative radius or for an unknown center.
            if (radiusInFeet <= 0 || !centerLatitude.HasValue || !centerLongitude.HasValue)
            {
                return;
            }

            // The brush is created on first use and then shared by every circle.
            if (_arrivedAreaBrush == null)
            {
                _arrivedAreaBrush = new SolidColorBrush(Colors.DeepSkyBlue) {Opacity = 0.25};
            }

            GPoint centerPoint = FromLatLngToLocal(new PointLatLng(centerLatitude.Value, centerLongitude.Value));

            // Feet divided by the radius constant gives an angle in radians, and times 180/π gives
            // degrees of latitude; e.g. 1000 ft gives about 0.00274°.
            double radiusInDegrees = Math.Abs(radiusInFeet / EARTH_RADIUS_IN_FEET * 180 / Math.PI);
            PointLatLng circlePerimeterPoint = new PointLatLng(centerLatitude.Value + radiusInDegrees, centerLongitude.Value);
            GPoint circlePerimeterLocalPoint =  FromLatLngToLocal(circlePerimeterPoint);
            // Only the vertical pixel gap is measured, and it is used as both radii, so the shape
            // is drawn as a circle on screen.
            double radiusInPixels = circlePerimeterLocalPoint.Y - centerPoint.Y;

            drawingContext.DrawEllipse(_arrivedAreaBrush, null, new Point(centerPoint.X, centerPoint.Y), radiusInPixels, radiusInPixels);
        }

        private const double EARTH_RADIUS_IN_FEET = 20925646.33;
        private Brush _arrivedAreaBrush;
    }
}
