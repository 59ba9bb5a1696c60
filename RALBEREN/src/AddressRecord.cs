/// <summary>
/// Holds one IP address for a record and writes it in a 4-byte or 16-byte form, depending on
/// RecordType. One constructor takes an IPAddress directly. The other joins the first four raw
/// bytes with a looked-up separator and parses the result, leaving Address null if any step throws.
/// Two entries match when their names agree ignoring case and their addresses are equal.
/// </summary>
internal sealed class AddressRecord : RALBEREN.EvmeFen.Transfer.DNSRecord {
    internal System.Net.IPAddress Address;
    internal AddressRecord(string name, int type, int recordClass, int ttl, System.Net.IPAddress address) : base(name, type, recordClass, ttl) {
        Address = address;
    }
    /// <summary>
    /// If rawAddress holds fewer than four bytes, the indexing throws, the empty catch absorbs it,
    /// and Address stays null; bytes past index 3 are ignored.
    /// </summary>
    internal AddressRecord(string name, int type, int recordClass, int ttl, sbyte[] rawAddress) : base(name, type, recordClass, ttl) {
        try {
            byte[] bytes = RALBEREN.EvmeFen.Transfer.SupportClass.ConvertToByteArray(rawAddress);
            string text = bytes[0].ToString() + StringLookup.gc(-2137529373) + bytes[1].ToString() + StringLookup.gc(-2137529373) + bytes[2].ToString() + StringLookup.gc(-2137529373) + bytes[3].ToString();
            Address = System.Net.IPAddress.Parse(text);
        } catch {
        }
    }
    internal override void WriteTo(RecordWriter writer) {
        // A null Address makes WriteTo emit no bytes at all.
        if (Address != null) {
            sbyte[] buffer = RALBEREN.EvmeFen.Transfer.SupportClass.ConvertToSbyteArray(Address.GetAddressBytes());
            // When RecordType is 1, an IPv6 address is cut down to its last 4 bytes (offsets 12 to 15),
            // for example an IPv4-mapped ::ffff:a.b.c.d.
            if (1 == RecordType) {
                if (Address.AddressFamily != System.Net.Sockets.AddressFamily.InterNetwork) {
                    sbyte[] fullBuffer = buffer;
                    buffer = new sbyte[4];
                    System.Array.Copy(fullBuffer, 12, buffer, 0, 4);
                }
            } else if (Address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork) {
                sbyte[] shortBuffer = buffer;
                buffer = new sbyte[16];
                for (int index = 0; index < 16; index++) {
                    if (index >= 12) {
                        buffer[index] = shortBuffer[index - 12];
                    } else {
                        buffer[index] = 0;
                    }
                }
            }
            writer.WriteBytes(buffer, 0, buffer.Length);
        }
    }
    /// <summary>
    /// Both tests must pass: the names match ignoring case and the addresses are equal.
    /// </summary>
    internal bool IsSameEntry(RALBEREN.EvmeFen.Transfer.DNSRecord other) {
        return HasSameName(other) && IsEqualTo(other);
    }
    internal bool HasSameName(RALBEREN.EvmeFen.Transfer.DNSRecord other) {
        // The other record is cast to AddressRecord, and both names are upper-cased with the
        // current culture before the comparison.
        return Name.ToUpper().Equals(((AddressRecord)other).Name.ToUpper());
    }
    internal override bool IsEqualTo(RALBEREN.EvmeFen.Transfer.DNSRecord other) {
        // Returns false if this Address is null, for example after a failed raw parse.
        return Address != null && Address.Equals(((AddressRecord)other).GetAddress());
    }
    internal System.Net.IPAddress GetAddress() {
        return Address;
    }
    public override string ToString() {
        return toString(StringLookup.gc(-2137529365) + (Address != null ? Address.ToString() : StringLookup.gc(-2137529350)) + StringLookup.gc(-2137529393));
    }
}
