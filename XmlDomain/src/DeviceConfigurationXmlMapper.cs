/*
 * Maps a DeviceConfiguration record to and from XML, choosing the read path by the global
 * TdrProperties.XmlFileVersion setting. ToXml has no version branch and writes one layout: the
 * standard header, serial number and product ID, a nested option block with one flag element per
 * option, locale and contact settings, and a nested software version block. FromXml sends file
 * versions above 3 to FromXmlV4Plus, which reads that same layout, and versions 3 and below to
 * FromXmlV3Minus, which reads a flat layout with a packed hexadecimal option value and fields that
 * depend on the record version. Both public methods catch any exception, report it through
 * IMediaInfo.AddException and return whatever was filled in before the failure.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using Domain;
using System.Globalization;

namespace XmlDomain
{
    /// <summary>
    /// This class is used to convert a DeviceConfiguration object into an XML string, and conversely, to convert a DeviceConfiguration XML
    /// string into a DeviceConfiguration object.
    /// </summary>
    public class DeviceConfigurationXmlMapper : XmlBase
    {
        // not-version-specific element names
        public const String XNameDeviceConfiguration_v4 = "DeviceConfiguration"; // v3 and v4
        /// <summary>
        /// Element names for the layout that ToXml writes and FromXmlV4Plus reads; the option names
        /// are children of OptionConfig and the version names are children of SoftwareVersions.
        /// </summary>
        public const String XNameDeviceSerialNumber = "DeviceSerialNumber";
        public const String XNameDeviceProductId = "ProductType";
        public const string XNameFacility = "Facility";
        public const string XNameDept = "Dept"; 
        public const String XNameUnitId = "UnitId"; 
        public const String XNameContactName = "ContactName";
        public const String XNameContactPhone = "ContactPhone";
        public const String XNameTimeZone = "TimeZone"; 
        public const String XNameRegulatorySetting = "RegulatorySetting";
        public const String XNameLanguage = "Language"; 
        public const String XNameTimeFormat = "TimeFormat"; 
        public const String XNameDateFormat = "DateFormat";
        public const String XNameDecimalFormat = "DecimalFormat"; 
        public const String XNameEcgLeadLabels = "EcgLeadLabels";
        public const String XNameSoftwareVersions = "SoftwareVersions"; // v4
        public const String XNamePpVersion = "PpSwVer"; // v4
        public const String XNameMpVersion = "MpSwVer"; // v4
        public const String XNameCpVersion = "CpSwVer"; // v4 (but not used)
        public const String XNameHc08Version = "Hc08SwVer"; // v4
        public const String XNamePdSoftwareVersion = "PdSwVer"; // v4
        public const String XNameFpgaVersion = "FpgaSwVer"; // v4
        public const String XNameOptionConfiguration = "OptionConfig"; // v4
        public const String XNameOptDefibEcg1Lead = "DefibEcg1Lead"; // v4
        public const String XNameOptEcg3or5Lead = "Ecg3or5Lead"; // v4
        public const String XNameOptEcg12Lead = "Ecg12Lead"; // v4
        public const String XNameOptImpResp = "ImpResp"; // v4
        public const String XNameOptSpo2 = "Spo2"; // v4
        public const String XNameOptTemp = "Temp"; // v4
        public const String XNameOptIbp2 = "Ibp2"; // v4
        public const String XNameOptIbp3 = "Ibp3"; // v4
        public const String XNameOptNibp = "Nibp"; // v4
        public const String XNameOptCo2 = "Co2"; // v4
        public const String XNameOptDefibPaceWPaddleEcg = "DefibPaceWPaddleEcg"; // v4
        public const String XNameOptSaed = "Saed"; // v4
        public const String XNameOptPrt = "Prt"; // v4
        public const String XNameOptWifiConn = "WifiConn"; // v4
        public const String XNameOptBtConn = "BtConn"; // v4
        public const String XNameOptExtDisp = "ExtDisp"; // v4
        public const String XNameOptEcg1LeadAnalysis = "Ecg1LeadAnalysis"; // v4
        public const String XNameOptEcg12LeadAnalysis = "Ecg12LeadAnalysis"; // v4
        public const String XNameOptEcgLtaMon = "EcgLtaMon"; // v4
        public const String XNameOptEcgStSegMon = "EcgStSegMon"; // v4

        /// <summary>
        /// Element names read only by FromXmlV3Minus, where every field sits directly under the
        /// root, including a single software version string and a single option value.
        /// </summary>
        public const String XNameDeviceConfiguration_v3 = "DeviceConfiguration";
        public const String XNameDeviceSerialNumber_v3 = "DeviceSerialNumber";
        public const String XNameDeviceSoftwareVersion_v3 = "DeviceSoftwareVersion";
        public const String XNameDeviceProductId_v3 = "DeviceProductId";
        public const String XNameOptionConfiguration_v3 = "OptionConfiguration";
        public const string XNameFacility_v3 = "Facility";
        public const string XNameDept_v3 = "Dept";
        public const String XNameUnitId_v3 = "UnitId";
        public const String XNameContactName_v3 = "ContactName";
        public const String XNameContactPhone_v3 = "ContactPhone";
        public const String XNameTimeZone_v3 = "TimeZone";
        public const String XNameRegulatorySetting_v3 = "RegulatorySetting";
        public const String XNameLanguage_v3 = "Language";
        public const String XNameTimeFormat_v3 = "TimeFormat";
        public const String XNameDateFormat_v3 = "DateFormat";
        public const String XNameDecimalFormat_v3 = "DecimalFormat";
        public const String XNameEcgLeadLabels_v3 = "EcgLeadLabels";
        public const String XNameFpgaVersion_v3 = "FpgaVersion";
        public const String XNamePdSoftwareVersion_v3 = "PdSoftwareVersion";
        public const String XNameHc08Version_v3 = "Hc08Version";
        /// <summary>
        /// ProductIdPropaqMd1or2 is the product ID written in place of zero and mapped back to zero
        /// on read; the two time format codes are the stored values for 12-hour and 24-hour clocks.
        /// </summary>
        public const UInt16 ProductIdPropaqMd1or2 = 1;
        public const UInt16 TimeFormat12Hour = 1;
        public const UInt16 TimeFormat24Hour = 2;

        // XML element names that are version specific
        public static String XNameDeviceConfiguration
        {
            // Returns the v3 name for file versions 3 and below and the v4 name otherwise; ToXml
            // uses it for the root element.
            get { return (TdrProperties.XmlFileVersion <= 3) ? XNameDeviceConfiguration_v3 : XNameDeviceConfiguration_v4; }
        }

        // Methods

        /// <summary>
        /// Convert this Domain object to XML &lt;DeviceConfiguration&gt; element
        /// </summary>
        public static XElement ToXml(DeviceConfiguration dobj, IMediaInfo mediaInfo)
        {
            // The root element is created before the try block so the caller gets an element even
            // when a later step throws; children added before the failure stay in it.
            var result = new XElement(XNameDeviceConfiguration);
            try
            {
                if (TdrProperties.OptionalXml)
                {
                    result.Add(new XAttribute("TdrRecVer", dobj.Header.RecordVersion));
                }
                result.Add(StandardHeaderXmlMapper.ToXml(dobj.Header, dobj.Case, mediaInfo));
                result.Add(ValidXmlString(XNameDeviceSerialNumber, dobj.DeviceSerialNumber));
                //TTP 5176 Legit configuration files may have a product ID of zero. Servicer workstation
                //is updating these to a value of 1. When bad configuration files are received, they will
                //contain a value of an empty string.
                result.Add(new XElement(XNameDeviceProductId,
                  dobj.DeviceProductId == 0 ? ProductIdPropaqMd1or2 : dobj.DeviceProductId));

                // Option configuration
                var cfgElem = new XElement(XNameOptionConfiguration);
                // Each option flag becomes its own child element holding the property value;
                // FromXmlV4Plus reads the same names back with GetBoolValue, passing false as the
                // fallback.
                cfgElem.Add(new XElement(XNameOptDefibEcg1Lead, dobj.OptionConfigDefibEcg1Lead));
                cfgElem.Add(new XElement(XNameOptEcg3or5Lead, dobj.OptionConfigEcg3or5Lead));
                cfgElem.Add(new XElement(XNameOptEcg12Lead, dobj.OptionConfigEcg12Lead));
                cfgElem.Add(new XElement(XNameOptImpResp, dobj.OptionConfigImpResp));
                cfgElem.Add(new XElement(XNameOptSpo2, dobj.OptionConfigSpo2));
                cfgElem.Add(new XElement(XNameOptTemp, dobj.OptionConfigTemp));
                cfgElem.Add(new XElement(XNameOptIbp2, dobj.OptionConfigIbp2));
                cfgElem.Add(new XElement(XNameOptIbp3, dobj.OptionConfigIbp3));
                cfgElem.Add(new XElement(XNameOptNibp, dobj.OptionConfigNibp));
                cfgElem.Add(new XElement(XNameOptCo2, dobj.OptionConfigCo2));
                cfgElem.Add(new XElement(XNameOptDefibPaceWPaddleEcg, dobj.OptionConfigDefibPaceWPaddleEcg));
                cfgElem.Add(new XElement(XNameOptSaed, dobj.OptionConfigSaed));
                cfgElem.Add(new XElement(XNameOptPrt, dobj.OptionConfigPrt));
                cfgElem.Add(new XElement(XNameOptWifiConn, dobj.OptionConfigWifiConn));
                cfgElem.Add(new XElement(XNameOptBtConn, dobj.OptionConfigBtConn));
                cfgElem.Add(new XElement(XNameOptExtDisp, dobj.OptionConfigExtDisp));
                cfgElem.Add(new XElement(XNameOptEcg1LeadAnalysis, dobj.OptionConfigEcg1LeadAnalysis));
                cfgElem.Add(new XElement(XNameOptEcg12LeadAnalysis, dobj.OptionConfigEcg12LeadAnalysis));
                cfgElem.Add(new XElement(XNameOptEcgLtaMon, dobj.OptionConfigEcgLtaMon));
                cfgElem.Add(new XElement(XNameOptEcgStSegMon, dobj.OptionConfigEcgStSegMon));
                result.Add(cfgElem);
                // Additional configuration
                result.Add(ValidXmlString(XNameFacility,dobj.Facility));
                result.Add(ValidXmlString(XNameDept,dobj.Dept));
                result.Add(ValidXmlString(XNameUnitId,dobj.UnitId));
                result.Add(ValidXmlString(XNameContactName,dobj.ContactName));
                result.Add(ValidXmlString(XNameContactPhone, dobj.ContactPhone));
                // TimeZone, RegulatorySetting, Language and the remaining format fields are
                // written as raw numbers; of these only the time format is translated.
                result.Add(new XElement(XNameTimeZone, dobj.TimeZone));
                result.Add(new XElement(XNameRegulatorySetting, dobj.RegulatorySetting));
                result.Add(new XElement(XNameLanguage, dobj.Language));
                // The domain stores the clock as 12 or 24 while the XML stores a code: 12 is
                // written as 1, and any other value, such as 24 or 0, is written as 2;
                // FromXmlV4Plus reverses this mapping.
                result.Add(new XElement(XNameTimeFormat,
                  dobj.TimeFormat == 12 ? TimeFormat12Hour : TimeFormat24Hour));
                result.Add(new XElement(XNameDateFormat, dobj.DateFormat));
                result.Add(new XElement(XNameDecimalFormat, dobj.DecimalFormat));
                result.Add(new XElement(XNameEcgLeadLabels, dobj.EcgLeadLabels));
                // Software Versions
                var swVersions = new XElement(XNameSoftwareVersions);
                //TTP 6126 Currently we are not supporting MP on PPU and therefore Main Ver and PU Ver will be the same.
                swVersions.Add(ValidXmlString(XNamePpVersion,dobj.DeviceSoftwareVersion));
                // The same DeviceSoftwareVersion is written as both the PpSwVer and MpSwVer
                // values; on read only PpSwVer is used, so MpSwVer carries no separate data.
                swVersions.Add(ValidXmlString(XNameMpVersion, dobj.DeviceSoftwareVersion));
                // CpSwVer is written as an empty element and is not read back by either reader.
                swVersions.Add(new XElement(XNameCpVersion));
                swVersions.Add(ValidXmlString(XNameHc08Version,dobj.Hc08Version));
                swVersions.Add(ValidXmlString(XNamePdSoftwareVersion,dobj.PdSoftwareVersion));
                swVersions.Add(ValidXmlString(XNameFpgaVersion,dobj.FpgaVersion));
                result.Add(swVersions);
            }
            catch (Exception ex)
            {
                // A failure here leaves the remaining elements unwritten; the partly filled
                // element is still returned below.
                mediaInfo.AddException(ex);
            }
            return result;
        }

        /// <summary>
        /// Create from XML &lt;DeviceConfiguration&gt; element
        /// </summary>
        public static DeviceConfiguration FromXml(XElement xml, IMediaInfo mediaInfo)
        {
            // The result object is created before dispatch so it is returned, partly filled, even
            // if the version-specific reader throws.
            var result = new DeviceConfiguration();
            try
            {
                // The branch depends on the global file version setting, not on anything in the
                // element itself, so that setting must match the XML being read.
                if (TdrProperties.XmlFileVersion > 3)
                {
                    FromXmlV4Plus(xml, mediaInfo, result);
                }
                else
                {
                    FromXmlV3Minus(xml, mediaInfo, result);
                }
            }
            catch (Exception ex)
            {
                mediaInfo.AddException(ex);
            }
            return result;
        }

        // new version 4 and later
        static void FromXmlV4Plus(XElement xml, IMediaInfo mediaInfo, DeviceConfiguration dobj)
        {
            // The header is read first and RecordId is then overwritten, so the record is tagged
            // as DeviceConfiguration whatever the header element held; the TdrRecVer attribute is
            // parsed with "2" passed as the fallback.
            dobj.Header = StandardHeaderXmlMapper.FromXml(xml.Element(StandardHeaderXmlMapper.XNameStandardHeader),mediaInfo);
            dobj.Header.RecordId = RecordId.DeviceConfiguration;
            dobj.Header.RecordVersion = Byte.Parse(XmlBase.GetAttr(xml, "TdrRecVer", "2"));
            dobj.DeviceSerialNumber = XmlBase.GetValue(xml, "DeviceSerialNumber", "");
            // Round trip example: an ID of 0 is written as 1 by ToXml and read back here as 0,
            // while an ID of 5 passes through unchanged; any stored 1 reads as 0.
            dobj.DeviceProductId = UInt16.Parse(XmlBase.GetValue(xml, XNameDeviceProductId, "0"));
            // product ID zero from legacy devices was written as 1; restore it to zero
            if (dobj.DeviceProductId == ProductIdPropaqMd1or2)
            {
                dobj.DeviceProductId = 0;
            }
            // When the OptionConfig element is missing, every option flag keeps the value it had
            // on the newly created DeviceConfiguration object.
            var cfgElem = xml.Element(XNameOptionConfiguration);
            if (cfgElem != null)
            {
                dobj.OptionConfigDefibEcg1Lead = XmlBase.GetBoolValue(cfgElem, XNameOptDefibEcg1Lead, false);
                dobj.OptionConfigEcg3or5Lead = XmlBase.GetBoolValue(cfgElem, XNameOptEcg3or5Lead, false);
                dobj.OptionConfigEcg12Lead = XmlBase.GetBoolValue(cfgElem, XNameOptEcg12Lead, false);
                dobj.OptionConfigImpResp = XmlBase.GetBoolValue(cfgElem, XNameOptImpResp, false);
                dobj.OptionConfigSpo2 = XmlBase.GetBoolValue(cfgElem, XNameOptSpo2, false);
                dobj.OptionConfigTemp = XmlBase.GetBoolValue(cfgElem, XNameOptTemp, false);
                dobj.OptionConfigIbp2 = XmlBase.GetBoolValue(cfgElem, XNameOptIbp2, false);
                dobj.OptionConfigIbp3 = XmlBase.GetBoolValue(cfgElem, XNameOptIbp3, false);
                dobj.OptionConfigNibp = XmlBase.GetBoolValue(cfgElem, XNameOptNibp, false);
                dobj.OptionConfigCo2 = XmlBase.GetBoolValue(cfgElem, XNameOptCo2, false);
                dobj.OptionConfigDefibPaceWPaddleEcg = XmlBase.GetBoolValue(cfgElem, XNameOptDefibPaceWPaddleEcg, false);
                dobj.OptionConfigSaed = XmlBase.GetBoolValue(cfgElem, XNameOptSaed, false);
                dobj.OptionConfigPrt = XmlBase.GetBoolValue(cfgElem, XNameOptPrt, false);
                dobj.OptionConfigWifiConn = XmlBase.GetBoolValue(cfgElem, XNameOptWifiConn, false);
                dobj.OptionConfigBtConn = XmlBase.GetBoolValue(cfgElem, XNameOptBtConn, false);
                dobj.OptionConfigExtDisp = XmlBase.GetBoolValue(cfgElem, XNameOptExtDisp, false);
                dobj.OptionConfigEcg1LeadAnalysis = XmlBase.GetBoolValue(cfgElem, XNameOptEcg1LeadAnalysis, false);
                dobj.OptionConfigEcg12LeadAnalysis = XmlBase.GetBoolValue(cfgElem, XNameOptEcg12LeadAnalysis, false);
                dobj.OptionConfigEcgLtaMon = XmlBase.GetBoolValue(cfgElem, XNameOptEcgLtaMon, false);
                dobj.OptionConfigEcgStSegMon = XmlBase.GetBoolValue(cfgElem, XNameOptEcgStSegMon, false);
            }
            // Text fields pass an empty string as the GetValue fallback, while numeric fields pass
            // "0" and are parsed with the width of their property, so out-of-range text such as
            // 300 for a Byte throws OverflowException and ends the read at that field.
            dobj.Facility = XmlBase.GetValue(xml, XNameFacility, "");
            dobj.Dept = XmlBase.GetValue(xml, XNameDept, "");
            dobj.UnitId = XmlBase.GetValue(xml, XNameUnitId, "");
            dobj.ContactName = XmlBase.GetValue(xml, XNameContactName, "");
            dobj.ContactPhone = XmlBase.GetValue(xml, XNameContactPhone, "");
            // TimeZone is parsed as a signed Int16, so negative values are accepted.
            dobj.TimeZone = Int16.Parse(XmlBase.GetValue(xml, XNameTimeZone, "0"));
            dobj.RegulatorySetting = Byte.Parse(XmlBase.GetValue(xml, XNameRegulatorySetting, "0"));
            dobj.Language = Byte.Parse(XmlBase.GetValue(xml, XNameLanguage, "0"));
            // Code 1 gives 12 and every other code, including 2 and the "0" fallback, gives 24.
            Byte tmpTimeFormat = Byte.Parse(XmlBase.GetValue(xml, XNameTimeFormat, "0"));
            dobj.TimeFormat = (Byte)((tmpTimeFormat == TimeFormat12Hour)
              ? 12
              : 24);
            dobj.DateFormat = Byte.Parse(XmlBase.GetValue(xml, XNameDateFormat, "0"));
            dobj.DecimalFormat = Byte.Parse(XmlBase.GetValue(xml, XNameDecimalFormat, "0"));
            dobj.EcgLeadLabels = Byte.Parse(XmlBase.GetValue(xml, XNameEcgLeadLabels, "0"));
            // Software versions
            var swElem = xml.Element(XNameSoftwareVersions);
            // Only PpSwVer is read back into DeviceSoftwareVersion; MpSwVer and CpSwVer are not
            // read.
            dobj.DeviceSoftwareVersion = XmlBase.GetValue(swElem, XNamePpVersion, "");
            dobj.Hc08Version = XmlBase.GetValue(swElem, XNameHc08Version, "");
            dobj.PdSoftwareVersion = XmlBase.GetValue(swElem, XNamePdSoftwareVersion, "");
            dobj.FpgaVersion = XmlBase.GetValue(swElem, XNameFpgaVersion, "");
        }

        // old version 3 and earlier
        static void FromXmlV3Minus(XElement xml, IMediaInfo mediaInfo, DeviceConfiguration dobj)
        {
            // The v3 layout carries RecordId and RecordVersion as attributes of the root, so both
            // header values come from the file instead of being fixed in code.
            dobj.Header = StandardHeaderXmlMapper.FromXml(
                xml.Element("StandardHeader"), mediaInfo);
            // Attribute returns null when the attribute is missing, so reading Value throws
            // NullReferenceException, which FromXml catches and reports, leaving the later fields
            // unset.
            dobj.Header.RecordId = Byte.Parse(xml.Attribute("RecordId").Value);
            dobj.Header.RecordVersion = Byte.Parse(xml.Attribute("RecordVersion").Value);
            dobj.DeviceSerialNumber = XmlBase.GetValue(xml, "DeviceSerialNumber", "");
            dobj.DeviceSoftwareVersion = XmlBase.GetValue(xml, XNameDeviceSoftwareVersion_v3, "");
            dobj.DeviceProductId = UInt16.Parse(XmlBase.GetValue(xml, XNameDeviceProductId_v3, "0"));
            // The v3 options are one packed value parsed as hexadecimal, for example "1A" gives
            // 26; the individual option flag properties are not assigned here.
            dobj.OptionConfiguration = UInt32.Parse(XmlBase.GetValue(xml, XNameOptionConfiguration_v3, "0"), System.Globalization.NumberStyles.HexNumber);
            dobj.Facility = XmlBase.GetValue(xml, XNameFacility_v3, "");
            dobj.Dept = XmlBase.GetValue(xml, XNameDept_v3, "");
            dobj.UnitId = XmlBase.GetValue(xml, XNameUnitId_v3, "");
            dobj.ContactName = XmlBase.GetValue(xml, XNameContactName_v3, "");
            dobj.ContactPhone = XmlBase.GetValue(xml, XNameContactPhone_v3, "");
            dobj.TimeZone = Int16.Parse(XmlBase.GetValue(xml, XNameTimeZone_v3, "0"));
            dobj.RegulatorySetting = Byte.Parse(XmlBase.GetValue(xml, XNameRegulatorySetting_v3, "0"));
            dobj.Language = Byte.Parse(XmlBase.GetValue(xml, XNameLanguage_v3, "0"));
            // Unlike the v4 path, the v3 time format is stored as read, with no mapping between
            // codes and 12 or 24.
            dobj.TimeFormat = Byte.Parse(XmlBase.GetValue(xml, XNameTimeFormat_v3, "0"));
            dobj.DateFormat = Byte.Parse(XmlBase.GetValue(xml, XNameDateFormat_v3, "0"));
            dobj.DecimalFormat = Byte.Parse(XmlBase.GetValue(xml, XNameDecimalFormat_v3, "0"));
            dobj.EcgLeadLabels = Byte.Parse(XmlBase.GetValue(xml, XNameEcgLeadLabels_v3, "0"));
            // Record Versions after the first had these fields added
            if (dobj.Header.RecordVersion > 1)
            {
                // For record version 0 or 1 these three properties are not read and keep the
                // values the new object started with.
                dobj.FpgaVersion = XmlBase.GetValue(xml, XNameFpgaVersion_v3, "");
                dobj.PdSoftwareVersion = XmlBase.GetValue(xml, XNamePdSoftwareVersion_v3, "");
                dobj.Hc08Version = XmlBase.GetValue(xml, XNameHc08Version_v3, "");
            }
        }

    }
}
