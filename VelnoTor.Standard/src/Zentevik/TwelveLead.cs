/*
 * Supports a two-step retrieval of 12-lead data. First, list captures by organization name and
 * monitor serial number, limited by age in seconds and by count. Then fetch one capture by
 * IncidentId together with EventId. Both requests carry a full CorsiumCredentials, so the base
 * URL, user name and password travel with every call.
 */
using System;
using System.Collections.Generic;

namespace VelnoTor.Zentevik
{
    public class CorsiumCredentials
    {
        public string BaseUrl { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
    }

    public class Get12LeadInfosRequest
    {
        public string CorsiumOrganizationName { get; set; }
        public string MonitorSerialNumber { get; set; }
        public int MaxItemAgeInSeconds { get; set; }
        public int MaxItemCount { get; set; }
        /// <summary>
        /// Sent with every request rather than stored on the service between calls.
        /// </summary>
        public CorsiumCredentials CorsiumCredentials { get; set; }
    }

    public class Get12LeadInfosResponse
    {
        public List<TwelveLeadInfo> TwelveLeadInfos { get; set; }
    }

    public class TwelveLeadInfo
    {
        public string IncidentId { get; set; }
        public string EventId { get; set; }
        public string Label { get; set; }
        /// <summary>
        /// Lets a listed capture be shown with its time before the file itself is fetched.
        /// </summary>
        public DateTime CapturedTime { get; set; }
    }

    public class Get12LeadRequest
    {
        public string IncidentId { get; set; }
        /// <summary>
        /// Both ids come from a TwelveLeadInfo entry returned by Get12LeadInfos.
        /// </summary>
        public string EventId { get; set; }
        public bool IncludeVitals { get; set; }
        public bool IncludeVitalsMessageText { get; set; }
        public CorsiumCredentials CorsiumCredentials { get; set; }
    }

    /// <summary>
    /// Base64Encoded12Lead holds the file, in the format TwelveLeadFormat names (e.g. "PDF").
    /// </summary>
    public class Get12LeadResponse
    {
        public string IncidentId { get; set; }
        public string EventId { get; set; }
        public DateTime CapturedTime { get; set; }
        public string TwelveLeadFormat { get; set; }
        /// <summary>
        /// Decode from base64 to get the file bytes, then read TwelveLeadFormat to choose how to
        /// open them.
        /// </summary>
        public string Base64Encoded12Lead { get; set; }
        public string VitalsMessageText { get; set; }
    }
}
