/*
 * Records a patient mode change. The property has the same name as its enum type, so inside the
 * class PatientMode refers to the stored value, and its Description() call gives the text for the
 * EventPatientMode format.
 */
using System.Runtime.InteropServices;
using RALBEREN.EvmeFen.Resource;
using RALBEREN.EvmeFen.Utils;

namespace RALBEREN.EvmeFen.Parser
{
    [ComVisible(false)]
    internal class EventPatientMode : Event, IEventPatientMode
    {
        public EventPatientMode(int index, int time, PatientMode mode) : base(index, time, EventType.PatientMode)
        {
            PatientMode = mode;
        }

        public PatientMode PatientMode { get; private set; }

        public override string ToString()
        {
            return string.Format(Resources.EventPatientMode, PatientMode.Description());
        }
    }
}
