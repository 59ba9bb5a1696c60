// Written for this build: the base of the DNS records that the discovery reads and writes was
// missing: a record's name, type, class and time to live, written in DNS wire format.
namespace RALBEREN.EvmeFen.Transfer
{
    /// <summary>
    /// A DNS resource record.
    /// </summary>
    internal abstract class DNSRecord
    {
        /// <summary>
        /// The record name.
        /// </summary>
        internal string Name;

        /// <summary>
        /// The record type (1 is an IPv4 address, 28 an IPv6 address).
        /// </summary>
        internal int RecordType;

        internal int RecordClass;

        internal int Ttl;

        protected DNSRecord(string name, int type, int recordClass, int ttl)
        {
            Name = name;
            RecordType = type;
            RecordClass = recordClass;
            Ttl = ttl;
        }

        /// <summary>
        /// Writes the record data.
        /// </summary>
        internal abstract void WriteTo(RecordWriter writer);

        internal abstract bool IsEqualTo(DNSRecord other);

        /// <summary>
        /// The record as text, its data given as text.
        /// </summary>
        protected string toString(string data)
        {
            return string.Format("[{0} {1} type {2} class {3} ttl {4}] {5}", GetType().Name, Name, RecordType, RecordClass, Ttl, data);
        }
    }
}

/// <summary>
/// Writes DNS record data in wire format: bytes, 16-bit numbers (most significant byte first) and
/// names as length-prefixed labels.
/// </summary>
internal sealed class RecordWriter
{
    private readonly System.IO.MemoryStream _stream = new System.IO.MemoryStream();

    internal void WriteBytes(sbyte[] data, int offset, int length)
    {
        for (int index = offset; index < offset + length; index++)
        {
            _stream.WriteByte((byte)data[index]);
        }
    }

    internal void WriteName(string name)
    {
        foreach (string label in name.Split(new[] { '.' }, System.StringSplitOptions.RemoveEmptyEntries))
        {
            byte[] bytes = System.Text.Encoding.UTF8.GetBytes(label);
            _stream.WriteByte((byte)bytes.Length);
            _stream.Write(bytes, 0, bytes.Length);
        }
        _stream.WriteByte(0);
    }

    internal void WriteUInt16(int value)
    {
        _stream.WriteByte((byte)(value >> 8));
        _stream.WriteByte((byte)value);
    }

    internal byte[] ToArray()
    {
        return _stream.ToArray();
    }
}
