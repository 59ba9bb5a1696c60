/*
 * Maps a small level enum onto the log4net ILog calls that its subclasses share through the
 * protected Log method.
 */
using System.Reflection;
using log4net;


namespace RALBEREN.EvmeFen.Transfer
{
    public class DunLogger
    {
        protected enum Level
        {
            DEBUG,
            INFO,
            WARN,
            ERROR,
            FATAL,
        }

        public DunLogger() { }

        protected static ILog GetLogger()
        {
            // GetCurrentMethod runs inside this method, so DeclaringType is always DunLogger;
            // messages from every subclass go to that one logger.
            return LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        }

        protected static void Log(Level level, string msg)
        {
            ILog logger = GetLogger();
            if (logger == null) return;

            // An unmatched level falls through the switch and is dropped without writing anything.
            switch (level)
            {
                case Level.DEBUG:
                    logger.Debug(msg);
                    break;
                case Level.INFO:
                    logger.Info(msg);
                    break;
                case Level.WARN:
                    logger.Warn(msg);
                    break;
                case Level.ERROR:
                    logger.Error(msg);
                    break;
                case Level.FATAL:
                    logger.Fatal(msg);
                    break;
            }
        }
    }
}
