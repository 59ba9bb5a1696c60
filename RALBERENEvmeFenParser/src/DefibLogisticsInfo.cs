/*
 * Holds a device's logistics details: where it is, its service status, whether it is a loaner, and
 * when it was sent for service. The constructor sets these values once, and they are exposed
 * read-only. Two string properties format the values for display: the loaner flag becomes
 * localized Yes/No text, and the service date becomes a short date string.
 */
using System;

namespace RALBEREN.EvmeFen.Parser
{
    /// <summary>
    /// Logistics information for a defib
    /// </summary>
    public class DefibLogisticsInfo
    {
        public DefibLogisticsInfo(
            string Location,
            string ServiceStatus,
            bool RalberenServiceLoaner,
            DateTime DateSentForService
            )
        {
            _location = Location;
            _serviceStatus = ServiceStatus;
            _ralberenServiceLoaner = RalberenServiceLoaner;
            _dateSentForService = DateSentForService;
        }

        /// <summary>
        /// Where is the device
        /// </summary>
        public string Location { get { return _location; } }
        private string _location;

        /// <summary>
        /// Service status - In Service, Out of Service etc
        /// </summary>
        public string ServiceStatus { get { return _serviceStatus; } }
        private string _serviceStatus;

        /// <summary>
        /// Loaner being used? (or equipment purchased?)
        /// </summary>
        public bool RalberenServiceLoaner { get { return _ralberenServiceLoaner; } }
        private bool _ralberenServiceLoaner;

        /// <summary>
        /// Sent for service?
        /// </summary>
        public DateTime DateSentForService { get { return _dateSentForService; } }
        private DateTime _dateSentForService;

        /// <summary>
        /// False maps to the No resource string and true maps to Yes, so the text follows the
        /// current resource culture.
        /// </summary>
        private string BoolToString(bool Value)
        {
            return (!Value) ? RALBEREN.EvmeFen.Resource.Resources.No : RALBEREN.EvmeFen.Resource.Resources.Yes;
        }

        public string RalberenServiceLoanerString
        {
            get { return BoolToString(_ralberenServiceLoaner); }
        }

        public string DateSentForServiceString
        {
            get
            {
                // DateTime.MinValue means no service date, so passing default(DateTime) to the
                // constructor gives an empty string rather than the minimum date.
                if (_dateSentForService != DateTime.MinValue)
                    return _dateSentForService.ToShortDateString();
                else
                    return string.Empty;
            }
        }

    }
}
