/*
 * Wraps one PatientData domain record and converts it between binary and XML forms through
 * PatientDataTdrMapper and PatientDataXmlMapper. When reading binary data, the record's Case is
 * attached after mapping. Binary and Tdr later pass that Case to the encryption rule, so writing
 * uses the same flag as reading. Tag and title lookups try this class's own dictionary first and
 * then fall back to PatientDataElementDto's dictionary. The Binary setter throws, so binary input
 * enters only through the constructors that take a Case and an offset.
 */
using System;
using System.Xml.Linq;
using System.Collections.Generic;
using Domain;
using TdrDomain;
using XmlDomain;

namespace DataTransfer
{
    /* Patient Data record DTO */
    public class PatientDataDto : DtoDataRecord
    {
        private static Dictionary<string, string> sTagTitleDictionary;

        /// <summary>
        /// This dictionary is created empty and nothing in this class fills it. As a result,
        /// lookups end up being answered by PatientDataElementDto's dictionary.
        /// </summary>
        protected new static Dictionary<string, string> TagTitleDictionary
        {
            get
            {
                if (PatientDataDto.sTagTitleDictionary == null)
                {
                    PatientDataDto.sTagTitleDictionary = new Dictionary<string, string>();
                }
                return PatientDataDto.sTagTitleDictionary;
            }
        }

        public PatientDataDto()
            : base()
        {
        }

        public PatientDataDto(PatientData patientData)
            : this()
        {
            PatientData = patientData;
        }
        
        public PatientDataDto(XElement xe)
            : this()
        {
            Xml = xe;
        }

        public PatientDataDto(byte[] buf)
            : this()
        {
            Binary = buf;
        }

        public PatientDataDto(Case caseInfo, byte[] buf, int offset)
            : this()
        {
            StandardHeader header = StandardHeaderTdrMapper.FromBinary(buf, offset);
            PatientData = PatientDataTdrMapper.FromBinary(caseInfo, buf, offset, encryption(header, caseInfo));
            // The Case is stored on the record so the later calls to
            // encryption(PatientData.Header, PatientData.Case) in Binary and Tdr see the same case
            // as the read did.
            PatientData.Case = caseInfo;
        }

        public PatientDataDto(StandardHeaderDto header, Case caseInfo, byte[] buf, int offset, long fileOffset, MediaRecord mediaRecord)
            : this()
        {
            FileOffset = fileOffset;
            PatientData = PatientDataTdrMapper.FromBinary(header.StandardHeader, caseInfo, buf, offset, mediaRecord, encryption(header, caseInfo));
            PatientData.Case = caseInfo;
        }

        /// <summary>
        /// With a case, data counts as encrypted when NewCase.EncryptionType is nonzero; an
        /// EncryptionType of 2 gives true, and 0 gives false. Without a case, the global
        /// TdrProperties.DataEncryption setting decides. The header argument plays no part in the
        /// result.
        /// </summary>
        private bool encryption(StandardHeader header, Case caseInfo)
        {
            bool encryption = caseInfo != null ? caseInfo.NewCase.EncryptionType != 0 : TdrProperties.DataEncryption;
            return encryption;
        }

        /// <summary>
        /// This overload unwraps the DTO header and applies the same rule.
        /// </summary>
        private bool encryption(StandardHeaderDto header, Case caseInfo)
        {
            return encryption(header.StandardHeader, caseInfo);
        }

        public PatientData PatientData
        {
            get;
            set;
        }

        public override DomainDataRecord DataRecord
        {
            get { return PatientData; }
        }

        /// <summary>
        /// A null result from the first lookup sends the search on to the patient element tags.
        /// </summary>
        public override string GetTitleForTag(string tag)
        {
            string title = GetTitleForTag(PatientDataDto.TagTitleDictionary, tag);
            if (title == null)
            {
                title = GetTitleForTag(PatientDataElementDto.TagTitleDictionary, tag);
            }

            return title;
        }

        /// <summary>
        /// The reverse lookup follows the same order as GetTitleForTag, falling back only when the
        /// first result is null.
        /// </summary>
        public override string GetTagForTitle(string title)
        {
            string tag = GetTagForTitle(PatientDataDto.TagTitleDictionary, title);
            if (tag == null)
            {
                tag = GetTagForTitle(PatientDataElementDto.TagTitleDictionary, title);
            }
            return tag;
        }

        public override byte[] OriginalBinary
        {
            get
            {
                return PatientData.OriginalBinary;
            }
            set
            {
                PatientData.OriginalBinary = value;
            }
        }

        public override XElement Xml
        {
            get
            {
                // The MediaRecord held by the base class goes to the mapper in both directions,
                // both when writing XML and when rebuilding from XML.
                return PatientDataXmlMapper.ToXml(PatientData, MediaRecord);
            }
            set
            {
                PatientData = PatientDataXmlMapper.FromXml(value, MediaRecord);             
            }
        }

        public override byte[] Binary
        {
            get
            {
                return PatientDataTdrMapper.ToBinary(PatientData, encryption(PatientData.Header, PatientData.Case));
            }
            set
            {
                // Assigning raw bytes is not supported; parse through a constructor that takes a
                // Case, buffer and offset instead.
                throw new NotImplementedException("PatientDataDto.Binary.set is not implemented. Use PatientDataTdrMapper.FromBinary instead");
            }
        }

        public override List<BinaryDescriptor> Tdr
        {
            get { return PatientDataTdrMapper.GetBinaryDescriptor(PatientData, encryption(PatientData.Header, PatientData.Case)); }
        }

        public override int TotalByteCount
        {
            get
            {
                return StandardHeaderTdrMapper.TotalByteCount();
            }
        }

        public override List<DataTransfer.DisplayAttribute> DisplayAttributes
        {
            get
            {
                List<DataTransfer.DisplayAttribute> lRet = new List<DataTransfer.DisplayAttribute>();
                // All of the displayed fields come from the patient element DTO built around
                // PatientData.Patient.
                lRet.AddRange(new PatientDataElementDto(PatientData.Patient).DisplayAttributes);
                return lRet;
            }
        }
    }
}
