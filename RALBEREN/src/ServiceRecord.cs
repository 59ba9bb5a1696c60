/// <summary>
/// Holds priority, weight, port and a target name. WriteTo emits the three numbers as 16-bit values
/// in that order and then the target through WriteName. Equality requires all four fields to match,
/// with the target compared case-sensitively.
/// </summary>
internal sealed class ServiceRecord : RALBEREN.EvmeFen.Transfer.DNSRecord {
    internal int Priority;
    internal int Weight;
    internal int Port;
    internal string Target;
    internal ServiceRecord(string name, int type, int recordClass, int ttl, int priority, int weight, int port, string target) : base(name, type, recordClass, ttl) {
        Priority = priority;
        Weight = weight;
        Port = port;
        Target = target;
    }
    internal override void WriteTo(RecordWriter writer) {
        writer.WriteUInt16(Priority);
        writer.WriteUInt16(Weight);
        writer.WriteUInt16(Port);
        writer.WriteName(Target);
    }
    internal override bool IsEqualTo(RALBEREN.EvmeFen.Transfer.DNSRecord other) {
        ServiceRecord record = (ServiceRecord)other;
        return Priority == record.Priority && Weight == record.Weight && Port == record.Port && Target.Equals(record.Target);
    }
    public override string ToString() {
        // Only the target and port are shown, joined by a looked-up separator; priority and weight
        // are left out.
        return toString(Target + StringLookup.gc(-2137527273) + Port.ToString());
    }
}
