/*
 * Holds a compression record's fixed fields and exposes four byte flags as bool properties that
 * read and write the underlying bytes. Padding is the only auto-property without RequiredMember.
 */
using System;

namespace Domain
{
    public class CprCompression : DomainDataRecord
    {
        public const UInt16 CurrentRecordVersion = 1;
        [RequiredMember]
        public UInt64 Timestamp { get; set; }
        [RequiredMember]
        public UInt16 CompressionRate { get; set; }
        [RequiredMember]
        public UInt16 CompressionDisplacement { get; set; }
        [RequiredMember]
        public byte ReleaseVelocity { get; set; }
        [RequiredMember]
        public byte HiRateFlag { get; set; }
        [RequiredMember]
        public byte LoRateFlag { get; set; }
        [RequiredMember]
        public byte HiDepthFlag { get; set; }
        [RequiredMember]
        public byte LoDepthFlag { get; set; }
        public byte Padding { get; set; }
        [RequiredMember]
        public UInt16 DetectionFlag { get; set; }
        
        /// <summary>
        /// A flag reads true only when its byte is exactly 1; any other non-zero byte reads false,
        /// while the setter always writes 1 or 0. The same rule holds for LoRate, HiDepth and
        /// LoDepth.
        /// </summary>
        public bool HiRate { 
            get {
                    return HiRateFlag == 1;
                }
                set {
                    HiRateFlag = value ? (byte)1 : (byte)0;
                }
            }

        public bool LoRate { 
            get {
                    return LoRateFlag == 1;
                }
                set {
                    LoRateFlag = value ? (byte)1 : (byte)0;
                }
            }

        public bool HiDepth { 
            get {
                    return HiDepthFlag == 1;
                }
                set {
                    HiDepthFlag = value ? (byte)1 : (byte)0;
                }
            }

        public bool LoDepth { 
            get {
                    return LoDepthFlag == 1;
                }
                set {
                    LoDepthFlag = value ? (byte)1 : (byte)0;
                }
            }

    }
}
