/*
 * Base window for borderless popups that open at a given screen point, optionally growing up or
 * left from it, and fade out on their own. After loading, a countdown starts; hovering pauses it
 * and leaving restarts it. Timeout, Escape or losing focus all lead to a 500 ms opacity fade
 * followed by Close. IsClosed is true before the window loads and after it closes.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Telranor.Utilities;
using TimeSpan = System.TimeSpan;

namespace Telranor.eNet.Windows
{
    public class PopupBaseWindow : Window
    {
        private const int FADEOUT_DURATION_IN_MILLISECONDS = 500;
        private readonly System.Windows.Threading.DispatcherTimer _closeTimer = new System.Windows.Threading.DispatcherTimer();
        private bool _isClosed = true;

        public Point Position { get; set; }
        public bool AutoFadeOut { get; set; } = true;
        public int FadeoutTimeoutInSeconds { get; set; } = 5;
        public bool IsClosed => _isClosed;
        public bool OpenUpwards { get; set; }
        public bool OpenLeftwards { get; set; }
        public bool FadeOutOnDeactivation { get; set; } = true;

        public PopupBaseWindow()
        {
            Loaded += PopupBaseWindow_Loaded;
            KeyDown += PopupBaseWindow_KeyDown;
            MouseEnter += PopupBaseWindow_MouseEnter;
            MouseLeave += PopupBaseWindow_MouseLeave;
            Deactivated += PopupBaseWindow_Deactivated;
            Closing += PopupBaseWindow_Closing;
            Closed += PopupBaseWindow_Closed;

            ResizeMode = ResizeMode.NoResize;
            SizeToContent = SizeToContent.WidthAndHeight;
            ShowInTaskbar = false;
            // WPF permits a transparent window only with WindowStyle None, so these two settings
            // go together.
            AllowsTransparency = true;
            WindowStyle = WindowStyle.None;
        }

        private void PopupBaseWindow_Loaded(object sender, RoutedEventArgs e)
        {
            _isClosed = false;
            Left = Position.X;
            Top = Position.Y;

            if (OpenUpwards)
            {
                // Position becomes the bottom corner: Position.Y 500 with ActualHeight 200 gives
                // Top 300.
                Top -= ActualHeight;
            }

            if (OpenLeftwards)
            {
                Left -= ActualWidth;
            }

            if (AutoFadeOut)
            {
                InitializeCloseTimer();
            }
        }

        /// <summary>
        /// Caps height at the distance from Top to the bottom of the working area returned for the
        /// window's current corner. For example, bottom 1040 with Top 300 gives 740, so this must
        /// run after Left and Top are set.
        /// </summary>
        protected void SetMaxHeightBasedOnWorkingArea()
        {
            System.Drawing.Rectangle workingAreaRectangle = Dpi.GetWorkingAreaRectangle(new System.Drawing.Point((int)Left, (int)Top));
            MaxHeight = workingAreaRectangle.Bottom - Top;
        }

        private void PopupBaseWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
        }

        private void PopupBaseWindow_Closed(object sender, EventArgs e)
        {
            _isClosed = true;
        }

        private void PopupBaseWindow_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                FadeOutWindow();
            }
            else
            {
                // Other keys are left unhandled so they keep routing.
                return;
            }

            e.Handled = true;
        }

        private void PopupBaseWindow_MouseEnter(object sender, MouseEventArgs e)
        {
            // Hovering pauses the countdown; leaving restarts it from the full interval.
            _closeTimer.Stop();
        } 

        private void PopupBaseWindow_MouseLeave(object sender, MouseEventArgs e)
        {
            if (AutoFadeOut)
            {
                _closeTimer.Start();
            }
        }

        private void PopupBaseWindow_Deactivated(object sender, EventArgs e)
        {
            if (FadeOutOnDeactivation)
            {
                FadeOutWindow();
            }
        }

        protected void InitializeCloseTimer()
        {
            // A timeout of zero or less means the popup never fades on its own.
            if (FadeoutTimeoutInSeconds <= 0)
            {
                return;
            }

            _closeTimer.Interval += TimeSpan.FromSeconds(FadeoutTimeoutInSeconds);
            _closeTimer.Tick += _closeTimer_Tick;
            _closeTimer.Start();
        }

        private void _closeTimer_Tick(object sender, EventArgs e)
        {
            _closeTimer.Stop();
            FadeOutWindow();
        }

        protected void FadeOutWindow()
        {
            // Stopping the timer keeps a later tick from starting a second fade.
            if (_closeTimer.IsEnabled)
            {
                _closeTimer.Stop();
            }

            var animation = new DoubleAnimation
            {
                From = 1,
                To = 0,
                Duration = TimeSpan.FromMilliseconds(FADEOUT_DURATION_IN_MILLISECONDS)
            };

            Storyboard.SetTarget(animation, this);
            Storyboard.SetTargetProperty(animation, new PropertyPath(UIElement.OpacityProperty));

            var storyboard = new Storyboard
            {
                Children = {animation}
            };

            storyboard.Completed += storyboard_Completed;
            storyboard.Begin();
        }

        private void storyboard_Completed(object sender, EventArgs e)
        {
            // Closing only after the fade lets the animation show; Closed then sets IsClosed.
            Close();
        }
    }
}
