/*
 * Wraps a DataChannelConfiguration record so it can be converted to and from XML and binary TDR
 * form through the DataChannelConfiguration mappers, and shown as display rows. Every conversion
 * needs the record to be set first. Tag lookups use one dictionary copied from DataChannelDto's,
 * and the display rows are the unit count followed by each channel's own rows.
 */
using DataTransfer;
using Domain;
using System.Xml.Linq;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System;

namespace DataTransfer
{
    public class DataChannelConfigurationDto : DtoDataRecord
    {
        public DataChannelConfiguration DataChannelConfiguration
        {
            get;
            set;
        }

        public override DomainDataRecord DataRecord
        {
            get { return DataChannelConfiguration; }
        }

        /// <summary>
        /// Created on the first read of TagTitleDictionary and then shared by every instance.
        /// </summary>
        private static Dictionary<String, String> sTagTitleDictionary = null;
        protected new static Dictionary<String, String> TagTitleDictionary
        {
            get
            {
                if (sTagTitleDictionary == null)
                {
                    // This copies DataChannelDto's entries at the moment of first read rather than
                    // keeping a reference, so entries added to that dictionary later are not seen
                    // here.
                    sTagTitleDictionary = new Dictionary<String, String>(DataChannelDto.TagTitleDictionary);
                }
                return sTagTitleDictionary;
            }
        }

        public DataChannelConfigurationDto()
        {
        }

        public DataChannelConfigurationDto(DataChannelConfiguration dataChannelConfiguration)
            : this()
        {
            DataChannelConfiguration = dataChannelConfiguration;
        }

        public DataChannelConfigurationDto(XElement xe)
            : this()
        {
            Xml = xe;
        }

        public DataChannelConfigurationDto(byte[] buf)
            : this()
        {
            Binary = buf;
        }

        public DataChannelConfigurationDto(byte[] buf, int offset)
            : this()
        {
            DataChannelConfiguration = TdrDomain.DataChannelConfigurationTdrMapper.FromBinary(buf, offset);
        }

        /// <summary>
        /// FileOffset is only stored on the DTO. Decoding relies on the parsed standard header and
        /// the media record.
        /// </summary>
        public DataChannelConfigurationDto(StandardHeaderDto header, byte[] buf, int offset, long fileOffset, MediaRecord mediaRecord)
            : this()
        {
            FileOffset = fileOffset;
            DataChannelConfiguration = TdrDomain.DataChannelConfigurationTdrMapper.FromBinary(header.StandardHeader, buf, offset, mediaRecord);
        }

        public override String GetTitleForTag(String tag)
        {
            // There is no fallback chain, because the channel tags are already in the copied
            // dictionary.
            return GetTitleForTag(TagTitleDictionary, tag);
        }

        public override String GetTagForTitle(String title)
        {
            return GetTagForTitle(TagTitleDictionary, title);
        }

        #region TdrMapper

        public override byte[] OriginalBinary
        {
            get { return DataChannelConfiguration.OriginalBinary; }
            set { DataChannelConfiguration.OriginalBinary = value; }
        }

        public override XElement Xml
        {
            get { return XmlDomain.DataChannelConfigurationXmlMapper.ToXml(DataChannelConfiguration, MediaRecord); }
            set { DataChannelConfiguration = XmlDomain.DataChannelConfigurationXmlMapper.FromXml(value, MediaRecord); }
        }

        public override byte[] Binary
        {
            get { return TdrDomain.DataChannelConfigurationTdrMapper.ToBinary(this.DataChannelConfiguration); }
            // The setter decodes from offset 0. The (buf, offset) constructor handles a record
            // that sits inside a larger buffer.
            set { DataChannelConfiguration = TdrDomain.DataChannelConfigurationTdrMapper.FromBinary(value, 0); }
        }

        public override List<BinaryDescriptor> Tdr
        {
            get { return TdrDomain.DataChannelConfigurationTdrMapper.GetBinaryDescriptor(this.DataChannelConfiguration); }
        }

        public override int TotalByteCount
        {
            get { return TdrDomain.DataChannelConfigurationTdrMapper.TotalByteCount(this.DataChannelConfiguration);  }
        }
        #endregion

        #region DisplayAttributes

        public override List<DisplayAttribute> DisplayAttributes
        {
            get
            {
                List<DisplayAttribute> daList = new List<DisplayAttribute>();
                daList.Add(new DisplayAttribute("Data Channel Configuration", 1, "Data Channel Unit Count", String.Format("{0}", DataChannelConfiguration.DataChannelUnitCount)));

                foreach (DataChannel dc in DataChannelConfiguration.DataChannels.Values)
                {
                    daList.AddRange(new DataChannelDto(dc).DisplayAttributes);
                }

                return daList;
            }
        }
        #endregion DisplayAttributes
    }
}
