/*
 * Event describing an electrode placement change or fault. It holds the component status,
 * electrode type, patient impedance and source platform. Fault and IsElectrodeForPediatric are
 * computed from the stored values. ToString builds a description chosen first by platform, then
 * for unspecified platforms by electrode type and impedance, and wraps it in the EventElectrode
 * resource format.
 */
using System.Runtime.InteropServices;
using RALBEREN.EvmeFen.Utils;

using RsManager = RALBEREN.EvmeFen.Resource.Resources;

namespace RALBEREN.EvmeFen.Parser
{
    /// <summary>Represents a change in placement or an electrode fault.</summary>
    [ComVisible(false)]
    internal class EventElectrode : Event, IEventElectrode
    {
        public EventElectrode(int second, int millisecond, ComponentStatus componentStatus, ElectrodeType electrode, PatientImpedance impedance, ElectrodePlatform electrodePlatform)
            : base(second, millisecond, EventType.Electrode)
        {
            ElectrodeStatus = componentStatus;
            Electrode = electrode;
            Impedance = impedance;
            ElectrodePlatform = electrodePlatform;
        }

        /// <summary>Gets whether or not a pad fault occurred.</summary>
        public bool Fault
        {
            // Computed on each access from the stored status, so it stays consistent with
            // ElectrodeStatus.
            get { return ElectrodeStatus == ComponentStatus.Fault; }
        }

        public ComponentStatus ElectrodeStatus { get; private set; }

        /// <summary>Gets the electrode type.</summary>
        public ElectrodeType Electrode { get; private set; }

        /// <summary>Gets the patient impedance.</summary>
        public PatientImpedance Impedance { get; private set; }

        /// <summary>Gets the electrode data platform.</summary>
        public ElectrodePlatform ElectrodePlatform { get; private set; }

        /// <summary>Gets a value indicating whether or not the electrode is a Pediatric electrode type.</summary>
        public bool IsElectrodeForPediatric
        {
            get
            {
                // Exactly four electrode types count as pediatric. Every other type, including the
                // adult and unknown ones, returns false.
                switch (Electrode)
                {
                    case ElectrodeType.StatPadzPed:
                    case ElectrodeType.MegaPed:
                    case ElectrodeType.MegaCprPed:
                    case ElectrodeType.MegaCprPulsePed:
                        return true;
                    default:
                        return false;
                }
            }
        }

        public override string ToString()
        {
            // Starts empty so platforms and cases not matched below produce the format with an
            // empty description.
            var electrodeDescription = "";
            switch (ElectrodePlatform)
            {
                case ElectrodePlatform.XSeries:
                    //short or TCON, covered in XSeries
                    electrodeDescription = Impedance == PatientImpedance.Short ? RsManager.ShortOrTestConnector : EnumUtils.Description(Impedance);
                    break;
                // For these two platforms only the electrode type is described and the impedance
                // is ignored.
                case ElectrodePlatform.RSeries:
                case ElectrodePlatform.AedPlus:
                    electrodeDescription = EnumUtils.Description(Electrode);
                    break;
                // Paddle electrodes get their type wrapped in the EventPaddle format before the
                // outer electrode format is applied.
                case ElectrodePlatform.Paddle:
                    electrodeDescription = string.Format(RsManager.EventPaddle, EnumUtils.Description(Electrode));
                    break;
                case ElectrodePlatform.Unspecified:
                    switch (Electrode)
                    {
                        case ElectrodeType.MegaCprAdult:

                            // The four impedance values TooClose, TooDry, NearSpecification and
                            // Above61 are treated as the pads being on, and any other value as
                            // off. For example, StatPadzAdult with TooDry gives the StatPadzIiOn
                            // text.
                            switch (Impedance)
                            {
                                case PatientImpedance.TooClose:
                                case PatientImpedance.TooDry:
                                case PatientImpedance.NearSpecification:
                                case PatientImpedance.Above61:
                                    electrodeDescription = RsManager.CprDPadzOn;
                                    break;
                                default:
                                    electrodeDescription = RsManager.CprDPadzOff;
                                    break;
                            }

                            break;
                        case ElectrodeType.StatPadzPed:
                            switch (Impedance)
                            {
                                case PatientImpedance.TooClose:
                                case PatientImpedance.TooDry:
                                case PatientImpedance.NearSpecification:
                                case PatientImpedance.Above61:
                                    electrodeDescription = RsManager.PediPadzIiOn;
                                    break;
                                default:
                                    electrodeDescription = RsManager.PediPadzIiOff;
                                    break;
                            }
                            break;
                        case ElectrodeType.StatPadzAdult:
                            switch (Impedance)
                            {
                                case PatientImpedance.TooClose:
                                case PatientImpedance.TooDry:
                                case PatientImpedance.NearSpecification:
                                case PatientImpedance.Above61:
                                    electrodeDescription = RsManager.StatPadzIiOn;
                                    break;
                                default:
                                    electrodeDescription = RsManager.StatPadzIiOff;
                                    break;
                            }
                            break;
                        // Only EcgLeadOff and EcgLeadOn give text for the three-lead cable. Any
                        // other impedance leaves the description empty.
                        case ElectrodeType.EcgThreeLeadCable:
                            switch (Impedance)
                            {
                                case PatientImpedance.EcgLeadOff:
                                    electrodeDescription = RsManager.EcgLeadsOff;
                                    break;
                                case PatientImpedance.EcgLeadOn:
                                    electrodeDescription = RsManager.EcgLeadsOn;
                                    break;
                                default:
                                    break;
                            }
                            break;
                        // All of these types, Invalid included, are reported with the description
                        // of ElectrodeType.Valid, whatever the impedance.
                        case ElectrodeType.MegaCprPulsePed:
                        case ElectrodeType.MegaCprPulseAdult:
                        case ElectrodeType.MegaCprPed:
                        case ElectrodeType.MegaPed:
                        case ElectrodeType.MegaAdult:
                        case ElectrodeType.Invalid:
                            electrodeDescription = EnumUtils.Description(ElectrodeType.Valid);
                            break;
                        // A Valid electrode on an unspecified platform adds no description text.
                        case ElectrodeType.Valid:
                            electrodeDescription = "";
                            break;
                        default:
                            electrodeDescription = EnumUtils.Description(Electrode);
                            break;
                    }
                    break;
                // Platforms not listed above keep the empty description.
                default:
                    break;
            }
            return string.Format(RsManager.EventElectrode, electrodeDescription);
        }
    }
}
