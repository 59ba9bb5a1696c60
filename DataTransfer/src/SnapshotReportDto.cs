/*
 * Wraps one SnapshotReport, made of header fields, a trend block and several waveforms, and
 * exposes it as XML, binary, a field descriptor, display rows and CSV. Binary layout questions
 * such as waveform offsets, record counts and total size go to the TDR mapper for this report, so
 * they follow its contents rather than a fixed size. Tag and title lookups fall back from this
 * report's table to the trend and waveform tables. Each read of Binary or Tdr replaces
 * DataExceptions with the errors that call gathered. CSV export places the waveforms side by side,
 * five columns each, one row per sample index.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Domain;

namespace DataTransfer
{
    public class SnapshotReportDto : DtoDataRecord
    {
        /// <summary>
        /// Cap on waveform records passed to the descriptor mapper unless
        /// TdrProperties.DisplayAllData is set.
        /// </summary>
        public const int MaxWaveRecordsToDisplay = 10;

        private static Dictionary<string, string> sTagTitleDictionary;
        protected static Dictionary<string, string> TagTitleDictionary
        {
            get
            {
                if (sTagTitleDictionary == null)
                {
                    sTagTitleDictionary = new Dictionary<string, string>();
                    // These Add calls go through the property, which re-enters this getter; that
                    // works only because the field was assigned just above, so the nested call
                    // skips creation and returns the same table.
                    TagTitleDictionary.Add("DevEvtCode", "XID Trigger Code");
                    TagTitleDictionary.Add("SnapshotId", "Snapshot ID");
                    TagTitleDictionary.Add("UniqueCaseId", "Unique Case ID");
                    TagTitleDictionary.Add("SnapshotType", "Snapshot Type");
                    TagTitleDictionary.Add("PatMode", "Patient Mode");
                    TagTitleDictionary.Add("TreatmentLbl", "Snapshot String");
                    TagTitleDictionary.Add("HdrData", "Header Data 1");
                    TagTitleDictionary.Add("EcgLeadLbl", "ECG Lead Labels");
                    TagTitleDictionary.Add("NotchSetting", "Notch Setting");
                    TagTitleDictionary.Add("PreEventSampleTime", "Pre-Event Sample Time");
                    TagTitleDictionary.Add("ChartSpeed", "Chart Speed");
                    TagTitleDictionary.Add("SyncState", "Sync State");
                }
                return sTagTitleDictionary;
            }
        }

        public SnapshotReport SnapshotReport { get; set; }
        public override DomainDataRecord DataRecord { get { return SnapshotReport; } }

        public SnapshotReportDto()
        {
        }
        public SnapshotReportDto(SnapshotReport snapshotReport)
            : this()
        {
            SnapshotReport = snapshotReport;
        }
        public SnapshotReportDto(XElement xe)
            : this()
        {
            Xml = xe;
        }
        public SnapshotReportDto(byte[] buf)
            : this()
        {
            Binary = buf;
        }
        public SnapshotReportDto(byte[] buf, int offset)
            : this()
        {
            SnapshotReport = TdrDomain.SnapshotReportTdrMapper.FromBinary(buf, offset);
        }
        public SnapshotReportDto(StandardHeaderDto header, byte[] buf, int offset, long fileOffset, MediaRecord mediaRecord)
            : this()
        {
            FileOffset = fileOffset;
            SnapshotReport = TdrDomain.SnapshotReportTdrMapper.FromBinary(header.StandardHeader, buf, offset, mediaRecord);
        }

        public override int[] WaveformOffsets 
        {
            // Recomputed by the mapper from the current report on every read.
            get { return TdrDomain.SnapshotReportTdrMapper.GetWaveformOffsets(SnapshotReport); }
        }
        public override int[] WaveformDataStart { get { return TdrDomain.SnapshotReportTdrMapper.GetWaveformDataStart(SnapshotReport); } }
        public override int[] WaveformByteIncrement { get { return TdrDomain.SnapshotReportTdrMapper.GetWaveformByteIncrement(SnapshotReport); } }
        /// <summary>
        /// Narrows the report's record count for the given wave to int.
        /// </summary>
        public override int WaveformRecordCount(int waveNumber) { return (int)SnapshotReport.NumberOfDataRecords(waveNumber); }
        public override int WaveformRecordCountOffset(int waveNumber) 
        { 
            return TdrDomain.SnapshotReportTdrMapper.RecordCountOffset(SnapshotReport, waveNumber); 
        }
        /// <summary>
        /// waveNumber is not passed on; the mapper gives one width for the whole report.
        /// </summary>
        public override int WaveformRecordCountBytes(int waveNumber) { return TdrDomain.SnapshotReportTdrMapper.RecordCountBytes(SnapshotReport); }

        public override string GetTitleForTag(string tag)
        {
            // Tries this report's table, then the trend table, then the waveform table, moving on
            // only while the result is null. The first hit wins, so a tag found in more than one
            // table gets this report's title, and null is returned only when no table knows it.
            string ret = GetTitleForTag(TagTitleDictionary, tag);
            if (ret == null)
            {
                ret = GetTitleForTag(TrendDataElementDto.TagTitleDictionary, tag);
                if (ret == null)
                {
                    ret = GetTitleForTag(WaveformDataElementDto.TagTitleDictionary, tag);
                }
            }
            return ret;
        }

        public override string GetTagForTitle(string title)
        {
            // Same three-table fallback and order as GetTitleForTag, mapping a title back to its
            // tag.
            string ret = GetTagForTitle(TagTitleDictionary, title);
            if (ret == null)
            {
                ret = GetTagForTitle(TrendDataElementDto.TagTitleDictionary, title);
                if (ret == null)
                {
                    ret = GetTagForTitle(WaveformDataElementDto.TagTitleDictionary, title);
                }
            }
            return ret;
        }

        public override string DisplayName
        {
            get
            {
                // Appends the snapshot type to the base name, so a base name N and type T give "N
                // (T)".
                return string.Format("{0} ({1})", base.DisplayName, SnapshotReport.SnapshotTypeString);
            }
        }

        public override byte[] OriginalBinary
        {
            get
            {
                return SnapshotReport.OriginalBinary;
            }
            set
            {
                SnapshotReport.OriginalBinary = value;
            }
        }

        public override XElement Xml
        {
            get
            {
                return XmlDomain.SnapshotReportXmlMapper.ToXml(SnapshotReport, MediaRecord);
            }
            set
            {
                SnapshotReport = XmlDomain.SnapshotReportXmlMapper.FromXml(value, MediaRecord);
            }
        }

        public override byte[] Binary
        {
            get
            {
                List<Exception> exceptions = null;
                // The mapper fills exceptions by reference; storing it replaces anything an
                // earlier Binary or Tdr read left, and sets null when the mapper leaves the list
                // unassigned.
                byte[] ret = TdrDomain.SnapshotReportTdrMapper.ToBinary(SnapshotReport, ref exceptions);
                DataExceptions = exceptions;
                return ret;
            }
            set
            {
                SnapshotReport = TdrDomain.SnapshotReportTdrMapper.FromBinary(value, 0);
            }
        }

        public override List<BinaryDescriptor> Tdr
        {
            get
            {
                List<Exception> exceptions = null;
                // When DisplayAllData is off, the mapper is given MaxWaveRecordsToDisplay as its
                // record cap; when on, it is called with no cap.
                List<BinaryDescriptor> ret = Domain.TdrProperties.DisplayAllData ?
                      TdrDomain.SnapshotReportTdrMapper.GetBinaryDescriptor(SnapshotReport, ref exceptions)
                    : TdrDomain.SnapshotReportTdrMapper.GetBinaryDescriptor(SnapshotReport, MaxWaveRecordsToDisplay, ref exceptions);
                DataExceptions = exceptions;
                return ret;
            }
        }

        public override int TotalByteCount
        {
            get
            {
                // Asked of the mapper for this report, so the size varies with the report's
                // contents.
                return TdrDomain.SnapshotReportTdrMapper.TotalByteCount(SnapshotReport);
            }
        }

        public override List<DisplayAttribute> DisplayAttributes
        {
            get
            {
                var ret = new List<DisplayAttribute>();
                // Orders interleave two runs: identity and settings rows take odd numbers, header
                // data and waveform rows take even ones. index moves later rows up by 2 when the
                // ECG lead (9) and notch (8) rows are added. For version 7: Patient Mode 11,
                // Snapshot String 13, Pre-Event 15, Chart Speed 17, Sync State 19, Waveform Count
                // 10, offsets 12, 14, 16, 18. For version 3: Patient Mode 9 to Sync State 17,
                // Waveform Count 8, offsets 10, 12, 14.
                var index = 0;
                ret.Add(new DisplayAttribute("Snapshot Report", 1 + index,
                        "Snapshot ID", SnapshotReport.SnapshotId));
                ret.Add(new DisplayAttribute("Snapshot Report", 3 + index,
                        "Unique Case ID", SnapshotReport.UniqueCaseId));
                ret.Add(new DisplayAttribute("Snapshot Report", 5 + index,
                        "Snapshot Type", SnapshotReport.SnapshotTypeDisplay));
                ret.Add(new DisplayAttribute("Snapshot Report", 7 + index,
                        "XID Trigger Code", SnapshotReport.DeviceEventCode.ToString()));

                ret.Add(new DisplayAttribute("Snapshot Report", 2 + index,
                        "Header Data 1", SnapshotReport.HeaderData1Display));
                ret.Add(new DisplayAttribute("Snapshot Report", 4 + index,
                        "Header Data 2", SnapshotReport.HeaderData2Display));
                ret.Add(new DisplayAttribute("Snapshot Report", 6 + index,
                        "Header Data 3", SnapshotReport.HeaderData3Display));
                // Only versions above 5 show ECG lead labels and notch setting, each as decoded
                // text with the raw value in parentheses.
                if (SnapshotReport.Header.RecordVersion > 5)
                {
                    ret.Add(new DisplayAttribute("Snapshot Report", 9 + index,
                            "ECG Lead Labels", string.Format("{0} ({1})",
                                DisplayEcgLeadLabels(SnapshotReport.EcgLeadLabels), SnapshotReport.EcgLeadLabels)));
                    ret.Add(new DisplayAttribute("Snapshot Report", 8 + index,
                            "Notch Setting", string.Format("{0} ({1})",
                                DisplayNotchSetting(SnapshotReport.NotchSetting), SnapshotReport.NotchSetting)));

                    index += 2;
                }
                ret.Add(new DisplayAttribute("Snapshot Report", 9 + index,
                        "Patient Mode", SnapshotReport.PatientModeDisplay));
                ret.Add(new DisplayAttribute("Snapshot Report", 11 + index,
                        "Snapshot String", SnapshotReport.SnapshotString));

                ret.Add(new DisplayAttribute("Snapshot Report", 13 + index,
                        "Pre-Event Sample Time", string.Format("{0} ms", SnapshotReport.PreEventSampleTime)));
                ret.Add(new DisplayAttribute("Snapshot Report", 15 + index,
                        "Chart Speed", string.Format("{0} mm/s", SnapshotReport.ChartSpeed)));
                // Sync State is shown only for versions above 1.
                if (SnapshotReport.Header.RecordVersion > 1)
                {
                    ret.Add(new DisplayAttribute("Snapshot Report", 17 + index,
                            "Sync State", SnapshotReport.SyncStateDisplay(SnapshotReport.SyncState)));
                }

                ret.Add(new DisplayAttribute("Snapshot Report", 8 + index,
                        "Waveform Count", SnapshotReport.WaveformCount.ToString()));
                // Offsets are shown as eight hex digits: the first three from version 2, the
                // fourth only above version 6.
                if (SnapshotReport.Header.RecordVersion > 1)
                {
                    ret.Add(new DisplayAttribute("Snapshot Report", 10 + index,
                        "Waveform 1 Offset", string.Format("0x{0:X8}", SnapshotReport.Waveform1Offset)));
                    ret.Add(new DisplayAttribute("Snapshot Report", 12 + index,
                        "Waveform 2 Offset", string.Format("0x{0:X8}", SnapshotReport.Waveform2Offset)));
                    ret.Add(new DisplayAttribute("Snapshot Report", 14 + index,
                        "Waveform 3 Offset", string.Format("0x{0:X8}", SnapshotReport.Waveform3Offset)));
                    if (SnapshotReport.Header.RecordVersion > 6)
                    {
                        ret.Add(new DisplayAttribute("Snapshot Report", 16 + index,
                            "Waveform 4 Offset", string.Format("0x{0:X8}", SnapshotReport.Waveform4Offset)));
                    }
                }


                // Trend rows and then each waveform's rows come from their own DTOs and follow the
                // report's rows, with whatever order numbers those DTOs assign.
                TrendDataElementDto trendDisplay = new TrendDataElementDto(SnapshotReport.Trend);
                ret.AddRange(trendDisplay.DisplayAttributes);
                if (SnapshotReport.WaveformCount > 0)
                {
                    foreach (WaveformDataElement waveform in SnapshotReport.Waveforms)
                    {
                        WaveformDataElementDto waveformDisplay = new WaveformDataElementDto(waveform);
                        ret.AddRange(waveformDisplay.DisplayAttributes);
                    }
                }
                return ret;
            }
            
        }

        public override string CsvHeader
        {
            get
            {
                // One group of five quoted columns per waveform, labelled with its channel
                // description, matching the fields Csv writes per wave. Every field ends in a
                // comma, so the line has a trailing comma before the newline.
                var sb = new StringBuilder();
                for (int i = 0; i < SnapshotReport.NumberOfWaveforms; i++)
                {
                    String waveRoot = SnapshotReport.DataChannelType(i).Description;
                    sb.Append(string.Format("\"{0} {1}\",", waveRoot, "Date/Time"));
                    sb.Append(string.Format("\"{0} {1}\",", waveRoot, "Elapsed Time (ms)"));
                    sb.Append(string.Format("\"{0} {1}\",", waveRoot, "Millisecond Marker"));
                    sb.Append(string.Format("\"{0} {1}\",", waveRoot, "Data"));
                    sb.Append(string.Format("\"{0} {1}\",", waveRoot, "Status"));
                }

                sb.Append(Environment.NewLine);
                return sb.ToString();
            }
        }

        public override string Csv
        {
            get
            {
                var sb = new StringBuilder();
                // Rows run to the longest wave's record count; with no waveforms the count stays 0
                // and the result is an empty string.
                UInt32 longestWave = 0;
                for (int i = 0; i < SnapshotReport.NumberOfWaveforms; i++)
                {
                    longestWave = Math.Max(SnapshotReport.NumberOfDataRecords(i), longestWave);
                }

                for (int i = 0; i < longestWave; i++)
                {
                    for (int j = 0; j < SnapshotReport.NumberOfWaveforms; j++)
                    {
                        // ECG channels divide raw samples by 1000000 over the amplitude, others by
                        // the amplitude itself. An ECG amplitude of 200 gives a divisor of 5000,
                        // so a raw 2500 prints as 0.5.
                        float divisor = DataChannelUnitType.ChannelIsEcg(SnapshotReport.DataChannelType(j).Id) ? 1000000u / SnapshotReport.WaveAmplitude(j) : SnapshotReport.WaveAmplitude(j);
                        // A wave with fewer records than the current row index gets five empty
                        // fields, so the waves after it stay under their own headers.
                        if (i < SnapshotReport.NumberOfDataRecords(j))
                        {
                            // Offset of sample i from the header time, from this wave's own rate:
                            // a WaveSampleRate of 25000 gives 250, so sample 10 falls 10 × 1000 /
                            // 250 = 40 ms in. Each wave works out its own offset, so one row can
                            // hold different times for waves with different rates.
                            int millisecondOffset = (int)(i * 1000 / (SnapshotReport.WaveSampleRate(j) / 100));
                            sb.Append(string.Format("{0},",
                                            SnapshotReport.Header.LocalDateTime.AddMilliseconds(millisecondOffset).ToString("MM/dd/yyyy HH:mm:ss.fff")));
                            // The header elapsed time is scaled by 1000 before the offset is
                            // added; the millisecond marker gets the same offset.
                            sb.Append(string.Format("{0},", SnapshotReport.Header.ElapsedTime * 1000 + millisecondOffset));
                            sb.Append(string.Format("{0},", SnapshotReport.Header.MillisecondMarker + (ulong)millisecondOffset));
                            // Raw short sample i of wave j, scaled by the divisor chosen above.
                            sb.Append(string.Format("{0},", SnapshotReport.DataRecords[j].GetShort(i) / divisor));
                            sb.Append(string.Format("{0},", SnapshotReport.DataRecords[j].DataStatus(i)));
                        }
                        else
                        {
                            sb.Append(",,,,,");
                        }
                    }
                    sb.Append(Environment.NewLine);
                }
                return sb.ToString();
            }
        }

    }
}
