/*
 * Maps a NoBreath event record between its domain object and XML, in two layouts chosen by the
 * static TdrProperties.XmlFileVersion. Version 4 and later group the last, alarm and resume breath
 * readings into nested elements with short names. Version 3 and earlier keep them as flat child
 * elements with prefixed names. ToXml always writes the nested layout, uses the version only to
 * name the root, and adds optional fields when TdrProperties.OptionalXml is set. FromXml picks a
 * private reader by version and fills a new NoBreath. It records any exception through
 * mediaInfo.AddException instead of throwing, so a failed read returns a partly filled object.
 */
using System;
using System.Xml.Linq;
using Domain;
using System.Globalization;

namespace XmlDomain
{
    public class NoBreathXmlMapper : XmlBase
    {
        // Version 4+ fields
        #region XName Constants
        public const string XNameNoBreath_v4 = "NoBreathEvt";
        public const string XNameDeviceEventCode = "DevEvtCode";
        public const string XNameTreatmentSummary = "TreatmentSummary";

        public const string XNameLastBreathTimeValid = "LastBreathTimeValid";

        /// <summary>
        /// Last, Alarm and Resume each hold the same five children, named Time, HrVal, HrRange,
        /// Spo2Val and Spo2Range, so one set of names serves all three groups.
        /// </summary>
        public const string XNameLastBreath = "Last";
        public const string XNameAlarm = "Alarm";
        public const string XNameResume = "Resume";
        public const string XNameTime = "Time";
        public const string XNameHrVal = "HrVal";
        public const string XNameHrRange = "HrRange";
        public const string XNameSpo2Val = "Spo2Val";
        public const string XNameSpo2Range = "Spo2Range";
        #endregion
        

        // Version <=3 fields
        #region XName Constants
        public const string XNameNoBreath_v3 = "NoBreath";
        /// <summary>
        /// Flat names for the version 3 and earlier layout; each reading carries its group as a
        /// prefix, such as AlarmBreathHrValue.
        /// </summary>
        public const string XNameDeviceEventCode_v3 = "DeviceEventCode";
        public const string XNameAccessLevel_v3 = "AccessLevel";
        public const string XNameTreatmentSummary_v3 = "TreatmentSummary";

        public const string XNameLastBreathTime_v3 = "LastBreathTime";
        public const string XNameLastBreathTimeValid_v3 = "LastBreathTimeValid";
        public const string XNameLastBreathHrValue_v3 = "LastBreathHrValue";
        public const string XNameLastBreathHrRange_v3 = "LastBreathHrRange";
        public const string XNameLastBreathSpo2Value_v3 = "LastBreathSpo2Value";
        public const string XNameLastBreathSpo2Range_v3 = "LastBreathSpo2Range";

        public const string XNameAlarmBreathTime_v3 = "AlarmBreathTime";
        public const string XNameAlarmBreathHrValue_v3 = "AlarmBreathHrValue";
        public const string XNameAlarmBreathHrRange_v3 = "AlarmBreathHrRange";
        public const string XNameAlarmBreathSpo2Value_v3 = "AlarmBreathSpo2Value";
        public const string XNameAlarmBreathSpo2Range_v3 = "AlarmBreathSpo2Range";

        public const string XNameResumeBreathTime_v3 = "ResumeBreathTime";
        public const string XNameResumeBreathHrValue_v3 = "ResumeBreathHrValue";
        public const string XNameResumeBreathHrRange_v3 = "ResumeBreathHrRange";
        public const string XNameResumeBreathSpo2Value_v3 = "ResumeBreathSpo2Value";
        public const string XNameResumeBreathSpo2Range_v3 = "ResumeBreathSpo2Range";
        #endregion

        /// <summary>
        /// The root name is chosen on every access from XmlFileVersion: 3 or lower gives NoBreath,
        /// and anything higher gives NoBreathEvt.
        /// </summary>
        public static string XNameNoBreath
        {
            get
            {
                if (TdrProperties.XmlFileVersion <= 3)
                {
                    return XNameNoBreath_v3;
                }
                else
                {
                    return XNameNoBreath_v4;
                }
            }
        }

        public static XElement ToXml(NoBreath dobj, IMediaInfo mediaInfo)
        {
            XElement root = new XElement(XNameNoBreath);
            try
            {
                // The TdrRecVer attribute and the device event and treatment summary elements are
                // written only when OptionalXml is set; the version 4 reader passes a fallback
                // value for each of them.
                if (TdrProperties.OptionalXml)
                {
                    root.Add(new XAttribute("TdrRecVer", dobj.Header.RecordVersion));
                }
                root.Add(StandardHeaderXmlMapper.ToXml(dobj.Header, dobj.Case, mediaInfo));
                // XidCode is written as eight uppercase hex digits, so 255 becomes 000000FF; both
                // readers parse it back with NumberStyles.HexNumber.
                root.Add(new XElement("XidCode", dobj.XidCode.ToString("X8")));

                if (TdrProperties.OptionalXml)
                {
                    root.Add(new XElement(XNameDeviceEventCode, dobj.DeviceEventCode));
                    root.Add(ValidXmlBool(XNameTreatmentSummary, dobj.TreatmentSummary, false));
                }

                root.Add(new XElement(XNameLastBreathTimeValid, dobj.LastBreathTimeValid.ToString()));

                XElement last = new XElement(XNameLastBreath);
                // Times are written with the invariant culture in a fixed pattern that holds only
                // hundredths of a second, so finer DateTime precision is not kept.
                last.Add(new XElement(XNameTime, dobj.LastBreathDateTime.ToString("yyyy-MM-ddTHH:mm:ss.ff", CultureInfo.InvariantCulture)));
                last.Add(new XElement(XNameHrVal, dobj.LastBreathHrValue.ToString()));
                last.Add(new XElement(XNameHrRange, dobj.LastBreathHrRange.ToString()));
                last.Add(new XElement(XNameSpo2Val, dobj.LastBreathSpo2Value.ToString()));
                last.Add(new XElement(XNameSpo2Range, dobj.LastBreathSpo2Range.ToString()));

                root.Add(last);

                // The alarm and resume groups repeat the last-breath layout field for field, which
                // lets FromXmlV4Plus read all three groups with the same child names.
                XElement alarm = new XElement(XNameAlarm);
                alarm.Add(new XElement(XNameTime, dobj.AlarmBreathDateTime.ToString("yyyy-MM-ddTHH:mm:ss.ff", CultureInfo.InvariantCulture)));
                alarm.Add(new XElement(XNameHrVal, dobj.AlarmBreathHrValue.ToString()));
                alarm.Add(new XElement(XNameHrRange, dobj.AlarmBreathHrRange.ToString()));
                alarm.Add(new XElement(XNameSpo2Val, dobj.AlarmBreathSpo2Value.ToString()));
                alarm.Add(new XElement(XNameSpo2Range, dobj.AlarmBreathSpo2Range.ToString()));

                root.Add(alarm);


                XElement resume = new XElement(XNameResume);
                resume.Add(new XElement(XNameTime, dobj.ResumeBreathDateTime.ToString("yyyy-MM-ddTHH:mm:ss.ff", CultureInfo.InvariantCulture)));
                resume.Add(new XElement(XNameHrVal, dobj.ResumeBreathHrValue.ToString()));
                resume.Add(new XElement(XNameHrRange, dobj.ResumeBreathHrRange.ToString()));
                resume.Add(new XElement(XNameSpo2Val, dobj.ResumeBreathSpo2Value.ToString()));
                resume.Add(new XElement(XNameSpo2Range, dobj.ResumeBreathSpo2Range.ToString()));

                root.Add(resume);
            }
            catch (Exception ex)
            {
                // After the exception is recorded, the root is returned holding only the children
                // added before the failure.
                mediaInfo.AddException(ex);
            }

            return root;
        }

        public static NoBreath FromXml(XElement xml, IMediaInfo mediaInfo)
        {
            // The en-US provider is used only by the ParseExact calls in the version 3 reader.
            IFormatProvider iFormatProvider = new CultureInfo("en-US");
            NoBreath dobj = new NoBreath();
            try
            {
                // XmlFileVersion is read at call time, so it must match the file being read; ToXml
                // names its root from the same setting.
                if (TdrProperties.XmlFileVersion > 3)
                {
                    FromXmlV4Plus(xml, mediaInfo, dobj);
                }
                else
                {
                    FromXmlV3Minus(xml, mediaInfo, iFormatProvider, dobj);
                }
            }
            catch (Exception ex)
            {
                mediaInfo.AddException(ex);
            }

            return dobj;
        }

        private static void FromXmlV4Plus(XElement xml, IMediaInfo mediaInfo, NoBreath dobj)
        {
            dobj.Header = StandardHeaderXmlMapper.FromXml(xml.Element(StandardHeaderXmlMapper.XNameStandardHeader), mediaInfo);
            // The record id is set from the record type here rather than read from the XML.
            dobj.Header.RecordId = RecordId.NoBreath;
            // TdrRecVer is read through GetAttr with "1" as the fallback. byte.Parse accepts only
            // 0 to 255 and throws on anything else, and FromXml records that exception.
            dobj.Header.RecordVersion = byte.Parse(GetAttr(xml, "TdrRecVer", "1"));
            // This reverses the X8 format, so "000000FF" gives 255.
            dobj.XidCode = UInt32.Parse(GetValue(xml, "XidCode", "0"), System.Globalization.NumberStyles.HexNumber);

            dobj.DeviceEventCode = UInt32.Parse(GetValue(xml, XNameDeviceEventCode, "0"));
            // The boolean element becomes 1 or 0 in the ushort field, with false passed as the
            // fallback.
            dobj.TreatmentSummary = GetBoolValue(xml, XNameTreatmentSummary, false) ? (ushort)1 : (ushort)0;

            dobj.LastBreathTimeValid = UInt32.Parse(GetValue(xml, XNameLastBreathTimeValid, "0"));

            // Each group element is fetched once and its five children are read from it, with
            // "1970-01-01T00:00:00.00" as the fallback time string.
            XElement last = xml.Element(XNameLastBreath);
            string valTimeStr = GetValue(last, XNameTime, "1970-01-01T00:00:00.00");
            dobj.LastBreathDateTime = ConversionUtil.XmlToDateTime(valTimeStr, true);
            // Int16.Parse accepts -32768 to 32767, and a larger value throws an OverflowException.
            // That stops the read at this field and leaves every later field as the new NoBreath
            // set it.
            dobj.LastBreathHrValue = Int16.Parse(GetValue(last, XNameHrVal, "0"));
            dobj.LastBreathHrRange = Int16.Parse(GetValue(last, XNameHrRange, "0"));
            dobj.LastBreathSpo2Value = Int16.Parse(GetValue(last, XNameSpo2Val, "0"));
            dobj.LastBreathSpo2Range = Int16.Parse(GetValue(last, XNameSpo2Range, "0"));

            XElement alarm = xml.Element(XNameAlarm);
            valTimeStr = GetValue(alarm, XNameTime, "1970-01-01T00:00:00.00");
            dobj.AlarmBreathDateTime = ConversionUtil.XmlToDateTime(valTimeStr, true);
            dobj.AlarmBreathHrValue = Int16.Parse(GetValue(alarm, XNameHrVal, "0"));
            dobj.AlarmBreathHrRange = Int16.Parse(GetValue(alarm, XNameHrRange, "0"));
            dobj.AlarmBreathSpo2Value = Int16.Parse(GetValue(alarm, XNameSpo2Val, "0"));
            dobj.AlarmBreathSpo2Range = Int16.Parse(GetValue(alarm, XNameSpo2Range, "0"));

            XElement resume = xml.Element(XNameResume);
            valTimeStr = GetValue(resume, XNameTime, "1970-01-01T00:00:00.00");
            dobj.ResumeBreathDateTime = ConversionUtil.XmlToDateTime(valTimeStr, true);
            dobj.ResumeBreathHrValue = Int16.Parse(GetValue(resume, XNameHrVal, "0"));
            dobj.ResumeBreathHrRange = Int16.Parse(GetValue(resume, XNameHrRange, "0"));
            dobj.ResumeBreathSpo2Value = Int16.Parse(GetValue(resume, XNameSpo2Val, "0"));
            dobj.ResumeBreathSpo2Range = Int16.Parse(GetValue(resume, XNameSpo2Range, "0"));

        }

        private static void FromXmlV3Minus(XElement xml, IMediaInfo mediaInfo, IFormatProvider iFormatProvider, NoBreath dobj)
        {
            dobj.Header = StandardHeaderXmlMapper.FromXml(xml.Element("StandardHeader"), mediaInfo);
            // The version 3 layout carries the record id and version as root attributes. If either
            // is missing, Attribute returns null, .Value throws, and FromXml records the
            // exception.
            dobj.Header.RecordId = byte.Parse(xml.Attribute("RecordId").Value);
            dobj.Header.RecordVersion = byte.Parse(xml.Attribute("RecordVersion").Value);

            dobj.DeviceEventCode = UInt32.Parse(GetValue(xml, XNameDeviceEventCode_v3, "0"));
            dobj.XidCode = UInt32.Parse(GetValue(xml, "XidCode", "0"), System.Globalization.NumberStyles.HexNumber);

            string valStr = GetValue(xml, XNameLastBreathTime_v3, "1970-01-01T00:00:00.00");
            // ParseExact needs the exact pattern, including two fractional digits, so a time
            // written without the .ff part throws a FormatException.
            dobj.LastBreathDateTime = DateTime.ParseExact(valStr, "yyyy-MM-ddTHH:mm:ss.ff", iFormatProvider);
            dobj.LastBreathTimeValid = UInt32.Parse(GetValue(xml, XNameLastBreathTimeValid_v3, "0"));
            dobj.LastBreathHrValue = Int16.Parse(GetValue(xml, XNameLastBreathHrValue_v3, "0"));
            dobj.LastBreathHrRange = Int16.Parse(GetValue(xml, XNameLastBreathHrRange_v3, "0"));
            dobj.LastBreathSpo2Value = Int16.Parse(GetValue(xml, XNameLastBreathSpo2Value_v3, "0"));
            dobj.LastBreathSpo2Range = Int16.Parse(GetValue(xml, XNameLastBreathSpo2Range_v3, "0"));

            valStr = GetValue(xml, XNameAlarmBreathTime_v3, "1970-01-01T00:00:00.00");
            dobj.AlarmBreathDateTime = DateTime.ParseExact(valStr, "yyyy-MM-ddTHH:mm:ss.ff", iFormatProvider);
            dobj.AlarmBreathHrValue = Int16.Parse(GetValue(xml, XNameAlarmBreathHrValue_v3, "0"));
            dobj.AlarmBreathHrRange = Int16.Parse(GetValue(xml, XNameAlarmBreathHrRange_v3, "0"));
            dobj.AlarmBreathSpo2Value = Int16.Parse(GetValue(xml, XNameAlarmBreathSpo2Value_v3, "0"));
            dobj.AlarmBreathSpo2Range = Int16.Parse(GetValue(xml, XNameAlarmBreathSpo2Range_v3, "0"));

            // Resume readings follow the same prefixed scheme as the last and alarm groups, each
            // with its own time and four readings.
            valStr = GetValue(xml, XNameResumeBreathTime_v3, "1970-01-01T00:00:00.00");
            dobj.ResumeBreathDateTime = DateTime.ParseExact(valStr, "yyyy-MM-ddTHH:mm:ss.ff", iFormatProvider);
            dobj.ResumeBreathHrValue = Int16.Parse(GetValue(xml, XNameResumeBreathHrValue_v3, "0"));
            dobj.ResumeBreathHrRange = Int16.Parse(GetValue(xml, XNameResumeBreathHrRange_v3, "0"));
            dobj.ResumeBreathSpo2Value = Int16.Parse(GetValue(xml, XNameResumeBreathSpo2Value_v3, "0"));
            dobj.ResumeBreathSpo2Range = Int16.Parse(GetValue(xml, XNameResumeBreathSpo2Range_v3, "0"));
        }
    }
}
