/*
 * Forwards the PubNub client's internal log lines to NLog at Trace level when Config enables that
 * logging.
 */
using NLog;
using PubnubApi;

namespace PubNubSdk
{
    public class PubNubLog : IPubnubLog
    {
        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

        public void WriteToLog(string message)
        {
            _logger.Trace(message);
        }
    }
}
