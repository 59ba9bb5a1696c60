/*
 * Wraps one LogFull domain record so it can move as XML, as its binary layout, or as a field
 * descriptor, using the XML and TDR mappers for each conversion. Each constructor fills LogFull
 * from one source, and the Xml and Binary setters replace the whole record rather than editing it.
 * Unlike the event records beside it, it has an empty tag-title table, shows no display rows and
 * counts only the standard header as its size. Members that forward to LogFull need it set first;
 * with no record they throw NullReferenceException.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using Domain;

namespace DataTransfer
{
    public class LogFullDto : DtoDataRecord
    {
        private static Dictionary<string, string> sTagTitleDictionary;
        protected static Dictionary<string, string> TagTitleDictionary
        {
            get
            {
                // Created on first use but never filled, so every lookup through the base helpers
                // finds no match.
                if (sTagTitleDictionary == null)
                {
                    sTagTitleDictionary = new Dictionary<string, string>();
                }
                return sTagTitleDictionary;
            }
        }

        public LogFull LogFull { get; set; }
        public override DomainDataRecord DataRecord { get { return LogFull; } }


        public LogFullDto()
        {
        }
        public LogFullDto(LogFull logFull)
            : this()
        {
            LogFull = logFull;
        }
        public LogFullDto(XElement xe)
            : this()
        {
            Xml = xe;
        }
        public LogFullDto(byte[] buf)
            : this()
        {
            Binary = buf;
        }
        /// <summary>
        /// Parses from the given offset, whereas the Binary setter always starts at index zero.
        /// </summary>
        public LogFullDto(byte[] buf, int offset)
            : this()
        {
            LogFull = TdrDomain.LogFullTdrMapper.FromBinary(buf, offset);
        }
        public LogFullDto(StandardHeaderDto header, byte[] buf, int offset, long fileOffset, MediaRecord mediaRecord)
            : this()
        {
            FileOffset = fileOffset;
            // The caller's already-built standard header and the media record go to the mapper;
            // fileOffset is only stored on the base and plays no part in parsing here.
            LogFull = TdrDomain.LogFullTdrMapper.FromBinary(header.StandardHeader, buf, offset, mediaRecord);
        }


        public override bool IsPartOfCase { get { return false; } }

        public override string GetTitleForTag(string tag)
        {
            return GetTitleForTag(TagTitleDictionary, tag);
        }

        public override string GetTagForTitle(string title)
        {
            return GetTagForTitle(TagTitleDictionary, title);
        }

        public override byte[] OriginalBinary
        {
            get
            {
                return LogFull.OriginalBinary;
            }
            set
            {
                LogFull.OriginalBinary = value;
            }
        }

        public override XElement Xml
        {
            get
            {
                // A new element is built on every read from the current LogFull and MediaRecord.
                return XmlDomain.LogFullXmlMapper.ToXml(LogFull, MediaRecord);
            }
            set
            {
                LogFull = XmlDomain.LogFullXmlMapper.FromXml(value, MediaRecord);
            }
        }

        public override byte[] Binary
        {
            get
            {
                return TdrDomain.LogFullTdrMapper.ToBinary(LogFull);
            }
            set
            {
                LogFull = TdrDomain.LogFullTdrMapper.FromBinary(value, 0);
            }
        }

        public override List<BinaryDescriptor> Tdr
        {
            get
            {
                return TdrDomain.LogFullTdrMapper.GetBinaryDescriptor(LogFull);
            }
        }

        public override int TotalByteCount
        {
            get
            {
                // Counts the standard header alone and adds no body bytes.
                return TdrDomain.StandardHeaderTdrMapper.TotalByteCount();
            }
        }

        public override List<DisplayAttribute> DisplayAttributes
        {
            get
            {
                
                // A fresh empty list on every read, so this record adds no display rows.
                var ret = new List<DisplayAttribute>();
                return ret;
            }
        }
               
    }
}
