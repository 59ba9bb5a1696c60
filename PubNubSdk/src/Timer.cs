/*
 * Wraps a repeating System.Timers.Timer behind ITimer and raises Tick on every elapse, on a
 * thread-pool thread. StartTimer creates the timer lazily and subscribes the handler once; later
 * calls stop it and restart it with the new interval. GetCurrentTime returns local time.
 */
using System;

namespace PubNubSdk
{
    public class Timer : ITimer
    {
        public event TickHandler Tick;

        private System.Timers.Timer _timer;

        public Timer()
        {
        }

        /// <summary>
        /// Seconds become milliseconds, so 30 gives 30000. Zero or a negative value makes the
        /// Interval setter throw ArgumentException.
        /// </summary>
        public void StartTimer(int seconds)
        {
            if (_timer == null)
            {
                _timer = new System.Timers.Timer {AutoReset = true};
                _timer.Elapsed += OnElapsed;
            }
            else
            {
                _timer.Stop();
            }
            _timer.Interval = TimeSpan.FromSeconds(seconds).TotalMilliseconds;
            _timer.Start();
        }

        public void StopTimer()
        {
            _timer?.Stop();
        }

        public bool IsStarted()
        {
            return _timer?.Enabled ?? false;
        }

        private void OnElapsed(object sender, EventArgs eventArgs)
        {
            Tick?.Invoke();
        }

        public DateTime GetCurrentTime()
        {
            return DateTime.Now;
        }
    }
}
