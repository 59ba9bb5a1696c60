/*
 * Places one callout on the gauge rim at the angle for Seconds. A line runs radially out by
 * BEND_OFFSET, a second line runs level to a fixed x right of the ring (first half turn) or left
 * of it (second half), and a bordered text shows the label and its time. A border's size is known
 * only after WPF raises Loaded, so a static list shared by every gauge holds the borders still
 * loading. Once that list is empty, and after each removal, all of the gauge's labels are
 * re-stacked to remove vertical overlap, and the gauge moves down if any label sticks out above
 * the top.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using Telranor.eNet.Workflow.Controls.Helpers;

namespace Telranor.eNet.Workflow.Controls.Metrics
{
    public class Label
    {
        private readonly Gauge _gauge;
        private readonly Color _color;
        private Border _border;

        public string Text { get; }
        public DateTime? Time { get; }
        public int Seconds { get; }

        private const int BEND_OFFSET = 25;

        private double _lineAngle;
        private Point _gaugePoint;
        private Point _bendPoint;
        private Point _labelPoint;
        private Line _bendLine;
        private Line _labelLine;

        public double Top => _border.Margin.Top;

        public double Left => _border.Margin.Left;

        public double Bottom => _border.Margin.Top + _border.ActualHeight;
        public int Quadrant { get; set; } = 1;
        /// <summary>
        /// Overlap and RequiredYPush are scratch values for ArrangeLabels; Push applies the push
        /// and zeroes both.
        /// </summary>
        public double Overlap;
        public double RequiredYPush;
        private static readonly List<Border> _labelsBeingLoaded = new List<Border>();

        public Label(Gauge gauge, string text, int seconds, Color? color = null)
        {
            _gauge = gauge;
            Text = text;
            Seconds = seconds;
            _color = color ?? Colors.DodgerBlue;
        }

        private void SetColor(Color color)
        {
            var brush = new SolidColorBrush(color);
            brush.Freeze();
            _border.Background = brush;
            _bendLine.Stroke = brush;
            _labelLine.Stroke = brush;
        }

        public void AddToView()
        {
            var textBlock = new TextBlock
            {
                Text = Text + " [" + TimeIndicator.GetTimeText(TimeSpan.FromSeconds(Seconds)) + "]",
                Margin = new Thickness(3),
                Foreground = new SolidColorBrush(Colors.White)
            };
            textBlock.Foreground.Freeze();
            _border = new Border
            {
                Child = textBlock,
                BorderThickness = new Thickness(1),
                CornerRadius = new CornerRadius(3),
                HorizontalAlignment = HorizontalAlignment.Left,
                VerticalAlignment = VerticalAlignment.Top,
            };
            _labelsBeingLoaded.Add(_border);
            _border.Loaded += (sender, args) =>
            {
                // Left-side labels are shifted by their own width so their right edge meets the
                // level line. Adding the line's left margin keeps the border with any offset the
                // lines already got from Move.
                var borderLeft = _labelPoint.X;
                if (Quadrant > 2)
                    borderLeft -= _border.ActualWidth;
                _border.SetTopLeftMargin(borderLeft + _labelLine.Margin.Left, _labelPoint.Y - _border.ActualHeight / 2);
                _labelsBeingLoaded.Remove(_border);
                // Arranging waits until no border is pending, because ArrangeLabels reads Top and
                // Bottom, which need the real height.
                ArrangeLabelsAndGauge();
            };
            CalculatePoints();
            AddLines();
            SetColor(_color);
            _gauge.Grid.Children.Add(_border);
        }

        public void RemoveFromView()
        {
            _gauge.Grid.Children.Remove(_border);
            _gauge.Grid.Children.Remove(_bendLine);
            _gauge.Grid.Children.Remove(_labelLine);
            _labelsBeingLoaded.Remove(_border);
            ArrangeLabelsAndGauge();
        }

        private void ArrangeLabelsAndGauge()
        {
            if (_labelsBeingLoaded.Count == 0)
            {
                ArrangeLabels(_gauge.Labels);
                MoveGaugeDownIfNecessary(_gauge.Labels);
            }
        }

        private void MoveGaugeDownIfNecessary(List<Label> labels)
        {
            // Top starts at 0, so only labels above the grid count: a smallest Top of -20 moves
            // the gauge down by 20.
            double top = 0;
            foreach (var label in labels)
            {
                if (label.Top < top)
                    top = label.Top;
            }
            if (top < 0)
                _gauge.Move(new Vector(0, -top));
        }

        private void CalculatePoints()
        {
            // The angle runs clockwise from twelve o'clock, and times past MaxSeconds are clamped
            // to one full turn.
            _lineAngle = 2 * Math.PI * Seconds / _gauge.MaxSeconds;
            if (_lineAngle > 2 * Math.PI)
                _lineAngle = 2 * Math.PI;
            Quadrant = AngleToQuadrant(_lineAngle);

            // Screen y grows downward, hence the negated cosine. With Radius 100, Seconds 150 and
            // MaxSeconds 600 the angle is π/2 (quadrant 1), the rim point is (100, 0) and the bend
            // and label points are both (125, 0), all then shifted by Center.
            _gaugePoint = new Point(_gauge.Radius * Math.Sin(_lineAngle),
                -_gauge.Radius * Math.Cos(_lineAngle));

            _bendPoint = new Point((_gauge.Radius + BEND_OFFSET) * Math.Sin(_lineAngle),
                -(_gauge.Radius + BEND_OFFSET) * Math.Cos(_lineAngle));
            // The level line always ends at a horizontal distance of Radius + BEND_OFFSET on the
            // label's side, so all labels on one side share a column.
            _labelPoint = new Point(_gauge.Radius + BEND_OFFSET,
                _bendPoint.Y);
            if (Quadrant > 2)
                _labelPoint.X = -_labelPoint.X;

            var offset = new Vector(_gauge.Center.X, _gauge.Center.Y);
            _gaugePoint += offset;
            _bendPoint += offset;
            _labelPoint += offset;
        }

        private void AddLines()
        {
            _bendLine = new Line
            {
                X1 = _gaugePoint.X,
                Y1 = _gaugePoint.Y,
                X2 = _bendPoint.X,
                Y2 = _bendPoint.Y,
                StrokeThickness = 1
            };

            _labelLine = new Line
            {
                X1 = _bendPoint.X,
                Y1 = _bendPoint.Y,
                X2 = _labelPoint.X,
                Y2 = _labelPoint.Y,
                StrokeThickness = 1
            };

            _gauge.Grid.Children.Add(_bendLine);
            _gauge.Grid.Children.Add(_labelLine);
        }

        private int AngleToQuadrant(double angle)
        {
            // An angle exactly on a boundary belongs to the lower quadrant, so π/2 is quadrant 1
            // and π is quadrant 2.
            if (angle <= Math.PI / 2)
                return 1;
            if (angle <= Math.PI)
                return 2;
            if (angle <= 3 * Math.PI / 2)
                return 3;
            return 4;
        }

        public void Push()
        {
            if (RequiredYPush == 0) return;
            _border.SetTopMargin(Top + RequiredYPush);
            // Only the outer points move; the rim end of the bend line stays fixed, so the bend
            // line tilts to follow the label.
            _bendPoint.Y += RequiredYPush;
            _labelPoint.Y += RequiredYPush;
            _bendLine.Y2 = _bendPoint.Y;
            _labelLine.Y1 = _bendPoint.Y;
            _labelLine.Y2 = _labelPoint.Y;
            Overlap = 0;
            RequiredYPush = 0;
        }

        public void Move(Vector offset)
        {
            _bendLine.SetTopLeftMargin(offset);
            _labelLine.SetTopLeftMargin(offset);
            _border.SetTopLeftMargin(offset);
        }

        public void ArrangeLabels(List<Label> labels)
        {
            // Sorting by Seconds orders labels clockwise: down the right side, then up the left
            // side.
            labels = labels.OrderBy(l => l.Seconds).ToList();
            for (int i = 1; i < labels.Count; i++)
            {
                if (labels[i].Quadrant > 2)
                    break;
                // Overlap is positive when this label's top is above the previous label's bottom;
                // a negative value is a gap.
                labels[i].Overlap = -(labels[i].Top - labels[i - 1].Bottom);
                if (labels[i].Overlap <= 0)
                    continue;
                // In the upper right, an overlap is resolved by pushing earlier labels up. Each
                // one is raised by the pending amount, and a gap above a label absorbs that much
                // before the next one up. For example, an overlap of 10 with a gap of 4 above the
                // previous label raises that label by 10 and the one before it by 6.
                if (labels[i].Quadrant == 1)
                {
                    var pendingOverlap = -labels[i].Overlap;
                    for (var j = i - 1; j >= 0; j--)
                    {
                        labels[j].RequiredYPush += pendingOverlap;
                        if (labels[j].Overlap >= 0)
                            continue;
                        pendingOverlap -= labels[j].Overlap;
                        if (pendingOverlap > 0)
                            pendingOverlap = 0;
                    }
                }
                else if (labels[i].Quadrant == 2)
                {
                    // In the lower right, this label and later right-side ones are pushed down
                    // instead. Each later gap is recomputed and subtracted from the push, which
                    // never goes below zero.
                    var pendingOverlap = labels[i].Overlap;
                    for (var j = i; j < labels.Count; j++)
                    {
                        if (labels[j].Quadrant > 2)
                            break;
                        if (j > i)
                        {
                            labels[j].Overlap = -(labels[j].Top - labels[j - 1].Bottom);
                            if (labels[j].Overlap < 0)
                            {
                                pendingOverlap += labels[j].Overlap;
                                if (pendingOverlap < 0)
                                    pendingOverlap = 0;
                            }
                        }
                        labels[j].RequiredYPush += pendingOverlap;
                    }
                }
            }
            for (int i = 1; i < labels.Count; i++)
            {
                if (labels[i - 1].Quadrant < 3)
                    continue;
                // On the left side later labels sit higher, so overlap is measured as this label's
                // bottom below the previous label's top.
                labels[i].Overlap = labels[i].Bottom - labels[i - 1].Top;
                if (labels[i].Overlap <= 0)
                    continue;
                // In the lower left, earlier left-side labels are pushed down, with gaps absorbing
                // the push as on the right.
                if (labels[i].Quadrant == 3)
                {
                    var pendingOverlap = labels[i].Overlap;
                    for (var j = i - 1; j >= 0; j--)
                    {
                        if (labels[j].Quadrant < 3)
                            break;
                        labels[j].RequiredYPush += pendingOverlap;
                        if (labels[j].Overlap >= 0)
                            continue;
                        pendingOverlap += labels[j].Overlap;
                        if (pendingOverlap < 0)
                            pendingOverlap = 0;
                    }
                }
                else if (labels[i].Quadrant == 4)
                {
                    // In the upper left, this label and all later ones are pushed up, the amount
                    // shrinking by each gap met.
                    var pendingOverlap = -labels[i].Overlap;
                    for (var j = i; j < labels.Count; j++)
                    {
                        labels[j].RequiredYPush += pendingOverlap;
                        if (labels[j].Overlap >= 0)
                            continue;
                        pendingOverlap -= labels[j].Overlap;
                        if (pendingOverlap > 0)
                            pendingOverlap = 0;
                    }
                }
            }

            // All pushes are collected first and applied together, so every overlap above was
            // measured on the positions from before this call.
            foreach (var label in labels) label.Push();
        }
    }
}
