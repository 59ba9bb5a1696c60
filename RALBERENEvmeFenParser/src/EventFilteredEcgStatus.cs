/*
 * Event marking filtered ECG being turned on or off. The flag is kept in a read-only field exposed
 * through FilteredEcgStatus, and the text is one of two fixed resource strings rather than a
 * format.
 */
using RALBEREN.EvmeFen.Resource;
using RALBEREN.EvmeFen.Utils;

namespace RALBEREN.EvmeFen.Parser
{
    internal class EventFilteredEcgStatus : Event
    {
        readonly bool status;
        public EventFilteredEcgStatus(int second, int millisecond, bool status) : 
            base(second, millisecond, EventType.FilteredEcgStatus)
        {
            this.status = status;
        }

        public bool FilteredEcgStatus
        {
            get { return status; }
        }

        public override string ToString()
        {
            // The flag alone picks the On or Off resource text. No time or other value is
            // included.
            return FilteredEcgStatus ? Resources.EventFilteredEcgStatusOn : Resources.EventFilteredEcgStatusOff;
        }
    }
}
