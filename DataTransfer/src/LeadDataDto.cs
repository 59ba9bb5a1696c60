/*
 * Wraps a LeadData element: it decodes the element from binary and produces XML, binary and TDR
 * descriptors through LeadDataXmlMapper and LeadDataTdrMapper. Unlike the record DTOs, it derives
 * from TdrBase and declares its members without override. It has no XML or binary setters, and it
 * returns an empty display list.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Xml.Linq;
using Domain;
using TdrDomain;

namespace DataTransfer
{
    public class LeadDataDto : TdrBase
    {

        #region Properties
        public LeadData LeadData
        {
            get;
            set;
        }

        private static Dictionary<String, String> sTagTitleDictionary = null;
        /// <summary>
        /// This dictionary is public, so other DTOs can include it in their own tag fallbacks. It
        /// holds a single entry.
        /// </summary>
        public static Dictionary<String, String> TagTitleDictionary
        {
            get
            {
                if (sTagTitleDictionary == null)
                {
                    sTagTitleDictionary = new Dictionary<String, String>();
                    sTagTitleDictionary.Add("LeadData", "Lead Data");

                }
                return sTagTitleDictionary;
            }
        }

        #endregion Properties

        #region Constructors
        public LeadDataDto()
        {
        }

        public LeadDataDto(LeadData leadData)
            : this()
        {
            LeadData = leadData;
        }

        /// <summary>
        /// Decoding needs the enclosing record and the media record, which are passed to the mapper
        /// unchanged.
        /// </summary>
        public LeadDataDto(byte[] buf, int offset, DomainDataRecord container, MediaRecord mediaRecord)
            : this()
        {
            LeadData = LeadDataTdrMapper.FromBinary(buf, offset, container, mediaRecord);
        }

        #endregion Constructors

        #region TdrMapper

        public byte[] OriginalBinary
        {
            get { return LeadData.OriginalBinary; }
            set { LeadData.OriginalBinary = value; }
        }

        public XElement Xml
        {
            get { return XmlDomain.LeadDataXmlMapper.ToXml(LeadData); }
        }
        public byte[] Binary
        {
            get { return LeadDataTdrMapper.ToBinary(this.LeadData); }
        }

        public List<BinaryDescriptor> Tdr
        {
            get { return LeadDataTdrMapper.GetBinaryDescriptor(this.LeadData); }
        }

        public int TotalByteCount
        {
            // The size is a fixed 18 bytes whatever LeadData contains, whereas the other DTOs ask
            // their mapper for the size.
            get { return 18; }
        }

        public List<DisplayAttribute> DisplayAttributes
        {
            get
            {
                // No rows are ever added, so callers always receive an empty list.
                List<DisplayAttribute> daList = new List<DisplayAttribute>();

                return daList;
            }
        }

        #endregion
    }
}
