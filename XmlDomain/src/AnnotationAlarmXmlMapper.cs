/*
 * Converts Domain.AnnotationAlarm records to and from XML elements, with element names and layout
 * chosen by TdrProperties.XmlFileVersion. Versions 3 and lower use a flat layout, with limits,
 * units and source label as plain child elements. Later versions nest the limits in an AlarmLimits
 * block and add a DataSrc element. ToXml always writes the nested layout under whichever root name
 * the version selects, adding its optional parts only when TdrProperties.OptionalXml is set.
 * FromXml reads the standard header first, then passes the rest to the reader for the current file
 * version.
 */
using System;
using Domain;
using System.Xml.Linq;
using System.Linq;
using System.Globalization;

namespace XmlDomain
{
	public class AnnotationAlarmXmlMapper : XmlBase
	{
        private const string XNameAnnotationAlarm_v4 = "AlarmEvt";

        public const string XNameEventName = "EvtName";
        public const string XNameDeviceEventCode = "DevEvtCode";
        public const string XNameAccessLevel = "AccLvl";
        public const string XNameTreatmentSummary = "TreatmentSummary";
        public const string XNameValue = "Value";

        public const string XNameAnnotationAlarm_v3 = "AnnotationAlarm";
        public const string XNameDeviceEventCode_v3 = "DeviceEventCode";
        public const string XNameAccessLevel_v3 = "AccessLevel";
        public const string XNameTreatmentSummary_v3 = "TreatmentSummary";
        public const string XNameValue_v3 = "Value";
        public const string XNameUpperAlarmLimit_v3 = "UpperAlarmLimit";
        public const string XNameLowerAlarmLimit_v3 = "LowerAlarmLimit";
        public const string XNameScaleFactor_v3 = "ScaleFactor";
        public const string XNameUnits_v3 = "Units";
        public const string XNameSourceLabel_v3 = "SourceLabel";

        /// <summary>
        /// The root name is AnnotationAlarm for file version 3 or lower and AlarmEvt for anything
        /// higher.
        /// </summary>
        public static string XNameAnnotationAlarm
        {
            get
            {
                if (TdrProperties.XmlFileVersion <= 3)
                {
                    return XNameAnnotationAlarm_v3;
                }

                return XNameAnnotationAlarm_v4;
            }
        }

        /// <summary>
        /// Adds the header, XID code, value, limits and data source in order; if any step throws,
        /// the exception goes to mediaInfo and the element built so far is returned.
        /// </summary>
        public static XElement ToXml(Domain.AnnotationAlarm dobj, IMediaInfo mediaInfo)
        {
            var xml = new XElement(XNameAnnotationAlarm);

            try
            {
                if (TdrProperties.OptionalXml)
                {
                    xml.Add(new XAttribute("TdrRecVer", dobj.Header.RecordVersion));
                    xml.Add(new XAttribute(XNameEventName, dobj.RecordEventType.DisplayName));
                }

                xml.Add(StandardHeaderXmlMapper.ToXml(dobj.Header, dobj.Case, mediaInfo));
                // Written as eight uppercase hex digits, e.g. 26 becomes 0000001A, which the
                // NumberStyles.HexNumber parse in the readers turns back into 26.
                xml.Add(new XElement("XidCode", dobj.XidCode.ToString("X8")));
                if (TdrProperties.OptionalXml)
                {
                    xml.Add(new XElement(XNameDeviceEventCode, dobj.DeviceEventCode));
                    xml.Add(ValidXmlBool("TreatmentSummary", dobj.TreatmentSummary, false));
                }
                xml.Add(new XElement("Value", dobj.Value.ToString()));
                xml.Add(AlarmLimitsXml.ToXml(dobj.ScaleFactor, dobj.Units, dobj.UpperAlarmLimit, dobj.LowerAlarmLimit));

                AddDataSrc(xml, dobj.XidCode, dobj.SourceLabel);
            }
            catch (Exception ex)
            {
                mediaInfo.AddException(ex);
            }
            return xml;
        }
        /// <summary>
        /// Adds one data source child chosen by the event category of xidCode. Temperature and IBP
        /// convert the source label through their own SourceLabel enum mapping, and any other
        /// category gets an empty DataSrc element.
        /// </summary>
        private static void AddDataSrc(XElement xml, uint xidCode, short sourceLabel)
        {
            var dataSrc = new XElement("DataSrc");
            var eventType = TdrProperties.GetEventType(xidCode).Category;
            switch (eventType)
            {
                case "Temperature":
                    dataSrc = DataSourceXml.ToXml("TempDataSrc", (short)Domain.SourceLabel.GetTempEnum(sourceLabel));
                    break;
                case "IBP":
                    dataSrc = DataSourceXml.ToXml("IbpDataSrc", (short)Domain.SourceLabel.GetIbpEnum(sourceLabel));
                    break;
            }
            xml.Add(dataSrc);
        }

        /// <summary>
        /// Parse failures in either reader are not caught here, so they reach the caller.
        /// </summary>
        public static Domain.AnnotationAlarm FromXml(XElement xml, IMediaInfo mediaInfo)
        {
            var dobj = new Domain.AnnotationAlarm();
            dobj.Header = StandardHeaderXmlMapper.FromXml(xml.Element(StandardHeaderXmlMapper.XNameStandardHeader), mediaInfo);
            if (TdrProperties.XmlFileVersion > 3)
            {
                FromXmlV4Plus(xml, dobj);
            }
            else
            {
                FromXmlV3Minus(xml, dobj);
            }
            return dobj;
        }

        private static void FromXmlV4Plus(XElement xml, Domain.AnnotationAlarm dobj)
        {
            // The v4 layout carries no record id, so it is fixed to the AnnotationAlarm id.
            dobj.Header.RecordId = (ushort) RecordId.AnnotationAlarm;
            // The record version comes from the optional TdrRecVer attribute and defaults to 2
            // when ToXml left it out.
            dobj.Header.RecordVersion = (ushort)byte.Parse(GetAttr(xml, "TdrRecVer", "2"));

            dobj.XidCode = uint.Parse(GetValue(xml, "XidCode", "0"), NumberStyles.HexNumber);
            dobj.DeviceEventCode = uint.Parse(GetValue(xml, XNameDeviceEventCode, "0"));
            // The v4 element holds a boolean, which is mapped back to 1 for true and 0 for false.
            dobj.TreatmentSummary = (ushort)(GetBoolValue(xml, "TreatmentSummary", false) ? 1 : 0);
            dobj.Value = short.Parse(GetValue(xml, "Value", "0"));


            // Limits, scale factor and units come from the AlarmLimits block that
            // AlarmLimitsXml.ToXml writes.
            var alarmLims = xml.Element("AlarmLimits");
            dobj.UpperAlarmLimit = AlarmLimitsXml.UpperLimit(alarmLims);
            dobj.LowerAlarmLimit = AlarmLimitsXml.LowerLimit(alarmLims);
            dobj.ScaleFactor = AlarmLimitsXml.ScaleFactor(alarmLims);
            dobj.Units = AlarmLimitsXml.Units(alarmLims);

            // Only the first child of DataSrc is read, and its text is parsed straight into
            // SourceLabel; a missing or empty DataSrc leaves SourceLabel unchanged.
            var element = xml.Element("DataSrc");
            if (element != null && element.Elements().Count() > 0)
            {
                string sourceLabel = element.Elements().First().Value;
                dobj.SourceLabel = short.Parse(sourceLabel);
            }
        }
        /// <summary>
        /// Reads the flat v3 layout, where record id and version are required attributes with no
        /// default and every other field falls back to 0 when its element is absent.
        /// </summary>
        private static void FromXmlV3Minus(XElement xml, Domain.AnnotationAlarm dobj)
        {
            dobj.Header.RecordId = (ushort)byte.Parse(xml.Attribute("RecordId").Value);
            dobj.Header.RecordVersion = (ushort)byte.Parse(xml.Attribute("RecordVersion").Value);

            dobj.DeviceEventCode = uint.Parse(GetValue(xml, XNameDeviceEventCode_v3, "0"));
            dobj.XidCode = uint.Parse(GetValue(xml, "XidCode", "0"), NumberStyles.HexNumber);
            dobj.AccessLevel = ushort.Parse(GetValue(xml, XNameAccessLevel_v3, "0"));
            // In v3, TreatmentSummary is stored as a number, not as a boolean.
            dobj.TreatmentSummary = ushort.Parse(GetValue(xml, "TreatmentSummary", "0"));
            dobj.Value = short.Parse(GetValue(xml, "Value", "0"));
            dobj.UpperAlarmLimit = short.Parse(GetValue(xml, XNameUpperAlarmLimit_v3, "0"));
            dobj.LowerAlarmLimit = short.Parse(GetValue(xml, XNameLowerAlarmLimit_v3, "0"));
            dobj.ScaleFactor = ushort.Parse(GetValue(xml, XNameScaleFactor_v3, "0"));
            dobj.Units = uint.Parse(GetValue(xml, XNameUnits_v3, "0"));
            // SourceLabel is read only for record version 2 or higher; earlier records leave it at
            // its default.
            if (dobj.Header.RecordVersion > 1)
            {
                dobj.SourceLabel = short.Parse(GetValue(xml, XNameSourceLabel_v3, "0"));
            }
        }
	}
}
