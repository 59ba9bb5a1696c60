// file Domain/Event/LogFull.cs
using System;

namespace Domain
{
    /// <summary>
    /// Record with no fields beyond the shared base; it declares only its version constant.
    /// </summary>
    public class LogFull : DomainDataRecord
    {
        public const UInt16 CurrentRecordVersion = 1;
    }
}
