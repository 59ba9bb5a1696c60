/*
 * Draws a circular elapsed-time gauge on a WPF Grid, made of a background ring, a ProgressArc, a
 * centred TimeIndicator and Label callouts, all placed from the shared Center and Radius.
 * AddToGrid puts the ring, arc and indicator into the grid, and labels add themselves. Start
 * stores a start time, and a one-second DispatcherTimer recomputes the elapsed seconds from
 * DateTime.UtcNow on each tick, so the count follows the clock rather than the number of ticks.
 * SetTime then passes the angle and a threshold colour to the arc and indicator. Uninitialize
 * stops the timer and detaches its handler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;
using Telranor.eNet.Workflow.Controls.Helpers;

namespace Telranor.eNet.Workflow.Controls.Metrics
{
    public class Gauge
    {
        public int MaxSeconds { get; set; }
        public int? GoalSeconds { get; set; }

        public Grid Grid { get; }

        public double Thickness { get; set; } = 25;

        public double Radius { get; set; } = 100;

        public Point Center { get; set; } = new Point(0, 150);

        private readonly Ellipse _circle;
        private readonly ProgressArc _progressArc;
        private readonly TimeIndicator _timeIndicator;
        private int _seconds;
        public List<Label> Labels = new List<Label>();
        private readonly DispatcherTimer _timer;
        private DateTime? _startTime;

        public Gauge(Grid grid)
        {
            Grid = grid;
            
            // The ring is sized from Radius and Thickness as they stand when the constructor runs,
            // and its top-left margin puts its centre on Center.
            _circle = new Ellipse
            {
                StrokeThickness = Thickness,
                Stroke = Helper.Get<Brush>("GaugeWhiteBrush"),
                Fill = Helper.Get<Brush>("BackgroundBrush"),
                Width = Radius * 2,
                Height = Radius * 2,
                HorizontalAlignment = HorizontalAlignment.Left,
                VerticalAlignment = VerticalAlignment.Top
            };
            _circle.SetTopLeftMargin(Center.X - Radius, Center.Y - Radius);

            _progressArc = new ProgressArc(this);
            _timeIndicator = new TimeIndicator(this);
            
            _timer = new DispatcherTimer
            {
                Interval = TimeSpan.FromSeconds(1)
            };
            _timer.Tick += TimerOnTick;
        }

        public void AddToGrid()
        {
            Grid.Children.Add(_circle);
            Grid.Children.Add(_progressArc.CreateView());
            Grid.Children.Add(_timeIndicator.CreateView());
        }
        public void Move(Point newCenter)
        {
            Move(newCenter - Center);
        }

        public void Move(Vector offset)
        {
            // The ring and arc are placed from the new Center, while the indicator and labels get
            // only the offset.
            Center += offset;
            _circle.SetTopLeftMargin(Center.X - Radius, Center.Y - Radius);
            _progressArc.Redraw();
            _timeIndicator.Move(offset);
            foreach (var label in Labels)
                label.Move(offset);
        }

        public void AddLabel(string labelText, int seconds, Color? color = null)
        {
            // Negative times get no label.
            if (seconds < 0) return;
            var label = new Label(this, labelText, seconds, color);
            Labels.Add(label);
            label.AddToView();
        }

        public void RemoveLabel(string labelText)
        {
            // When several labels share a text, only the most recently added one is affected.
            var label = Labels.LastOrDefault(l => l.Text == labelText);
            if (label != null)
                RemoveLabel(label);
        }

        private void RemoveLabel(Label label)
        {
            label.RemoveFromView();
            Labels.Remove(label);
        }

        public void UpdateLabel(string labelText, int seconds, Color? color = null)
        {
            var label = Labels.LastOrDefault(l => l.Text == labelText);
            if (label != null)
                RemoveLabel(label);
            // Re-adding rather than editing recomputes the label's angle, lines and colour from
            // the new seconds.
            AddLabel(labelText, seconds, color);
        }

        public void Start(DateTime startTime)
        {
            _startTime = startTime;
            SetTimeToSecondsSinceStart();
            _timer.Start();
        }

        private void TimerOnTick(object sender, EventArgs eventArgs)
        {
            SetTimeToSecondsSinceStart();
        }

        public void Stop(DateTime stopTime)
        {
            if (_startTime == null)
                return;

            var seconds = (int)(stopTime - _startTime.Value).TotalSeconds;
            SetTime(seconds);
            _timer.Stop();
        }

        private void SetTimeToSecondsSinceStart()
        {
            if (_startTime == null) return;
            // The start time is compared with UtcNow, so it must be a UTC time; the cast truncates
            // fractional seconds.
            var seconds = (int)(DateTime.UtcNow - _startTime.Value).TotalSeconds;
            SetTime(seconds);
        }

        public void SetTime(int seconds)
        {
            // Negative elapsed time, such as from a start time slightly in the future, shows as
            // zero.
            if (seconds < 0)
                seconds = 0;
            _seconds = seconds;
            _progressArc.Set(0, SecondsToAngle(), SecondsToColor(Colors.Green));
            _timeIndicator.Set(_seconds, SecondsToColor(Colors.WhiteSmoke));
        }

        private int SecondsToAngle()
        {
            if (MaxSeconds == 0)
                return 0;
            // Rounds to the nearest degree: with MaxSeconds 600 and 150 seconds, 0.25 * 360 + 0.5
            // = 90.5 gives 90. Times past the maximum give more than 360, which ProgressArc
            // clamps.
            return (int)((double)_seconds / MaxSeconds * 360 + 0.5);
        }

        private Color SecondsToColor(Color defaultColor)
        {
            // Red takes precedence at or past the maximum, then dark orange strictly past the
            // goal; with MaxSeconds 0, even zero seconds shows red.
            if (_seconds >= MaxSeconds)
                return Colors.Red;
            if (GoalSeconds != null && _seconds > GoalSeconds)
                return Colors.DarkOrange;
            return defaultColor;
        }

        public void Uninitialize()
        {
            _timeIndicator.Uninitialize();
            _timer.Stop();
            _timer.Tick -= TimerOnTick;
        }
    }
}
