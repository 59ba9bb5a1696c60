/*
 * Version-3 record that pairs a case identifier string with an unsigned location.
 */
namespace Domain
{
    public class CaseListIndex : DomainDataRecord
    {
        public const ushort CurrentRecordVersion = 3;

        public string UniqueCaseId { get; set; }

        public uint Location { get; set; }

    }
}
