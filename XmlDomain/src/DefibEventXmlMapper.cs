/*
 * Converts a defibrillator event record between its domain object and XML, with the version chosen
 * by the global TdrProperties.XmlFileVersion. ToXml switches only the root name on that version
 * and always writes the version-4 child names. It writes the mode flags as four hex digits and the
 * paddle type through Ecg12Lead.ValidCableId. FromXml sends the element to a reader for version 4
 * and above or for version 3 and below. The two readers differ in where the header id and version
 * come from, in three element names and in how the paddle type is parsed. Exceptions are recorded
 * through mediaInfo.AddException, and the partly filled object is returned instead of thrown.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using Domain;

namespace XmlDomain 
{
    public class DefibEventXmlMapper : XmlBase
    {
        /// <summary>
        /// The root is "DefibTrace" when XmlFileVersion is above 3, otherwise "DefibEvent".
        /// </summary>
        public static string XNameDefibEvent
        {
            get { return TdrProperties.XmlFileVersion > 3 ? XNameDefibEvent_v4 : XNameDefibEvent_v3; }
        }

        /// <summary>
        /// Default paddle-type text for version-4 input. It is parsed with int.Parse, so the
        /// negative value is accepted before ValidCableId sees it.
        /// </summary>
        public const string CableIdUnknown = "-1";
        public const string XNameDefibEvent_v4 = "DefibTrace";
        public const string XNameState = "State";
        public const string XNameNotificationCode = "NotificationCode";
        public const string XNameStatusCode = "StatCode";
        public const string XNameCurrentEnergy = "CurrEnergy";
        public const string XNameSelectedEnergy = "SelEnergy";
        public const string XNameModeFlags = "ModeFlags";
        public const string XNamePaddleType = "PaddleType";
        public const string XNamePacerRate = "PacerRate";
        public const string XNamePacerCurrent = "PacerCurrent";
        public const string XNameImpedance = "Impedance";

        /// <summary>
        /// Version-3 names. Only StatusCode, CurrentEnergy and SelectedEnergy differ from their
        /// version-4 counterparts; the rest are the same strings.
        /// </summary>
        public const string XNameDefibEvent_v3 = "DefibEvent";
        public const string XNameState_v3 = "State";
        public const string XNameNotificationCode_v3 = "NotificationCode";
        public const string XNameStatusCode_v3 = "StatusCode";
        public const string XNameCurrentEnergy_v3 = "CurrentEnergy";
        public const string XNameSelectedEnergy_v3 = "SelectedEnergy";
        public const string XNameModeFlags_v3 = "ModeFlags";
        public const string XNamePaddleType_v3 = "PaddleType";
        public const string XNamePacerRate_v3 = "PacerRate";
        public const string XNamePacerCurrent_v3 = "PacerCurrent";
        public const string XNameImpedance_v3 = "Impedance";

        /// <summary>
        /// Maps from a Domain Layer object to an XElement
        /// </summary>
        /// <param name="dobj">Domain Layer Defib event instance.</param>
        /// <param name="mediaInfo">Media information.</param>
        /// <returns></returns>
        public static XElement ToXml(DefibEvent dobj, IMediaInfo mediaInfo)
        {
            XElement xmlObj = new XElement(XNameDefibEvent);
            try
            {
                // The record-version attribute is written only in optional mode; FromXmlV4Plus
                // defaults it to 1.
                if (TdrProperties.OptionalXml)
                {
                    xmlObj.Add(new XAttribute("TdrRecVer", dobj.Header.RecordVersion));
                }
                xmlObj.Add(StandardHeaderXmlMapper.ToXml(dobj.Header, dobj.Case, mediaInfo));
                xmlObj.Add(new XElement(XNameState, dobj.State.ToString()));
                xmlObj.Add(new XElement(XNameNotificationCode, dobj.NotificationCode.ToString()));
                xmlObj.Add(new XElement(XNameStatusCode, dobj.StatusCode.ToString()));
                xmlObj.Add(new XElement(XNameCurrentEnergy, dobj.CurrentEnergy.ToString()));
                xmlObj.Add(new XElement(XNameSelectedEnergy, dobj.SelectedEnergy.ToString()));
                // "X4" writes uppercase hex padded to four digits, for example 10 becomes "000A".
                // Both readers parse this field with NumberStyles.HexNumber, so it must not be
                // written in decimal like the other fields.
                xmlObj.Add(new XElement(XNameModeFlags, dobj.ModeFlags.ToString("X4")));
                // The paddle type is written as whatever Ecg12Lead.ValidCableId returns for it,
                // matching how FromXmlV4Plus reads it back.
                xmlObj.Add(new XElement(XNamePaddleType, Ecg12Lead.ValidCableId(dobj.PaddleType)));
                xmlObj.Add(new XElement(XNamePacerRate, dobj.PacerRate.ToString()));
                xmlObj.Add(new XElement(XNamePacerCurrent, dobj.PacerCurrent.ToString()));
                xmlObj.Add(new XElement(XNameImpedance, dobj.Impedance.ToString()));
            }
            catch (Exception ex)
            {
                mediaInfo.AddException(ex);
            }

            return xmlObj;
        }

        /// <summary>
        /// Maps an XElement object to a boundary model DefibEvent.
        /// </summary>
        /// <param name="xml">Xml element.</param>
        /// <param name="mediaInfo">Media info.</param>
        /// <returns></returns>
        public static DefibEvent FromXml(XElement xml, IMediaInfo mediaInfo)
        {
            DefibEvent dobj = new DefibEvent();

            try
            {
                // The version is global state read at call time, so it must be set before reading.
                // A version-3 file read while the version is above 3 is looked up under the
                // version-4 names.
                if (TdrProperties.XmlFileVersion > 3)
                {
                    FromXmlV4Plus(xml, mediaInfo, dobj);
                }
                else
                {
                    FromXmlV3Minus(xml, mediaInfo, dobj);
                }
            }
            catch (Exception ex)
            {
                mediaInfo.AddException(ex);
            }

            return dobj;
        }

        private static void FromXmlV4Plus(XElement xml, IMediaInfo mediaInfo, DefibEvent dobj)
        {
            dobj.Header = StandardHeaderXmlMapper.FromXml(xml.Element(StandardHeaderXmlMapper.XNameStandardHeader),
                                                          mediaInfo);
            dobj.Header.RecordId = RecordId.DefibEvent;
            // The record id is fixed by the type, and the record version defaults to 1 when
            // TdrRecVer is absent.
            dobj.Header.RecordVersion = byte.Parse(GetAttr(xml, "TdrRecVer", 1.ToString()));
            // Each field parses GetValue's text, with "0" passed as the default. Text out of range
            // for the target type, such as 70000 for a ushort, makes Parse throw and leaves every
            // later field unset.
            dobj.State = uint.Parse(GetValue(xml, XNameState, "0"));
            dobj.NotificationCode = ushort.Parse(GetValue(xml, XNameNotificationCode, "0"));
            dobj.StatusCode = ushort.Parse(GetValue(xml, XNameStatusCode, "0"));
            dobj.CurrentEnergy =
                    ushort.Parse(GetValue(xml, XNameCurrentEnergy, "0"));
            dobj.SelectedEnergy =
                    ushort.Parse(GetValue(xml, XNameSelectedEnergy, "0"));
            // Hex text without a prefix is expected: "000A" gives 10, while "0x000A" is rejected
            // by HexNumber.
            dobj.ModeFlags =
                    ushort.Parse(GetValue(xml, XNameModeFlags, "0"),
                                 NumberStyles.HexNumber);
            // The paddle type is parsed as int so that the "-1" default parses, and the result
            // then passes through ValidCableId.
            dobj.PaddleType = Ecg12Lead.ValidCableId(int.Parse(GetValue(xml, XNamePaddleType, CableIdUnknown)));
            dobj.PacerRate = byte.Parse(GetValue(xml, XNamePacerRate, "0"));
            dobj.PacerCurrent = byte.Parse(GetValue(xml, XNamePacerCurrent, "0"));
            dobj.Impedance = ushort.Parse(GetValue(xml, XNameImpedance, "0"));
        }

        /// <summary>
        /// The version-3 layout: record id and version are attributes on the root, and three fields
        /// use the _v3 names.
        /// </summary>
        private static void FromXmlV3Minus(XElement xml, IMediaInfo mediaInfo, DefibEvent dobj)
        {
            dobj.Header = StandardHeaderXmlMapper.FromXml(
                    xml.Element("StandardHeader"),
                    mediaInfo);
            // RecordId and RecordVersion are required here. If either attribute is missing, .Value
            // on null throws, and FromXml records the exception with the body fields unread.
            dobj.Header.RecordId =
                    byte.Parse(xml.Attribute("RecordId").Value);
            dobj.Header.RecordVersion =
                    byte.Parse(xml.Attribute("RecordVersion").Value);
            dobj.State = uint.Parse(GetValue(xml, XNameState, "0"));
            dobj.NotificationCode = ushort.Parse(GetValue(xml, XNameNotificationCode, "0"));
            // These three fields use the version-3 element names; the others share the version-4
            // strings.
            dobj.StatusCode = ushort.Parse(GetValue(xml, XNameStatusCode_v3, "0"));
            dobj.CurrentEnergy =
                    ushort.Parse(GetValue(xml, XNameCurrentEnergy_v3, "0"));
            dobj.SelectedEnergy =
                    ushort.Parse(GetValue(xml, XNameSelectedEnergy_v3, "0"));
            dobj.ModeFlags =
                    ushort.Parse(GetValue(xml, XNameModeFlags, "0"),
                                 NumberStyles.HexNumber);
            // Version 3 parses the paddle type as a ushort with default "0" and does not pass it
            // through ValidCableId, so a value of "-1" throws here.
            dobj.PaddleType = ushort.Parse(GetValue(xml, XNamePaddleType, "0"));
            dobj.PacerRate = byte.Parse(GetValue(xml, XNamePacerRate, "0"));
            dobj.PacerCurrent = byte.Parse(GetValue(xml, XNamePacerCurrent, "0"));
            dobj.Impedance = ushort.Parse(GetValue(xml, XNameImpedance, "0"));
        }
    }   
}
