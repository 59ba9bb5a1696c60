using System;

namespace RALBEREN.EvmeFen.Parser.AedG5Parser_implementation
{
    /// <summary>
    /// A plain holder for the incident date and its identifier. No validation is done on either
    /// value.
    /// </summary>
    class IncidentData
    {
        public IncidentData()
        {

        }
        /// <summary>
        /// Parameter IncidentDateTime
        /// EventTimeStamp parsed to DateTime
        /// </summary>
        public DateTime IncidentDateTime { get; set; }
        /// <summary>
        /// Parameter IncidentID
        /// </summary>
        public string IncidentID { get; set; }
    }
}
