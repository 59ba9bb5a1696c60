/*
 * Holds default telemetry settings: a destination directory, a monitor discovery duration, and
 * limits on the age, count and polling of Lifenet records.
 */
using Telranor.Utilities;
using NLog;

namespace Telranor.eNet.Telemetry
{
    public class Settings
    {
        public string DestinationDirectory { get; set; } = "";

        public int MonitorDiscoveryDuration { get; set; } = 30;

        public int MaxLifenetRecordAge { get; set; } = 15;
        /// <summary>
        /// Together with MaxLifenetRecordAge, this gives a default age limit of 15 minutes.
        /// </summary>
        public Time.Unit MaxLifenetRecordAgeUnits { get; set; } = Time.Unit.Minutes;
        
        public int MaxLifenetRecordCount { get; set; } = 10;
        public int LifenetRecordPollingInterval { get; set; } = 5;
        public int MaxLifenetRecordPollingDuration { get; set; } = 600;
    }
}
