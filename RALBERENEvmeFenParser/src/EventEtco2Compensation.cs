/*
 * Event recording a change to the ETCO2 compensation gas setting, always typed Etco2Compensation.
 * It is shown through the EventEtco2Compensation resource format with the setting's enum
 * description.
 */
using System.Runtime.InteropServices;
using RALBEREN.EvmeFen.Utils;

using RsManager = RALBEREN.EvmeFen.Resource.Resources;

namespace RALBEREN.EvmeFen.Parser
{
    /// <summary>Represents a change to the ETCO2 compensation gas value.</summary>
    [ComVisible(false)]
    internal class EventEtco2Compensation : Event, IEventEtco2Compensation
    {
        public EventEtco2Compensation(int second, int millisecond, Etco2Compensation compensation)
            : base(second, millisecond, EventType.Etco2Compensation)
        {
            Compensation = compensation;
        }

        public Etco2Compensation Compensation { get; private set; }
        
        public override string ToString()
        {
            // The compensation value's description from EnumUtils is the only inserted argument.
            return string.Format(RsManager.EventEtco2Compensation, EnumUtils.Description(Compensation));
        }
    }
}
