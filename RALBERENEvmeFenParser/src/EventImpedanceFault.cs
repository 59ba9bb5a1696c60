/*
 * Represents an impedance fault or its clearing, and picks its display text by where the fault
 * came from. The constructor fixes Fault and Source, with Source defaulting to Pads. PadShort
 * stays writable, so it can be set after the event exists. ToString branches on Source: three
 * sources have their own fault and recovery strings, the individual electrode leads share one
 * format, and everything else falls to the pad text, Pads included.
 */
using System.Runtime.InteropServices;
using RALBEREN.EvmeFen.Resource;
using RALBEREN.EvmeFen.Utils;

namespace RALBEREN.EvmeFen.Parser
{
    [ComVisible(false)]
    internal class EventImpedanceFault : Event, IEventImpedanceFault
    {
        public EventImpedanceFault(int index, int time, bool fault, ImpedanceFaultSource source = ImpedanceFaultSource.Pads) : base(index, time,
            EventType.ImpedanceFault)
        {
            Fault = fault;
            Source = source;
        }

        public bool Fault { get; private set; }
        public ImpedanceFaultSource Source { get; private set; }

        /// <summary>
        /// Read only in the default branch of ToString, so it has no effect for any of the named
        /// sources.
        /// </summary>
        public bool PadShort { get; set; }

        public override string ToString()
        {
            switch (Source)
            {
                // For these three sources, Fault alone chooses between the fault string and the
                // out-of-fault string.
                case ImpedanceFaultSource.EcgMultiLead:
                    return Fault ? Resources.EcgMultiLeadFault : Resources.EcgMultiLeadOutOfFault;
                case ImpedanceFaultSource.RespirationImpedance:
                    return Fault ? Resources.RespirationImpedanceFault : Resources.RespirationImpedanceOutOfFault;
                case ImpedanceFaultSource.RespirationImpedanceLead:
                    return Fault ? Resources.RespirationImpedanceLeadFault : Resources.RespirationImpedanceOutOfLeadFault;
                // Every individual lead source shares one format, filled with the source's
                // Description() text. Fault does not enter this text.
                case ImpedanceFaultSource.LA:
                case ImpedanceFaultSource.LL:
                case ImpedanceFaultSource.RA:
                case ImpedanceFaultSource.V1:
                case ImpedanceFaultSource.V2:
                case ImpedanceFaultSource.V3:
                case ImpedanceFaultSource.V4:
                case ImpedanceFaultSource.V5:
                case ImpedanceFaultSource.V6:
                case ImpedanceFaultSource.C1:
                case ImpedanceFaultSource.C2:
                case ImpedanceFaultSource.C3:
                case ImpedanceFaultSource.C4:
                case ImpedanceFaultSource.C5:
                case ImpedanceFaultSource.C6:
                case ImpedanceFaultSource.V:
                case ImpedanceFaultSource.C:
                case ImpedanceFaultSource.L:
                case ImpedanceFaultSource.F:
                case ImpedanceFaultSource.R:
                    return string.Format(Resources.IndividualLeadFault, Source.Description());
                default:
                    // Pads and any source not listed above end up here. A set PadShort takes
                    // precedence and gives the pad-short text with the lower-cased patient
                    // impedance short word. Otherwise Fault picks the word placed in the general
                    // impedance format.
                    return PadShort ? string.Format(Resources.ImpedanceDefibPadsShort, Resources.PatientImpedanceShort.ToLower()) : string.Format(Resources.EventImpedanceFault, Fault ? Resources.Off : Resources.On);
            }
        }
    }
}
