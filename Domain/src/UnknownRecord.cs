/*
 * Record with no fields of its own, created with a fresh StandardHeader.
 */
namespace Domain
{
    public class UnknownRecord : DomainDataRecord
    {
        public UnknownRecord()
        {
            Header = new StandardHeader();
        }
    }
}
