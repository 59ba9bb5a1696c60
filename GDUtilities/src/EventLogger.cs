using System.Diagnostics;
using System.Reflection;

namespace GDUtilities
{
    /// <summary>
    /// A wrapper class for the System.Diagnostics.EventLog. This is to abstract away and
    /// standardize our usage of the event logging mechanism across projects, making it easily
    /// changed as needed.
    /// </summary>
    public class EventLogger
    {
        #region Fields
        private EventLog logger;
        private string sourceName;
        private static readonly object tlock = new object();   //reentrant lock token
        private static EventLogger instance;                 //singleton
        #endregion
        #region Constructors

        /// <summary>
        /// Sets up the logger to be viewable under the Event Viewer under the setup
        /// "Application and Services" > "BraneZa"
        /// Singleton class, one instance at a time, made again only when another source is asked for;
        /// its threaded to take in account of concurrency issues
        /// </summary>
        private EventLogger ( string source )
        {
            sourceName = source;

            // Create the source, if it does not already exist.
            if ( ! EventLog.SourceExists ( sourceName ) )
            {
                // An event log source should not be created and immediately used.
                // There is a latency time to enable the source, it should be created
                // prior to executing the application that uses the source.
                // Execute this setup code once, then restart the application.
                EventLog.CreateEventSource ( sourceName, "BraneZa" );
            }

            // Entries are written to the custom log under the source name held by this instance.
            logger = new EventLog ( "BraneZa" );
            logger.Source = sourceName;
            
        }

        /// <summary>
        /// Overloaded factory method to gets powered EventLog object. 
        /// Sets up the logger to be viewable under the Event Viewer under the setup
        /// "Application and Services" > "BraneZa" > "Attached event sources"
        /// </summary>
        /// <param name="Source">Identifies the application or component that is writing the entry to the log</param>
        /// <returns>instance object</returns>
        public static EventLogger GetEventLogger(string Source)
        {
            lock ( tlock ) // for thread safety
            {
                //instantiate again only when the source asked for is another one
                if ( null == instance || instance.sourceName != Source )
                {
                    instance = new EventLogger ( Source );
                }
                return instance;
            }
            
        }

        /// <summary>
        /// Overloaded factory method to gets powered EventLog object. This uses the calling Assembly
        /// base name so the developer dont need to know the code. This way to ensure that every
        /// assembly has their own event source name.
        /// Sets up the logger to be viewable under the Event Viewer under the setup
        /// "Application and Services" > "BraneZa" > "Attached event sources"
        /// </summary>
        /// <returns>instance object</returns>
        public static EventLogger GetEventLogger()
        {
            //get the calling assembly
            string sourceName = Assembly.GetCallingAssembly().GetName().Name;
            
            lock ( tlock )  // for thread safety
            {
                //instantiate again only when the calling assembly is another one
                if ( null == instance || instance.sourceName != sourceName )
                {
                    instance = new EventLogger ( sourceName );
                }
                return instance;
            }
        }
        #endregion
        #region Methods

        /// <summary>
        /// A proxy method for writing events to the log.
        /// </summary>
        /// <param name="message">The message to write to the log.</param>
        /// <param name="type">The type to write to the log</param>
        public void WriteEntry ( string message, EventLogEntryType type )
        {
            logger.WriteEntry ( message, type );
        }
        #endregion
    }
}
