/*
 * Version-1 record holding TraceCount and a ushort-keyed dictionary of trace settings whose
 * binding names TraceCount; the dictionary starts empty, never null.
 */
using System.Collections.Generic;

namespace Domain
{
    public class TraceConfiguration : DomainDataRecord
    {
        public const ushort CurrentRecordVersion = 1;

        [RequiredMember]
        public ushort TraceCount { get; set; }

        public ushort Padding { get; set; }

        [RequiredMember]
        [ArrayBindingContainer( typeof( ushort ), "TraceCount" )]
        public Dictionary<ushort, TraceConfigurationData> TraceConfigurationData = new Dictionary<ushort, TraceConfigurationData>();
    }
}
