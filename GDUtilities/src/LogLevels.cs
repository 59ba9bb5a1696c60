/*
 * Severity choices for GDLogger.WriteLog, each mapped to one log4net level.
 */
namespace GDUtilities
{
    public enum LogLevels
    {
        DEBUG = 1,
        ERROR = 2,
        FATAL = 3,
        INFO = 4,
        WARN = 5
    }
}
