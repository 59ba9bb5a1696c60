using System.Windows;

namespace Telranor.Utilities
{
    /// <summary>
    /// Converts between device pixels and WPF's device-independent units (1/96 inch) at the
    /// screen's DPI. Scale takes device pixels (such as PointToScreen gives) to units; Unscale
    /// takes units (such as ActualWidth) to device pixels.
    /// </summary>
    public static class Dpi
    {
        private static double? _factor;

        private static double Factor
        {
            get
            {
                if (!_factor.HasValue)
                {
                    using (var graphics = System.Drawing.Graphics.FromHwnd(System.IntPtr.Zero))
                    {
                        _factor = graphics.DpiX / 96.0;
                    }
                }
                return _factor.Value;
            }
        }

        public static Point Scale(this Point point)
        {
            return new Point(point.X / Factor, point.Y / Factor);
        }

        public static Rect Scale(Rect rect)
        {
            return new Rect(rect.X / Factor, rect.Y / Factor, rect.Width / Factor, rect.Height / Factor);
        }

        public static System.Drawing.Rectangle Scale(System.Drawing.Rectangle rectangle)
        {
            return new System.Drawing.Rectangle((int)System.Math.Round(rectangle.X / Factor), (int)System.Math.Round(rectangle.Y / Factor),
                (int)System.Math.Round(rectangle.Width / Factor), (int)System.Math.Round(rectangle.Height / Factor));
        }

        public static System.Drawing.Size Scale(this System.Drawing.Size size)
        {
            return new System.Drawing.Size((int)System.Math.Round(size.Width / Factor), (int)System.Math.Round(size.Height / Factor));
        }

        public static Point Unscale(Point point)
        {
            return new Point(point.X * Factor, point.Y * Factor);
        }

        public static Size Unscale(Size size)
        {
            return new Size(size.Width * Factor, size.Height * Factor);
        }

        /// <summary>
        /// The working area (less the task bar) of the screen that holds the point, in device pixels.
        /// </summary>
        public static System.Drawing.Rectangle GetWorkingAreaRectangle(System.Drawing.Point point)
        {
            return System.Windows.Forms.Screen.FromPoint(point).WorkingArea;
        }
    }
}
