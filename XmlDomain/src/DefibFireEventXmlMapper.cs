/*
 * Maps a DefibFireEvent record to and from XML. ToXml always writes the v4 element names, though
 * the root name still follows the file version. FromXml reads either layout and picks the reader
 * from TdrProperties.XmlFileVersion. Both directions read the static TdrProperties settings on
 * every call, so XmlFileVersion and OptionalXml must be set before mapping starts. Any exception
 * is passed to mediaInfo.AddException instead of being thrown, so callers always get a result that
 * may be only partly filled.
 */
using System;
using System.Xml.Linq;
using Domain;
using System.Globalization;

namespace XmlDomain
{
    /// <summary>
    /// Defib Fire Event
    /// </summary>
    public class DefibFireEventXmlMapper : XmlBase
    {
        // Version 4+ fields
        #region XName Constants
        public const string XNameDefibFireEvent_v4 = "DefibFireEvt";
        /// <summary>
        /// The v4 event code element is "DevEvtCode", the same text NoBreathXmlMapper uses for its
        /// device event code.
        /// </summary>
        public const string XNameEventCode = "DevEvtCode";
        public const string XNameTreatmentSummary = "TreatmentSummary";
        public const string XNameShockCounter = "ShockCnt";
        /// <summary>
        /// The v4 element for patient current is named "InitialCurrent" and maps to
        /// dobj.InitialCurrent. The v3 layout calls it "PatientCurrent".
        /// </summary>
        public const string XNamePatientCurrent = "InitialCurrent";
        public const string XNameSelectedEnergyLevel = "EnergySel";
        public const string XNameDeliveredEnergyLevel = "EnergyDel";
        public const string XNamePatientTti = "PatientTti";
        public const string XNameChargeTime = "ChargeTime";
        public const string XNameSchedule = "Schedule";
        public const string XNameErrors = "Errors";
        public const string XNameWarnings = "Warnings";

        #endregion

        // Version <=3 fields
        #region XName Constants
        public const string XNameDefibFireEvent_v3 = "DefibFireEvent";
        public const string XNameEventCode_v3 = "DeviceEventCode";
        public const string XNameEventCode_v2 = "EventCode";
        public const string XNameAccessLevel_v3 = "AccessLevel";
        public const string XNameTreatmentSummary_v3 = "TreatmentSummary";
        public const string XNameShockCounter_v3 = "ShockCounter";
        public const string XNamePatientCurrent_v3 = "PatientCurrent";
        public const string XNameSelectedEnergyLevel_v3 = "SelectedEnergyLevel";
        public const string XNameDeliveredEnergyLevel_v3 = "DeliveredEnergyLevel";
        public const string XNamePatientTti_v3 = "PatientTti";
        public const string XNameChargeTime_v3 = "ChargeTime";
        /// <summary>
        /// The Phase1 and Phase2 elements are read only from v3 files whose record version is 1 or
        /// lower.
        /// </summary>
        public const string XNamePhase1StartVoltage = "Phase1StartVoltage";
        public const string XNamePhase1EndVoltage = "Phase1EndVoltage";
        public const string XNamePhase1Energy = "Phase1Energy";
        public const string XNamePhase1Time = "Phase1Time";
        public const string XNamePhase2StartVoltage = "Phase2StartVoltage";
        public const string XNamePhase2EndVoltage = "Phase2EndVoltage";
        public const string XNamePhase2Energy = "Phase2Energy";
        public const string XNamePhase2Time = "Phase2Time";

        public const string XNameSchedule_v3 = "Schedule";
        /// <summary>
        /// The separate error and warning counts and bytes are read only from v3 files whose record
        /// version is above 1.
        /// </summary>
        public const string XNameNumErrors_v3 = "NumErrors";
        public const string XNameError1_v3 = "Error1";
        public const string XNameError2_v3 = "Error2";
        public const string XNameNumWarnings_v3 = "NumWarnings";
        public const string XNameWarning1_v3 = "Warning1";
        public const string XNameWarning2_v3 = "Warning2";
        #endregion 

        /// <summary>
        /// Same version switch as the NoBreath root name: version 3 or below gives
        /// "DefibFireEvent", above gives "DefibFireEvt".
        /// </summary>
        public static string XNameDefibFireEvent
        {
            // The name is worked out on every access, so a change to XmlFileVersion between calls
            // changes the root name that ToXml writes.
            get
            {
                if (TdrProperties.XmlFileVersion <= 3)
                {
                    return XNameDefibFireEvent_v3;
                }
                else
                {
                    return XNameDefibFireEvent_v4;
                }
            }
        }

        /// <summary>
        /// Writes only the v4 layout. AccessLevel, NumErrors, NumWarnings and the phase fields are
        /// never written, so they do not survive a v4 round trip.
        /// </summary>
        public static XElement ToXml(DefibFireEvent dobj, IMediaInfo mediaInfo)
        {
            // The root is created outside the try, so even if the header mapping throws, the
            // caller gets a named element holding whatever was added before the failure.
            XElement root = new XElement(XNameDefibFireEvent);
            try
            {
                if (TdrProperties.OptionalXml)
                {
                    // Without this attribute, FromXmlV4Plus reads the record version as 2.
                    root.Add(new XAttribute("TdrRecVer", dobj.Header.RecordVersion));
                }
                root.Add(StandardHeaderXmlMapper.ToXml(dobj.Header, dobj.Case, mediaInfo));
                // XidCode is written as eight uppercase hex digits with no prefix, for example 255
                // → "000000FF", which matches the HexNumber parse in the readers.
                root.Add(new XElement("XidCode", dobj.XidCode.ToString("X8")));

                if (TdrProperties.OptionalXml)
                {
                    // Without OptionalXml the event code and treatment summary are left out, and
                    // the v4 reader falls back to 0 and false.
                    root.Add(new XElement(XNameEventCode, dobj.DeviceEventCode));
                    // FromXmlV4Plus reads this back as a bool and stores only 1 or 0.
                    root.Add(ValidXmlBool(XNameTreatmentSummary, dobj.TreatmentSummary, false));
                }

                // These five values are written whatever OptionalXml is set to.
                root.Add(new XElement(XNameShockCounter, dobj.ShockCounter));
                root.Add(new XElement(XNamePatientCurrent, dobj.InitialCurrent));
                root.Add(new XElement(XNameSelectedEnergyLevel, dobj.SelectedEnergyLevel));
                root.Add(new XElement(XNameDeliveredEnergyLevel, dobj.DeliveredEnergyLevel));
                // The literal "PatientTti" is the same text in both layouts.
                root.Add(new XElement("PatientTti", dobj.PatientTti));

                if (TdrProperties.OptionalXml)
                {
                    // Both error bytes share one element, separated by a space, for example
                    // Error1=3 and Error2=0 → "3 0". FromXmlV4Plus splits on a single space, so
                    // the order and separator must match.
                    root.Add(new XElement(XNameErrors, string.Format("{0} {1}", dobj.Error1, dobj.Error2)));
                    root.Add(new XElement(XNameWarnings, string.Format("{0} {1}", dobj.Warning1, dobj.Warning2)));

                    // ChargeTime, Schedule and the error and warning pairs are written only with
                    // OptionalXml. The reader then uses 0 and "0 0".
                    root.Add(new XElement(XNameChargeTime, dobj.ChargeTime.ToString()));

                    // The reader parses Schedule as a byte.
                    root.Add(new XElement(XNameSchedule, dobj.Schedule.ToString()));
                }
            }
            catch (Exception ex)
            {
                // Once the exception is recorded, root is returned with the elements added up to
                // the failing step.
                mediaInfo.AddException(ex);
            }

            return root;
        }

        /// <summary>
        /// Selects the v4 reader when XmlFileVersion is above 3 and the v3 reader otherwise. Any
        /// exception is recorded in mediaInfo, and the returned object keeps only the fields
        /// assigned before the failure.
        /// </summary>
        public static DefibFireEvent FromXml(XElement xml, IMediaInfo mediaInfo)
        {
            DefibFireEvent dobj = new DefibFireEvent();
            try
            {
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

        private static void FromXmlV4Plus(XElement xml, IMediaInfo mediaInfo, DefibFireEvent dobj)
        {
            // The v4 header is found through the StandardHeaderXmlMapper constant. RecordId is set
            // here because the v4 layout does not carry it.
            dobj.Header = StandardHeaderXmlMapper.FromXml(xml.Element(StandardHeaderXmlMapper.XNameStandardHeader), mediaInfo);
            dobj.Header.RecordId = RecordId.DefibFireEvent;
            // Unlike the other mappers, a missing TdrRecVer defaults to record version 2 here.
            dobj.Header.RecordVersion = byte.Parse(GetAttr(xml, "TdrRecVer", "2"));
            // NumberStyles.HexNumber accepts only bare hex digits, so a value such as "0x1F"
            // throws and stops the read.
            dobj.XidCode = UInt32.Parse(GetValue(xml, "XidCode", "0"), System.Globalization.NumberStyles.HexNumber);

            dobj.DeviceEventCode = UInt32.Parse(GetValue(xml, XNameEventCode, "0"));
            // Any true value becomes 1 and anything else becomes 0, so the v3 numeric summary is
            // narrowed to those two values.
            dobj.TreatmentSummary = GetBoolValue(xml, XNameTreatmentSummary, false) ? (ushort)1 : (ushort)0;
            // UInt16.Parse throws on negative text or values above 65535, and then every field
            // after this one keeps its default.
            dobj.ShockCounter = UInt16.Parse(GetValue(xml, XNameShockCounter, "0"));
            dobj.InitialCurrent = UInt16.Parse(GetValue(xml, XNamePatientCurrent, "0"));
            dobj.SelectedEnergyLevel = UInt16.Parse(GetValue(xml, XNameSelectedEnergyLevel, "0"));
            dobj.DeliveredEnergyLevel = UInt16.Parse(GetValue(xml, XNameDeliveredEnergyLevel, "0"));
            dobj.PatientTti = UInt16.Parse(GetValue(xml, "PatientTti", "0"));

            // Split(' ') on "5" gives one item, so only Error1 is set. Two spaces in a row give an
            // empty item, and byte.Parse throws on it.
            string[] values = GetValue(xml, XNameErrors, "0 0").Split(' ');
            if (values.Length > 0) dobj.Error1 = byte.Parse(values[0]);
            // Items after the second are ignored, so "3 0 7" gives Error1=3 and Error2=0.
            if (values.Length > 1) dobj.Error2 = byte.Parse(values[1]);

            string[] values2 = GetValue(xml, XNameWarnings, "0 0").Split(' ');
            // Warnings follow the same split and parse rules as the errors above.
            if (values2.Length > 0) dobj.Warning1 = byte.Parse(values2[0]);
            if (values2.Length > 1) dobj.Warning2 = byte.Parse(values2[1]);

            // Read as a byte, so a charge time above 255 fails to parse.
            dobj.ChargeTime = byte.Parse(GetValue(xml, "ChargeTime", "0"));

            // Schedule is a byte, so values above 255 throw.
            dobj.Schedule = byte.Parse(GetValue(xml, "Schedule", "0"));
        }

        private static void FromXmlV3Minus(XElement xml, IMediaInfo mediaInfo, DefibFireEvent dobj)
        {
            // The v3 header element is looked up by its literal name.
            dobj.Header = StandardHeaderXmlMapper.FromXml(xml.Element("StandardHeader"), mediaInfo);
            // In v3, RecordId comes from the file instead of being forced. If the attribute is
            // missing, .Value throws before any body field is read.
            dobj.Header.RecordId = byte.Parse(xml.Attribute("RecordId").Value);
            dobj.Header.RecordVersion = byte.Parse(xml.Attribute("RecordVersion").Value);
            // File version 3 names the event code DeviceEventCode, while version 2 and below name
            // it EventCode.
            if (TdrProperties.XmlFileVersion > 2)
            {
                // The XmlFileVersion check above picks the element name, and both names fall back
                // to 0 when the element is absent.
                dobj.DeviceEventCode = UInt32.Parse(GetValue(xml, XNameEventCode_v3, "0"));
            }
            else
            {
                dobj.DeviceEventCode = UInt32.Parse(GetValue(xml, XNameEventCode_v2, "0"));
            }
            // The v3 layout stores XidCode as hex as well, parsed the same way as in v4.
            dobj.XidCode = UInt32.Parse(GetValue(xml, "XidCode", "0"), System.Globalization.NumberStyles.HexNumber);

            dobj.AccessLevel = UInt16.Parse(GetValue(xml, XNameAccessLevel_v3, "0"));
            // In v3 TreatmentSummary is a number, kept as read. In v4 it is a boolean.
            dobj.TreatmentSummary = UInt16.Parse(GetValue(xml, "TreatmentSummary", "0"));
            dobj.ShockCounter = UInt16.Parse(GetValue(xml, XNameShockCounter_v3, "0"));
            // Record version 1 has no patient current, so InitialCurrent keeps its default.
            if (dobj.Header.RecordVersion > 1)
            {
                dobj.InitialCurrent = UInt16.Parse(GetValue(xml, XNamePatientCurrent_v3, "0"));
            }
            dobj.SelectedEnergyLevel = UInt16.Parse(GetValue(xml, XNameSelectedEnergyLevel_v3, "0"));
            dobj.DeliveredEnergyLevel = UInt16.Parse(GetValue(xml, XNameDeliveredEnergyLevel_v3, "0"));
            dobj.PatientTti = UInt16.Parse(GetValue(xml, "PatientTti", "0"));

            // Record version 1 stores charge time as a 16-bit value in a separate field. Later
            // versions use a byte.
            if (dobj.Header.RecordVersion > 1)
            {
                dobj.ChargeTime = byte.Parse(GetValue(xml, "ChargeTime", "0"));
            }
            else
            {
                dobj.ChargeTime_v1 = UInt16.Parse(GetValue(xml, "ChargeTime", "0"));
            }
            // The record version chooses between two sets of fields. For example, RecordVersion=2
            // reads Schedule plus the error and warning elements, while RecordVersion=1 (or 0)
            // reads the two phase groups instead.
            if (dobj.Header.RecordVersion > 1)
            {
                dobj.Schedule = byte.Parse(GetValue(xml, "Schedule", "0"));
                // NumErrors and NumWarnings are stored as read and are not checked against the
                // Error and Warning bytes that follow.
                dobj.NumErrors = byte.Parse(GetValue(xml, XNameNumErrors_v3, "0"));
                dobj.Error1 = byte.Parse(GetValue(xml, XNameError1_v3, "0"));
                dobj.Error2 = byte.Parse(GetValue(xml, XNameError2_v3, "0"));
                dobj.NumWarnings = byte.Parse(GetValue(xml, XNameNumWarnings_v3, "0"));
                dobj.Warning1 = byte.Parse(GetValue(xml, XNameWarning1_v3, "0"));
                dobj.Warning2 = byte.Parse(GetValue(xml, XNameWarning2_v3, "0"));
            }
            else
            {
                // Each phase value is parsed as UInt16, so text outside 0..65535 throws, and the
                // phase fields after it stay at their defaults.
                dobj.Phase1StartVoltage = UInt16.Parse(GetValue(xml, XNamePhase1StartVoltage, "0"));
                dobj.Phase1EndVoltage = UInt16.Parse(GetValue(xml, XNamePhase1EndVoltage, "0"));
                dobj.Phase1Energy = UInt16.Parse(GetValue(xml, XNamePhase1Energy, "0"));
                dobj.Phase1Time = UInt16.Parse(GetValue(xml, XNamePhase1Time, "0"));
                dobj.Phase2StartVoltage = UInt16.Parse(GetValue(xml, XNamePhase2StartVoltage, "0"));
                dobj.Phase2EndVoltage = UInt16.Parse(GetValue(xml, XNamePhase2EndVoltage, "0"));
                dobj.Phase2Energy = UInt16.Parse(GetValue(xml, XNamePhase2Energy, "0"));
                dobj.Phase2Time = UInt16.Parse(GetValue(xml, XNamePhase2Time, "0"));
            }

        }
    }
}
