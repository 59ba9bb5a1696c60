using System;

namespace Telranor.eNet.Tracking
{
    /// <summary>
    /// Tick Event Handler to solve the issue of mocking the static event DispatcherTimer.Tick
    /// </summary>
    public delegate void TickHandler();

    /// <summary>
    /// Timer interface to allow mocking the Timer class
    /// </summary>
    public interface ITimer
    {
        /// <summary>
        /// Calling again while running restarts with the new interval.
        /// </summary>
        void StartTimer(int seconds);

        /// <summary>
        /// Pauses ticking; a later StartTimer resumes it.
        /// </summary>
        void StopTimer();

        /// <summary>
        /// Called by the Timer class on its internal DispatcherTimerTick event
        /// </summary>
        event TickHandler Tick;

        /// <summary>
        /// Lets time-driven code read the clock through the same substitutable interface.
        /// </summary>
        DateTime GetCurrentTime();
    }
}
