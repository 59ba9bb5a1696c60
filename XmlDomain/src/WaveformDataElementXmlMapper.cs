/*
 * Writes a WaveformDataElement as a Waveform element holding its header fields and every sample,
 * and reads it back. Which header fields appear depends on DataElementVersion of the owning
 * record. FromXml applies the same tests, so the container's header version must match when
 * writing and reading. Samples are written either as one CompactDataRecord text of value pairs or
 * as one DataRecord element per sample, chosen by TdrProperties.CompactDataFormat. FromXml accepts
 * either form and treats the compact form as present when its text is found.
 */
using System;
using System.Xml.Linq;
using Domain;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;

namespace XmlDomain
{
    /// <summary>
    /// see SCP_ECG_Research_Review_Data_Format.doc
    /// </summary>
    public class WaveformDataElementXmlMapper : XmlBase
    {
        public const string XNameWaveform = "Waveform";
        public const string XNameDataChannelUnitType = "DataChannelUnitType";
        public const string XNameSourceLabel = "SourceLabel";
        public const string XNameStatus = "Status";
        public const string XNameGeneralData = "GeneralData";
        public const string XNameCompression = "Compression";
        public const string XNameNotchSetting = "NotchSetting";
        public const string XNameResponseFilterLow = "ResponseFilterLow";
        public const string XNameResponseFilterHigh = "ResponseFilterHigh";
        public const string XNameTraceScaleLow = "TraceScaleLow";
        public const string XNameTraceScaleHigh = "TraceScaleHigh";
        public const string XNameSampleTime = "SampleTime";
        public const string XNameFrameSize = "FrameSize";
        public const string XNameNumberOfDataRecords = "NumberOfDataRecords";
        public const string XNameDataRecord = "DataRecord";
        public const string XNameCompactDataRecord = "CompactDataRecord";

        /// <summary>
        /// Return waveform element (not the wrapping waveform data element)
        /// </summary>
        /// <param name="dobj"></param>
        /// <returns></returns>
        public static XElement ToXml(WaveformDataElement dobj)
        {
            XElement element = new XElement(XNameWaveform);
            element.Add(new XElement(XNameDataChannelUnitType, dobj.DataChannelUnitType.ToString()));
            element.Add(new XElement(XNameSourceLabel, dobj.SourceLabel.ToString()));
            // Status is written as eight upper-case hex digits; for example, 255 becomes
            // "000000FF". FromXml parses it with NumberStyles.HexNumber, so the two must stay
            // paired.
            element.Add(new XElement(XNameStatus, dobj.Status.ToString("X8")));
            // DataElementVersion is recomputed for each test. GeneralData appears only for
            // versions 3 and 4, and NotchSetting only for versions 1 and 2. The trace scale pair
            // appears for version 2 and up, so version 2 is the only version that carries both
            // NotchSetting and the trace scale.
            if (DataElementVersion(dobj.Container) > 2)
                element.Add(new XElement(XNameGeneralData, dobj.GeneralData.ToString()));
            element.Add(new XElement(XNameCompression, dobj.Compression.ToString()));
            if (DataElementVersion(dobj.Container) < 3)
                element.Add(new XElement(XNameNotchSetting, dobj.NotchSetting.ToString()));
            element.Add(new XElement(XNameResponseFilterLow, dobj.ResponseFilterLow.ToString()));
            element.Add(new XElement(XNameResponseFilterHigh, dobj.ResponseFilterHigh.ToString()));
            if (DataElementVersion(dobj.Container) > 1)
            {
                element.Add(new XElement(XNameTraceScaleLow, dobj.TraceScaleLow.ToString())); 
                element.Add(new XElement(XNameTraceScaleHigh, dobj.TraceScaleHigh.ToString()));
            }
            element.Add(new XElement(XNameSampleTime, dobj.SampleTime.ToString()));
            element.Add(new XElement(XNameFrameSize, dobj.FrameSize.ToString()));
            element.Add(new XElement(XNameNumberOfDataRecords, dobj.NumberOfDataRecords.ToString()));

            if (TdrProperties.CompactDataFormat)
            {
                // Add all of data string as a single element to save file space
                // 070322 Use 20 per line when FormatXmlOutput, else all on a line
                XElement dataElement = new XElement(XNameCompactDataRecord);
                // The loop runs NumberOfDataRecords times and indexes Samples directly, so Samples
                // must hold at least that many entries.
                for (int i = 0; i < dobj.NumberOfDataRecords; ++i)
                {
                    // With FormatXmlOutput, samples 0, 20, 40 and so on start a new indented line,
                    // so each text line holds up to 20 pairs. Otherwise each pair is preceded by a
                    // single space. Each pair is Data24 then Status24, both in decimal.
                    string format = (TdrProperties.FormatXmlOutput && (i % 20 == 0)) ? "\n         " : " ";
                    dataElement.Add(string.Format("{0}{1} {2}", format, dobj.Samples[i].Data.Data24, dobj.Samples[i].Data.Status24));
                }
                // FromXml splits on spaces and "\n" and drops empty entries, so this trailing
                // newline and the indentation produce no tokens.
                dataElement.Add("\n" );
                element.Add(dataElement);

            }
            else
            {
                for (int i = 0; i < dobj.NumberOfDataRecords; ++i)
                {
                    // Format this nicer 
                    XElement dataElement = new XElement(XNameDataRecord);
                    //070322 want the spaces, but no \n
                    dataElement.Add(String.Format(" {0} 0x{1:X2} ", dobj.Samples[i].Data.Data24, dobj.Samples[i].Data.Status24));
                    // Count is a 1-based index for readers of the file. FromXml ignores it and
                    // uses element order.
                    dataElement.Add(new XAttribute("Count", i + 1));
                    element.Add(dataElement);
                }
            }

            return element;
        }

        /// <summary>
        /// Import from XML
        /// </summary>
        /// <param name="xml"></param>
        public static WaveformDataElement FromXml(XElement xml, DomainDataRecord container) 
        {
            // This always creates a new object bound to container. DataElementVersion below reads
            // that container's header, so the header must already hold its RecordVersion.
            WaveformDataElement dobj = new WaveformDataElement(container);
            dobj.DataChannelUnitType = ushort.Parse(GetValue(xml, XNameDataChannelUnitType, "0"));
            dobj.SourceLabel = short.Parse(GetValue(xml, XNameSourceLabel, "0"));
            dobj.Status = UInt32.Parse(GetValue(xml, XNameStatus, "0"), NumberStyles.HexNumber);
            if (DataElementVersion(dobj.Container) > 2)
                dobj.GeneralData = uint.Parse(GetValue(xml, XNameGeneralData, "0"));
            dobj.Compression = byte.Parse(GetValue(xml, XNameCompression, "0"));
            if (DataElementVersion(dobj.Container) < 3)
                dobj.NotchSetting = byte.Parse(GetValue(xml, XNameNotchSetting, "0"));
            dobj.ResponseFilterLow = byte.Parse(GetValue(xml, XNameResponseFilterLow, "0"));
            dobj.ResponseFilterHigh = byte.Parse(GetValue(xml, XNameResponseFilterHigh, "0"));
            if (DataElementVersion(dobj.Container) > 1)
            {
                dobj.TraceScaleLow = short.Parse(GetValue(xml, XNameTraceScaleLow, "0"));
                dobj.TraceScaleHigh = short.Parse(GetValue(xml, XNameTraceScaleHigh, "0"));
            }
            dobj.SampleTime = uint.Parse(GetValue(xml, XNameSampleTime, "0"));
            dobj.FrameSize = ushort.Parse(GetValue(xml, XNameFrameSize, "0"));
            // NumberOfDataRecords is stored as read, but Samples is sized from the data actually
            // found, so the two can differ in an inconsistent file.
            dobj.NumberOfDataRecords = ushort.Parse(GetValue(xml, XNameNumberOfDataRecords, "0"));
            //070322 support old and new file formats: compact and original
            string recordsString = GetValue(xml, XNameCompactDataRecord, null);
            if (recordsString != null)
            {
                // Tokens are consumed in pairs; for example, "12 0 -3 1" gives two samples, (12,
                // 0) and (-3, 1). Status tokens are decimal here, and the array is sized for whole
                // pairs, so the token count must be even.
                string[] tokens = recordsString.Split(new string[] { " ", "\n" }, StringSplitOptions.RemoveEmptyEntries);
                dobj.Samples = new WaveformDataRecord[tokens.Length / 2];
                for (int i = 0; i < tokens.Length; i += 2)
                {
                    dobj.Samples[i / 2] = new WaveformDataRecord();
                    dobj.Samples[i / 2].Data.Data24 = short.Parse(tokens[i]);
                    dobj.Samples[i / 2].Data.Status24 = byte.Parse(tokens[i + 1]);
                }
            }
            else
            {
                IEnumerable<XElement> elements = xml.Elements(XNameDataRecord);
                dobj.Samples = new WaveformDataRecord[elements.Count()];
                int i = 0;
                foreach (XElement element in elements)
                {
                    // Each record's text is trimmed and split on single spaces, so token 0 is
                    // Data24 and token 1 must be the "0x" hex status. Substring(2) strips the
                    // prefix; for example, "0x0A" becomes 10.
                    string[] tokens = element.Value.Trim().Split(new char[] { ' ' });
                    dobj.Samples[i] = new WaveformDataRecord();
                    dobj.Samples[i].Data.Data24 = short.Parse(tokens[0]);
                    dobj.Samples[i++].Data.Status24 = byte.Parse(tokens[1].Substring(2), NumberStyles.HexNumber);

                }
            }
            return dobj;
        }

        /// <summary>
        /// WDR and SR both use their own enums for version as of 2.2
        /// </summary>
        /// <param name="dobj"></param>
        /// <returns></returns>
        public static ushort DataElementVersion(DomainDataRecord dobj)
        {
            // The mapping matches WaveSettingXmlMapper.DataElementVersion. For example, a
            // SnapshotReport with RecordVersion 6 gives 3, so NotchSetting is left out while
            // GeneralData and the trace scale pair are included.
            ushort result = 0;

            if (dobj is WaveformData)
            {
                // WaveformData: RecordVersion 2 gives 2, versions 3 and 4 give 4, and any other
                // value gives 1.
                if (dobj.Header.RecordVersion < 2 || dobj.Header.RecordVersion > 4)
                {
                    result = 1;
                }
                else if (dobj.Header.RecordVersion == 4)
                {
                    result = 4;
                }
                else
                {
                    switch (dobj.Header.RecordVersion)
                    {
                        case 3:
                            result = 4;
                            break;
                        case 2:
                            result = 2;
                            break;
                        default:
                            result = 4;
                            break;
                    }
                }
            }
            else if (dobj is SnapshotReport)
            {
                // SnapshotReport: versions 2 and 3 give 1, 4 and 5 give 2, and 6 gives 3. Versions
                // 7 through 12 give 4, with 8 to 11 reaching it through the default case. Values
                // outside 2 to 12 give 1.
                if (dobj.Header.RecordVersion < 2 || dobj.Header.RecordVersion > 12)
                {
                    result = 1;
                }
                else if (dobj.Header.RecordVersion == 12)
                {
                    result = 4;
                }
                else
                {
                    switch (dobj.Header.RecordVersion)
                    {
                        case 7:
                            result = 4;
                            break;
                        case 6:
                            result = 3;
                            break;
                        case 5:
                        case 4:
                            result = 2;
                            break;
                        case 3:
                        case 2:
                            result = 1;
                            break;
                        default:
                            result = 4;
                            break;
                    }
                }
            }
            else
            {
                // Other record types are treated as version 4, so they get GeneralData and the
                // trace scale pair but no NotchSetting.
                result = 4;
            }

            return result;
        }
    }

}
