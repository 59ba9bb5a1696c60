/*
 * Converts a pacer event record to and from XML, with an older layout for file versions 3 and
 * below and a newer one above. TdrProperties.XmlFileVersion chooses the root name and, in FromXml,
 * the whole parsing path. ToXml always writes the newer child names. The version and event-name
 * attributes, the device event code and the treatment summary are written only when
 * TdrProperties.OptionalXml is set. Both public methods catch any exception, record it through
 * mediaInfo and return the partly built result.
 */
using System;
using System.Globalization;
using System.Xml.Linq;
using Domain;

namespace XmlDomain
{
    public class PacerEventXmlMapper : XmlBase
    {
        public const string XNamePacerEvent_v4 = "PaceEvt";
        public const string XNameEventName = "EvtName";
        public const string XNameDeviceEventCode = "DevEvtCode";
        public const string XNameTreatmentSummary = "TreatmentSummary";
        public const string XNameCurrentValue = "Current";
        public const string XNameRateValue = "PacerRate";
        public const string XNamePacerMode = "PacerMode";

        /// <summary>
        /// Names for the version 3 layout. TreatmentSummary and PacerMode match the newer names;
        /// the others differ.
        /// </summary>
        public const string XNamePacerEvent_v3 = "PacerEvent";
        public const string XNameDeviceEventCode_v3 = "DeviceEventCode";
        public const string XNameAccessLevel_v3 = "AccessLevel";
        public const string XNameTreatmentSummary_v3 = "TreatmentSummary";
        public const string XNameCurrentValue_v3 = "CurrentValue";
        public const string XNameRateValue_v3 = "RateValue";
        public const string XNamePacerMode_v3 = "PacerMode";

        public static string XNamePacerEvent
        {
            get
            {
                // Version 3 and below use PacerEvent as the root name; any later version uses
                // PaceEvt.
                if (TdrProperties.XmlFileVersion <= 3)
                {
                    return XNamePacerEvent_v3;
                }
                return XNamePacerEvent_v4;
            }
        }

        public static XElement ToXml(PacerEvent dobj, IMediaInfo mediaInfo)
        {
            var xml = new XElement(XNamePacerEvent);
            try
            {
                if (TdrProperties.OptionalXml)
                {
                    xml.Add(new XAttribute("TdrRecVer", dobj.Header.RecordVersion));
                    // The event name is written for display and is never read back by FromXml. A
                    // null RecordEventType writes "Unknown Event".
                    xml.Add(new XAttribute(XNameEventName, dobj.RecordEventType != null ? dobj.RecordEventType.DisplayName : "Unknown Event"));
                }
                xml.Add(StandardHeaderXmlMapper.ToXml(dobj.Header, dobj.Case, mediaInfo));
                // XidCode is written as eight uppercase hex digits, so 255 becomes 000000FF. Both
                // readers parse it back with NumberStyles.HexNumber.
                xml.Add(new XElement("XidCode", dobj.XidCode.ToString("X8")));
                if (TdrProperties.OptionalXml)
                {
                    xml.Add(new XElement(XNameDeviceEventCode, dobj.DeviceEventCode));
                    // TreatmentSummary is written as a boolean, while the version 3 reader parses
                    // it as a number.
                    xml.Add(ValidXmlBool(XNameTreatmentSummary, dobj.TreatmentSummary, false));
                }
                xml.Add(new XElement(XNameCurrentValue, dobj.CurrentValue));
                xml.Add(new XElement(XNameRateValue, dobj.RateValue));
                xml.Add(new XElement("PacerMode", dobj.PacerMode));
            }
            catch (Exception exception)
            {
                mediaInfo.AddException(exception);
            }
            return xml;
        }

        public static PacerEvent FromXml(XElement xml, IMediaInfo mediaInfo)
        {
            var dobj = new PacerEvent();
            try
            {
                // Only the read side switches layout by version. The chosen helper fills dobj in
                // place, so the caught-exception path still returns whatever it set.
                if (TdrProperties.XmlFileVersion > 3)
                {
                    FromXmlV4Plus(xml, mediaInfo, dobj);
                }
                else
                {
                    FromXmlV3Minus(xml, mediaInfo, dobj);
                }
            }
            catch (Exception exception)
            {
                mediaInfo.AddException(exception);
            }
            return dobj;
        }

        private static void FromXmlV4Plus(XElement xml, IMediaInfo mediaInfo, PacerEvent dobj)
        {
            dobj.Header = StandardHeaderXmlMapper.FromXml(xml.Element(StandardHeaderXmlMapper.XNameStandardHeader), mediaInfo);
            dobj.Header.RecordId = (ushort)RecordId.PacerEvent;
            // The version falls back to "01" and must fit a byte, the same as in the AED mapper.
            dobj.Header.RecordVersion = (ushort)byte.Parse(GetAttr(xml, "TdrRecVer", 1.ToString("00")));
            dobj.XidCode = uint.Parse(GetValue(xml, "XidCode", "0"), NumberStyles.HexNumber);
            dobj.DeviceEventCode = uint.Parse(GetValue(xml, XNameDeviceEventCode, "0"));
            // The boolean element is stored as 1 or 0 in the ushort field.
            dobj.TreatmentSummary = (ushort)(GetBoolValue(xml, XNameTreatmentSummary, false) ? 1 : 0);
            dobj.CurrentValue = ushort.Parse(GetValue(xml, XNameCurrentValue, "0"));
            dobj.RateValue = ushort.Parse(GetValue(xml, XNameRateValue, "0"));
            dobj.PacerMode = ushort.Parse(GetValue(xml, "PacerMode", "0"));
        }

        private static void FromXmlV3Minus(XElement xml, IMediaInfo mediaInfo, PacerEvent dobj)
        {
            // The old layout keeps the record id and version as attributes on the root. If either
            // is absent, Attribute returns null and .Value throws. FromXml's catch then records
            // the error, and every later field stays unset.
            dobj.Header = StandardHeaderXmlMapper.FromXml(xml.Element("StandardHeader"), mediaInfo);
            dobj.Header.RecordId = byte.Parse(xml.Attribute("RecordId").Value);
            dobj.Header.RecordVersion = byte.Parse(xml.Attribute("RecordVersion").Value);
            dobj.DeviceEventCode = uint.Parse(XmlBase.GetValue(xml, XNameDeviceEventCode_v3, "0"));
            dobj.XidCode = uint.Parse(GetValue(xml, "XidCode", "0"), NumberStyles.HexNumber);
            // AccessLevel exists only in the old layout; the newer reader never sets it.
            dobj.AccessLevel = ushort.Parse(GetValue(xml, XNameAccessLevel_v3, "0"));
            dobj.TreatmentSummary = ushort.Parse(GetValue(xml, XNameTreatmentSummary_v3, "0"));
            dobj.CurrentValue = ushort.Parse(GetValue(xml, XNameCurrentValue_v3, "0"));
            dobj.RateValue = ushort.Parse(GetValue(xml, XNameRateValue_v3, "0"));
            dobj.PacerMode = ushort.Parse(GetValue(xml, XNamePacerMode_v3, "0"));
        }
    }
}
