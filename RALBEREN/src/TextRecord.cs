/// <summary>
/// Holds one text value, which is written through WriteName like a name, compared with
/// case-sensitive string equality, and shown through the base toString.
/// </summary>
internal sealed class TextRecord : RALBEREN.EvmeFen.Transfer.DNSRecord {
    internal string Text;
    internal TextRecord(string name, int type, int recordClass, int ttl, string text) : base(name, type, recordClass, ttl) {
        Text = text;
    }
    internal string GetText() {
        return Text;
    }
    internal override void WriteTo(RecordWriter writer) {
        writer.WriteName(Text);
    }
    internal override bool IsEqualTo(RALBEREN.EvmeFen.Transfer.DNSRecord other) {
        return Text.Equals(((TextRecord)other).Text);
    }
    public override string ToString() {
        return toString(Text);
    }
}
