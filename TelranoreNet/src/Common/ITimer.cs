/*
 * Declares a timer started with a count of seconds that raises Tick through the parameterless
 * TickHandler delegate and reports its own current time.
 */
using System;

namespace Telranor.eNet.Common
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
