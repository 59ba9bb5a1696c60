/*
 * Supports a two-step lookup of patient records. First, list the records of a Lifenet account,
 * limited by age in seconds and by count. Then fetch one record by its RecordId. The Include flags
 * choose what the reply carries, such as reports and vitals message text.
 */
using System;
using System.Collections.Generic;

namespace VelnoTor.Lifenet
{
    public class GetPatientRecordInfosRequest
    {
        public string LifenetAccountId { get; set; }
        /// <summary>
        /// In seconds; 3600 limits the list to records up to an hour old.
        /// </summary>
        public int MaxRecordAgeInSeconds { get; set; }
        public int MaxRecordCount { get; set; }
    }

    public class PatientRecordInfo
    {
        public string RecordId { get; set; }
        public DateTime CreatedTime { get; set; }
        public string PatientId { get; set; }
        public string IncidentId { get; set; }
        public string DeviceDescription { get; set; }
        public string DeviceModel { get; set; }
    }

    public class GetPatientRecordRequest
    {
        public string RecordId { get; set; }
        public bool IncludeEvents { get; set; }
        public bool IncludeReports { get; set; }
        public bool IncludeVitals { get; set; }
        public bool IncludeSnapshotVitals { get; set; }
        /// <summary>
        /// Pairs with PatientRecord.VitalsMessageText.
        /// </summary>
        public bool IncludeVitalsMessageText { get; set; }
    }

    public class PatientRecord
    {
        public string RecordId { get; set; }
        public string VitalsMessageText { get; set; }
        public List<Report> Reports { get; set; }
    }

    /// <summary>
    /// A report file of the record; Content is base64.
    /// </summary>
    public class Report
    {
        public string Type { get; set; }
        /// <summary>
        /// Kept as text, not as a DateTime.
        /// </summary>
        public string Time { get; set; }
        public string Format { get; set; }
        public string FileName { get; set; }
        public string Content { get; set; }
    }
}
