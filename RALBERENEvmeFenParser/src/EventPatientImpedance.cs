/*
 * Records a measured patient impedance as a short named Ohms. ToString places that number
 * unchanged into the EventPatientImpedance format, so zero or negative values print as they are.
 */
using System.Runtime.InteropServices;
using RALBEREN.EvmeFen.Resource;

namespace RALBEREN.EvmeFen.Parser
{
    [ComVisible(false)]
    internal class EventPatientImpedance : Event, IEventPatientImpedance
    {
        public EventPatientImpedance(int index, int time, short ohms) : base(index, time, EventType.PatientImpedance)
        {
            Ohms = ohms;
        }

        public short Ohms { get; private set; }

        public override string ToString()
        {
            return string.Format(Resources.EventPatientImpedance, Ohms);
        }
    }
}
