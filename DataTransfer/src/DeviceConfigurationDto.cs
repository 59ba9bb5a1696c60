/*
 * Wraps one DeviceConfiguration domain record and converts it between the binary TDR layout, XML
 * and a list of labelled display attributes. Constructors fill the DeviceConfiguration property
 * directly, through the Xml or Binary setters, or through DeviceConfigurationTdrMapper with a
 * standard header and MediaRecord; all later overrides read that property. Binary and Xml are
 * rebuilt from the record on each read and replace it on each write. DisplayAttributes turns raw
 * byte settings into labels through the private lookup methods at the end, which fall back to
 * Unknown for any code they do not list, and adds three version fields only for records above
 * version 1.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;

using Domain;
using TdrDomain;
using XmlDomain;

namespace DataTransfer
{
    /// <summary>
    /// Derived from the class DtoDataRecord
    /// </summary>
    public class DeviceConfigurationDto : DtoDataRecord
    {
        #region Dictionaries
        /// <summary>
        /// Shared across all instances and filled lazily by TagTitleDictionary; null until that
        /// getter runs once.
        /// </summary>
        private static Dictionary<string, string> sTagTitleDictionary;
        #endregion Dictionaries

        #region Properties
        /// <summary>
        /// Null after the parameterless constructor until assigned, and every override below
        /// dereferences it.
        /// </summary>
        public DeviceConfiguration DeviceConfiguration { get; set; }
        #endregion Properties

        #region Overrides
        /// <summary>
        /// All DataRecord derived classes must return a valid DataRecord.
        /// </summary>
        public override DomainDataRecord DataRecord { get { return DeviceConfiguration; } }
        /// <summary>
        /// Returns the data record class derived TagTitleDictionary
        /// </summary>
        protected static Dictionary<string, string> TagTitleDictionary
        {
            get
            {
                // Created on first read and returned unchanged afterwards. Keys are the tags used
                // by GetTitleForTag and GetTagForTitle and values are their titles; several tags
                // differ from their title, such as MpSwVer, which maps to Device Software Version.
                if (sTagTitleDictionary == null)
                {
                    sTagTitleDictionary = new Dictionary<string, string>
                        {
                            { "DeviceSerialNumber", "Device Serial Number" },
                            { "MpSwVer", "Device Software Version" },
                            { "ProductType", "Device Product ID" },
                            { "OptionConfig", "Option Configuration" },
                            { "Facility", "Facility" },
                            { "Dept", "Department" },
                            { "UnitId", "Unit ID" },
                            { "ContactName", "Contact Name" },
                            { "ContactPhone", "Contact Phone" },
                            { "TimeZone", "Time Zone" },
                            { "RegulatorySetting", "Regulatory Setting" },
                            { "Language", "Language" },
                            { "TimeFormat", "Time Format" },
                            { "DateFormat", "Date Format" },
                            { "DecimalFormat", "Decimal Format" },
                            { "EcgLeadLabels", "ECG Lead Labels" },
                            { "FpgaSwVer", "FPGA Version" },
                            { "PdSwVer", "PD Software Version" },
                            { "Hc08SwVer", "HC08 Version" }
                        };
                }
                return sTagTitleDictionary;
            }
        }
        #endregion Overrides

        #region Ctor
        public DeviceConfigurationDto()
            : base()
        {

        }
        public DeviceConfigurationDto(DeviceConfiguration deviceConfiguration)
            : this()
        {
            DeviceConfiguration = deviceConfiguration;
        }
        /// <summary>
        /// Parses through the Xml setter, which reads MediaRecord as it is at this point, because
        /// nothing here assigns it first.
        /// </summary>
        public DeviceConfigurationDto(XElement xe)
            : this()
        {
            Xml = xe;
        }
        /// <summary>
        /// Parses through the Binary setter, starting at index 0 of buf.
        /// </summary>
        public DeviceConfigurationDto(byte[] buf)
            : this()
        {
            Binary = buf;
        }
        /// <summary>
        /// Parses from the given offset with no standard header object or MediaRecord.
        /// </summary>
        public DeviceConfigurationDto(byte[] buf, int offset)
            : this()
        {
            DeviceConfiguration = DeviceConfigurationTdrMapper.FromBinary(buf, offset);
        }
        /// <summary>
        /// FileOffset is stored first; the mapper receives the already-read StandardHeader, buf,
        /// offset and the MediaRecord.
        /// </summary>
        public DeviceConfigurationDto(StandardHeaderDto header, byte[] buf, int offset, long fileOffset, MediaRecord mediaRecord)
            : this()
        {
            FileOffset = fileOffset;
            DeviceConfiguration = DeviceConfigurationTdrMapper.FromBinary(header.StandardHeader, buf, offset, mediaRecord);
        }
        #endregion Ctor

        #region Overrides
        /// <summary>
        /// Looks titles up in this class's own dictionary through the GetTitleForTag overload that
        /// takes the dictionary; GetTagForTitle below does the reverse lookup the same way.
        /// </summary>
        public override string GetTitleForTag(string tag)
        {
            return GetTitleForTag(TagTitleDictionary, tag);
        }
        public override string GetTagForTitle(string title)
        {
            return GetTagForTitle(TagTitleDictionary, title);
        }
        public override byte[] OriginalBinary
        {
            get
            {
                return DeviceConfiguration.OriginalBinary;
            }
            set
            {
                DeviceConfiguration.OriginalBinary = value;
            }
        }
        public override XElement Xml
        {
            get
            {
                // Built fresh from the current record and MediaRecord on each read, so it always
                // reflects the latest DeviceConfiguration.
                return DeviceConfigurationXmlMapper.ToXml(DeviceConfiguration, MediaRecord);
            }
            set
            {
                // Replaces the whole record with the one parsed from value rather than changing
                // the existing object.
                DeviceConfiguration = DeviceConfigurationXmlMapper.FromXml(value, MediaRecord);
            }
        }
        public override byte[] Binary
        {
            get
            {
                return DeviceConfigurationTdrMapper.ToBinary(DeviceConfiguration);
            }
            set
            {
                // Parsing always starts at index 0 of value.
                DeviceConfiguration = DeviceConfigurationTdrMapper.FromBinary(value, 0);
            }
        }
        public override List<BinaryDescriptor> Tdr
        {
            get
            {
                return DeviceConfigurationTdrMapper.GetBinaryDescriptor(DeviceConfiguration);
            }
        }
        public override int TotalByteCount
        {
            get
            {
                // Unlike the fixed size in AnnotationEventDto, the body size is asked of
                // DeviceConfigurationTdrMapper.ByteCount for this particular record, so the total
                // is worked out per record.
                return StandardHeaderTdrMapper.TotalByteCount() + DeviceConfigurationTdrMapper.ByteCount(DeviceConfiguration);
            }
        }
        public override List<DisplayAttribute> DisplayAttributes
        {
            get
            {
                // Entries are added in code order, but the second argument sets each one's
                // position within its group; Facility is numbered 5 and Department 7, while
                // Contact Name, added later, is 6.
                List<DisplayAttribute> retVal = new List<DisplayAttribute>();
                retVal.Add(new DisplayAttribute("Device Configuration", 1, "Device Serial #", DeviceConfiguration.DeviceSerialNumber));
                retVal.Add(new DisplayAttribute("Device Configuration", 3, "Device Software Version", DeviceConfiguration.DeviceSoftwareVersion));
                retVal.Add(new DisplayAttribute("Device Configuration", 4, "Device Product ID", DeviceConfiguration.DeviceProductId.ToString()));
                retVal.Add(new DisplayAttribute("Device Configuration", 5, "Facility", DeviceConfiguration.Facility));
                retVal.Add(new DisplayAttribute("Device Configuration", 7, "Department", DeviceConfiguration.Dept));
                retVal.Add(new DisplayAttribute("Device Configuration", 9, "Unit ID", DeviceConfiguration.UnitId));
                retVal.Add(new DisplayAttribute("Device Configuration", 6, "Contact Name", DeviceConfiguration.ContactName));
                retVal.Add(new DisplayAttribute("Device Configuration", 8, "Contact Phone", DeviceConfiguration.ContactPhone));
                // Raw byte settings are turned into labels by the private lookups below, so a code
                // they do not list shows as Unknown rather than as its number.
                retVal.Add(new DisplayAttribute("Device Configuration", 10, "Regulatory Setting", this.Regulatory(DeviceConfiguration.RegulatorySetting)));
                // Enum.GetName returns null for a value that has no named member in TimeZoneEnum,
                // so the attribute then carries a null value instead of text.
                retVal.Add(new DisplayAttribute("Device Configuration", 11, "Time Zone", Enum.GetName(typeof(TimeZoneEnum), DeviceConfiguration.TimeZone)));
                retVal.Add(new DisplayAttribute("Device Configuration", 12, "Language", this.Language(DeviceConfiguration.Language)));
                retVal.Add(new DisplayAttribute("Device Configuration", 13, "Time Format", this.TimeFormat(DeviceConfiguration.TimeFormat)));
                retVal.Add(new DisplayAttribute("Device Configuration", 14, "Date Format", this.DateFormat(DeviceConfiguration.DateFormat)));
                retVal.Add(new DisplayAttribute("Device Configuration", 15, "Decimal Format", this.DecimalFormat(DeviceConfiguration.DecimalFormat)));
                retVal.Add(new DisplayAttribute("Device Configuration", 16, "Ecg Lead Labels", this.EcgLeadLabels(DeviceConfiguration.EcgLeadLabels)));
                // The whole option word is shown as 0x plus eight uppercase hex digits, so a value
                // of 5 shows as 0x00000005; the entries after it show each option flag on its own
                // through YesNo.
                retVal.Add(new DisplayAttribute("Device Configuration - Options", 1, "Option Configuration", string.Format("0x{0:X8}", DeviceConfiguration.OptionConfiguration)));
                retVal.Add(new DisplayAttribute("Device Configuration - Options", 3, "Defib/1 Lead ECG", this.YesNo(DeviceConfiguration.OptionConfigDefibEcg1Lead)));
                retVal.Add(new DisplayAttribute("Device Configuration - Options", 4, "3/5 Lead ECG", this.YesNo(DeviceConfiguration.OptionConfigEcg3or5Lead)));
                retVal.Add(new DisplayAttribute("Device Configuration - Options", 5, "12 Lead ECG", this.YesNo(DeviceConfiguration.OptionConfigEcg12Lead)));
                retVal.Add(new DisplayAttribute("Device Configuration - Options", 6, "Impendence Respiration", this.YesNo(DeviceConfiguration.OptionConfigImpResp)));
                retVal.Add(new DisplayAttribute("Device Configuration - Options", 7, "SpO2 (Nellcor or Masimo)", this.YesNo(DeviceConfiguration.OptionConfigSpo2)));
                retVal.Add(new DisplayAttribute("Device Configuration - Options", 8, "Temperature", this.YesNo(DeviceConfiguration.OptionConfigTemp)));
                retVal.Add(new DisplayAttribute("Device Configuration - Options", 9, "IBP (2 inputs)", this.YesNo(DeviceConfiguration.OptionConfigIbp2)));
                retVal.Add(new DisplayAttribute("Device Configuration - Options", 10, "IBP (3rd input)", this.YesNo(DeviceConfiguration.OptionConfigIbp3)));
                retVal.Add(new DisplayAttribute("Device Configuration - Options", 11, "NIBP", this.YesNo(DeviceConfiguration.OptionConfigNibp)));
                retVal.Add(new DisplayAttribute("Device Configuration - Options", 12, "CO2", this.YesNo(DeviceConfiguration.OptionConfigCo2)));
                retVal.Add(new DisplayAttribute("Device Configuration - Options", 13, "Defib & Pacer w Paddle ECG", this.YesNo(DeviceConfiguration.OptionConfigDefibPaceWPaddleEcg)));
                retVal.Add(new DisplayAttribute("Device Configuration - Options", 14, "SAED Mode", this.YesNo(DeviceConfiguration.OptionConfigSaed)));
                retVal.Add(new DisplayAttribute("Device Configuration - Options", 15, "Printer", this.YesNo(DeviceConfiguration.OptionConfigPrt)));
                retVal.Add(new DisplayAttribute("Device Configuration - Options", 16, "80211 connectivity", this.YesNo(DeviceConfiguration.OptionConfigWifiConn)));
                retVal.Add(new DisplayAttribute("Device Configuration - Options", 17, "Bluetooth connectivity", this.YesNo(DeviceConfiguration.OptionConfigBtConn)));
                retVal.Add(new DisplayAttribute("Device Configuration - Options", 18, "External display support", this.YesNo(DeviceConfiguration.OptionConfigExtDisp)));
                retVal.Add(new DisplayAttribute("Device Configuration - Options", 19, "1 Lead ECG AED Analysis", this.YesNo(DeviceConfiguration.OptionConfigEcg1LeadAnalysis)));
                retVal.Add(new DisplayAttribute("Device Configuration - Options", 20, "12 Lead Interpretive Analysis", this.YesNo(DeviceConfiguration.OptionConfigEcg12LeadAnalysis)));
                retVal.Add(new DisplayAttribute("Device Configuration - Options", 21, "1/3/5/12 Lead ECG LTA Mon", this.YesNo(DeviceConfiguration.OptionConfigEcgLtaMon)));
                retVal.Add(new DisplayAttribute("Device Configuration - Options", 22, "5/12 Lead ECG S-T Seg Mon", this.YesNo(DeviceConfiguration.OptionConfigEcgStSegMon)));

                // Only headers with a record version above 1 get the FPGA, PD and HC08 version
                // entries; for version 1 or lower these three are left out of the list.
                if (DeviceConfiguration.Header.RecordVersion > 1)
                {
                    // These three go in the Device Configuration group at positions 23 to 25,
                    // numbered after the option entries, which run up to 22.
                    retVal.Add(new DisplayAttribute("Device Configuration", 23, "FPGA Version", DeviceConfiguration.FpgaVersion));
                    retVal.Add(new DisplayAttribute("Device Configuration", 24, "PD Software Version", DeviceConfiguration.PdSoftwareVersion));
                    retVal.Add(new DisplayAttribute("Device Configuration", 25, "HC08 Version", DeviceConfiguration.Hc08Version));
                }

                return retVal;
            }
        }
        #endregion Overrides

        #region Utility functions
        /// <summary>
        /// Each lookup maps a listed code to its label and returns Unknown for any other byte,
        /// including 0; for example, Regulatory(0x02) gives European EC and Regulatory(0x04) gives
        /// Unknown.
        /// </summary>
        private string Regulatory(byte val)
        {
            string retVal = "Unknown";
            switch (val)
            {
                case 0x01:
                    retVal = "US";
                    break;
                case 0x02:
                    retVal = "European EC";
                    break;
                case 0x03:
                    retVal = "Japan Metrology";
                    break;
            }
            return retVal;
        }
        /// <summary>
        /// Only code 0x01 is listed, so every other language byte shows as Unknown.
        /// </summary>
        private string Language(byte val)
        {
            string retVal = "Unknown";
            switch (val)
            {
                case 0x01:
                    retVal = "English";
                    break;
            }
            return retVal;
        }
        /// <summary>
        /// Accepts 0x0c and 0x18 only; any other byte gives Unknown.
        /// </summary>
        private string TimeFormat(byte val)
        {
            string retVal = "Unknown";
            switch (val)
            {
                case 0x0c:
                    retVal = "12 Hour";
                    break;
                case 0x18:
                    retVal = "24 Hour";
                    break;
            }
            return retVal;
        }
        /// <summary>
        /// Codes 0x01 to 0x03 choose the order of month, day and year in the returned pattern; any
        /// other byte gives Unknown.
        /// </summary>
        private string DateFormat(byte val)
        {
            string retVal = "Unknown";
            switch (val)
            {
                case 0x01:
                    retVal = "MM-DD-YYYY";
                    break;
                case 0x02:
                    retVal = "DD-MM-YYYY";
                    break;
                case 0x03:
                    retVal = "YYYY-MM-DD";
                    break;
            }
            return retVal;
        }
        /// <summary>
        /// 0x01 gives Dot and 0x02 gives Comma; anything else gives Unknown.
        /// </summary>
        private string DecimalFormat(byte val)
        {
            string retVal = "Unknown";
            switch (val)
            {
                case 0x01:
                    retVal = "Dot";
                    break;
                case 0x02:
                    retVal = "Comma";
                    break;
            }
            return retVal;
        }
        /// <summary>
        /// 0x01 gives AAMI and 0x02 gives EC; anything else gives Unknown.
        /// </summary>
        private string EcgLeadLabels(byte val)
        {
            string retVal = "Unknown";
            switch (val)
            {
                case 0x01:
                    retVal = "AAMI";
                    break;
                case 0x02:
                    retVal = "EC";
                    break;
            }
            return retVal;
        }
        #endregion Utility functions
    }
}
