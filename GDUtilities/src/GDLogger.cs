/*
 * Writes application log entries through one log4net logger, set up once in the static constructor
 * before the first WriteLog call. It loads the XML configuration, then looks for a root appender
 * named LogFileAppender. If that appender exists, it is pointed at a file in the folder given by
 * the LOG_FILE_LOCATION setting, and the folder is created if missing. WriteLog maps each
 * LogLevels value to the matching log4net method and follows every entry with an 80-dash separator
 * line.
 */
using System.Web;
using System.Configuration;
using log4net;
using log4net.Config;
using System.IO;
using System.Reflection;
using log4net.Layout;
using log4net.Repository.Hierarchy;
using log4net.Appender;

namespace GDUtilities
{
    public static class GDLogger
    {
        static readonly ILog logger;
        static XmlConfigurator config;
        static GDLogger()
        {
            logger = LogManager.GetLogger(typeof(GDLogger));            
            // Must run before the appender lookup, because the appender named below exists only
            // once the XML configuration is loaded.
            XmlConfigurator.Configure();
            
            Hierarchy hier = LogManager.GetRepository() as Hierarchy;
            if (hier != null)
            {                                
                // point the rolling file appender at the configured log folder
                RollingFileAppender appdr = (RollingFileAppender)hier.Root.GetAppender("LogFileAppender");
                if (appdr != null)
                {
                    if (!Directory.Exists(ConfigurationSettings.AppSettings["LOG_FILE_LOCATION"]))
                    {
                        Directory.CreateDirectory(ConfigurationSettings.AppSettings["LOG_FILE_LOCATION"]);
                    }
                    string strLogFile = ConfigurationSettings.AppSettings["LOG_FILE_LOCATION"];
                    // The folder and file name are joined by plain concatenation, so the setting
                    // needs a trailing separator: D:\Logs\ with an assembly named Foo gives
                    // D:\Logs\Foo.log, but D:\Logs gives D:\LogsFoo.log.
                    strLogFile += Assembly.GetExecutingAssembly().GetName().Name + ".log";
                    appdr.File = strLogFile;
                    // Changing File has no effect until ActivateOptions reopens the appender with
                    // the new path.
                    appdr.ActivateOptions();
                }
            }
        }
        
        public static void WriteLog(LogLevels level, string log)
        {
            // Each branch checks that its level is enabled before writing; a value outside the
            // five members matches no case and logs nothing.
            switch (level)
            {         
                case LogLevels.INFO:
                    if (logger.IsInfoEnabled)
                    {
                         logger.Info(log);              
                        // fill break
                        logger.Info(string.Empty.PadRight(80, '-'));
                    }
                    break;
                case LogLevels.WARN:
                    if (logger.IsWarnEnabled)
                    {
                        logger.Warn(log);
                        // fill break
                        logger.Warn(string.Empty.PadRight(80, '-'));
                    }
                    break;
                case LogLevels.ERROR:
                    if (logger.IsErrorEnabled)
                    {
                        logger.Error(log);    
                        // fill break
                        logger.Error(string.Empty.PadRight(80, '-'));
                    }
                    break;
                case LogLevels.FATAL:
                    if (logger.IsFatalEnabled)
                    {
                        logger.Fatal(log);
                        // fill break
                        logger.Fatal(string.Empty.PadRight(80, '-'));
                    }
                    break;
                case LogLevels.DEBUG:
                    if (logger.IsDebugEnabled)
                    {
                        logger.Debug(log);
                        // fill break
                        logger.Debug(string.Empty.PadRight(80, '-'));
                    }
                    break;
            } // switch
        }
    }
}
