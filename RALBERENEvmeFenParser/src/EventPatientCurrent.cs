/*
 * Records a patient current reading as a short named Amps. ToString shows the raw value in the
 * EventPatientCurrent format, with no conversion done in this code.
 */
using System.Runtime.InteropServices;
using RALBEREN.EvmeFen.Resource;

namespace RALBEREN.EvmeFen.Parser
{
    [ComVisible(false)]
    internal class EventPatientCurrent : Event, IEventPatientCurrent
    {
        public EventPatientCurrent(int index, int time, short amps) : base(index, time, EventType.PatientCurrent)
        {
            Amps = amps;
        }

        public short Amps { get; private set; }

        public override string ToString()
        {
            return string.Format(Resources.EventPatientCurrent, Amps);
        }
    }
}
