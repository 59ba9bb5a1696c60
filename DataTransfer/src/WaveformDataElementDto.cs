/*
 * Wraps a WaveformDataElement and gets its display rows, XML, byte count and original bytes by
 * delegating to WaveformDataElementTdrMapper and XmlDomain.WaveformDataElementXmlMapper. The
 * element is either passed in ready-made or parsed from a byte buffer together with its container
 * record and media record. DisplayAttributes builds numbered rows, and the element version read
 * from the container decides which rows appear. DisplayGeneralData chooses its text by channel
 * type. A lazily built tag-to-title dictionary is shared by all instances, and
 * ContinuousWaveformDto reads it as its last fallback.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Xml.Linq;
using Domain;
using TdrDomain;

namespace DataTransfer
{
    /// <summary>
    /// Wraps one waveform description within a continuous waveform; which fields are shown depends
    /// on the element version of the container.
    /// </summary>
    public class WaveformDataElementDto : DtoBase
    {
        public const int MaxDataRecordsToDisplay = 10;

        #region Properties
        public WaveformDataElement WaveformDataElement
        {
            get;
            set;
        }

        /// <summary>
        /// Null until TagTitleDictionary is first read; after that every instance, and
        /// ContinuousWaveformDto, reads the same dictionary.
        /// </summary>
        private static Dictionary<String, String> sTagTitleDictionary = null;
        /// <summary>
        /// Maps tag names to display titles. ContinuousWaveformDto checks its own table first, so a
        /// tag such as NotchSetting, which is in both tables, resolves there.
        /// </summary>
        public static Dictionary<String, String> TagTitleDictionary
        {
            get
            {
                if (sTagTitleDictionary == null)
                {
                    // Dictionary.Add throws on a duplicate key, so each tag can be listed only
                    // once here.
                    sTagTitleDictionary = new Dictionary<String, String>();
                    sTagTitleDictionary.Add("DataChannelUnitType", "Data Channel Unit Type");
                    sTagTitleDictionary.Add("SourceLabel", "Source Label");
                    sTagTitleDictionary.Add("Status", "Status");
                    sTagTitleDictionary.Add("GeneralData", "General Data");
                    sTagTitleDictionary.Add("Compression", "Compression");
                    sTagTitleDictionary.Add("NotchSetting", "Notch Setting");
                    sTagTitleDictionary.Add("ResponseFilterLow", "Response Filter Low");
                    sTagTitleDictionary.Add("ResponseFilterHigh", "Response Filter High");
                    sTagTitleDictionary.Add("SampleTime", "Sample Time");
                    sTagTitleDictionary.Add("FrameSize", "Frame Size");
                }
                return sTagTitleDictionary;
            }
        }


        #endregion Properties

        #region Constructors
        /// <summary>
        /// Leaves WaveformDataElement null, so it must be assigned before DisplayAttributes,
        /// DisplayGeneralData or OriginalBinary is used, because they dereference it directly.
        /// </summary>
        public WaveformDataElementDto()
        {
        }

        public WaveformDataElementDto(WaveformDataElement waveformDataElement)
            : this()
        {
            WaveformDataElement = waveformDataElement;
        }

        public WaveformDataElementDto(byte[] buf, int offset, DomainDataRecord container, MediaRecord mediaRecord)
            : this()
        {
            // The container and media record go to the mapper along with the bytes.
            // DisplayAttributes later reads the element's Container to get the element version.
            WaveformDataElement = WaveformDataElementTdrMapper.FromBinary(buf, offset, container, mediaRecord);
        }

        #endregion Constructors

        #region TdrMapper

        /// <summary>
        /// Reads and writes the OriginalBinary held on the wrapped element, so the bytes live on
        /// the element and not in this wrapper.
        /// </summary>
        public byte[] OriginalBinary
        {
            get { return WaveformDataElement.OriginalBinary; }
            set { WaveformDataElement.OriginalBinary = value; }
        }

        /// <summary>
        /// There is no setter, unlike ContinuousWaveformDto.Xml, so an element cannot be rebuilt
        /// from XML through this class.
        /// </summary>
        public XElement Xml
        {
            get { return XmlDomain.WaveformDataElementXmlMapper.ToXml(WaveformDataElement); }
        }

        public int TotalByteCount
        {
            get { return WaveformDataElementTdrMapper.TotalByteCount(this.WaveformDataElement); }
        }

        #endregion

        #region TdrMapper

        public List<DisplayAttribute> DisplayAttributes
        {
            get
            {
                // Each row carries an explicit line number, and list order differs from display
                // order; for example, filter high (9) is added before sample time (8).
                List<DisplayAttribute> daList = new List<DisplayAttribute>();

                // The header names the channel type, so each wave's block is grouped under its own
                // title.
                String header = String.Format("Waveform Description for {0}", DataChannelUnitType.GetDescription(WaveformDataElement.DataChannelUnitType));
                // Shows the raw channel type value; the header above already shows its
                // description.
                daList.Add(new DisplayAttribute(header, 1, "Data Channel Unit Type", String.Format("{0}", WaveformDataElement.DataChannelUnitType)));
                daList.Add(new DisplayAttribute(header, 2, "Source Label", String.Format("{0}", WaveformDataElement.SourceLabel)));
                // Formatted as eight hex digits, so a status of 255 shows as 000000FF.
                daList.Add(new DisplayAttribute(header, 3, "Status", String.Format("{0:X8}", WaveformDataElement.Status)));
                daList.Add(new DisplayAttribute(header, 4, "Compression", String.Format("{0} ({1})", DisplayCompression(WaveformDataElement.Compression), WaveformDataElement.Compression)));
                // From element version 3, slot 5 shows general data; earlier versions show the
                // notch setting there instead.
                if (WaveformDataElementTdrMapper.DataElementVersion(WaveformDataElement.Container) > 2)
                {
                    daList.Add(new DisplayAttribute(header, 5, "General Data", String.Format("{0} ({1})", DisplayGeneralData(WaveformDataElement.GeneralData), WaveformDataElement.GeneralData)));
                }
                else
                {
                    daList.Add(new DisplayAttribute(header, 5, "Notch Setting", String.Format("{0} ({1})", DisplayNotchSetting(WaveformDataElement.NotchSetting), WaveformDataElement.NotchSetting)));
                }
                // Units exist only from version 4, leaving line 6 unused before that.
                if (WaveformDataElementTdrMapper.DataElementVersion(WaveformDataElement.Container) > 3)
                {
                    daList.Add(new DisplayAttribute(header, 6, "Units", String.Format("{0} ({1})", DisplayUnits(WaveformDataElement.Units), WaveformDataElement.Units)));
                }
                // The low filter is held in hundredths; 5 shows as 0.05.
                daList.Add(new DisplayAttribute(header, 7, "Response Filter Low", String.Format("{0:F2}", WaveformDataElement.ResponseFilterLow / 100.0f)));
                daList.Add(new DisplayAttribute(header, 9, "Response Filter High", String.Format("{0}", WaveformDataElement.ResponseFilterHigh)));
                daList.Add(new DisplayAttribute(header, 8, "Sample Time", String.Format("{0} μs", WaveformDataElement.SampleTime)));
                // The frame size goes on line 10, taken from MaxDataRecordsToDisplay, whose value
                // is 10.
                daList.Add(new DisplayAttribute(header, MaxDataRecordsToDisplay, "Frame Size", String.Format("{0}", WaveformDataElement.FrameSize)));
                daList.Add(new DisplayAttribute(header, 12, "Number Of Data Records", String.Format("{0}", WaveformDataElement.NumberOfDataRecords)));
                // Trace scale fields exist only from version 2.
                if (WaveformDataElementTdrMapper.DataElementVersion(WaveformDataElement.Container) > 1)
                {
                    // For channels with a trace range the trace scale is a low and high pair, with
                    // -1 meaning auto scale; for all others the low value is a multiplier.
                    bool transmittedScale = DataChannelUnitType.ChannelHasTraceRange(WaveformDataElement.DataChannelUnitType);
                    String label = transmittedScale ? "Trace Scale Low" : "Trace Scale Multiplier";
                    // For a channel without a trace range, TraceScaleLow 2 shows as "2x". For a
                    // channel with one, -1 shows as "Auto Scale" and 50 shows as "50".
                    String value = transmittedScale ?
                        (WaveformDataElement.TraceScaleLow == -1 ? "Auto Scale" : WaveformDataElement.TraceScaleLow.ToString()) :
                        String.Format("{0}x", WaveformDataElement.TraceScaleLow);
                    daList.Add(new DisplayAttribute(header, 11, label, value));
                    if (transmittedScale)
                    {
                        value = WaveformDataElement.TraceScaleHigh == -1 ? "Auto Scale" : WaveformDataElement.TraceScaleHigh.ToString();
                        daList.Add(new DisplayAttribute(header, 13, "Trace Scale High", value));
                    }
                }

                // Version 4 or later with a trace-range channel gives 13 rows. Version 1 gives 10
                // rows: the four fixed ones, notch, and filters, sample time, frame size and
                // record count.
                return daList;
            }
        }

        /// <summary>
        /// Explains general data only for invasive pressure channels and ECG channels; any
        /// other channel or value shows "N/A".
        /// </summary>
        public String DisplayGeneralData(UInt32 generalData)
        {
            // Returned unchanged when the channel type or the value matches none of the cases
            // below.
            String explanation = "N/A";
            // The channel type comes from the wrapped element, not from the argument, so the
            // result depends on WaveformDataElement as well as generalData.
            if (DataChannelUnitType.ChannelIsIbp(WaveformDataElement.DataChannelUnitType))
            {
                switch (generalData)
                {
                    case 0: explanation = "Zeroed"; break;
                    case 1: explanation = "Not Zeroed"; break;

                    // Pressure values other than 0 and 1 keep "N/A".
                    default: break;
                }
            }
            else
            {
                if (DataChannelUnitType.ChannelIsEcg(WaveformDataElement.DataChannelUnitType))
                {
                    // ECG values other than 1 and 2, including 0, keep "N/A".
                    switch (generalData)
                    {
                        case 0x01: explanation = "Source LD1 (RALA)"; break;
                        case 0x02: explanation = "Source LD2 (RAL2)"; break;
                    }
                }
            }
            return explanation;
        }
        #endregion DisplayAttributes
    }
}
