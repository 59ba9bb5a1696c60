/*
 * New-case record carrying the unique case id, optional label and encryption settings; both
 * constructors start DuplicateIdCounter and EncryptionType at 0.
 */
using System;

namespace Domain
{
    public class NewCase : DomainDataRecord
    {
        public const UInt16 CurrentRecordVersion = 5;

 
        [RequiredMember]
        public String UniqueCaseId { get; set; }

        [OptionalMember]
        public String CaseLabel { get; set; }

        public Int32 DuplicateIdCounter { get; set; }

        [OptionalMember]
        public UInt32 EncryptionType { get; set; }

        public UInt16 EncryptionKeyLength { get; set; }

        public UInt16 EncryptionBitLength { get; set; }

        public Byte[] EncryptionKey { get; set; }

        public NewCase() : base()
        {
            DuplicateIdCounter = 0;
            EncryptionType = 0;
        }

        /// <summary>
        /// Passes the owning Case to the DomainDataRecord base constructor; the parameterless form
        /// calls the base with no Case.
        /// </summary>
        public NewCase(Case caseInfo) : base(caseInfo) 
        {
            DuplicateIdCounter = 0;
            EncryptionType = 0;
        }
    }
}
