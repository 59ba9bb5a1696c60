/*
 * A record whose only set-up is a new StandardHeader.
 */
using Domain;

namespace Domain
{
    public class EmptyRecord : Domain.DomainDataRecord
    {
        public EmptyRecord()
        {
            this.Header = new StandardHeader();
        }
    }
}
