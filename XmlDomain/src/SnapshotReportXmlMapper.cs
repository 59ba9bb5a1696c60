/*
 * Converts a SnapshotReport to and from an XML element. Writing always produces the v4 layout,
 * while reading chooses the v4-and-up or the v3-and-below parser from
 * TdrProperties.XmlFileVersion. The header, trend and waveform parts are handed to other mappers,
 * which share the same mediaInfo. ToXml and FromXml both catch any exception, record it on
 * mediaInfo and return the partly built result instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

using Domain;

namespace XmlDomain
{
    /// <summary>
    /// The GetValue, GetAttr and ValidXmlString helpers used below come from XmlBase, and the third
    /// argument to GetValue and GetAttr is the fallback string passed for each field.
    /// </summary>
    public class SnapshotReportXmlMapper : XmlBase
    {
        #region Constant strings

        public const string XNameSnapshotReport_v4 = "SnapshotRpt";
        public const string XNameDeviceEventCode = "DevEvtCode";
        public const string XNameSnapshotId = "SnapshotId";
        public const string XNameUniqueCaseId = "UniqueCaseId";
        public const string XNameSnapshotType = "SnapshotType";
        public const string XNamePatientMode = "PatMode";
        public const string XNameSnapshotString = "TreatmentLbl";
        public const string XNameHeaderData = "HdrData";
        public const string XNameEcgLeadLabels = "EcgLeadLbl";
        public const string XNameNotchSetting = "NotchSetting";
        public const string XNamePreEventSampleTime = "PreEventSampleTime";
        public const string XNameChartSpeed = "ChartSpeed";
        public const string XNameSyncState = "SyncState";
        public const string XNameWaveform = "Waveform";
        public const string XNameWaveNum = "WaveNum";
        public const string XNameOffset = "Offset";

        /// <summary>
        /// Element names of the v3-and-below layout, read only by FromXmlV3Minus; ToXml never
        /// writes them.
        /// </summary>
        public const string XNameSnapshotReport_v3 = "SnapshotReport";
        public const string XNameXidTriggerCode_v3 = "XidTriggerCode";
        public const string XNameSnapshotId_v3 = "SnapshotId";
        public const string XNameSnapshotType_v3 = "SnapshotType";
        public const string XNamePatientMode_v3 = "PatientMode";
        public const string XNameSnapshotString_v3 = "SnapshotString";
        public const string XNameHeaderData1_v3 = "HeaderData1";
        public const string XNameHeaderData2_v3 = "HeaderData2";
        public const string XNameHeaderData3_v3 = "HeaderData3";
        public const string XNameEcgLeadLabels_v3 = "EcgLeadLabels";
        public const string XNameNotchSetting_v3 = "NotchSetting";
        public const string XNamePreEventSampleTime_v3 = "PreEventSampleTime";
        public const string XNameChartSpeed_v3 = "ChartSpeed";
        public const string XNameSyncState_v3 = "SyncState";
        public const string XNameWaveformCount_v3 = "WaveformCount";
        public const string XNameWaveform1Offset_v3 = "Waveform1Offset";
        public const string XNameWaveform2Offset_v3 = "Waveform2Offset";
        public const string XNameWaveform3Offset_v3 = "Waveform3Offset";
        public const string XNameWaveform4Offset_v3 = "Waveform4Offset";

        public static string XNameSnapshotReport
        {
            get
            {
                // Files of version 3 and below use the older root element name, so the readers
                // must agree on this switch; ToXml writes only the v4 layout and its name.
                if (TdrProperties.XmlFileVersion <= 3)
                {
                    return XNameSnapshotReport_v3;
                }

                return XNameSnapshotReport_v4;
            }
        }

        #endregion

        #region Xml conversion

        /// <summary>
        /// Builds the report element in the v4 layout, whatever the configured file version. Child
        /// order follows the field order that FromXmlV4Plus expects.
        /// </summary>
        public static XElement ToXml(SnapshotReport dobj, IMediaInfo mediaInfo)
        {
            // The root is created outside the try, so a failure partway still returns an element
            // holding every child added before it.
            XElement xml = new XElement(XNameSnapshotReport_v4);
            try
            {
                if (TdrProperties.OptionalXml)
                {
                    // With OptionalXml off, no version attribute is written and FromXmlV4Plus
                    // falls back to record version 11.
                    xml.Add(new XAttribute("TdrRecVer", dobj.Header.RecordVersion));
                }

                // The standard header goes first and takes the case and mediaInfo along with the
                // header itself.
                xml.Add(StandardHeaderXmlMapper.ToXml(dobj.Header, dobj.Case, mediaInfo));
                if (TdrProperties.OptionalXml)
                {
                    xml.Add(new XElement(XNameDeviceEventCode, dobj.DeviceEventCode));
                }

                xml.Add(ValidXmlString(XNameSnapshotId, dobj.SnapshotId));
                xml.Add(ValidXmlString(XNameUniqueCaseId, dobj.UniqueCaseId));
                xml.Add(new XElement(XNameSnapshotType, dobj.SnapshotType));
                xml.Add(new XElement(XNamePatientMode, dobj.PatientMode));

                if (TdrProperties.OptionalXml)
                {
                    // The label is written only for treatment snapshots, and the header data only for
                    // defib and pacer snapshots. The reader falls back to "" and "0 0 0"
                    // when either is absent.
                    if (dobj.SnapshotTypeAsEnum == SnapshotReport.SnapshotTypeEnum.Treatment)
                    {
                        xml.Add(ValidXmlString(XNameSnapshotString, dobj.SnapshotString));
                    }

                    if (dobj.SnapshotTypeAsEnum == SnapshotReport.SnapshotTypeEnum.Defib ||
                        dobj.SnapshotTypeAsEnum == SnapshotReport.SnapshotTypeEnum.Pacer)
                    {
                        // The three values are joined by single spaces, for example 5, 120 and 0
                        // become "5 120 0", which FromXmlV4Plus splits on ' ' back into the three
                        // fields.
                        xml.Add(new XElement(XNameHeaderData, string.Format("{0} {1} {2}", dobj.HeaderData1, dobj.HeaderData2, dobj.HeaderData3)));
                    }
                }

                xml.Add(new XElement(XNameEcgLeadLabels, dobj.EcgLeadLabels));
                xml.Add(new XElement(XNameNotchSetting, Ecg12LeadXmlMapper.NotchSettingToXml(dobj.NotchSetting)));
                xml.Add(new XElement(XNamePreEventSampleTime, dobj.PreEventSampleTime));
                xml.Add(new XElement(XNameChartSpeed, dobj.ChartSpeed));
                xml.Add(new XElement(XNameSyncState, dobj.SyncState.ToString()));

                xml.Add(TrendDataElementXmlMapper.ToXml(dobj.Trend));

                // Each index from 0 to WaveformCount - 1 reads dobj.Waveforms[i], so the array
                // must hold at least WaveformCount entries.
                for (int i = 0; i < dobj.WaveformCount; i++)
                {
                    XElement xmlWaveformElements = new XElement(XNameWaveform);
                    // WaveNum is 1-based: the first waveform gets 1, and the reader subtracts one
                    // to find its array slot.
                    xmlWaveformElements.Add(new XAttribute(XNameWaveNum, i + 1));

                    if (TdrProperties.OptionalXml)
                    {
                        // Only four offset fields exist, so for a fifth or later waveform no case
                        // matches and 0 is written.
                        uint offset = 0;
                        switch (i)
                        {
                            case 0:
                                offset = dobj.Waveform1Offset;
                                break;

                            case 1:
                                offset = dobj.Waveform2Offset;
                                break;

                            case 2:
                                offset = dobj.Waveform3Offset;
                                break;

                            case 3:
                                offset = dobj.Waveform4Offset;
                                break;
                        }

                        xmlWaveformElements.Add(new XElement(XNameOffset, offset));
                    }
                    
                    // The setting element is added before the record element, matching the order
                    // in which FromXmlV4Plus fills the slot.
                    xmlWaveformElements.Add(WaveSettingXmlMapper.ToXml(dobj.Waveforms[i]));
                    xmlWaveformElements.Add(WaveRecXmlMapper.ToXml(dobj.Waveforms[i]));
                    xml.Add(xmlWaveformElements);
                }
            }
            catch (Exception e)
            {
                // The exception is recorded and not rethrown, so the caller cannot tell a partial
                // element from a complete one except through mediaInfo.
                mediaInfo.AddException(e);
            }

            return xml;
        }

        /// <summary>
        /// Any exception from either parser stops reading at that field, and the report is returned
        /// with only the fields set before it.
        /// </summary>
        public static SnapshotReport FromXml(XElement xml, IMediaInfo mediaInfo)
        {
            SnapshotReport dobj = new SnapshotReport();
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
            catch (Exception e)
            {
                mediaInfo.AddException(e);
            }

            return dobj;
        }

        /// <summary>
        /// Reads the v4 layout written by ToXml; optional elements that are absent take the
        /// fallback strings given below.
        /// </summary>
        private static void FromXmlV4Plus(XElement xml, IMediaInfo mediaInfo, SnapshotReport dobj)
        {
            dobj.Header = StandardHeaderXmlMapper.FromXml(xml.Element(StandardHeaderXmlMapper.XNameStandardHeader), mediaInfo);
            // The v4 layout stores no record id, so it is set from the SnapshotReport enum value
            // instead of being read.
            dobj.Header.RecordId = (ushort)RecordId.SnapshotReport;
            dobj.Header.RecordVersion = byte.Parse(GetAttr(xml, "TdrRecVer", (11).ToString()));

            dobj.DeviceEventCode = uint.Parse(GetValue(xml, XNameDeviceEventCode, "0"));
            dobj.SnapshotId = GetValue(xml, XNameSnapshotId, "");
            dobj.UniqueCaseId = GetValue(xml, XNameUniqueCaseId, "");
            dobj.SnapshotType = byte.Parse(GetValue(xml, XNameSnapshotType, "0"));

            // The value is parsed as int, not byte, so an out-of-range value such as 300 does not
            // overflow but falls to the default case and becomes Unknown.
            int patientMode = int.Parse(GetValue(xml, XNamePatientMode, "0"));
            // Any patient mode value other than Adult, Pediatric or Neonatal is stored as Unknown
            // rather than passed through.
            switch (patientMode)
            {
                case (int)PatientDataElement.PatientModeEnum.Adult:
                    dobj.PatientMode = (byte)PatientDataElement.PatientModeEnum.Adult;
                    break;

                case (int)PatientDataElement.PatientModeEnum.Pediatric:
                    dobj.PatientMode = (byte)PatientDataElement.PatientModeEnum.Pediatric;
                    break;

                case (int)PatientDataElement.PatientModeEnum.Neonate:
                    dobj.PatientMode = (byte)PatientDataElement.PatientModeEnum.Neonate;
                    break;

                default:
                    dobj.PatientMode = (byte)PatientDataElement.PatientModeEnum.Unknown;
                    break;
            }

            dobj.SnapshotString = GetValue(xml, XNameSnapshotString, "");
            // Each part is parsed only if present: "7" sets HeaderData1 to 7 and leaves
            // HeaderData2 and HeaderData3 untouched.
            string[] headers = GetValue(xml, XNameHeaderData, "0 0 0").Split(' ');
            if (headers.Length > 0)
            {
                dobj.HeaderData1 = ushort.Parse(headers[0]);
            }

            if (headers.Length > 1)
            {
                dobj.HeaderData2 = ushort.Parse(headers[1]);
            }

            if (headers.Length > 2)
            {
                dobj.HeaderData3 = ushort.Parse(headers[2]);
            }

            dobj.EcgLeadLabels = byte.Parse(GetValue(xml, XNameEcgLeadLabels, "0"));
            // Notch text goes through the Ecg12Lead mapper here, whereas the v3 reader parses it
            // as a plain byte.
            dobj.NotchSetting = Ecg12LeadXmlMapper.NotchSettingFromXml(GetValue(xml, XNameNotchSetting, "0"));
            dobj.PreEventSampleTime = uint.Parse(GetValue(xml, XNamePreEventSampleTime, "0"));
            dobj.ChartSpeed = ushort.Parse(GetValue(xml, XNameChartSpeed, "0"));
            dobj.SyncState = byte.Parse(GetValue(xml, XNameSyncState, "0"));

            // The trend mapper gets the report as filled so far, so every field read above is
            // already set when it runs.
            dobj.Trend = TrendDataElementXmlMapper.FromXml(xml.Element("Trend"), mediaInfo, dobj);

            IEnumerable<XElement> xmlWaveforms = xml.Elements(XNameWaveform);
            // The count comes from the number of Waveform elements, not from a stored count, and
            // the array is sized to match.
            dobj.WaveformCount = (ushort)xmlWaveforms.Count();
            dobj.Waveforms = new WaveformDataElement[dobj.WaveformCount];
            foreach (XElement xmlWaveformElement in xmlWaveforms)
            {
                // A missing WaveNum yields 0, and index 0 - 1 then throws; a WaveNum above the
                // element count also falls outside the array. Either way FromXml records the
                // exception.
                ushort waveNum = ushort.Parse(GetAttr(xmlWaveformElement, XNameWaveNum, "0"));
                // Numbers above 4 store no offset, but their waveform is still placed in its slot
                // below.
                switch (waveNum)
                {
                    case 1:
                        dobj.Waveform1Offset = uint.Parse(GetValue(xmlWaveformElement, XNameOffset, "0"));
                        break;
                    case 2:
                        dobj.Waveform2Offset = uint.Parse(GetValue(xmlWaveformElement, XNameOffset, "0"));
                        break;
                    case 3:
                        dobj.Waveform3Offset = uint.Parse(GetValue(xmlWaveformElement, XNameOffset, "0"));
                        break;
                    case 4:
                        dobj.Waveform4Offset = uint.Parse(GetValue(xmlWaveformElement, XNameOffset, "0"));
                        break;
                }

                // The setting mapper receives the slot's current value, and its result is passed
                // into the record mapper, so the two calls must stay in this order.
                dobj.Waveforms[waveNum - 1] = WaveSettingXmlMapper.FromXml(xmlWaveformElement.Element("WaveSetting"), dobj, dobj.Waveforms[waveNum - 1], mediaInfo);
                dobj.Waveforms[waveNum - 1] = WaveRecXmlMapper.FromXmlToWaveformDataElement(xmlWaveformElement.Element("WaveRec"), dobj, dobj.Waveforms[waveNum - 1], mediaInfo);
            }
        }

        /// <summary>
        /// Reads the v3-and-below layout, where record id and version are root attributes and the
        /// waveform count and offsets are separate elements.
        /// </summary>
        private static void FromXmlV3Minus(XElement xml, IMediaInfo mediaInfo, SnapshotReport dobj)
        {
            dobj.Header = StandardHeaderXmlMapper.FromXml(xml.Element("StandardHeader"), mediaInfo);
            // Both attributes are required: Attribute returns null when one is missing, .Value
            // then throws, and FromXml records the exception.
            dobj.Header.RecordId = byte.Parse(xml.Attribute("RecordId").Value);
            dobj.Header.RecordVersion = byte.Parse(xml.Attribute("RecordVersion").Value);
            
            // File version 3 stores the trigger code as hex and version 2 and below as decimal, so
            // "1A" reads as 26 in version 3 and fails to parse in version 2.
            if (TdrProperties.XmlFileVersion > 2)
            {
                dobj.DeviceEventCode = uint.Parse(GetValue(xml, XNameXidTriggerCode_v3, "0"), System.Globalization.NumberStyles.HexNumber);
            }
            else
            {
                dobj.DeviceEventCode = uint.Parse(GetValue(xml, XNameXidTriggerCode_v3, "0"));
            }
            
            dobj.SnapshotId = GetValue(xml, XNameSnapshotId, "");
            dobj.SnapshotType = byte.Parse(GetValue(xml, XNameSnapshotType, "0"));
            dobj.PatientMode = byte.Parse(GetValue(xml, XNamePatientMode_v3, "0"));
            dobj.SnapshotString = GetValue(xml, XNameSnapshotString_v3, "");
            dobj.HeaderData1 = ushort.Parse(GetValue(xml, XNameHeaderData1_v3, "0"));
            dobj.HeaderData2 = ushort.Parse(GetValue(xml, XNameHeaderData2_v3, "0"));
            dobj.HeaderData3 = ushort.Parse(GetValue(xml, XNameHeaderData3_v3, "0"));
            // Lead labels and notch exist only from record version 6 on; older records leave both
            // at the values SnapshotReport starts with.
            if (dobj.Header.RecordVersion > 5)
            {
                dobj.EcgLeadLabels = byte.Parse(GetValue(xml, XNameEcgLeadLabels_v3, "0"));
                dobj.NotchSetting = byte.Parse(GetValue(xml, XNameNotchSetting_v3, "0"));
            }

            dobj.PreEventSampleTime = uint.Parse(GetValue(xml, XNamePreEventSampleTime_v3, "0"));
            dobj.ChartSpeed = ushort.Parse(GetValue(xml, XNameChartSpeed_v3, "0"));
            // Sync state is read only from record version 2 on.
            if (dobj.Header.RecordVersion > 1)
            {
                dobj.SyncState = byte.Parse(GetValue(xml, XNameSyncState_v3, "0"));
            }
                        
            dobj.Trend = TrendDataElementXmlMapper.FromXml(xml.Element("Trend"), mediaInfo, dobj);

            dobj.WaveformCount = ushort.Parse(GetValue(xml, XNameWaveformCount_v3, "0"));
            // The first three offsets exist from record version 2 and the fourth only from record
            // version 7, so a version 5 record keeps Waveform4Offset unchanged.
            if (dobj.Header.RecordVersion > 1)
            {
                dobj.Waveform1Offset = uint.Parse(GetValue(xml, XNameWaveform1Offset_v3, "0"));
                dobj.Waveform2Offset = uint.Parse(GetValue(xml, XNameWaveform2Offset_v3, "0"));
                dobj.Waveform3Offset = uint.Parse(GetValue(xml, XNameWaveform3Offset_v3, "0"));
                if (dobj.Header.RecordVersion > 6)
                {
                    dobj.Waveform4Offset = uint.Parse(GetValue(xml, XNameWaveform4Offset_v3, "0"));
                }
            }

            System.Collections.Generic.IEnumerable<XElement> xmlWaveforms = xml.Elements("Waveform");
            // The array is sized by the number of Waveform elements, but the loop below runs to
            // the stored count; when that count is 0 no array is created.
            if (dobj.WaveformCount > 0)
            {
                dobj.Waveforms = new WaveformDataElement[xmlWaveforms.Count()];
            }

            for (int i = 0; i < dobj.WaveformCount; i++)
            {
                // Waveforms are matched by position rather than by number, and each one is read by
                // a single mapper instead of the separate setting and record mappers used for v4.
                dobj.Waveforms[i] = WaveformDataElementXmlMapper.FromXml(xmlWaveforms.ElementAt(i), dobj);
            }
        }
        #endregion
    }
}
