using System;
using System.Collections.Generic;
using Domain;
using TdrDomain;
using XmlDomain;
using System.Text;
using System.Xml.Linq;

namespace DataTransfer
{
    /// <summary>
    /// This is a data transfer object and should be used only for advanced data transformation.
    /// i.e. XML, to and from objects, binary to and from objects, DataRecord to and from objects, TDR to and from
    /// to and from objects, etc.
    /// </summary>
    public class CprAccelerationWaveDto : DtoDataRecord
    {
        /// <summary>
        /// Shared, lazily built tag-to-title map for this record type; the first-use check is not
        /// locked.
        /// </summary>
        private static Dictionary<string, string> sTagTitleDictionary;

        /// <summary>
        /// Caps the samples per wave listed in the descriptor view unless
        /// TdrProperties.DisplayAllData is set, which keeps very long waveforms from flooding the
        /// display.
        /// </summary>
        public const int MaxWaveRecordsToDisplay = 10; // number of allowed displayed cpr wave samples in TDR view


        /// <summary>
        /// Default constructor.
        /// </summary>
        public CprAccelerationWaveDto() { }

        /// <summary>
        /// Constructor that allows a CprAccelerationWave to be passed in.
        /// </summary>
        /// <param name="cprAccelerationWave"></param>
        public CprAccelerationWaveDto(CprAccelerationWave cprAccelerationWave) : this() { CprAccelerationWave = cprAccelerationWave; }

        /// <summary>
        /// Constructor to take an xml element. Sets the public Xml property.
        /// </summary>
        /// <param name="xe"></param>
        public CprAccelerationWaveDto(XElement xe) : this() { Xml = xe; }

        /// <summary>
        /// Constructor to take a byte array. Sets the public Binary property.
        /// </summary>
        /// <param name="buf"></param>
        public CprAccelerationWaveDto(byte[] buf) : this() { Binary = buf; }

        /// <summary>
        /// Constructor to take a byte array, and an offset. Does not set the public Binary property,
        /// but instead sets the CprAccelerationWave
        /// </summary>
        /// <param name="buf"></param>
        /// <param name="offset"></param>
        public CprAccelerationWaveDto(byte[] buf, int offset) : this() { CprAccelerationWave = CprAccelerationWaveTdrMapper.FromBinary(buf, offset); }

        /// <summary>
        /// Constructor for XML data, that's set from a StandardHeaderDto, and a binary buffer.
        /// </summary>
        /// <param name="header"></param>
        /// <param name="buf"></param>
        /// <param name="offset"></param>
        /// <param name="fileOffset"></param>
        /// <param name="mediaRecord"></param>
        public CprAccelerationWaveDto(StandardHeaderDto header, byte[] buf, int offset, long fileOffset, MediaRecord mediaRecord)
            : this() {
            // Stored before the body is mapped so the record keeps its place in the source file.
            FileOffset = fileOffset;
            CprAccelerationWave = CprAccelerationWaveTdrMapper.FromBinary(header.StandardHeader, buf, offset, mediaRecord);
        }

        /// <summary>
        /// For variable length waveforms - return record start offsets in byte array for particular wave
        /// </summary>
        public override int[] WaveformOffsets
        {
            // The waveforms are variable length, so each wave's start offset comes from the record
            // itself instead of a fixed layout.
            get { return CprAccelerationWaveTdrMapper.GetWaveformOffsets(CprAccelerationWave); }
        }

        /// <summary>
        /// First waveform data point in byte array for the particular wave
        /// </summary>
        public override int[] WaveformDataStart
        {
            // Used together with WaveformByteIncrement: sample k of wave w is at
            // WaveformDataStart[w] plus k times WaveformByteIncrement[w].
            get { return CprAccelerationWaveTdrMapper.GetWaveformDataStart(CprAccelerationWave); }
        }

        /// <summary>
        /// One waveform sample increment in byte array for particular wave
        /// </summary>
        public override int[] WaveformByteIncrement
        {
            get { return CprAccelerationWaveTdrMapper.GetWaveformByteIncrement(CprAccelerationWave); }
        }

        /// <summary>
        /// Helper method to return the total number of records for the wave
        /// </summary>
        /// <param name="waveNumber"></param>
        /// <returns></returns>
        public override int WaveformRecordCount(int waveNumber) { return (int)CprAccelerationWave.NumberOfDataRecords(waveNumber); }

        /// <summary>
        /// Helper method return the record count offset for this wave
        /// </summary>
        /// <param name="waveNumber"></param>
        /// <returns></returns>
        public override int WaveformRecordCountOffset(int waveNumber) { return CprAccelerationWaveTdrMapper.RecordCountOffset(CprAccelerationWave); }

        /// <summary>
        /// Helper method to return the record count byte count for this wave
        /// </summary>
        /// <param name="waveNumber"></param>
        /// <returns></returns>
        public override int WaveformRecordCountBytes(int waveNumber) { return CprAccelerationWaveTdrMapper.RecordCountBytes(CprAccelerationWave); }

        /// <summary>
        /// Helper method to return the corresponding title for a non-duplicate header tag
        /// </summary>
        /// <param name="tag"></param>
        /// <returns></returns>
        public override string GetTitleForTag(string tag) { return GetTitleForTag(TagTitleDictionary, tag); }

        /// <summary>
        /// Helper method to return the corresponding tag for a non-duplicate header title
        /// </summary>
        /// <param name="title"></param>
        /// <returns></returns>
        public override string GetTagForTitle(string title) { return GetTagForTitle(TagTitleDictionary, title); }

        protected static Dictionary<string, string> TagTitleDictionary
        {
            get
            {
                // Built only once; every instance shares and can change this dictionary.
                if (sTagTitleDictionary == null)
                {
                    sTagTitleDictionary = new Dictionary<string, string>();
                    // This map runs the other way round in spelling from CprCompressionDto, with
                    // the tag "TimeStamp" and the title "Timestamp", so lookups must use exactly
                    // these strings.
                    sTagTitleDictionary.Add("TimeStamp", "Timestamp");
                    sTagTitleDictionary.Add("WaveData", "Waveform Data");
                }
                return sTagTitleDictionary;
            }
        }

        // return the original underlying binary for this object
        public override byte[] OriginalBinary
        {
            // Delegates to the domain object, so CprAccelerationWave must be set first.
            get { return CprAccelerationWave.OriginalBinary; }
            set { CprAccelerationWave.OriginalBinary = value; }
        }


        /// <summary>
        /// Xml representation of the data
        /// </summary>
        public override XElement Xml
        {
            get
            {
                return CprAccelerationWaveXmlMapper.ToXml(CprAccelerationWave, MediaRecord);
            }
            set
            {
                CprAccelerationWave = CprAccelerationWaveXmlMapper.FromXml(value, MediaRecord);
            }
        }

        /// <summary>
        /// Binary representation of the data (not including any headers)
        /// </summary>
        public override byte[] Binary
        {
            get { return CprAccelerationWaveTdrMapper.ToBinary(CprAccelerationWave); }
            set { CprAccelerationWave = CprAccelerationWaveTdrMapper.FromBinary(value, 0); }
        }

        /// <summary>
        /// List of BinaryDescriptors
        /// </summary>
        public override List<BinaryDescriptor> Tdr
        {
            get
            {
                // Passing 0 asks the mapper for every sample, while MaxWaveRecordsToDisplay limits
                // it to the first 10 per wave.
                var descriptors = TdrProperties.DisplayAllData ?
                    CprAccelerationWaveTdrMapper.GetBinaryDescriptor(CprAccelerationWave, 0) :
                    CprAccelerationWaveTdrMapper.GetBinaryDescriptor(CprAccelerationWave, MaxWaveRecordsToDisplay);

                return descriptors;
            }
        }

        /// <summary>
        /// Number of bytes composed of for the object.
        /// This has nothing to do with the bytes it originated from.
        /// </summary>
        public override int TotalByteCount
        {
            // The header bytes are added because Binary leaves them out.
            get { return StandardHeaderTdrMapper.TotalByteCount() + CprAccelerationWaveTdrMapper.ByteCount(CprAccelerationWave); }
        }

        /// <summary>
        /// List of display attributes
        /// </summary>
        public override List<DisplayAttribute> DisplayAttributes
        {
            get
            {
                return new List<DisplayAttribute>
                {
                    new DisplayAttribute("Cpr Acceleration Waveform", 1, "Timestamp", String.Format("{0} ms", CprAccelerationWave.Timestamp)),
                    new DisplayAttribute("Cpr Acceleration Waveform", 2, "Sample Count", CprAccelerationWave.SampleCount.ToString())
                };
            }
        }
        public CprAccelerationWave CprAccelerationWave { get; set; }
        public override DomainDataRecord DataRecord { get { return CprAccelerationWave; } }


        public override string CsvHeader
        {
            get
            {
                var sb = new StringBuilder();

                // Writes five quoted columns for each waveform, in the same order Csv writes its
                // values; the two must change together or the columns will no longer line up.
                for (var i = 0; i < CprAccelerationWave.NumberOfWaveforms; i++)
                {
                    var type = CprAccelerationWave.DataChannelType(i).Description;
                    // The trailing comma after each column, including the last, is matched by the
                    // trailing comma in every Csv row.
                    sb.Append(String.Format("\"{0} {1}\",", type, "Date/Time"));
                    sb.Append(String.Format("\"{0} {1}\",", type, "Elapsed Time (ms)"));
                    sb.Append(String.Format("\"{0} {1}\",", type, "Millisecond Marker"));
                    sb.Append(String.Format("\"{0} {1}\",", type, "Data"));
                    sb.Append(String.Format("\"{0} {1}\",", type, "Status"));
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

                // get the array with the most samples
                var mostSamples = 0u;
                // Rows run up to the longest wave, so shorter waves need padding on the later
                // rows.
                for (var i = 0; i < CprAccelerationWave.NumberOfWaveforms; i++)
                {
                    mostSamples = Math.Max(CprAccelerationWave.NumberOfDataRecords(i), mostSamples);
                }

                for (var j = 0; j < mostSamples; j++)
                {
                    for (var i = 0; i < CprAccelerationWave.NumberOfWaveforms; i++)
                    {
                        //convert samples back into uV if ECG
                        var amplitudeScalar = (float)(DataChannelUnitType.ChannelIsEcg(CprAccelerationWave.DataChannelType(i).Id) ?
                            1000000 / CprAccelerationWave.WaveAmplitude(i) : CprAccelerationWave.WaveAmplitude(i));

                        // Past its own sample count, a wave writes five empty fields so the
                        // columns of the remaining waves stay in place.
                        if (j < CprAccelerationWave.NumberOfDataRecords(i))
                        {
                            //the offset for the sample based on its sample rate
                            var millisecondOffset = (int)(j * 1000 / (CprAccelerationWave.WaveSampleRate(i) / 100));
                            sb.Append(String.Format("{0},", Header.LocalDateTime.AddMilliseconds(millisecondOffset).ToString("MM/dd/yyyy HH:mm:ss.fff")));
                            // ElapsedTime is multiplied by 1000 to turn it into milliseconds, so
                            // it is held in seconds.
                            sb.Append(String.Format("{0},", Header.ElapsedTime * 1000 + millisecondOffset));
                            sb.Append(String.Format("{0},", Header.MillisecondMarker + (ulong)millisecondOffset));
                            sb.Append(String.Format("{0},", CprAccelerationWave.DataRecords[i].GetShort(j) / amplitudeScalar));
                            sb.Append(String.Format("{0},", CprAccelerationWave.DataRecords[i].DataStatus(j)));
                        }
                        else
                        {
                            // Five commas stand for the five per-wave columns declared in
                            // CsvHeader.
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
