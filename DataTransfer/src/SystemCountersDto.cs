/*
 * Exposes a device's SystemCounters record as a data-record DTO. It can be built from XML, from a
 * byte buffer at an offset, or from a buffer together with an already decoded StandardHeaderDto
 * and a media record. It converts back through SystemCountersTdrMapper and
 * SystemCountersXmlMapper. DataRecord returns the wrapped counters, so code that handles generic
 * records sees them as a DomainDataRecord. DisplayAttributes lists the counters as numbered rows,
 * and which rows appear depends on the record version in the counters' header. IsPartOfCase always
 * returns false.
 */
using System.Collections.Generic;
using TdrDomain;
using XmlDomain;
using Newtonsoft.Json;
using System.Xml.Linq;
using Domain;

namespace DataTransfer
{
    public class SystemCountersDto : DtoDataRecord
    {
        public SystemCounters SystemCounters { get; set; }

        /// <summary>
        /// Overrides the base record accessor; DisplayAttributes reads the record version through
        /// it, so SystemCounters must be set before display.
        /// </summary>
        public override DomainDataRecord DataRecord { get { return SystemCounters; } }

        static private Dictionary<string, string> sTagTitleDictionary;

        static protected Dictionary<string, string> TagTitleDictionary
        {
            get
            {
                if (sTagTitleDictionary == null)
                {
                    // Starts as a copy of LeadDataDto's tag titles and then adds the counter tags.
                    // If that dictionary already held any of these keys, Add would throw
                    // ArgumentException on first use. It is built once and kept for all instances.
                    sTagTitleDictionary = new Dictionary<string, string>(LeadDataDto.TagTitleDictionary);
                    sTagTitleDictionary.Add("PowerCycleCnt", "Power Cycle Count");
                    sTagTitleDictionary.Add("DevOnTimeCnt", "Device On Time Count");
                    sTagTitleDictionary.Add("DevOverTempCnt", "Device Over Temp Count");
                    sTagTitleDictionary.Add("ChargeCycleLess100Cnt", "Charge Cycle Less 100 Count");
                    sTagTitleDictionary.Add("ChargeCycle100Cnt", "Charge Cycle 100 Count");
                    sTagTitleDictionary.Add("ChargeCycle120Cnt", "Charge Cycle 120 Count");
                    sTagTitleDictionary.Add("ChargeCycle150Cnt", "Charge Cycle 150 Count");
                    sTagTitleDictionary.Add("ChargeCycle200Cnt", "Charge Cycle 200 Count");
                    sTagTitleDictionary.Add("TotalShockCnt", "Total Shock Count");
                    sTagTitleDictionary.Add("DefibComCnt", "Defib Com Error Count");
                    sTagTitleDictionary.Add("DefibOvdDumpCnt", "Defib Overload On Dump Count");
                    sTagTitleDictionary.Add("Spo2ComCnt", "Spo2 Crc Count");
                    sTagTitleDictionary.Add("NibpComCnt", "NIBP Crc Count");
                    sTagTitleDictionary.Add("Co2ComCnt", "Co2 Crc Count");
                    sTagTitleDictionary.Add("IbpTempComCnt", "IBP Temp Crc Count");
                    sTagTitleDictionary.Add("EcgComCnt", "Ecg Crc Count");
                    sTagTitleDictionary.Add("NibpReadCycleCnt", "NIBP Read Cycle Count");
                    sTagTitleDictionary.Add("NibpReadFlCnt", "NIBP Read Fail Count");
                    sTagTitleDictionary.Add("NibpOverTempCnt", "NIBP Over Temp Count");
                    sTagTitleDictionary.Add("NibpAirLeakCnt", "NIBP Air Leak Count");
                    sTagTitleDictionary.Add("NibpCuffBlockCnt", "NIBP Cuff Block Count");
                    sTagTitleDictionary.Add("NibpWeakPulseCnt", "NIBP Weak Pulse Count");
                    sTagTitleDictionary.Add("NibpArtifactCnt", "NIBP Artifact Count");
                    sTagTitleDictionary.Add("NibpMonFlCnt", "NIBP Monitoring Failure Count");
                    sTagTitleDictionary.Add("NibpCommFlCnt", "NIBP Communication Failure Count");
                    sTagTitleDictionary.Add("NibpEepromCorCnt", "NIBP EEPROM Corruption Count");
                }
                return sTagTitleDictionary;
            }
        }

        public SystemCountersDto()
            : base()
        {
        }

        public SystemCountersDto(SystemCounters systemCounters)
            : this()
        {
            this.SystemCounters = systemCounters;
        }

        public SystemCountersDto(XElement xe)
            : this()
        {
            // Decodes through the Xml setter, which reads the MediaRecord property as it stands
            // when the constructor runs; nothing here sets it first.
            this.Xml = xe;
        }

        public SystemCountersDto(byte[] buf)
            : this()
        {
            // Decodes from offset 0 through the Binary setter.
            this.Binary = buf;

        }

        public SystemCountersDto(byte[] buf, int offset)
            : this()
        {
            // Decodes with no header or media record; the constructor below supplies both.
            this.SystemCounters = SystemCountersTdrMapper.FromBinary(buf, offset);
        }

        public SystemCountersDto(StandardHeaderDto header, byte[] buf, int offset, long fileOffset, MediaRecord mediaRecord)
            : this()
        {
            // The position of the record in the source file is kept apart from offset, which is
            // the position within buf used for decoding.
            this.FileOffset = fileOffset;

            // Decoding uses the header already parsed into the given DTO, together with the media
            // record passed in.
            this.SystemCounters = SystemCountersTdrMapper.FromBinary(header.StandardHeader, buf, offset, mediaRecord);
        }

        #region Methods

        override public bool IsPartOfCase { get { return false; } }

        /// <summary>
        /// Titles come from the merged dictionary, so lead-data tags resolve here as well as
        /// counter tags; for example, "TotalShockCnt" gives "Total Shock Count".
        /// </summary>
        public override string GetTitleForTag(string tag)
        {
            return base.GetTitleForTag(SystemCountersDto.TagTitleDictionary, tag);
        }

        public override string GetTagForTitle(string title)
        {
            return base.GetTagForTitle(SystemCountersDto.TagTitleDictionary, title);
        }

        #endregion Methods

        #region DtoInterface Members

        /// <summary>
        /// Passes straight through to the wrapped counters, so it throws NullReferenceException if
        /// none are set.
        /// </summary>
        public override byte[] OriginalBinary { get { return SystemCounters.OriginalBinary; } set { SystemCounters.OriginalBinary = value; } }

        public override XElement Xml { get { return SystemCountersXmlMapper.ToXml(SystemCounters, MediaRecord); } set { SystemCounters = SystemCountersXmlMapper.FromXml(value, MediaRecord); } }

        /// <summary>
        /// Produces the same output as the Xml getter and is rebuilt on every read.
        /// </summary>
        public override XElement XmlDisplay { get { return SystemCountersXmlMapper.ToXml(SystemCounters, MediaRecord); } }

        public override byte[] Binary { get { return SystemCountersTdrMapper.ToBinary(SystemCounters); } set { SystemCounters = SystemCountersTdrMapper.FromBinary(value, 0); } }

        public override byte[] BinaryDisplay { get { return SystemCountersTdrMapper.ToBinary(SystemCounters); } }

        public override List<BinaryDescriptor> Tdr { get { return SystemCountersTdrMapper.GetBinaryDescriptor(SystemCounters); } }

        public override int TotalByteCount
        {
            // Unlike the standard header's count, this one is computed from the wrapped counters,
            // so it can vary from record to record.
            get { return SystemCountersTdrMapper.TotalByteCount(SystemCounters); }
        }

        public override List<DisplayAttribute> DisplayAttributes
        {
            get
            {
                List<DisplayAttribute> displayAttributes = new List<DisplayAttribute>();

                // order starts at 1 and rises by one for every row added. Each row's number
                // therefore depends on which version-specific rows came before it.
                int order = 1;

                // The display labels differ from the dictionary titles: "Less 100 J Charge Cycle
                // Count" here corresponds to "Charge Cycle Less 100 Count" there. Changing one
                // therefore does not change the other.
                displayAttributes.Add(new DisplayAttribute("System Counters", order++, "Power Cycle Count", SystemCounters.PowerCycleCount.ToString()));
                // The on-time count is shown with a minutes suffix; a count of 120 displays as
                // "120 min".
                displayAttributes.Add(new DisplayAttribute("System Counters", order++, "Device On Time", string.Format("{0} min", SystemCounters.DeviceOnTimeCount)));
                displayAttributes.Add(new DisplayAttribute("System Counters", order++, "Device Over Temp Count", SystemCounters.DeviceOverTempCount.ToString()));
                displayAttributes.Add(new DisplayAttribute("System Counters", order++, "Less 100 J Charge Cycle Count", SystemCounters.ChargeCycleLess100Count.ToString()));
                displayAttributes.Add(new DisplayAttribute("System Counters", order++, "100 J Charge Cycle Count", SystemCounters.ChargeCycle100Count.ToString()));
                displayAttributes.Add(new DisplayAttribute("System Counters", order++, "120 J Charge Cycle Count", SystemCounters.ChargeCycle120Count.ToString()));
                displayAttributes.Add(new DisplayAttribute("System Counters", order++, "150 J Charge Cycle Count", SystemCounters.ChargeCycle150Count.ToString()));
                displayAttributes.Add(new DisplayAttribute("System Counters", order++, "200 J Charge Cycle Count", SystemCounters.ChargeCycle200Count.ToString()));
                displayAttributes.Add(new DisplayAttribute("System Counters", order++, "Total Shock Count", SystemCounters.TotalShockCount.ToString()));
                
                // The version checks here and below split records into version 1 or lower and
                // version 2 or higher, so version 0 gets the version-1 rows. Traced through: a
                // version-1 record yields 25 rows (9 common, 3 defib, 5 CRC, the SPI row and 7
                // NIBP). A version-2 record yields 26 rows (9 common, 2 defib, 5 CRC and 10 NIBP).
                if (DataRecord.Header.RecordVersion > 1)
                {
                    displayAttributes.Add(new DisplayAttribute("System Counters", order++, "Defib Com Error Count", SystemCounters.DefibComErrorCount.ToString()));
                    displayAttributes.Add(new DisplayAttribute("System Counters", order++, "Defib Overload On Dump Count", SystemCounters.DefibOverloadOnDumpCount.ToString()));
                }
                else
                {
                    displayAttributes.Add(new DisplayAttribute("System Counters", order++, "Defib Low Power Discharge Count", SystemCounters.DefibLowPowerDischargeCount.ToString()));
                    displayAttributes.Add(new DisplayAttribute("System Counters", order++, "Defib ITRIP Count", SystemCounters.DefibItripCount.ToString()));
                    displayAttributes.Add(new DisplayAttribute("System Counters", order++, "Defib No Energy Delivered Count", SystemCounters.DefibNoEnergyDeliveredCount.ToString()));
                }
                displayAttributes.Add(new DisplayAttribute("System Counters", order++, "SpO2 CRC Count", SystemCounters.Spo2CrcCount.ToString()));
                displayAttributes.Add(new DisplayAttribute("System Counters", order++, "NIBP CRC Count", SystemCounters.NibpCrcCount.ToString()));
                displayAttributes.Add(new DisplayAttribute("System Counters", order++, "CO2 CRC Count", SystemCounters.Co2CrcCount.ToString()));
                displayAttributes.Add(new DisplayAttribute("System Counters", order++, "IBP Temp CRC Count", SystemCounters.IbpTempCrcCount.ToString()));
                displayAttributes.Add(new DisplayAttribute("System Counters", order++, "ECG CRC Count", SystemCounters.EcgCrcCount.ToString()));
                // The same split as above: the SPI row appears only for version 1 or lower, where
                // it takes order 18.
                if (DataRecord.Header.RecordVersion < 2)
                    // Not available in Port 2
                {
                    displayAttributes.Add(new DisplayAttribute("System Counters", order++, "Defib SPI Error Count", SystemCounters.DefibSpiErrorCount.ToString()));
                }
                displayAttributes.Add(new DisplayAttribute("System Counters", order++, "NIBP Read Cycle Count", SystemCounters.NibpReadCycleCount.ToString()));
                displayAttributes.Add(new DisplayAttribute("System Counters", order++, "NIBP Read Fail Count", SystemCounters.NibpReadFailCount.ToString()));
                displayAttributes.Add(new DisplayAttribute("System Counters", order++, "NIBP Over Temp Count", SystemCounters.NibpOverTempCount.ToString()));
                displayAttributes.Add(new DisplayAttribute("System Counters", order++, "NIBP Air Leak Count", SystemCounters.NibpAirLeakCount.ToString()));
                displayAttributes.Add(new DisplayAttribute("System Counters", order++, "NIBP Cuff Block Count", SystemCounters.NibpCuffBlockCount.ToString()));
                displayAttributes.Add(new DisplayAttribute("System Counters", order++, "NIBP Weak Pulse Count", SystemCounters.NibpWeakPulseCount.ToString()));
                displayAttributes.Add(new DisplayAttribute("System Counters", order++, "NIBP Artifact Count", SystemCounters.NibpArtifactCount.ToString()));
                // Adds three more NIBP rows for version 2 and above, numbered 24 to 26, after the
                // seven shared NIBP rows at 17 to 23.
                if (DataRecord.Header.RecordVersion > 1)
                {
                    displayAttributes.Add(new DisplayAttribute("System Counters", order++, "NIBP Monitoring Failure Count", SystemCounters.NibpMonitoringFailureCount.ToString()));
                    displayAttributes.Add(new DisplayAttribute("System Counters", order++, "NIBP Communication Failure Count", SystemCounters.NibpCommunicationFailureCount.ToString()));
                    displayAttributes.Add(new DisplayAttribute("System Counters", order++, "NIBP EEPROM Corruption Count", SystemCounters.NibpEepromCorruptionCount.ToString()));
                }

                return displayAttributes;
            }
        }

        #endregion
    }
}
