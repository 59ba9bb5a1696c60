/*
 * Wraps one NewCase domain record, converts it between the binary TDR layout, XML and display
 * attributes, and ties a CaseDto to it. Every constructor other than the parameterless one first
 * sets NewCase, then creates a CaseDto for this object, then, when NewCase is not null, sets
 * TdrProperties.DataEncryption from whether the record's EncryptionType is nonzero. Binary and Xml
 * rebuild output from NewCase on each read and replace it on each write. What DisplayAttributes
 * shows about encryption depends on the header's record version.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml.Linq;

using Domain;
using TdrDomain;
using XmlDomain;

namespace DataTransfer
{
    public class NewCaseDto : DtoDataRecord
    {
        #region Dictionaries
        /// <summary>
        /// Shared tag-to-title map that is built lazily; null until TagTitleDictionary is first
        /// read.
        /// </summary>
        private static Dictionary<string, string> sTagTitleDictionary;
        #endregion Dictionaries

        #region Properties
        public Domain.NewCase NewCase { get; set; }
        #endregion Properties

        #region Overrides
        /// <summary>
        /// All DataRecord derived classes must return a valid DataRecord.
        /// </summary>
        public override DomainDataRecord DataRecord { get { return NewCase; } }

        /// <summary>
        /// Returns the data record class derived TagTitleDictionary
        /// </summary>
        protected static Dictionary<string, string> TagTitleDictionary
        {
            get
            {
                if (sTagTitleDictionary == null)
                {
                    sTagTitleDictionary = new Dictionary<string, string>();
                    sTagTitleDictionary.Add("UniqueCaseId", "Unique Case ID");
                    sTagTitleDictionary.Add("CaseLabel", "Case ID Label");
                    sTagTitleDictionary.Add("EncryptType", "Encryption Type");
                }
                return sTagTitleDictionary;
            }
        }
        #endregion Overrides

        #region Ctor
        public NewCaseDto()
            : base()
        {

        }
        public NewCaseDto(NewCase newCase)
            : this()
        {
            this.NewCase = newCase;
            // CaseDto is created only after NewCase is assigned, so it receives this object with
            // its record already in place.
            this.CaseDto = new CaseDto(this);
            if (NewCase != null)
            {
                // An EncryptionType of 0 turns DataEncryption off and any other value turns it on;
                // a null record leaves the setting as it was.
                TdrProperties.DataEncryption = NewCase.EncryptionType != 0;
            }
        }
        public NewCaseDto(XElement xe)
            : this()
        {
            // Parses through the Xml setter, which uses MediaRecord as it stands, since nothing
            // here assigns it first.
            Xml = xe;
            this.CaseDto = new CaseDto(this);
            if (NewCase != null)
            {
                TdrProperties.DataEncryption = NewCase.EncryptionType != 0;
            }
        }
        public NewCaseDto(byte[] buf)
            : this()
        {
            // Parses through the Binary setter from index 0 of buf.
            Binary = buf;
            this.CaseDto = new CaseDto(this);
            if (NewCase != null)
            {
                TdrProperties.DataEncryption = NewCase.EncryptionType != 0;
            }
        }
        public NewCaseDto(byte[] buf, int offset)
            : this()
        {
            NewCase = NewCaseTdrMapper.FromBinary(buf, offset);
            this.CaseDto = new CaseDto(this);
            if (NewCase != null)
            {
                TdrProperties.DataEncryption = NewCase.EncryptionType != 0;
            }
        }
        public NewCaseDto(StandardHeaderDto header, byte[] buf, int offset, long fileOffset, MediaRecord mediaRecord)
            : this()
        {
            FileOffset = fileOffset;
            // FileOffset is stored before parsing; the mapper gets the already-read
            // StandardHeader, buf, offset and MediaRecord.
            NewCase = NewCaseTdrMapper.FromBinary(header.StandardHeader, buf, offset, mediaRecord);
            this.CaseDto = new CaseDto(this);
            if (NewCase != null)
            {
                TdrProperties.DataEncryption = NewCase.EncryptionType != 0;
            }
        }
        public string UniqueCaseId
        {
            get
            {
                // Throws NullReferenceException when NewCase is null, as it is after the
                // parameterless constructor.
                return NewCase.UniqueCaseId;
            }
        }
        #endregion Ctor

        #region Overrides
        public override string GetTitleForTag(string tag)
        {
            return this.GetTitleForTag(TagTitleDictionary, tag);
        }
        public override string GetTagForTitle(string title)
        {
            return this.GetTagForTitle(TagTitleDictionary, title);
        }
        public override byte[] OriginalBinary
        {
            get
            {
                return NewCase.OriginalBinary;
            }
            set
            {
                NewCase.OriginalBinary = value;
            }
        }
        public override XElement Xml
        {
            get
            {
                return NewCaseXmlMapper.ToXml(NewCase, MediaRecord);
            }
            set
            {
                NewCase = NewCaseXmlMapper.FromXml(value, MediaRecord);
            }
        }
        public override byte[] Binary
        {
            get
            {
                return NewCaseTdrMapper.ToBinary(NewCase);
            }
            set
            {
                NewCase = NewCaseTdrMapper.FromBinary(value, 0);
            }
        }
        public override List<BinaryDescriptor> Tdr
        {
            get
            {
                return NewCaseTdrMapper.GetBinaryDescriptor(NewCase);
            }
        }
        public override int TotalByteCount
        {
            get
            {
                // Standard header size plus the byte count the mapper reports for this particular
                // record.
                return StandardHeaderTdrMapper.TotalByteCount() + NewCaseTdrMapper.ByteCount(NewCase);
            }
        }
        public override List<DisplayAttribute> DisplayAttributes
        {
            get
            {
                List<DisplayAttribute> retVal = new List<DisplayAttribute>();

                retVal.Add(new DisplayAttribute("New Case", 1, "Unique Case ID", NewCase.UniqueCaseId));
                retVal.Add(new DisplayAttribute("New Case", 3, "Case ID Label", NewCase.CaseLabel));
                // Records above version 2 show only the encryption type; version 2 and earlier
                // show the key length, the bit length and the key itself instead.
                if (NewCase.Header.RecordVersion > 2)
                {
                    retVal.Add(new DisplayAttribute("New Case", 2, "Encryption Type", NewCase.EncryptionType.ToString()));
                }
                else
                {
                    retVal.Add(new DisplayAttribute("New Case", 2, "Encryption Key Length", NewCase.EncryptionKeyLength.ToString()));
                    retVal.Add(new DisplayAttribute("New Case", 4, "Encryption Bit Length", NewCase.EncryptionBitLength.ToString()));
                    StringBuilder sb = new StringBuilder();
                    // A zero-length key gives an empty string, while a null key throws here.
                    for (int i = 0; i < NewCase.EncryptionKey.Length; i++)
                    {
                        // Each byte is written as two hex digits, so 0x0A gives "0A" and separate
                        // bytes can be told apart in the joined string.
                        sb.Append(NewCase.EncryptionKey[i].ToString("X2"));
                    }
                    retVal.Add(new DisplayAttribute("New Case", 4, "Encryption Key", sb.ToString()));
                }
                return retVal;

            }
        }
        #endregion Overrides
    }
}
