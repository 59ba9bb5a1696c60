// Stand-in for GMap.NET.WindowsPresentation (not served by NuGet for this build): a plain map
// control that loads no tiles. It keeps the view (centre and zoom) in a Web Mercator projection,
// converts between coordinates and view pixels, fits a rectangle, and lays out the markers'
// shapes at their positions.
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GMap.NET.MapProviders;

namespace GMap.NET.WindowsPresentation
{
    public class GMapMarker
    {
        private PointLatLng _position;

        public GMapMarker(PointLatLng position)
        {
            _position = position;
        }

        public PointLatLng Position
        {
            get => _position;
            set
            {
                _position = value;
                Map?.InvalidateArrange();
            }
        }

        public Point Offset { get; set; }
        public int ZIndex { get; set; }
        public UIElement Shape { get; set; }

        internal GMapControl Map { get; set; }
    }

    public class GMapControl : Canvas, IDisposable
    {
        private const double TILE_SIZE = 256;
        private PointLatLng _position;
        private double _zoom;

        public GMapControl()
        {
            ClipToBounds = true;
            // Every change to Markers rebuilds the canvas children from the whole list, and a
            // marker's Shape and ZIndex are read only here, so setting them on a marker already in
            // the list shows nothing until the collection changes again, unlike GMap.NET, where
            // changing them updates the map.
            Markers.CollectionChanged += (sender, args) =>
            {
                Children.Clear();
                foreach (var marker in Markers)
                {
                    marker.Map = this;
                    if (marker.Shape != null)
                    {
                        SetZIndex(marker.Shape, marker.ZIndex);
                        Children.Add(marker.Shape);
                    }
                }
            };
        }

        public ObservableCollection<GMapMarker> Markers { get; } = new ObservableCollection<GMapMarker>();

        public int MaxZoom { get; set; } = 17;
        public int MinZoom { get; set; } = 2;
        public GMapProvider MapProvider { get; set; }
        public bool ShowCenter { get; set; }
        public MouseButton DragButton { get; set; }
        public MouseWheelZoomType MouseWheelZoomType { get; set; }
        public bool IgnoreMarkerOnMouseWheel { get; set; }

        public PointLatLng Position
        {
            get => _position;
            set
            {
                _position = value;
                InvalidateArrange();
            }
        }

        public double Zoom
        {
            get => _zoom;
            set
            {
                _zoom = Math.Max(MinZoom, Math.Min(MaxZoom, value));
                InvalidateArrange();
            }
        }

        public RectLatLng ViewArea
        {
            get
            {
                var topLeft = FromLocalToLatLng(0, 0);
                var bottomRight = FromLocalToLatLng((int)ActualWidth, (int)ActualHeight);
                return new RectLatLng(topLeft, new SizeLatLng(topLeft.Lat - bottomRight.Lat, bottomRight.Lng - topLeft.Lng));
            }
        }

        /// <summary>
        /// The smallest rectangle holding every marker, or null when there is none.
        /// </summary>
        public RectLatLng? GetRectOfAllMarkers()
        {
            if (Markers.Count == 0)
            {
                return null;
            }

            double top = Markers.Max(m => m.Position.Lat);
            double bottom = Markers.Min(m => m.Position.Lat);
            double left = Markers.Min(m => m.Position.Lng);
            double right = Markers.Max(m => m.Position.Lng);
            return new RectLatLng(new PointLatLng(top, left), new SizeLatLng(top - bottom, right - left));
        }

        /// <summary>
        /// Sets the largest whole zoom at which the rectangle fits the view.
        /// </summary>
        public bool SetZoomToFitRect(RectLatLng rect)
        {
            // Tries whole zooms from MaxZoom down and keeps the first at which the rectangle's
            // pixel span fits the control; unlike GMap.NET it never moves Position to the
            // rectangle's centre, and when nothing fits it still sets MinZoom before returning
            // false.
            for (int zoom = MaxZoom; zoom >= MinZoom; zoom--)
            {
                var topLeft = ToWorldPixels(rect.LocationTopLeft, zoom);
                var bottomRight = ToWorldPixels(rect.LocationRightBottom, zoom);
                if (bottomRight.X - topLeft.X <= ActualWidth && bottomRight.Y - topLeft.Y <= ActualHeight)
                {
                    Zoom = zoom;
                    return true;
                }
            }

            Zoom = MinZoom;
            return false;
        }

        public GPoint FromLatLngToLocal(PointLatLng point)
        {
            var world = ToWorldPixels(point, Zoom);
            var center = ToWorldPixels(Position, Zoom);
            return new GPoint((long)(world.X - center.X + ActualWidth / 2), (long)(world.Y - center.Y + ActualHeight / 2));
        }

        public PointLatLng FromLocalToLatLng(int x, int y)
        {
            var center = ToWorldPixels(Position, Zoom);
            return FromWorldPixels(new Point(center.X - ActualWidth / 2 + x, center.Y - ActualHeight / 2 + y), Zoom);
        }

        public void Dispose()
        {
            Markers.Clear();
        }

        protected override Size ArrangeOverride(Size arrangeSize)
        {
            foreach (var marker in Markers.Where(m => m.Shape != null))
            {
                var local = FromLatLngToLocal(marker.Position);
                var size = marker.Shape.DesiredSize;
                marker.Shape.Arrange(new Rect(new Point(local.X + marker.Offset.X, local.Y + marker.Offset.Y), size));
            }

            return arrangeSize;
        }

        private static Point ToWorldPixels(PointLatLng point, double zoom)
        {
            double mapSize = TILE_SIZE * Math.Pow(2, zoom);
            double latitude = Math.Max(-85.05112878, Math.Min(85.05112878, point.Lat)) * Math.PI / 180;
            double x = (point.Lng + 180) / 360 * mapSize;
            double y = (1 - Math.Log(Math.Tan(latitude) + 1 / Math.Cos(latitude)) / Math.PI) / 2 * mapSize;
            return new Point(x, y);
        }

        private static PointLatLng FromWorldPixels(Point point, double zoom)
        {
            double mapSize = TILE_SIZE * Math.Pow(2, zoom);
            double longitude = point.X / mapSize * 360 - 180;
            double n = Math.PI * (1 - 2 * point.Y / mapSize);
            double latitude = Math.Atan(Math.Sinh(n)) * 180 / Math.PI;
            return new PointLatLng(latitude, longitude);
        }
    }
}
