/*
 * Records one defibrillator shock: the counter, current, the selected and delivered energy, TTI,
 * charge time, two-phase voltage, energy and time readings, and up to two error and two warning
 * codes with their counts. The event always counts toward the treatment summary and uses the base
 * Name as its display name. The layout version is 2.
 */
using System;
using System.Xml.Serialization;

namespace Domain
{
    public class DefibFireEvent : DomainEventRecord
    {
        public const UInt16 CurrentRecordVersion = 2;

        [OptionalMember]
        public UInt32 DeviceEventCode { get; set; }
        /// <summary>
        /// AccessLevel, Padding, ChargeTime_v1 and the Phase fields carry no RequiredMember or
        /// OptionalMember mark.
        /// </summary>
        public UInt16 AccessLevel { get; set; }
        [OptionalMember]
        public UInt16 TreatmentSummary { get; set; }
        [RequiredMember]
        public UInt16 ShockCounter { get; set; }
        public UInt16 Padding { get; set; }
        [RequiredMember]
        public UInt16 InitialCurrent { get; set; }
        [RequiredMember]
        public UInt16 SelectedEnergyLevel { get; set; }
        [RequiredMember]
        public UInt16 DeliveredEnergyLevel { get; set; }
        [RequiredMember]
        public UInt16 PatientTti { get; set; }
        /// <summary>
        /// A UInt16 charge time kept next to the Byte ChargeTime below. The two properties are
        /// separate, and nothing here copies one into the other.
        /// </summary>
        public UInt16 ChargeTime_v1 { get; set; }
        [OptionalMember]
        public Byte ChargeTime { get; set; }
        public UInt16 Phase1StartVoltage { get; set; }
        public UInt16 Phase1EndVoltage { get; set; }
        public UInt16 Phase1Energy { get; set; }
        public UInt16 Phase1Time { get; set; }
        public UInt16 Phase2StartVoltage { get; set; }
        public UInt16 Phase2EndVoltage { get; set; }
        public UInt16 Phase2Energy { get; set; }
        public UInt16 Phase2Time { get; set; }
        /// <summary>
        /// The error and warning groups each hold a count followed by two code slots.
        /// </summary>
        [OptionalMember]
        public Byte Schedule { get; set; }
        [OptionalMember]
        public Byte NumErrors { get; set; }
        [OptionalMember]
        public Byte Error1 { get; set; }
        [OptionalMember]
        public Byte Error2 { get; set; }
        [OptionalMember]
        public Byte NumWarnings { get; set; }
        [OptionalMember]
        public Byte Warning1 { get; set; }
        [OptionalMember]
        public Byte Warning2 { get; set; }

        public DefibFireEvent()
        {          
        }

        /// <summary>
        /// Returns the inherited Name unchanged.
        /// </summary>
        public override string DisplayName
        {
            get
            {
                return this.Name;
            }
        }

        /// <summary>
        /// Fixed at true for every defib fire event.
        /// </summary>
        public override bool InTreatementSummary
        {
            get { return true; }
        }
    }
}
