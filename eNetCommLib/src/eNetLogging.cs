using NLog;

namespace eNetCommLib
{
    /// <summary>
    /// Hands out the library's NLog loggers by name.
    /// </summary>
    internal static class eNetLogging
    {
        internal static Logger GeteNetLogger(string name)
        {
            return LogManager.GetLogger(name);
        }
    }
}
