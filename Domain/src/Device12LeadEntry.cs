using System;

namespace Domain {
    #region Class Device12LeadEntry
    /// <summary>
    /// An entry in the 12-Lead device file table
    /// </summary>
    public class Device12LeadEntry {
        #region Class Properties
        /// <summary>
        /// Gets or sets whether this entry is selected
        /// </summary>
        public bool Selected { get; set; }

        /// <summary>
        /// Gets or sets the 12-lead record number
        /// </summary>
        public string TwelveLeadId { get; set; }

        /// <summary>
        /// Gets or sets the date and time
        /// </summary>
        public DateTime DateTime { get; set; }

        /// <summary>
        /// Gets or sets the time elapsed during this 12-lead
        /// </summary>
        public TimeSpan ElapsedTime { get; set; }

        /// <summary>
        /// Gets or sets the Patient ID for this 12-lead
        /// </summary>
        public string PatientId { get; set; }

        /// <summary>
        /// Gets or sets the case id for this 12-lead
        /// </summary>
        public string CaseId { get; set; }
        #endregion

        #region Class Methods
        /// <summary>
        /// Initializes a new instance of the <see cref="Device12LeadEntry"/> class.
        /// Defibrillator format constructor
        /// </summary>
        /// <param name="twelveLeadId">The 12-lead record number</param>
        /// <param name="patientId">Patient ID</param>
        /// <param name="dateTime">Unix Date time of recording</param>
        public Device12LeadEntry(string twelveLeadId, string patientId, uint dateTime) {
            // This constructor leaves CaseId null and ElapsedTime zero. The other constructor
            // leaves PatientId null.
            TwelveLeadId = twelveLeadId;
            PatientId = patientId;
            DateTime = ConversionUtil.UnixToDateTime(dateTime);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Device12LeadEntry"/> class.
        /// ECG format constructor
        /// </summary>
        /// <param name="twelveLeadId">The 12-lead record number</param>
        /// <param name="caseId">The Case ID</param>
        /// <param name="dateTime">Date time of recording</param>
        /// <param name="elapsedTime">Time elapsed during this 12-lead</param>
        public Device12LeadEntry(string twelveLeadId, string caseId, string dateTime, string elapsedTime) {
            TwelveLeadId = twelveLeadId;
            CaseId = caseId;
            // The second format covers day numbers padded to two characters with a space, for
            // example "Tue Mar  5 10:00:00 2013". The first format alone would reject that.
            string[] formats = { "ddd MMM d HH:mm:ss yyyy", "ddd MMM  d HH:mm:ss yyyy" };//Have to do different format for single digit dates that are padded by one space.
            DateTime = ConversionUtil.ParseToDateTime(dateTime, formats);
            if(!String.IsNullOrWhiteSpace(elapsedTime)) {
                // The elapsed time is a whole number of seconds. int.Parse throws on non-numeric
                // text, and a blank value leaves ElapsedTime at zero.
                ElapsedTime = new TimeSpan(0, 0, int.Parse(elapsedTime));
            }
        }
        #endregion
    }
    #endregion
}
