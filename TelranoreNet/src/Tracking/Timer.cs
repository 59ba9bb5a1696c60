using System;
using System.Windows.Threading;

namespace Telranor.eNet.Tracking
{
    /// <summary>
    /// A wrapper around the DispatcherTimer, but can be mocked
    /// </summary>
    public class Timer: ITimer
    {
        #region Private Fields

        /// <summary>
        /// Created lazily on the first StartTimer call, so StopTimer before any start does nothing.
        /// </summary>
        private DispatcherTimer _dispatcherTimer;


        #endregion

        #region Public Methods

        /// <summary>
        /// Start the dispatcher timer
        /// </summary>
        /// <param name="seconds">Time interval in seconds</param>
        public void StartTimer(int seconds)
        {
            if (_dispatcherTimer == null)
            {
                _dispatcherTimer = new DispatcherTimer();
                // Subscribed once, only at creation, so restarting never adds duplicate handlers
                // or double ticks.
                _dispatcherTimer.Tick += DispatcherTimerOnTick;
            }
            else
            {
                // Stopping first makes a restart begin a full new interval instead of continuing
                // the old countdown.
                _dispatcherTimer.Stop();
            }
            // Whole seconds only; for example 5 gives a tick every five seconds, repeating until
            // stopped.
            _dispatcherTimer.Interval = TimeSpan.FromSeconds(seconds);
            _dispatcherTimer.Start();
        }

        /// <summary>
        /// Stop the timer
        /// </summary>
        public void StopTimer()
        {
            _dispatcherTimer?.Stop();
        }

        #endregion


        #region Private Methods


        /// <summary>
        /// Created a different method to handle the event to hide the event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        private void DispatcherTimerOnTick(object sender, EventArgs eventArgs)
        {
            // Runs on the dispatcher thread that created the timer; with no subscribers the tick
            // is dropped.
            Tick?.Invoke();
        }


        #endregion

        #region Events

        public event TickHandler Tick;

        #endregion
        public DateTime GetCurrentTime()
        {
            // Local time, so callers can substitute a fixed clock in tests.
            return DateTime.Now;
        }
    }
}
