/*
 * Holds one segment's numeric results as plain settable properties, each marked RequiredMember,
 * and ties the element to the data record passed to its constructor. Values are stored exactly as
 * given: no property checks ranges, units or consistency between fields such as StartTime and
 * EndTime, so any validation has to happen where the element is filled or read.
 */
using System;
namespace Domain
{
    public class AEDSegmentDataElement : DomainBase
    {
        /// <summary>
        /// A const, so its value 1 is copied into any code that references it at compile time;
        /// changing it means rebuilding those callers as well.
        /// </summary>
        public const UInt16 CurrentRecordVersion = 1;

        [RequiredMember]
        public Int32 ReportId
        {
            get;
            set;
        }

        /// <summary>
        /// StartTime and EndTime are unsigned 64-bit, so neither can hold a negative value; nothing
        /// here enforces EndTime &gt;= StartTime.
        /// </summary>
        [RequiredMember]
        public UInt64 StartTime
        {
            get;
            set;
        }

        [RequiredMember]
        public UInt64 EndTime
        {
            get;
            set;
        }

        [RequiredMember]
        public Int16 Mode
        {
            get;
            set;
        }

        [RequiredMember]
        public Int16 SegNum
        {
            get;
            set;
        }

        [RequiredMember]
        public Int16 ShockResult
        {
            get;
            set;
        }

        [RequiredMember]
        public Int16 ShockCase
        {
            get;
            set;
        }

        [RequiredMember]
        public Int16 Na
        {
            get;
            set;
        }

        [RequiredMember]
        public Int16 Qrsr
        {
            get;
            set;
        }

        [RequiredMember]
        public Int16 Qrsv
        {
            get;
            set;
        }

        [RequiredMember]
        public Int16 Pmax
        {
            get;
            set;
        }

        [RequiredMember]
        public Int16 Pavg
        {
            get;
            set;
        }

        [RequiredMember]
        public Int16 PercentWidth
        {
            get;
            set;
        }

        [RequiredMember]
        public Int16 Nsr
        {
            get;
            set;
        }

        [RequiredMember]
        public Int16 Avar
        {
            get;
            set;
        }

        [RequiredMember]
        public Int16 AveWidth
        {
            get;
            set;
        }

        [RequiredMember]
        public Int16 Npks
        {
            get;
            set;
        }

        [RequiredMember]
        public Int16 CprFlags
        {
            get;
            set;
        }

        /// <summary>
        /// The Adc properties from here on are UInt16 (0 to 65535), unlike the signed Int16
        /// properties above (-32768 to 32767).
        /// </summary>
        [RequiredMember]
        public UInt16 AdcAmsa
        {
            get;
            set;
        }

        [RequiredMember]
        public UInt16 AdcEfv
        {
            get;
            set;
        }

        [RequiredMember]
        public UInt16 AdcFlatness
        {
            get;
            set;
        }

        [RequiredMember]
        public UInt16 AdcNoiseCnt
        {
            get;
            set;
        }

        [RequiredMember]
        public UInt16 AdcDecision
        {
            get;
            set;
        }


        /// <summary>
        /// This is the only constructor, so every element is created with its owning record stored
        /// in Container; a null argument is not rejected here.
        /// </summary>
        public AEDSegmentDataElement(DomainDataRecord container)
        {
            Container = container;
        }

    }
}
