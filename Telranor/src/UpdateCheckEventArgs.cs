/*
 * Event argument types that carry an update check result or a log message to subscribers.
 */
using System;

namespace Telranor
{
    public class UpdateCheckEventArgs : EventArgs
    {
        public UpdateCheckResult Result { get; set;}
    }

    public class LogEventArgs : EventArgs
    {
        public string Message { get; set; }
    }

}
