/*
 * Pairs a byte record id with its display name.
 */
using System;

namespace Domain
{
    public class RecordType
    {
        public Byte RecordId { get; set; }
        public String RecordName { get; set; }

        public RecordType(Byte recordId, String recordName)
        {
            this.RecordId = recordId;
            this.RecordName = recordName;
        }

        
        
    }
}
