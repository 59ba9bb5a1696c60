/*
 * Wraps a WPF DispatcherTimer behind ITimer and re-raises each of its ticks as the parameterless
 * Tick event. The underlying timer is created on the first StartTimer call and reused after that.
 * GetCurrentTime supplies the local clock time.
 */
using System;
using System.Windows.Threading;

namespace Telranor.eNet.Common
{
    public class Timer : ITimer
    {
        public event TickHandler Tick;

        private DispatcherTimer _dispatcherTimer;

        public void StartTimer(int seconds)
        {
            if (_dispatcherTimer == null)
            {
                _dispatcherTimer = new DispatcherTimer();
                // Subscribed only once, when the timer is created, so restarting never adds a
                // second handler and each interval raises Tick once.
                _dispatcherTimer.Tick += DispatcherTimerOnTick;
            }
            else
            {
                // Stopping before setting Interval makes a repeated call restart the countdown
                // with the new length.
                _dispatcherTimer.Stop();
            }

            _dispatcherTimer.Interval = TimeSpan.FromSeconds(seconds);
            _dispatcherTimer.Start();
        }

        public void StopTimer()
        {
            if (_dispatcherTimer != null)
            {
                _dispatcherTimer.Stop();
            }
        }

        public bool IsStarted()
        {
            return _dispatcherTimer?.IsEnabled ?? false;
        }

        private void DispatcherTimerOnTick(object sender, EventArgs eventArgs)
        {
            Tick?.Invoke();
        }

        #region Utility Methods

        public DateTime GetCurrentTime()
        {
            return DateTime.Now;
        }

        #endregion
    }
}
