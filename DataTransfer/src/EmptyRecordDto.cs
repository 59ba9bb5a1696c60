/*
 * Presents a record that carries no data through the common DtoDataRecord interface. Every binary
 * view returns one fixed 16-byte zero-filled array, and every XML view builds a new element named
 * "Empty". Any value assigned to the binary or XML properties is discarded, and the wrapped
 * EmptyRecord is replaced with a new instance. Tag and title lookups go through a private copy of
 * LeadDataDto's dictionary. Replacing the media record carries over the exceptions already
 * recorded on the old one.
 */
using System.Xml.Linq;
using System.Collections.Generic;
using Domain;
using TdrDomain;
using XmlDomain;

namespace DataTransfer
{
    public class EmptyRecordDto :  DtoDataRecord
    {
        /// <summary>
        /// Class-wide cache, built on first use and then shared by every instance.
        /// </summary>
        private static Dictionary<string, string> sTagTitleDictionary;
        /// <summary>
        /// This one array is returned by Binary, OriginalBinary and BinaryDisplay, and its length
        /// of 16 is TotalByteCount. Writing into the returned array therefore changes what all
        /// three report for this instance.
        /// </summary>
        private byte[] mEmptyByte = new byte[16];

        /// <summary>
        /// Declared with new, so it hides the base dictionary instead of overriding it;
        /// GetTitleForTag and GetTagForTitle pass it in explicitly.
        /// </summary>
        protected new static Dictionary<string, string> TagTitleDictionary
        {
            get
            {
                if (sTagTitleDictionary == null)
                {
                    // The copy is taken once, on first access, so entries added to LeadDataDto's
                    // dictionary afterwards do not appear here.
                    sTagTitleDictionary = new Dictionary<string, string>(LeadDataDto.TagTitleDictionary);
                }
                return sTagTitleDictionary;
            }
        }

        public EmptyRecordDto()
            : base()
        {
            EmptyRecord = new EmptyRecord();
        }

        public EmptyRecordDto(long fileOffset)
            : this()
        {
            FileOffset = fileOffset;
        }

        public EmptyRecordDto(EmptyRecord emptyRecord)
            : this()
        {
            EmptyRecord = emptyRecord;
        }

        public EmptyRecordDto(XElement xe)
            : this()
        {
            Xml = xe;
        }

        public EmptyRecordDto(byte[] buf)
            : this()
        {
            Binary = buf;
        }

        public EmptyRecordDto(byte[] buf, int offset)
            : this()
        {
           EmptyRecord = new EmptyRecord();
        }

        public EmptyRecordDto(StandardHeaderDto header, byte[] buf, int offset, long fileOffset)
            : this()
        {
            FileOffset = fileOffset;
            EmptyRecord = new EmptyRecord();
        }

        /* EmptyRecord record */
        public EmptyRecord EmptyRecord
        {
            get;
            set;
        }

        public override DomainDataRecord DataRecord
        {
            get { return EmptyRecord; }
        }

        public override MediaRecordDto MediaRecord
        {
            get
            {
                return base.MediaRecord;
            }
            set
            {
                // A null assignment is ignored and the current media record stays in place.
                if (value != null)
                {                    
                    if (MediaRecord != null)
                    {
                        // The old record's exceptions are appended to the incoming one, so errors
                        // gathered before the swap are not lost when it is replaced.
                        value.AddExceptions(MediaRecord.Exceptions);
                    }

                    base.MediaRecord = value;
                }
            }
        }

        public override string GetTitleForTag(string tag)
        {
            return GetTitleForTag(TagTitleDictionary, tag);
        }

        public override string GetTagForTitle(string title)
        {
            return GetTagForTitle(TagTitleDictionary, title);
        }
        
        public override string DisplayName 
        {
            get { return "Empty Record"; }
        }

        public override byte[] OriginalBinary
        {
            get { return mEmptyByte; }
            set
            {
                EmptyRecord = new EmptyRecord();
            }
        }

        public override XElement Xml
        {
            get
            {
                return new XElement("Empty");
            }
            set
            {
                EmptyRecord = new EmptyRecord();
            }
        }

        public override XElement XmlDisplay
        {
            get
            {
                return new XElement("Empty");
            }
        }

        public override byte[] Binary
        {
            get
            {
                return mEmptyByte;
            }
            set
            {
                EmptyRecord = new EmptyRecord();
            }
        }

        public override byte[] BinaryDisplay
        {
            get
            {
                return mEmptyByte;
            }
        }

        public override List<BinaryDescriptor> Tdr
        {
            get
            {
                // One default descriptor is returned, so callers that walk the layout still get a
                // single entry.
                return new List<BinaryDescriptor>() { new BinaryDescriptor() };
            }
        }

        public override int TotalByteCount
        {
            get { return mEmptyByte.Length; }
        }

        public override List<DataTransfer.DisplayAttribute> DisplayAttributes
        {
            get
            {
                // An empty record has no fields to show, so the list stays empty.
                List<DataTransfer.DisplayAttribute> lRet = new List<DataTransfer.DisplayAttribute>();
                return lRet;
            }
        }
    }
}
