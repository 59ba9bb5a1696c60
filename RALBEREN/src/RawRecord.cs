/// <summary>
/// Keeps a record's payload as raw signed bytes and writes it back unchanged. Equality checks the
/// length first and then compares every byte. ToString abbreviates long payloads.
/// </summary>
internal sealed class RawRecord : RALBEREN.EvmeFen.Transfer.DNSRecord {
    internal sbyte[] Data;
    internal RawRecord(string name, int type, int recordClass, int ttl, sbyte[] data) : base(name, type, recordClass, ttl) {
        Data = data;
    }
    internal override void WriteTo(RecordWriter writer) {
        writer.WriteBytes(Data, 0, Data.Length);
    }
    internal override bool IsEqualTo(RALBEREN.EvmeFen.Transfer.DNSRecord other) {
        RawRecord record = (RawRecord)other;
        if (record.Data.Length != Data.Length) {
            return false;
        }
        int index = Data.Length;
        // The lengths already match, so every index is valid. The scan runs from the last byte to
        // the first, and two empty arrays compare equal.
        while (index-- > 0) {
            if (record.Data[index] != Data[index]) {
                return false;
            }
        }
        return true;
    }
    public override string ToString() {
        // Over 10 bytes, only the first 7 characters plus a looked-up suffix are shown, so 12
        // bytes give 7 characters and the suffix; 10 bytes are shown whole.
        return toString(Data.Length > 10 ? new string(RALBEREN.EvmeFen.Transfer.SupportClass.SbyteArrayToChars(Data), 0, 7) + StringLookup.gc(-2137525473) : new string(RALBEREN.EvmeFen.Transfer.SupportClass.SbyteArrayToChars(Data)));
    }
}
