/*
 * Version-2 record of thirty required counters, each a UInt32 holding 0 to 4,294,967,295 and set
 * independently. No member computes one counter from another, so totals such as TotalShockCount
 * are stored values, not sums of the charge-cycle fields.
 */
using System;

namespace Domain
{
    public class SystemCounters : DomainDataRecord
    {
        public const ushort CurrentRecordVersion = 2;

        #region Data Members

        [RequiredMember]
        public UInt32 PowerCycleCount { get; set; }

        [RequiredMember]
        public UInt32 DeviceOnTimeCount { get; set; }

        [RequiredMember]
        public UInt32 DeviceOverTempCount { get; set; }

        /// <summary>
        /// Five charge-cycle counters, split by the number in each name, are separate fields; which
        /// one a cycle counts in is decided by the code that fills them, not here.
        /// </summary>
        [RequiredMember]
        public UInt32 ChargeCycleLess100Count { get; set; }

        [RequiredMember]
        public UInt32 ChargeCycle100Count { get; set; }

        [RequiredMember]
        public UInt32 ChargeCycle120Count { get; set; }

        [RequiredMember]
        public UInt32 ChargeCycle150Count { get; set; }

        [RequiredMember]
        public UInt32 ChargeCycle200Count { get; set; }

        [RequiredMember]
        public UInt32 TotalShockCount { get; set; }

        [RequiredMember]
        public UInt32 DefibComErrorCount { get; set; }

        [RequiredMember]
        public UInt32 DefibOverloadOnDumpCount { get; set; }

        [RequiredMember]
        public UInt32 DefibLowPowerDischargeCount { get; set; }

        [RequiredMember]
        public UInt32 DefibItripCount { get; set; }

        [RequiredMember]
        public UInt32 DefibNoEnergyDeliveredCount { get; set; }

        /// <summary>
        /// Five CRC counters, one per module prefix in the names, sit apart from the Defib error
        /// counters around them and are not combined anywhere in this class.
        /// </summary>
        [RequiredMember]
        public UInt32 Spo2CrcCount { get; set; }

        [RequiredMember]
        public UInt32 NibpCrcCount { get; set; }

        [RequiredMember]
        public UInt32 Co2CrcCount { get; set; }

        [RequiredMember]
        public UInt32 IbpTempCrcCount { get; set; }

        [RequiredMember]
        public UInt32 EcgCrcCount { get; set; }

        [RequiredMember]
        public UInt32 DefibSpiErrorCount { get; set; }

        /// <summary>
        /// The remaining ten counters, all prefixed Nibp, count read cycles and each failure kind
        /// separately; NibpReadFailCount is a stored value, not derived from the failure counters
        /// after it.
        /// </summary>
        [RequiredMember]
        public UInt32 NibpReadCycleCount { get; set; }

        [RequiredMember]
        public UInt32 NibpReadFailCount { get; set; }

        [RequiredMember]
        public UInt32 NibpOverTempCount { get; set; }

        [RequiredMember]
        public UInt32 NibpAirLeakCount { get; set; }

        [RequiredMember]
        public UInt32 NibpCuffBlockCount { get; set; }

        [RequiredMember]
        public UInt32 NibpWeakPulseCount { get; set; }

        [RequiredMember]
        public UInt32 NibpArtifactCount { get; set; }

        [RequiredMember]
        public UInt32 NibpMonitoringFailureCount { get; set; }

        [RequiredMember]
        public UInt32 NibpCommunicationFailureCount { get; set; }

        [RequiredMember]
        public UInt32 NibpEepromCorruptionCount { get; set; }
        #endregion
    }
}
