/*
 * Shows the elapsed time as large text in a bordered box centred on the gauge. The box's size is
 * known only after layout, so it is centred on Gauge.Center in its Loaded handler and afterwards
 * shifted with Move. Set replaces the text and colour, and Label shares the static GetTimeText
 * format.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Telranor.eNet.Workflow.Controls.Helpers;
using Brushes = System.Windows.Media.Brushes;
using Color = System.Windows.Media.Color;
using Colors = System.Windows.Media.Colors;
using VerticalAlignment = System.Windows.VerticalAlignment;

namespace Telranor.eNet.Workflow.Controls.Metrics
{
    public class TimeIndicator
    {
        private readonly TextBlock _textBlock;
        private readonly Border _border;
        private readonly Gauge _gauge;
        private Color _color;

        private TimeSpan _elapsedTime = TimeSpan.Zero;

        public TimeIndicator(Gauge gauge)
        {
            _gauge = gauge;
            _textBlock = new TextBlock
            {
                Text = GetTimeText(_elapsedTime),
                Style = Helper.Get<Style>("NormalTextBlockStyle"),
                FontSize = 40,
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center,
                TextAlignment = TextAlignment.Center,
                LineStackingStrategy = LineStackingStrategy.BlockLineHeight,
                LineHeight = 35
            };
            SetColor(Colors.WhiteSmoke);

            _border = new Border
            {
                Child = _textBlock,
                HorizontalAlignment = HorizontalAlignment.Left,
                VerticalAlignment = VerticalAlignment.Top,
                MinWidth = 200,
                MinHeight = 100
            };
            _border.Loaded += BorderLoaded;
        }

        private void BorderLoaded(object sender, RoutedEventArgs e)
        {
            // ActualWidth and ActualHeight are at least 200 and 100 here, from the border's
            // minimum sizes.
            _border.SetTopLeftMargin(
                _gauge.Center.X - _border.ActualWidth / 2,
                _gauge.Center.Y - _border.ActualHeight / 2);
        }

        public FrameworkElement CreateView()
        {
            return _border;
        }

        public void Move(Vector offset)
        {
            // Only the offset is passed on; placement by Center happens only in BorderLoaded.
            _border.SetTopLeftMargin(offset);
        }

        public void Set(int seconds, Color color)
        {
            _elapsedTime = TimeSpan.FromSeconds(seconds);
            _textBlock.Text = GetTimeText(_elapsedTime);
            SetColor(color);
        }

        private void SetColor(Color color)
        {
            // A new frozen brush is made only when the colour changes; an equal colour keeps the
            // current brush.
            if (_color != color)
            {
                _color = color;
                _textBlock.Foreground = new System.Windows.Media.SolidColorBrush(_color);
                _textBlock.Foreground.Freeze();
            }
        }

        public static string GetTimeText(int seconds)
        {
            return GetTimeText(TimeSpan.FromSeconds(seconds));
        }

        public static string GetTimeText(TimeSpan time)
        {
            // Under an hour gives mm:ss, under a day gives hh:mm:ss, and longer spans add a day
            // count on its own line. For example, 3725 seconds gives "01:02:05", and 90061 seconds
            // gives "1 days" then "01:01:01".
            if (time.TotalHours < 1)
                return $@"{time.Minutes:D2}:{time.Seconds:D2}";
            if (time.TotalHours < 24)
                return $@"{time.Hours:D2}:{time.Minutes:D2}:{time.Seconds:D2}";
            return $"{time.Days} days\n{time.Hours:D2}:{time.Minutes:D2}:{time.Seconds:D2}";
        }

        public void Uninitialize()
        {
            // Detaching Loaded stops a later reload from re-centring the box on the gauge.
            _border.Loaded -= BorderLoaded;
        }
    }
}
