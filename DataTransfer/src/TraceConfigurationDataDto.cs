/*
 * Display and serialization wrapper for one trace configuration entry. The entry is parsed from a
 * buffer inside a containing data record, so the byte count is taken from that container. It
 * derives from DtoBase rather than DtoDataRecord, so it exposes XML and binary read-only and is
 * not itself a data record. DisplayAttributes chooses its labels and wording according to the
 * channel unit type.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Linq;
using Domain;
using TdrDomain;
using XmlDomain;

namespace DataTransfer
{
    public class TraceConfigurationDataDto : DtoBase
    {
        public TraceConfigurationData TraceConfigurationData { get; set; }

        /// <summary>
        /// Built on first use and shared by all instances. It holds only the three trace
        /// configuration tags.
        /// </summary>
        static Dictionary<string, string> sTagTitleDictionary;
        public static Dictionary<string, string> TagTitleDictionary
        {
            get
            {
                if (sTagTitleDictionary == null)
                {
                    sTagTitleDictionary = new Dictionary<string, string>();
                    sTagTitleDictionary.Add("AssignedChan", "Data Channel Unit Type");
                    sTagTitleDictionary.Add("Low", "Display Scale Low");
                    sTagTitleDictionary.Add("High", "Display Scale High");
                }
                return sTagTitleDictionary;
            }
        }

        public TraceConfigurationDataDto()
        {
        }

        public TraceConfigurationDataDto(TraceConfigurationData traceConfigurationData)
            : this()
        {
            this.TraceConfigurationData = traceConfigurationData;
        }

        public TraceConfigurationDataDto(byte[] buf, int offset, DomainDataRecord container, MediaRecord mediaRecord)
            : this()
        {
            // The container and media record are handed to the mapper so the entry is decoded in
            // the context of the record that holds it.
            TraceConfigurationData = TraceConfigurationDataTdrMapper.FromBinary(buf, offset, container, mediaRecord);
        }

        public byte[] OriginalBinary
        {
            get { return TraceConfigurationData.OriginalBinary; }
            set { TraceConfigurationData.OriginalBinary = value; }
        }

        public XElement Xml
        {
            get
            {
                return TraceConfigurationDataXmlMapper.ToXml(TraceConfigurationData);
            }
        }

        public byte[] Binary
        {
            get
            {
                return TraceConfigurationDataTdrMapper.ToBinary(TraceConfigurationData);
            }
        }

        public List<BinaryDescriptor> Tdr
        {
            get
            {
                return TraceConfigurationDataTdrMapper.GetBinaryDescriptor(TraceConfigurationData);
            }
        }

        public int TotalByteCount
        {
            // The size is computed from the container, not from this entry's own values.
            get { return TraceConfigurationDataTdrMapper.ByteCount(TraceConfigurationData.Container); }
        }

        public List<DisplayAttribute> DisplayAttributes
        {
            get
            {
                List<DisplayAttribute> displayAttributes = new List<DisplayAttribute>();
                // The group name includes the unit type description, so each trace is listed under
                // its own group.
                string group = "Trace Configuration for " + DataChannelUnitType.GetDescription(TraceConfigurationData.DataChannelUnitType);
                displayAttributes.Add(new DisplayAttribute(group, 1, "Data Channel Unit Type", String.Format("{0} ({1})", TraceConfigurationData.DataChannelUnitType, DataChannelUnitType.GetDescription(TraceConfigurationData.DataChannelUnitType))));

                // For channels with a trace range, -1 means auto scale. For example, low -1 and
                // high 200 display as "Auto scale" and "200". Other channels treat the low value
                // as a multiplier, so 2 displays as "2x" and high shows "---".
                bool channel_has_trace_range = DataChannelUnitType.ChannelHasTraceRange(TraceConfigurationData.DataChannelUnitType);
                string auto_scale_label1;
                string v1;
                string v2 = null;
                if (channel_has_trace_range)
                {
                    auto_scale_label1 = "Display Scale Low";
                    v1 = (TraceConfigurationData.DisplayScaleLow != -1) ? TraceConfigurationData.DisplayScaleLow.ToString() : "Auto scale";

                    v2 = (TraceConfigurationData.DisplayScaleHigh == -1) ? "Auto scale" : TraceConfigurationData.DisplayScaleHigh.ToString();
                }
                else
                {
                    auto_scale_label1 = "Display Scale Multiplier";
                    v1 = String.Format("{0}x", TraceConfigurationData.DisplayScaleLow);
                    v2 = "---";
                }
                displayAttributes.Add(new DisplayAttribute(group, 2, auto_scale_label1, v1));
                // Adds an empty row at index 3, between the scale rows.
                displayAttributes.Add(new DisplayAttribute(group, 3, "", ""));
                displayAttributes.Add(new DisplayAttribute(group, 4, "Display Scale High", v2));

                return displayAttributes;
            }
        }
    }
}
