/*
 * Holds one case's row for display, built either from numbers (a start time passed to
 * ConversionUtil.UnixToDateTime and elapsed seconds) or from text columns. The text constructor
 * fills blank count columns with "---", parses start and end times against two fixed patterns and
 * derives Duration from them. The Start and End string properties split each DateTime into date
 * and time text, blanking any value before 1970 so unset (default) times show as empty.
 */
using System;

namespace Domain
{
    public class DeviceCaseEntry
    {
        public DeviceCaseEntry(string caseId, string patientId, uint dateTime, uint elapsedTime)
        {
            this.UniqueCaseId = caseId;
            this.PatientId = patientId;

            this.StartDateTime = ConversionUtil.UnixToDateTime( dateTime );
            
            // Elapsed seconds become ticks at 10,000,000 per second; e.g. 90 gives 900,000,000
            // ticks, a Duration of 1:30.
            this.Duration = new TimeSpan( (int)elapsedTime * TimeSpan.TicksPerSecond );
        }

        public DeviceCaseEntry(   
                                string caseId, 
                                string patientId, 
                                string startTime, 
                                string endTime,
                                string status,
                                string uploadTime,
                                string numberOf12Leasds,
                                string numberOfShocks,
                                string audioAvailable,
                                string fileName)
        {
            bool boolResult = false;

            this.UniqueCaseId = caseId;
            this.PatientId = patientId;
            this.Status = status;
            // Blank or null counts and upload time become "---" so those columns never show empty;
            // Status and FileName are kept exactly as given.
            this.UploadTime = string.IsNullOrWhiteSpace( uploadTime ) ? "---" : uploadTime;
            this.NumberOf12Leasds = string.IsNullOrWhiteSpace(numberOf12Leasds) ? "---" : numberOf12Leasds;
            this.NumberOfShocks = string.IsNullOrWhiteSpace(numberOfShocks) ? "---" : numberOfShocks;
            // Any text bool.TryParse rejects, null included, leaves AudioAvailable false rather
            // than throwing.
            this.AudioAvailable = bool.TryParse( audioAvailable, out boolResult) ? boolResult : false;
            this.FileName = fileName;

            // The second pattern has two spaces before a one-digit day, for timestamps that pad
            // the day with a space instead of a zero.
            string[] dateFormats = { "ddd MMM d HH:mm:ss yyyy", "ddd MMM  d HH:mm:ss yyyy" };

            this.StartDateTime = ConversionUtil.ParseToDateTime(startTime, dateFormats);

            // With no end time, EndDateTime keeps its default year-1 value and Duration stays
            // zero, so EndDate and EndTime render empty and End is just "-".
            if (!string.IsNullOrWhiteSpace(endTime))
            {
                this.EndDateTime = ConversionUtil.ParseToDateTime(endTime, dateFormats);

                this.Duration = this.EndDateTime - this.StartDateTime;
            }
        }

        public bool Selected { get; set; }

        public DateTime StartDateTime { get; set; }

        public DateTime EndDateTime { get; set; }

        public string UniqueCaseId { get; set; }

        public string PatientId { get; set; }

        #region Derived fields
        public TimeSpan Duration { get; set; }

        public string Status { get; set; }

        public string UploadTime { get; set; }

        public string NumberOf12Leasds { get; set; }

        public string NumberOfShocks { get; set; }

        public bool AudioAvailable { get; set; }

        public string FileName { get; set; }

        public string Start
        {
            get
            {
                return string.Format("{0}-{1}", StartDate, StartTime);
            }
        }

        public string StartDate
        {
            get
            {
                return getDateString(StartDateTime);
            }
        }

        public string StartTime
        {
            get 
            {
                return StartDateTime.Year >= 1970 ? StartDateTime.ToString("HH:mm:ss") : "";
            }
        }

        public string End
        {
            get
            {
                return string.Format("{0}-{1}", EndDate, EndTime);
            }
        }

        public string EndDate
        {
            get
            {
                return getDateString(EndDateTime);
            }
        }

        public string EndTime
        {
            get
            {
                return EndDateTime.Year >= 1970 ? EndDateTime.ToString("HH:mm:ss") : "";
            }
        }

        private string getDateString(DateTime dateTime)
        {
            if (dateTime.Year >= 1970)
            {
                // Current-year dates drop the year ("MM/dd") and others keep it ("MM/dd/yy"); the
                // result depends on DateTime.Now, so the same entry can render differently after a
                // year boundary.
                return dateTime.Year != DateTime.Now.Year ? dateTime.ToString("MM/dd/yy") : dateTime.ToString("MM/dd");
            }
            return "";
        }
        #endregion
    }
}
