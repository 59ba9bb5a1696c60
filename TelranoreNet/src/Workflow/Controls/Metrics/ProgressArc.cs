/*
 * Draws the coloured part of the gauge ring as a filled WPF Path whose geometry is built from
 * path-markup text. Set changes the brush only when the colour differs and rebuilds the geometry
 * only when the angles differ from the stored ones. Redraw rebuilds from the stored angles, which
 * Gauge uses after moving its Center. Angles are degrees clockwise from twelve o'clock, clamped to
 * 0..360 and swapped if reversed.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;
using Telranor.eNet.Workflow.Controls.Helpers;
using NLog;

namespace Telranor.eNet.Workflow.Controls.Metrics
{
    public class ProgressArc
    {
        private readonly Gauge _gauge;
        private readonly Path _path;
        private Color _color;
        private int _startAngleDegrees;
        private int _endAngleDegrees;

        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

        public ProgressArc(Gauge gauge)
        {
            _gauge = gauge;
            _path = new Path
            {
                StrokeThickness = 0,
                HorizontalAlignment = HorizontalAlignment.Left,
                VerticalAlignment = VerticalAlignment.Top
            };
            SetColor(Colors.Green);
        }

        private void SetColor(Color color)
        {
            // The field starts as the default colour, so the Green set in the constructor always
            // creates the first brush; later brushes are frozen and replaced only on change.
            if (_color != color)
            {
                _color = color;
                _path.Fill = new SolidColorBrush(_color);
                _path.Fill.Freeze();
            }
        }

        public Path CreateView()
        {
            return _path;
        }

        public void Set(int endAngleDegrees)
        {
            Set(0, endAngleDegrees, _color);
        }

        public void Set(int startAngleDegrees, int endAngleDegrees)
        {
            Set(startAngleDegrees, endAngleDegrees, _color);
        }

        public void Set(int startAngleDegrees, int endAngleDegrees, Color color)
        {
            SetColor(color);
            if (!IsRedrawRequired(startAngleDegrees, endAngleDegrees)) return;
            Redraw(startAngleDegrees, endAngleDegrees);
        }

        public void Redraw()
        {
            Redraw(_startAngleDegrees, _endAngleDegrees);
        }
        private void Redraw(int startAngleDegrees, int endAngleDegrees)
        {
            try
            {
                _path.Data = new PathGeometry
                {
                    Figures = PathFigureCollection.Parse(GetFigureSource(startAngleDegrees, endAngleDegrees))
                };
            }
            catch (FormatException e)
            {
                // A parse failure is logged and leaves the previous geometry in place.
                _logger.Error(e, $"Failed to parse {nameof(ProgressArc)} source for start angle {startAngleDegrees} and end angle {endAngleDegrees}.");
            }
        }

        private bool IsRedrawRequired(int startAngleDegrees, int endAngleDegrees)
        {
            // This check also stores the new angles, so it must run only when a redraw follows.
            // Both angles start at 0, so a first Set(0, 0) draws nothing.
            if (startAngleDegrees == _startAngleDegrees && endAngleDegrees == _endAngleDegrees) return false;
            _startAngleDegrees = startAngleDegrees;
            _endAngleDegrees = endAngleDegrees;
            return true;
        }

        private string GetFigureSource(int startAngleDegrees, int endAngleDegrees)
        {
            EnsureAnglesAreValid(ref startAngleDegrees, ref endAngleDegrees);
            // A span of 360 is drawn as two half rings, because an arc whose start and end points
            // coincide is not drawn.
            if (endAngleDegrees - startAngleDegrees >= 360)
                return GetFullCircleFigureSource();
            return GetArcFigureSource(startAngleDegrees, endAngleDegrees);
        }

        private void EnsureAnglesAreValid(ref int startAngleDegrees, ref int endAngleDegrees)
        {
            startAngleDegrees = LimitAngle(startAngleDegrees);
            endAngleDegrees = LimitAngle(endAngleDegrees);
            // After clamping, a reversed pair is swapped, so (270, 90) draws the same as (90,
            // 270).
            if (startAngleDegrees > endAngleDegrees)
            {
                int temp = endAngleDegrees;
                endAngleDegrees = startAngleDegrees;
                startAngleDegrees = temp;
            }
        }

        private int LimitAngle(int angleDegrees)
        {
            if (angleDegrees < 0)
                return 0;
            if (angleDegrees > 360)
                return 360;
            return angleDegrees;
        }

        private string GetFullCircleFigureSource()
        {
            return GetArcFigureSource(0, 180) + GetArcFigureSource(180, 360);
        }

        private string GetArcFigureSource(int startAngleDegrees, int endAngleDegrees)
        {
            // Points use the same clockwise-from-top convention as Label: x = r·sin and y =
            // -r·cos, then shifted by Center. With Radius 100, Thickness 25, Center (0, 150) and
            // angles 0 to 90, the outer arc runs from (0, 50) to (100, 150), and the inner arc of
            // radius 75 runs from (75, 150) back to (0, 75).
            var innerRadius = _gauge.Radius - _gauge.Thickness;

            var startAngleRadians = Helper.DegreesToRadians(startAngleDegrees);
            var endAngleRadians = Helper.DegreesToRadians(endAngleDegrees);

            var startPointOuter = new Point(_gauge.Radius * Math.Sin(startAngleRadians),
                -_gauge.Radius * Math.Cos(startAngleRadians));
            var endPointOuter = new Point(_gauge.Radius * Math.Sin(endAngleRadians),
                -_gauge.Radius * Math.Cos(endAngleRadians));

            var startPointInner = new Point(innerRadius * Math.Sin(startAngleRadians),
                -innerRadius * Math.Cos(startAngleRadians));
            var endPointInner = new Point(innerRadius * Math.Sin(endAngleRadians),
                -innerRadius * Math.Cos(endAngleRadians));

            var offset = new Vector(_gauge.Center.X, _gauge.Center.Y);

            startPointOuter += offset;
            endPointOuter += offset;
            startPointInner += offset;
            endPointInner += offset;

            // The outer arc sweeps clockwise and the inner arc returns counter-clockwise, so the
            // outline closes into a ring segment.
            var sweepDir = 1;
            var sweepDirReverse = 0;

            var sweepAngle = endAngleDegrees - startAngleDegrees;
            // The large-arc flag takes the longer way round when the span exceeds 180: 90 to 270
            // gives 0, and 0 to 270 gives 1.
            var isLargeArc = sweepAngle > 180 ? 1 : 0;

            // InvariantCulture writes '.' as the decimal mark, so a locale with a decimal comma
            // cannot blur the comma between x and y. The number after the two radii is the arc's
            // rotation, which has no visible effect when both radii are equal.
            return @" M " + startPointOuter.X.ToString(CultureInfo.InvariantCulture) + "," + startPointOuter.Y.ToString(CultureInfo.InvariantCulture) +
                   @" A " + _gauge.Radius.ToString(CultureInfo.InvariantCulture) + " " +
                   _gauge.Radius.ToString(CultureInfo.InvariantCulture) + string.Format(" {0} {1} {2}",
                       sweepAngle.ToString(CultureInfo.InvariantCulture), isLargeArc, sweepDir) + " " +
                   endPointOuter.X.ToString(CultureInfo.InvariantCulture) + "," + endPointOuter.Y.ToString(CultureInfo.InvariantCulture) +
                   @" L " + endPointInner.X.ToString(CultureInfo.InvariantCulture) + "," + endPointInner.Y.ToString(CultureInfo.InvariantCulture) +
                   @" A " + innerRadius.ToString(CultureInfo.InvariantCulture) + " " + innerRadius.ToString(CultureInfo.InvariantCulture) + string.Format(" {0} {1} {2}",
                       (-sweepAngle).ToString(CultureInfo.InvariantCulture), isLargeArc, sweepDirReverse) + " " +
                   startPointInner.X.ToString(CultureInfo.InvariantCulture) + "," +
                   startPointInner.Y.ToString(CultureInfo.InvariantCulture) + @" Z";
        }
    }
}
