/*
 * Holds one device's configuration record: identity strings, a product id, locale and format
 * codes, firmware version strings and a 32-bit option mask. The constants give the width of each
 * field in the binary record, and the string properties hold those fields as text. The twenty
 * OptionConfig flags keep no state of their own; each one reads and rewrites OptionConfiguration.
 * Assigning OptionConfiguration directly therefore changes every flag at once, and setting a flag
 * changes OptionConfiguration.
 */
using System;

namespace Domain
{
    /// <summary>
    /// Device identity, locale settings and the option bitmask. Each OptionConfig property reads or
    /// writes a single bit of OptionConfiguration.
    /// </summary>
    public class DeviceConfiguration : DomainDataRecord
    {
        /// <summary>
        /// The three firmware string widths, 8 + 12 + 8 = 28 characters, match the version 2
        /// addition described below; the other seven string widths sum to the version 1 total of
        /// 216.
        /// </summary>
        public const ushort CurrentRecordVersion = 2;

        /// <summary>
        /// Field widths of the binary record: bytes per value, and characters per string field.
        /// Version 1 strings take 216 characters in all, version 2 adds 28.
        /// </summary>
        public const int BytesPerByte = 1;
        /// <summary>
        /// Multiplied by BytesPerChar, the version 1 strings come to 216 × 2 = 432 bytes and the
        /// version 2 addition to 28 × 2 = 56 bytes.
        /// </summary>
        public const int BytesPerChar = 2;
        /// <summary>
        /// BytesPerShort fits the signed TimeZone, and BytesPerUshort fits DeviceProductId and
        /// Padding.
        /// </summary>
        public const int BytesPerShort = 2;
        public const int BytesPerUshort = 2;
        /// <summary>
        /// BytesPerUint fits OptionConfiguration, so 4 bytes carry 32 option bits, of which the
        /// flags below use 20.
        /// </summary>
        public const int BytesPerUint = 4;
        /// <summary>
        /// Nothing in this class trims or pads strings to these widths, so a longer value is
        /// accepted by the setter unchanged.
        /// </summary>
        public const int SizeOfDeviceSerialNumber = 16;
        public const int SizeOfDeviceSoftwareVersion = 16;
        /// <summary>
        /// Facility, Dept and ContactName share the widest field, 48 characters each.
        /// </summary>
        public const int SizeOfFacility = 48;
        public const int SizeOfDept = 48;
        public const int SizeOfUnitId = 16;
        public const int SizeOfContactName = 48;
        public const int SizeOfContactPhone = 24;
        public const int SizeOfFpgaVersion = 8;
        public const int SizeOfPdSoftwareVersion = 12;
        public const int SizeOfHc08Version = 8;

        /// <summary>
        /// String properties start as null after construction and stay null until something assigns
        /// them.
        /// </summary>
        [RequiredMember]
        public string DeviceSerialNumber { get; set; } 

        [RequiredMember]
        public string DeviceSoftwareVersion { get; set; }

        [RequiredMember]
        public UInt16 DeviceProductId { get; set; }

        /// <summary>
        /// Carries no member attribute, unlike the identity fields around it.
        /// </summary>
        public UInt16 Padding { get; set; }

        /// <summary>
        /// Bits 0-19 are exposed through the OptionConfig properties below; higher bits are kept
        /// but not interpreted here.
        /// </summary>
        public UInt32 OptionConfiguration { get; set; }

        /// <summary>
        /// AKA organization
        /// </summary>
        [RequiredMember]
        public string Facility { get; set; }

        /// <summary>
        /// AKA Location
        /// </summary>
        [RequiredMember]
        public string Dept { get; set; }

        /// <summary>
        /// AKA Unit Number
        /// </summary>
        [RequiredMember]
        public string UnitId { get; set; }

        [RequiredMember]
        public string ContactName { get; set; }

        [RequiredMember]
        public string ContactPhone { get; set; }

        /// <summary>
        /// TimeZone is the only property marked OptionalMember, and as an Int16 it can hold
        /// negative values.
        /// </summary>
        [OptionalMember]
        public Int16 TimeZone { get; set; }

        /// <summary>
        /// These single-byte fields are stored as raw codes, and no range check is made here.
        /// </summary>
        [RequiredMember]
        public Byte RegulatorySetting { get; set; }

        #region Language
        [RequiredMember]
        public Byte Language { get; set; }
        #endregion Language

        #region TimeFormat
        [RequiredMember]
        public Byte TimeFormat { get; set; }
        #endregion TimeFormat

        #region DateFormat
        [RequiredMember]
        public Byte DateFormat { get; set; }
        #endregion DateFormat

        #region DecimalFormat
        [RequiredMember]
        public Byte DecimalFormat { get; set; }
        #endregion DecimalFormat

        #region EcgLeadLabels
        [RequiredMember]
        public Byte EcgLeadLabels { get; set; }
        #endregion EcgLeadLabels

        #region FpgaVersion
        /// <summary>
        /// String may require custom NULL (0) termination.
        /// </summary>
        [RequiredMember]
        public string FpgaVersion { get; set; }
        #endregion FpgaVersion

        #region PdSoftwareVersion
        [RequiredMember]
        public string PdSoftwareVersion { get; set; }
        #endregion PdSoftwareVersion

        #region Hc08Version
        [RequiredMember]
        public string Hc08Version { get; set; }
        #endregion Hc08Version

        /// <summary>
        /// Nothing is initialised here, so every number starts at 0. With OptionConfiguration at 0,
        /// every OptionConfig flag reads false until it is set.
        /// </summary>
        public DeviceConfiguration()
        {

        }

        // For checking that the proper option and option are enabled/disabled
        #region CheckOptionConfiguration

        #region OptionConfigDefibEcg1Lead
        [RequiredMember]
        public Boolean OptionConfigDefibEcg1Lead
        {
            // Masking isolates one bit. Because the mask has a single bit set, comparing the
            // result with the mask is the same as testing for nonzero.
            get
            {
                return ((this.OptionConfiguration & 0x00000001) == 0x00000001);   
            }
            set
            {
                // Each mask used to clear a bit is the 32-bit complement of that bit; when adding
                // an option, change the pair together. Example: 0x1 with 0xFFFFFFFE.
                OptionConfiguration = value ? OptionConfiguration | 0x00000001 : OptionConfiguration & 0xFFFFFFFE;
            }
        }
        #endregion OptionConfigDefibEcg1Lead

        #region OptionConfigEcg3or5Lead
        [RequiredMember]
        public Boolean OptionConfigEcg3or5Lead
        {
            // Bit 1. Example: OptionConfiguration 0x5 & 0x2 gives 0, so this reads false while
            // bits 0 and 2 are set.
            get
            {
                return ((this.OptionConfiguration & 0x00000002) == 0x00000002);
            }
            set
            {
                // OR sets the bit and AND clears it, and the other 31 bits pass through unchanged.
                // Example: 0x5 set to true gives 0x7.
                OptionConfiguration = value ? OptionConfiguration | 0x00000002 : OptionConfiguration & 0xFFFFFFFD;
            }
        }
        #endregion OptionConfigEcg3or5Lead

        #region OptionConfigEcg12Lead
        [RequiredMember]
        public Boolean OptionConfigEcg12Lead
        {
            get
            {
                return ((this.OptionConfiguration & 0x00000004) == 0x00000004);
            }
            set
            {
                OptionConfiguration = value ? OptionConfiguration | 0x00000004 : OptionConfiguration & 0xFFFFFFFB;
            }
        }
        #endregion OptionConfigEcg12Lead

        #region OptionConfigImpResp
        [RequiredMember]
        public Boolean OptionConfigImpResp
        {
            get
            {
                return ((this.OptionConfiguration & 0x00000008) == 0x00000008);
            }
            set
            {
                OptionConfiguration = value ? OptionConfiguration | 0x00000008 : OptionConfiguration & 0xFFFFFFF7;
            }
        }
        #endregion OptionConfigImpResp

        #region OptionConfigSpO2
        [RequiredMember]
        public Boolean OptionConfigSpo2
        {
            // Bit 4. Example: OptionConfiguration 0x30 & 0x10 gives 0x10, so this reads true, and
            // so does OptionConfigTemp.
            get
            {
                return ((this.OptionConfiguration & 0x00000010) == 0x00000010);
            }
            set
            {
                OptionConfiguration = value ? OptionConfiguration | 0x00000010 : OptionConfiguration & 0xFFFFFFEF;
            }
        }
        #endregion OptionConfigSpO2

        #region OptionConfigTemp
        [RequiredMember]
        public Boolean OptionConfigTemp
        {
            get
            {
                return ((this.OptionConfiguration & 0x00000020) == 0x00000020);
            }
            set
            {
                OptionConfiguration = value ? OptionConfiguration | 0x00000020 : OptionConfiguration & 0xFFFFFFDF;
            }
        }
        #endregion OptionConfigTemp

        #region OptionConfigIbp2
        [RequiredMember]
        public Boolean OptionConfigIbp2
        {
            get
            {
                return ((this.OptionConfiguration & 0x00000040) == 0x00000040);
            }
            set
            {
                // Bit 6. Setting false on 0xFF gives 0xBF, which leaves OptionConfigIbp3 on bit 7
                // still true.
                OptionConfiguration = value ? OptionConfiguration | 0x00000040 : OptionConfiguration & 0xFFFFFFBF;
            }
        }
        #endregion OptionConfigIbp2

        #region OptionConfigIbp3
        [RequiredMember]
        public Boolean OptionConfigIbp3
        {
            get
            {
                return ((this.OptionConfiguration & 0x00000080) == 0x00000080);
            }
            set
            {
                OptionConfiguration = value ? OptionConfiguration | 0x00000080 : OptionConfiguration & 0xFFFFFF7F;
            }
        }
        #endregion OptionConfigIbp3

        #region OptionConfigNibp
        [RequiredMember]
        public Boolean OptionConfigNibp
        {
            // Bit 8 is the first bit above the low byte, so the mask is 0x100.
            get
            {
                return ((this.OptionConfiguration & 0x00000100) == 0x00000100);
            }
            set
            {
                // Bit 8. Example: OptionConfiguration 0x103 with false gives 0x003.
                OptionConfiguration = value ? OptionConfiguration | 0x00000100 : OptionConfiguration & 0xFFFFFEFF;
            }
        }
        #endregion OptionConfigNibp

        #region OptionConfigCo2
        [RequiredMember]
        public Boolean OptionConfigCo2
        {
            get
            {
                return ((this.OptionConfiguration & 0x00000200) == 0x00000200);
            }
            set
            {
                OptionConfiguration = value ? OptionConfiguration | 0x00000200 : OptionConfiguration & 0xFFFFFDFF;
            }
        }
        #endregion OptionConfigCo2

        #region OptionConfigDefibPaceWPaddleEcg
        [RequiredMember]
        public Boolean OptionConfigDefibPaceWPaddleEcg
        {
            get
            {
                // Bit 10. Flags read independently, so any combination of the twenty bits is
                // allowed here.
                return ((this.OptionConfiguration & 0x00000400) == 0x00000400);
            }
            set
            {
                OptionConfiguration = value ? OptionConfiguration | 0x00000400 : OptionConfiguration & 0xFFFFFBFF;
            }
        }
        #endregion OptionConfigDefibPaceWPaddleEcg

        #region OptionConfigSaed
        [RequiredMember]
        public Boolean OptionConfigSaed
        {
            get
            {
                return ((this.OptionConfiguration & 0x00000800) == 0x00000800);
            }
            set
            {
                OptionConfiguration = value ? OptionConfiguration | 0x00000800 : OptionConfiguration & 0xFFFFF7FF;
            }
        }
        #endregion OptionConfigSaed

        #region OptionConfigPrt
        [RequiredMember]
        public Boolean OptionConfigPrt
        {
            get
            {
                return ((this.OptionConfiguration & 0x00001000) == 0x00001000);
            }
            set
            {
                OptionConfiguration = value ? OptionConfiguration | 0x00001000 : OptionConfiguration & 0xFFFFEFFF;
            }
        }
        #endregion OptionConfigPrt

        #region OptionConfigWifiConn
        [RequiredMember]
        public Boolean OptionConfigWifiConn
        {
            get
            {
                // Bit 13. Example: OptionConfiguration 0x2000 reads true here and false for every
                // other flag.
                return ((this.OptionConfiguration & 0x00002000) == 0x00002000);
            }
            set
            {
                OptionConfiguration = value ? OptionConfiguration | 0x00002000 : OptionConfiguration & 0xFFFFDFFF;
            }
        }
        #endregion OptionConfigWifiConn

        #region OptionConfigBtConn
        [RequiredMember]
        public Boolean OptionConfigBtConn
        {
            get
            {
                return ((this.OptionConfiguration & 0x00004000) == 0x00004000);
            }
            set
            {
                OptionConfiguration = value ? OptionConfiguration | 0x00004000 : OptionConfiguration & 0xFFFFBFFF;
            }
        }
        #endregion OptionConfigBtConn

        #region OptionConfigExtDisp
        [RequiredMember]
        public Boolean OptionConfigExtDisp
        {
            get
            {
                return ((this.OptionConfiguration & 0x00008000) == 0x00008000);
            }
            set
            {
                OptionConfiguration = value ? OptionConfiguration | 0x00008000 : OptionConfiguration & 0xFFFF7FFF;
            }
        }
        #endregion OptionConfigExtDisp

        #region OptionConfigEcg1LeadAnalysis
        [RequiredMember]
        public Boolean OptionConfigEcg1LeadAnalysis
        {
            get
            {
                // Bit 16. Example: OptionConfiguration 0x10000 reads true, while a value of 0xFFFF
                // reads false because only the low 16 bits are set.
                return ((this.OptionConfiguration & 0x00010000) == 0x00010000);
            }
            set
            {
                // Bits 16-19 lie above the low 16 bits, so the masks need all eight hex digits.
                OptionConfiguration = value ? OptionConfiguration | 0x00010000 : OptionConfiguration & 0xFFFEFFFF;
            }
        }
        #endregion OptionConfigEcg1LeadAnalysis

        #region OptionConfigEcg12LeadAnalysis
        [RequiredMember]
        public Boolean OptionConfigEcg12LeadAnalysis
        {
            get
            {
                return ((this.OptionConfiguration & 0x00020000) == 0x00020000);
            }
            set
            {
                OptionConfiguration = value ? OptionConfiguration | 0x00020000 : OptionConfiguration & 0xFFFDFFFF;
            }
        }
        #endregion OptionConfigEcg12LeadAnalysis

        #region OptionConfigEcgLtaMon
        [RequiredMember]
        public Boolean OptionConfigEcgLtaMon
        {
            get
            {
                // Bit 18. Example: OptionConfiguration 0xC0000 reads true for this flag and for
                // OptionConfigEcgStSegMon.
                return ((this.OptionConfiguration & 0x00040000) == 0x00040000);
            }
            set
            {
                OptionConfiguration = value ? OptionConfiguration | 0x00040000 : OptionConfiguration & 0xFFFBFFFF;
            }
        }
        #endregion OptionConfigEcgLtaMon

        #region OptionConfigEcgStSegMon
        [RequiredMember]
        public Boolean OptionConfigEcgStSegMon
        {
            get
            {
                // Bit 19 is the highest bit any flag covers, so bits 20 to 31 change only through
                // a direct assignment to OptionConfiguration.
                return ((this.OptionConfiguration & 0x00080000) == 0x00080000);
            }
            set
            {
                // The clear mask keeps bits 20 to 31 as well. Example: 0xFFF80000 set to false
                // gives 0xFFF00000.
                OptionConfiguration = value ? OptionConfiguration | 0x00080000 : OptionConfiguration & 0xFFF7FFFF;
            }
        }
        #endregion OptionConfigEcgStSegMon

        #endregion CheckOptionConfiguration
    }
}
