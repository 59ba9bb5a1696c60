using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Domain;
using TdrDomain;
using XmlDomain;

namespace DataTransfer
{
    /// <summary>
    /// This class is used to move data between the client code and the domain model.
    /// </summary>
    /// <remarks>
    /// See the documentation in <see cref="ClientCommands">ClientCommands</see> for
    /// more information.
    /// </remarks>
    public class Ecg12LeadDto : DtoDataRecord
    {
        /// <summary>
        /// The maximum number of data records to write when displaying the data.
        /// We only show the first part because a lot of data is slow to display.
        /// </summary>
        public const int MaxDataRecordsToDisplay = 10;

        /// <summary>
        /// Built lazily on first read and then shared by every Ecg12LeadDto instance.
        /// </summary>
        private static Dictionary<string, string> sTagTitleDictionary = null;

        /// <summary>
        /// This property is used by the <see cref="DataBindStreamDestination">DataBindStreamDestination</see>
        /// to get access to the associated 'domain' object.
        /// </summary>
        public Ecg12Lead Ecg12Lead { get; set; }

        /// <summary>
        /// This provides the caller with the underlying domain object.
        /// </summary>
        public override DomainDataRecord DataRecord
        {
            get
            {
                return Ecg12Lead;
            }
        }

        /// <summary>
        /// This provides the caller with the lookup for tags.
        /// </summary>
        protected static Dictionary<string, string> TagTitleDictionary
        {
            get
            {
                if (sTagTitleDictionary == null)
                {
                    // Starts from a copy of the lead data titles. Add throws if any tag below is
                    // already present in that copy.
                    sTagTitleDictionary = new Dictionary<string, string>(LeadDataDto.TagTitleDictionary);
                    sTagTitleDictionary.Add("TwelveLeadId", "Twelve Lead ID");
                    sTagTitleDictionary.Add("UniqueCaseId", "Unique Case ID");
                    sTagTitleDictionary.Add("CableId", "Cable ID");
                    sTagTitleDictionary.Add("RecordCnt", "Record Count");
                    sTagTitleDictionary.Add("SampleRate", "Sample Rate");
                    sTagTitleDictionary.Add("Amplitude", "Amplitude");
                    sTagTitleDictionary.Add("Units", "Amplitude Units Of Measure");
                    sTagTitleDictionary.Add("CompressionType", "Compression");
                    sTagTitleDictionary.Add("EcgLeadLabels", "ECG Lead Labels");
                    sTagTitleDictionary.Add("SrcLabel", "Heart Rate Source");
                    sTagTitleDictionary.Add("NotchSetting", "Notch Setting");
                    sTagTitleDictionary.Add("Low", "Response Filter Low");
                    sTagTitleDictionary.Add("High", "Response Filter High");
                    sTagTitleDictionary.Add("HeartRate", "Heart Rate");
                }
                return sTagTitleDictionary;
            }
        }

        /// <summary>
        /// This is a constructor.
        /// </summary>
        public Ecg12LeadDto()
        {
        }

        /// <summary>
        /// This is a constructor.
        /// </summary>
        /// <param name="ecg12Lead">
        /// This is a reference to the Twelve Lead ECG.
        /// </param>
        /// <seealso cref="Ecg12Lead">Ecg12Lead</seealso>
        public Ecg12LeadDto(Ecg12Lead ecg12Lead)
            : this()
        {
            Ecg12Lead = ecg12Lead;
        }

        /// <summary>
        /// This is a constructor.
        /// </summary>
        /// <param name="xe">
        /// This is the XML element that describes this class.
        /// </param>
        /// <seealso cref="Ecg12Lead">Ecg12Lead</seealso>
        /// <seealso cref="Xml">Xml</seealso>
        public Ecg12LeadDto(XElement xe)
            : this()
        {
            Xml = xe;
        }

        /// <summary>
        /// This is a constructor.
        /// </summary>
        /// <param name="buf">
        /// This is a byte array that holds the binary data.
        /// </param>
        /// <seealso cref="Binary">Binary</seealso>
        public Ecg12LeadDto(byte[] buf)
            : this()
        {
            Binary = buf;
        }

        /// <summary>
        /// This is a constructor.
        /// </summary>
        /// <param name="buf">
        /// This is a byte array that holds the binary data.
        /// </param>
        /// <param name="offset">
        /// This is the offset into the byte array where the binary data
        /// is located.
        /// </param>
        public Ecg12LeadDto(byte[] buf, int offset)
            : this()
        {
            Ecg12Lead = Ecg12LeadTdrMapper.FromBinary(buf, offset);
        }

        /// <summary>
        /// This is a constructor.
        /// </summary>
        /// <param name="header">
        /// This is an object that holds the header information.
        /// </param>
        /// <param name="buf">
        /// This is a byte array that holds the binary data.
        /// </param>
        /// <param name="offset">
        /// This is the offset into the byte array where the binary data
        /// is located.
        /// </param>
        public Ecg12LeadDto(StandardHeaderDto header, byte[] buf, int offset, long fileOffset, MediaRecord mediaRecord)
            : this()
        {
            FileOffset = fileOffset;
            Ecg12Lead = Ecg12LeadTdrMapper.FromBinary(header.StandardHeader, buf, offset, mediaRecord);
        }

        /// <summary>
        /// This method retrieves the array of offsets into the binary TDR buffer for each waveform.
        /// </summary>
        public override int[] WaveformOffsets
        {
            get
            {
                return Ecg12LeadTdrMapper.GetWaveformOffsets(Ecg12Lead);
            }
        }

        /// <summary>
        /// This method retrieves the array of byte increments for each waveform's data records.
        /// </summary>
        public override int[] WaveformByteIncrement
        {
            get
            {
                return Ecg12LeadTdrMapper.GetWaveformByteIncrement(Ecg12Lead);
            }
        }

        /// <summary>
        /// This method retrieves the number of data records for a particular waveform.
        /// </summary>
        /// <param name="waveNumber">
        /// This is the waveform number to consider (0-11).
        /// </param>
        /// <returns>
        /// The record count is returned.
        /// </returns>
        public override int WaveformRecordCount(int waveNumber)
        {
            // Every waveform in a twelve-lead record shares one record count, so waveNumber is not
            // used.
            return Ecg12Lead.RecordCount;
        }

        /// <summary>
        /// This method retrieves the offset of the data record count for a particular waveform.
        /// </summary>
        /// <param name="waveNumber">
        /// This is the waveform number to consider (0-11).
        /// </param>
        /// <returns>
        /// The offset of the count of the number of data records that make up the waveform.
        /// This is only relevant for REPLAY media.
        /// </returns>
        public override int WaveformRecordCountOffset(int waveNumber)
        {
            // The count offset and its byte width are per record, not per waveform, so waveNumber
            // is ignored here as well.
            return Ecg12LeadTdrMapper.RecordCountOffset(Ecg12Lead);
        }

        /// <summary>
        /// This method returns the number of bytes to display the data record count.
        /// </summary>
        /// <param name="waveNumber">
        /// This is the waveform to consider (0-11).
        /// </param>
        /// <returns>
        /// The count of the number of bytes that make up the data record count.
        /// This is only relevant for REPLAY media.
        /// </returns>
        public override int WaveformRecordCountBytes(int waveNumber)
        {
            return Ecg12LeadTdrMapper.RecordCountBytes(Ecg12Lead);
        }

        /// <summary>
        /// This method returns a description for a particular tag.
        /// </summary>
        /// <param name="tag">
        /// This is the tag to interpret.
        /// </param>
        /// <returns>
        /// The tag is turned into the description.
        /// </returns>
        public override string GetTitleForTag(string tag)
        {
            string title = GetTitleForTag(TagTitleDictionary, tag);
            // A tag not found in this record's own dictionary is then looked up in the analysis
            // titles.
            if (title == null)
            {
                title = GetTitleForTag(Ecg12LeadAnalysisDto.TagTitleDictionary, tag);
            }
            return title;
        }

        /// <summary>
        /// This method returns a tag for a particular title.
        /// </summary>
        /// <param name="title">
        /// This is the title to interpret.
        /// </param>
        /// <returns>
        /// The title is turned into a tag.
        /// </returns>
        public override string GetTagForTitle(string title)
        {
            // Display titles for lead data may carry a suffix after "Lead Data". The suffix is cut
            // off so the dictionary entry still matches.
            string newTitle = title.StartsWith("Lead Data") ? "Lead Data" : title;
            string tag = GetTagForTitle(TagTitleDictionary, newTitle);
            if (tag == null)
            {
                // On a miss, indexed analysis titles such as "ST Value ..." or "Analysis Statement
                // ..." are reduced to their base title before a second lookup.
                newTitle = title.StartsWith("ST Value") ? "ST Value" :
                    (title.StartsWith("Analysis Statement") ? "Analysis Statement" : title);
                tag = GetTagForTitle(Ecg12LeadAnalysisDto.TagTitleDictionary, newTitle);
            }
            return tag;
        }

        /// <summary>
        /// This property provides access to the original binary.
        /// </summary>
        public override byte[] OriginalBinary
        {
            get
            {
                return Ecg12Lead.OriginalBinary;
            }

            set
            {
                Ecg12Lead.OriginalBinary = value;
            }
        }

        /// <summary>
        /// This property provides access to the XML representation for this instance.
        /// </summary>
        public override XElement Xml
        {
            get
            {
                return Ecg12LeadXmlMapper.ToXml(Ecg12Lead, MediaRecord);
            }

            set
            {
                Ecg12Lead = Ecg12LeadXmlMapper.FromXml(value, MediaRecord);
            }
        }

        /// <summary>
        /// This property provides access to an XML representation for this instance suitable only
        /// for display.
        /// </summary>
        public override XElement XmlDisplay
        {
            get
            {
                // Unless every record is to be shown, only the first MaxDataRecordsToDisplay data
                // records are mapped, to keep the display fast.
                XElement xe =  TdrProperties.DisplayAllData ? Ecg12LeadXmlMapper.ToXml(Ecg12Lead, MediaRecord) :
                    Ecg12LeadXmlMapper.ToXml(Ecg12Lead, MaxDataRecordsToDisplay, MediaRecord);
                return xe;
            }
        }

        /// <summary>
        /// This property provides access to a binary representation for this instance.
        /// </summary>
        public override byte[] Binary
        {
            get
            {
                return Ecg12LeadTdrMapper.ToBinary(Ecg12Lead);
            }

            set
            {
                Ecg12Lead = Ecg12LeadTdrMapper.FromBinary(value, 0);
            }
        }

        /// <summary>
        /// This property provides access to a binary representation for this instance.
        /// </summary>
        public override byte[] BinaryDisplay
        {
            get
            {
                // The display binary and the descriptor list below apply the same record limit, so
                // that they stay consistent with each other.
                byte[] buf = TdrProperties.DisplayAllData ? Ecg12LeadTdrMapper.ToBinary(Ecg12Lead) :
                    Ecg12LeadTdrMapper.ToBinary(Ecg12Lead, MaxDataRecordsToDisplay);
                return buf;
            }
        }

        /// <summary>
        /// This method retrieves the binary descriptor list for this instance.
        /// </summary>
        public override List<BinaryDescriptor> Tdr
        {
            get
            {
                List<BinaryDescriptor> list = TdrProperties.DisplayAllData ? Ecg12LeadTdrMapper.GetBinaryDescriptor(Ecg12Lead) :
                    Ecg12LeadTdrMapper.GetBinaryDescriptor(Ecg12Lead, MaxDataRecordsToDisplay);
                return list;
            }
        }

        /// <summary>
        /// This property retrieves the total byte count for this instance.
        /// </summary>
        public override int TotalByteCount
        {
            get
            {
                return Ecg12LeadTdrMapper.TotalByteCount(Ecg12Lead);
            }
        }

        /// <summary>
        /// This method retrieves the display attributes object list for this instance.
        /// </summary>
        public override List<DisplayAttribute> DisplayAttributes
        {
            get
            {
                List<DisplayAttribute> recordEntries = new List<DisplayAttribute>();
                // Rows in this group are odd numbers (1, 3, 5, ...). A second run of even rows
                // starting at 2 follows further down, which fills two interleaved columns.
                int row = 1;
                recordEntries.Add(new DisplayAttribute("12 Lead ECG", row, "TwelveLead ID", Ecg12Lead.TwelveLeadId));
                // This compares the record version with MaxDataRecordsToDisplay (10), so the
                // Unique Case ID row appears only for record versions 11 and up.
                if (Ecg12Lead.Header.RecordVersion > MaxDataRecordsToDisplay)
                {
                    row += 2;
                    recordEntries.Add(new DisplayAttribute("12 Lead ECG", row, "Unique Case ID", Ecg12Lead.UniqueCaseId));
                }
                row += 2;
                recordEntries.Add(new DisplayAttribute("12 Lead ECG", row, "Record Count", Ecg12Lead.RecordCount.ToString()));
                row += 2;
                recordEntries.Add(new DisplayAttribute("12 Lead ECG", row, "Sample Rate", Ecg12Lead.SampleRate.ToString()));
                row += 2;
                recordEntries.Add(new DisplayAttribute("12 Lead ECG", row, "Frequency Response", Ecg12Lead.FrequencyResponseDisplay));
                row += 2;
                recordEntries.Add(new DisplayAttribute("12 Lead ECG", row, "Compression", string.Format("{0} ({1})",
                    DisplayCompression(Ecg12Lead.Compression), Ecg12Lead.Compression)));
                // Versions 3 and later hold lead labels and notch setting. Versions 4 and later
                // add the analysis flag, 5 and later add pace markers, 6 and later add patient and
                // device data, and 7 and later add trend data.
                if (Ecg12Lead.Header.RecordVersion > 2)
                {
                    row += 2;
                    recordEntries.Add(new DisplayAttribute("12 Lead ECG", row, "ECG Lead Labels", string.Format("{0} ({1})",
                        DisplayEcgLeadLabels(Ecg12Lead.EcgLeadLabels), Ecg12Lead.EcgLeadLabels)));
                    row += 2;
                    recordEntries.Add(new DisplayAttribute("12 Lead ECG", row, "Notch Setting", string.Format("{0} ({1})",
                        DisplayNotchSetting(Ecg12Lead.NotchSetting), Ecg12Lead.NotchSetting)));
                }
                // Switches to the even-numbered rows for the second column.
                row = 2;
                recordEntries.Add(new DisplayAttribute("12 Lead ECG", row, "Cable ID", Ecg12Lead.CableIdDisplay));
                row += 2;
                recordEntries.Add(new DisplayAttribute("12 Lead ECG", row, "Amplitude", Ecg12Lead.Amplitude.ToString()));
                row += 2;
                recordEntries.Add(new DisplayAttribute("12 Lead ECG", row, "Amplitude Units Of Measure", string.Format("{0} ({1})",
                    DisplayUnits(Ecg12Lead.AmplitudeUnitsOfMeasure), Ecg12Lead.AmplitudeUnitsOfMeasure)));
                row += 2;
                recordEntries.Add(new DisplayAttribute("12 Lead ECG", row, "Heart Rate", string.Format("{0} beats per min", Ecg12Lead.HeartRate)));
                if (Ecg12Lead.Header.RecordVersion > 2)
                {
                    row += 2;
                    recordEntries.Add(new DisplayAttribute("12 Lead ECG", row, "Heart Rate Source", string.Format("{0} ({1})",
                        HeartRateSourceLabel(Ecg12Lead.HrSource), Ecg12Lead.HrSource)));
                    row += 2;
                    recordEntries.Add(new DisplayAttribute("12 Lead ECG", row, "Heart Rate Data Flags", string.Format("{0} ({1})",
                        DataFlags(Ecg12Lead.HrDataFlags), Ecg12Lead.HrDataFlags)));
                }
                if (Ecg12Lead.Header.RecordVersion > 4)
                {
                    row += 2;
                    recordEntries.Add(new DisplayAttribute("12 Lead ECG", row, "Pace Markers On",
                        YesNo((uint)Ecg12Lead.PaceMarkersOn)));
                }
                if (Ecg12Lead.Header.RecordVersion > 3)
                {
                    row += 2;
                    recordEntries.Add(new DisplayAttribute("12 Lead ECG", row, "Analysis Data Present", Ecg12Lead.AnalysisFlagDisplay));
                }

                // The analysis rows are added only when the flag says analysis is present and the
                // object was actually loaded.
                if (Ecg12Lead.HasAnalysis && (Ecg12Lead.Analysis != null))
                {
                    recordEntries.AddRange(new Ecg12LeadAnalysisDto(Ecg12Lead.Analysis).DisplayAttributes);
                }

                if (Ecg12Lead.Header.RecordVersion > 5)
                {
                    // Rows in these groups are set by hand to alternate between two columns, so
                    // they are added out of numeric order on purpose.
                    recordEntries.Add(new DisplayAttribute("Patient Data", 1, "Patient ID", Ecg12Lead.PatientId));
                    recordEntries.Add(new DisplayAttribute("Patient Data", 3, "Age", Ecg12Lead.Age.ToString()));
                    recordEntries.Add(new DisplayAttribute("Patient Data", 5, "Gender", Ecg12Lead.GenderDisplay));
                    recordEntries.Add(new DisplayAttribute("Patient Data", 2, "Last Name", Ecg12Lead.LastName));
                    recordEntries.Add(new DisplayAttribute("Patient Data", 4, "First Name", Ecg12Lead.FirstName));
                    recordEntries.Add(new DisplayAttribute("Patient Data", 6, "Middle Name", Ecg12Lead.MiddleName));
                    recordEntries.Add(new DisplayAttribute("Device Configuration", 1, "Device Serial #", Ecg12Lead.SerialNumber));
                    recordEntries.Add(new DisplayAttribute("Device Configuration", 3, "Device Software Version", Ecg12Lead.SoftwareVersion));
                    recordEntries.Add(new DisplayAttribute("Device Configuration", 2, "Department Name", Ecg12Lead.DepartmentName));
                    recordEntries.Add(new DisplayAttribute("Device Configuration", 4, "Unit ID", Ecg12Lead.UnitId));
                }

                if (Ecg12Lead.Header.RecordVersion > 6)
                {
                    recordEntries.AddRange(new TrendDataElementDto(Ecg12Lead.Trend).DisplayAttributes);
                }
                return recordEntries;
            }
        }

        /// <summary>
        /// This method retrieves the Csv header for this instance.
        /// </summary>
        public override string CsvHeader
        {
            get
            {
                StringBuilder sb = new StringBuilder();

                // Each waveform adds five quoted columns, and every column is followed by a comma,
                // so the line ends with a trailing comma just as each data row does.
                for (int i = 0; i < Ecg12Lead.NumberOfWaveforms; i++)
                {
                    string label = Ecg12Lead.DataChannelType(i).Description;
                    sb.Append(string.Format("\"{0} {1}\",", label, "Date/Time"));
                    sb.Append(string.Format("\"{0} {1}\",", label, "Elapsed Time (ms)"));
                    sb.Append(string.Format("\"{0} {1}\",", label, "Millisecond Marker"));
                    sb.Append(string.Format("\"{0} {1}\",", label, "Data"));
                    sb.Append(string.Format("\"{0} {1}\",", label, "Status"));
                }
                sb.Append(Environment.NewLine);
                return sb.ToString();
            }
        }

        /// <summary>
        /// This method retrieves the Csv data for this instance.
        /// </summary>
        public override string Csv
        {
            get
            {
                StringBuilder sb = new StringBuilder();

                // Rows run to the longest waveform. Shorter waveforms are padded with empty cells
                // so the columns stay aligned.
                uint maxNumberOfDataRecords = 0;
                for (int j = 0; j < Ecg12Lead.NumberOfWaveforms; j++)
                {
                    maxNumberOfDataRecords = Math.Max(Ecg12Lead.NumberOfDataRecords(j), maxNumberOfDataRecords);
                }

                // This is float division of 1,000,000 by Amplitude. For example, an Amplitude of
                // 2000 gives a divisor of 500, so a raw sample of 1000 becomes 2. An Amplitude of
                // zero gives infinity, and every value then prints as 0.
                float dataConversion = 1000000u / Ecg12Lead.Amplitude;

                for (int i = 0; i < maxNumberOfDataRecords; i++)
                {
                    for (int j = 0; j < Ecg12Lead.NumberOfWaveforms; j++)
                    {
                        if (i < Ecg12Lead.NumberOfDataRecords(j))
                        {
                            // Converts sample index i into milliseconds using integer maths. For
                            // example, a wave rate of 500 gives 500/100 = 5, so i = 7 gives
                            // 7*1000/5 = 1400. A wave rate under 100 makes the divisor 0 and
                            // throws.
                            int idx = i * 1000 / (int)(Ecg12Lead.WaveSampleRate(j) / 100);
                            sb.Append(string.Format("{0},", Ecg12Lead.Header.LocalDateTime.AddMilliseconds(idx).ToString("MM/dd/yyyy HH:mm:ss.fff")));
                            // The header elapsed time is multiplied by 1000 to express it in
                            // milliseconds before the sample offset is added.
                            sb.Append(string.Format("{0},", Ecg12Lead.Header.ElapsedTime * 1000 + idx));
                            sb.Append(string.Format("{0},", Ecg12Lead.Header.MillisecondMarker + (ulong)idx));
                            sb.Append(string.Format("{0},", Ecg12Lead.DataRecords[j].GetShort(i) / dataConversion));
                            sb.Append(string.Format("{0},", Ecg12Lead.DataRecords[j].DataStatus(i)));
                        }
                        else
                        {
                            // Five empty cells fill the place of this waveform's five columns once
                            // it has run out of records.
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
