/*
 * Wraps a ContinuousWaveform record so it can be converted to and from XML and binary TDR form,
 * shown as display rows and exported as CSV. It also exposes per-waveform offsets, data starts and
 * record-count positions, all computed by ContinuousWaveformTdrMapper from the current record.
 * Reading Binary or Tdr stores the exceptions the mapper collected into DataExceptions, replacing
 * any earlier list, so DataExceptions reflects the latest such read. Tdr passes
 * MaxWaveRecordsToDisplay to the mapper unless TdrProperties.DisplayAllData is set. Csv writes one
 * five-column group per waveform and one row per sample index, and pads shorter waveforms with
 * empty cells.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Xml.Linq;
using Domain;
using TdrDomain;
using System.Text;

namespace DataTransfer
{
    public class ContinuousWaveformDto : DtoDataRecord
    {
        /// <summary>
        /// This is the record limit passed to GetBinaryDescriptor when TdrProperties.DisplayAllData
        /// is false.
        /// </summary>
        public const int MaxWaveRecordsToDisplay = 10;

        public ContinuousWaveform ContinuousWaveform
        {
            get;
            set;
        }
        public override DomainDataRecord DataRecord
        {
            get { return ContinuousWaveform; }
        }

        private static Dictionary<String, String> sTagTitleDictionary = null;
        /// <summary>
        /// This dictionary is searched before the trend and waveform element dictionaries. The
        /// 'HeaderData' tag maps to the title 'Header Data 1'.
        /// </summary>
        protected new static Dictionary<String, String> TagTitleDictionary
        {
            get
            {
                if (sTagTitleDictionary == null)
                {
                    sTagTitleDictionary = new Dictionary<String, String>();
                    sTagTitleDictionary.Add("PatMode", "Patient Mode");
                    sTagTitleDictionary.Add("HeaderData", "Header Data 1");
                    sTagTitleDictionary.Add("EcgLeadLabels", "ECG Lead Labels");
                    sTagTitleDictionary.Add("NotchSetting", "Notch Setting");
                }
                return sTagTitleDictionary;
            }
        }

        public ContinuousWaveformDto()
        {
        }

        public ContinuousWaveformDto(ContinuousWaveform snapshotReport)
            : this()
        {
            ContinuousWaveform = snapshotReport;
        }

        public ContinuousWaveformDto(XElement xe)
            : this()
        {
            Xml = xe;
        }

        public ContinuousWaveformDto(byte[] buf, int offset)
            : this()
        {
            ContinuousWaveform = ContinuousWaveformTdrMapper.FromBinary(buf, offset);
        }

        public ContinuousWaveformDto(StandardHeaderDto header, byte[] buf, int offset, long fileOffset, MediaRecord mediaRecord)
            : this()
        {
            FileOffset = fileOffset;
            ContinuousWaveform = ContinuousWaveformTdrMapper.FromBinary(header.StandardHeader, buf, offset, mediaRecord);
        }

        /// <summary>
        /// Like WaveformDataStart and WaveformByteIncrement below, this is recomputed by the mapper
        /// from the current record on every read.
        /// </summary>
        public override int[] WaveformOffsets
        {
            get { return ContinuousWaveformTdrMapper.GetWaveformOffsets(ContinuousWaveform); }
        }

        public override int[] WaveformDataStart
        {
            get { return ContinuousWaveformTdrMapper.GetWaveformDataStart(ContinuousWaveform); }
        }

        public override int[] WaveformByteIncrement
        {
            get { return ContinuousWaveformTdrMapper.GetWaveformByteIncrement(ContinuousWaveform); }
        }
        public override int WaveformRecordCount(int waveNumber)
        {
            // The count comes from the domain waveform element, while the count's offset and byte
            // width come from the mapper. waveNumber must be a valid index into Waveforms.
            return ContinuousWaveform.Waveforms[waveNumber].NumberOfDataRecords;
        }

        public override int WaveformRecordCountOffset(int waveNumber)
        {
            return ContinuousWaveformTdrMapper.RecordCountOffset(ContinuousWaveform, waveNumber);
        }

        public override int WaveformRecordCountBytes(int waveNumber)
        {
            return ContinuousWaveformTdrMapper.RecordCountBytes(ContinuousWaveform);
        }

        public override String GetTitleForTag(String tag)
        {
            // The first non-null title wins: this class, then the trend element, then the waveform
            // element. The result is null when none has the tag.
            String title = GetTitleForTag(TagTitleDictionary, tag);
            if (title == null)
            {
                title = GetTitleForTag(TrendDataElementDto.TagTitleDictionary, tag);
                if (title == null)
                {
                    title = GetTitleForTag(WaveformDataElementDto.TagTitleDictionary, tag);
                }
            }
            return title;
        }

        public override String GetTagForTitle(String title)
        {
            // This is the reverse lookup, with the same precedence as GetTitleForTag.
            String tag = GetTagForTitle(TagTitleDictionary, title);
            if (tag == null)
            {
                tag = GetTagForTitle(TrendDataElementDto.TagTitleDictionary, title);
                if (tag == null)
                {
                    tag = GetTagForTitle(WaveformDataElementDto.TagTitleDictionary, title);
                }
            }
            return tag;
        }

        #region TdrMapper

        public override byte[] OriginalBinary
        {
            get { return ContinuousWaveform.OriginalBinary; }
            set { ContinuousWaveform.OriginalBinary = value; }
        }

        public override XElement Xml
        {
            get { return XmlDomain.ContinuousWaveformXmlMapper.ToXml(ContinuousWaveform, MediaRecord); }
            set { ContinuousWaveform = XmlDomain.ContinuousWaveformXmlMapper.FromXml(value, MediaRecord); }
        }

        public override byte[] Binary
        {
            get 
            {
                // The mapper can replace this null list through ref. Whatever it leaves, including
                // null, is then assigned to DataExceptions, which clears errors from an earlier
                // read.
                List<Exception> exceptions = null;
                byte[] retval = ContinuousWaveformTdrMapper.ToBinary(ContinuousWaveform, ref exceptions);
                DataExceptions = exceptions;
                return retval;
            }
            // The setter decodes from offset 0 and doesn't touch DataExceptions.
            set { this.ContinuousWaveform = ContinuousWaveformTdrMapper.FromBinary(value, 0); }
        }

        public override List<BinaryDescriptor> Tdr
        {
            get 
            {
                List<Exception> exceptions = null;
                List<BinaryDescriptor> retval = null;

                // display all data if requested
                if (TdrProperties.DisplayAllData)
                {
                    // This overload is called without a record limit.
                    retval = ContinuousWaveformTdrMapper.GetBinaryDescriptor(this.ContinuousWaveform, ref exceptions);
                }
                else
                {
                    // display only data needed to populate the UI
                    retval = ContinuousWaveformTdrMapper.GetBinaryDescriptor(this.ContinuousWaveform, ContinuousWaveformDto.MaxWaveRecordsToDisplay, ref exceptions);
                }
                // This overwrites any list left by an earlier Binary or Tdr read.
                DataExceptions = exceptions;
                return retval; 
            }
        }

        public override int TotalByteCount
        {
            get { return ContinuousWaveformTdrMapper.TotalByteCount(this.ContinuousWaveform);  }
        }
        #endregion

        #region DisplayAttributes

        public override List<DisplayAttribute> DisplayAttributes
        {
            get
            {
                List<DisplayAttribute> daList = new List<DisplayAttribute>();
                int line = 0;

                daList.Add(new DisplayAttribute("Continuous Waveform Report", line + 1, "Patient Mode", String.Format("{0}", ContinuousWaveform.PatientModeDisplay)));
                // The decoded label text is shown with the raw value in parentheses. Notch Setting
                // uses the same form.
                daList.Add(new DisplayAttribute("Continuous Waveform Report", line + 3, "ECG Lead Labels", String.Format("{0} ({1})", DisplayEcgLeadLabels(ContinuousWaveform.EcgLeadLabels), ContinuousWaveform.EcgLeadLabels)));
                daList.Add(new DisplayAttribute("Continuous Waveform Report", line + 5, "Notch Setting", String.Format("{0} ({1})", DisplayNotchSetting(ContinuousWaveform.NotchSetting), ContinuousWaveform.NotchSetting)));
                daList.Add(new DisplayAttribute("Continuous Waveform Report", line + 2, "Header Data 1", String.Format("{0}", ContinuousWaveform.HeaderData1Display)));
                daList.Add(new DisplayAttribute("Continuous Waveform Report", line + 4, "Header Data 2", String.Format("{0}", ContinuousWaveform.HeaderData2Display)));
                daList.Add(new DisplayAttribute("Continuous Waveform Report", line + 6, "Header Data 3", String.Format("{0}", ContinuousWaveform.HeaderData3Display)));
                daList.Add(new DisplayAttribute("Continuous Waveform Report", line + 7, "Waveform Count", String.Format("{0}", ContinuousWaveform.WaveformCount)));

                line = 9;
                for (int i = 0; i < ContinuousWaveform.WaveformCount; i++)
                {
                    // Each offset prints as eight hex digits; for example, 300 becomes 0x0000012C.
                    daList.Add(new DisplayAttribute("Continuous Waveform Report", line++, String.Format("Waveform {0} Offset", i + 1), String.Format("0x{0:X8}", ContinuousWaveform.WaveformOffset[i])));
                }

                // The element rows depend on WaveformCount, not on the contents of Waveforms. When
                // the count is zero, no element rows are added even if Waveforms holds items.
                if (ContinuousWaveform.WaveformCount > 0)
                {
                    foreach (WaveformDataElement wavSub in ContinuousWaveform.Waveforms)
                    {
                        daList.AddRange(new WaveformDataElementDto(wavSub).DisplayAttributes);
                    }
                }

                return daList;
            }
        }

        public override String CsvHeader
        {
            get
            {
                StringBuilder sb = new StringBuilder();

                // Each waveform gets five quoted columns prefixed with its channel type
                // description. Every header cell ends with a comma, which matches the trailing
                // comma after each data field in Csv.
                for (int i = 0; i < ContinuousWaveform.NumberOfWaveforms; i++)
                {
                    String waveformLabel = ContinuousWaveform.DataChannelType(i).Description;
                    sb.Append(String.Format("\"{0} {1}\",", waveformLabel, "Date/Time"));
                    sb.Append(String.Format("\"{0} {1}\",", waveformLabel, "Elapsed Time (ms)"));
                    sb.Append(String.Format("\"{0} {1}\",", waveformLabel, "Millisecond Marker"));
                    sb.Append(String.Format("\"{0} {1}\",", waveformLabel, "Data"));
                    sb.Append(String.Format("\"{0} {1}\",", waveformLabel, "Status"));
                }

                sb.Append(Environment.NewLine);
                return sb.ToString();
            }
        }

        public override String Csv
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                uint maxNumberOfDataRecords = 0;
                // The row count is the longest waveform's record count. With waveforms of 500 and
                // 250 records, there are 500 rows, and the second group is blank from row index
                // 250 onward.
                for (int i = 0; i < ContinuousWaveform.NumberOfWaveforms; i++)
                {
                    maxNumberOfDataRecords = Math.Max(ContinuousWaveform.NumberOfDataRecords(i), maxNumberOfDataRecords);
                }

                for (int recordIndex = 0; recordIndex < maxNumberOfDataRecords; recordIndex++)
                {
                    for (int waveReport = 0; waveReport < ContinuousWaveform.NumberOfWaveforms; waveReport++)
                    {
                        // ECG channels divide the raw sample by 1000000 / amplitude; other
                        // channels divide by the amplitude itself. For example, an ECG amplitude
                        // of 2000 gives a factor of 500, so a raw sample of 1000 prints as 2.
                        float scaleFactor = DataChannelUnitType.ChannelIsEcg(ContinuousWaveform.DataChannelType(waveReport).Id) ? 1000000 / ContinuousWaveform.WaveAmplitude(waveReport) : ContinuousWaveform.WaveAmplitude(waveReport);
                        // A waveform that has run out of records emits five empty fields, so the
                        // later groups stay in their columns.
                        if (recordIndex < ContinuousWaveform.NumberOfDataRecords(waveReport))
                        {
                            // The sample's offset from the header time is recordIndex * 1000 /
                            // (rate / 100). With a rate of 25000 the divisor is 250, so record 10
                            // lands 40 ms after the header. The cast to int drops any fraction.
                            int millisecondOffsetFromHeader = (int)(recordIndex * 1000 / (ContinuousWaveform.WaveSampleRate(waveReport) / 100));

                            // The same offset is added to three time bases: the local date/time,
                            // ElapsedTime scaled by 1000 to match the millisecond column, and
                            // MillisecondMarker.
                            sb.Append(String.Format("{0},", ContinuousWaveform.Header.LocalDateTime.AddMilliseconds(millisecondOffsetFromHeader).ToString("MM/dd/yyyy HH:mm:ss.fff")));
                            sb.Append(String.Format("{0},", (ContinuousWaveform.Header.ElapsedTime * 1000) + millisecondOffsetFromHeader));
                            // The cast to ulong is required because C# has no + operator that
                            // takes a ulong and an int.
                            sb.Append(String.Format("{0},", ContinuousWaveform.Header.MillisecondMarker + (ulong)millisecondOffsetFromHeader));
                            sb.Append(String.Format("{0},", ContinuousWaveform.DataRecords[waveReport].GetShort(recordIndex) / scaleFactor));
                            sb.Append(String.Format("{0},", ContinuousWaveform.DataRecords[waveReport].DataStatus(recordIndex)));
                        }
                        else
                        {
                            sb.Append(",,,,,");
                        }
                    }
                    // Each row ends with a trailing comma before the newline, the same as the
                    // header.
                    sb.Append(Environment.NewLine);
                }
                return sb.ToString();
            }
        }
        #endregion DisplayAttributes
    }
}
