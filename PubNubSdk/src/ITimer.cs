/*
 * Abstracts a timer started in seconds, with a parameterless Tick event and a readable current
 * time.
 */
using System;

namespace PubNubSdk
{
    public interface ITimer
    {
        void StartTimer(int seconds);
        void StopTimer();
        bool IsStarted();
        event TickHandler Tick;
        DateTime GetCurrentTime();
    }

    public delegate void TickHandler();
}
