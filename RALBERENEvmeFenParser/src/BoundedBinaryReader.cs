/*
 * A BinaryReader limited to the window from DataStart to DataStart + DataLength of the underlying
 * stream. Bulk reads of bytes, chars or arrays are cut down to what the window has left.
 * Single-value reads complete first and then throw EndOfStreamException if the position has passed
 * the window's end, so by then the stream has already advanced. Both bounds are public setters, so
 * the window can be moved between reads.
 */
namespace RALBEREN.EvmeFen.Parser
{
    using System;
    using System.IO;
    using System.Runtime;
    using System.Security;

    internal class BoundedBinaryReader : BinaryReader
    {
        public BoundedBinaryReader(Stream input, long dataStart, long dataLength) : base(input)
        {
            DataStart = dataStart;
            DataLength = dataLength;
        }

        public long DataLength { get; set; }

        public long DataStart { get; set; }

        public long DataLeft
        {
            // Goes negative once the position is past the window's end.
            get { return DataStart + DataLength - BaseStream.Position; }
        }

        private T ThrowOnPastData<T>(T value)
        {
            // Uses >, so a value that ends exactly at the end passes. With DataStart 100 and
            // DataLength 10, an Int32 read at 106 ends at 110 and succeeds, but one read at 107
            // ends at 111 and throws.
            if (BaseStream.Position > DataStart + DataLength)
            {
                throw new EndOfStreamException();
            }
            return value;
        }

        public override int PeekChar()
        {
            return ThrowOnPastData(base.PeekChar());
        }

        public override int Read()
        {
            return ThrowOnPastData(base.Read());
        }

        public override int Read(byte[] buffer, int index, int count)
        {
            var left = DataLeft;
            // When more is asked for than remains, only the remaining part is read into the
            // buffer, and its length is returned.
            if (count > left)
            {
                // Read as much as we can
                return base.Read(buffer, index, (int)Math.Max(left, 0));
            }
            return base.Read(buffer, index, count);
        }

        public override int Read(char[] buffer, int index, int count)
        {
            var read = 0;
            // Read as much as we can, one char at a time while the window has bytes left
            while (read < count && DataLeft > 0)
            {
                // One char is read per pass, so the window is checked before each character
                // whatever its encoded width.
                var n = base.Read(buffer, index + read, 1);
                if (n == 0)
                {
                    break;
                }
                read += n;
            }
            return read;
        }

        [TargetedPatchingOptOut("Performance critical to inline across NGen image boundaries")]
        public override bool ReadBoolean()
        {
            return ThrowOnPastData(base.ReadBoolean());
        }

        public override byte ReadByte()
        {
            return ThrowOnPastData(base.ReadByte());
        }

        [SecuritySafeCritical]
        public override byte[] ReadBytes(int count)
        {
            // A request for 50 bytes with 20 left returns a 20-byte array instead of throwing;
            // with nothing left it returns an empty array.
            return base.ReadBytes((int) Math.Max(Math.Min(count, DataLeft), 0));
        }

        public override char ReadChar()
        {
            return ThrowOnPastData(base.ReadChar());
        }

        [SecuritySafeCritical]
        public override char[] ReadChars(int count)
        {
            // The number of chars is capped at the number of bytes left in the window.
            return base.ReadChars((int)Math.Max(Math.Min(count, DataLeft), 0));
        }

        public override decimal ReadDecimal()
        {
            return ThrowOnPastData(base.ReadDecimal());
        }

        [SecuritySafeCritical]
        public override double ReadDouble()
        {
            return ThrowOnPastData(base.ReadDouble());
        }

        [TargetedPatchingOptOut("Performance critical to inline across NGen image boundaries")]
        public override short ReadInt16()
        {
            return ThrowOnPastData(base.ReadInt16());
        }

        public override int ReadInt32()
        {
            return ThrowOnPastData(base.ReadInt32());
        }

        public override long ReadInt64()
        {
            return ThrowOnPastData(base.ReadInt64());
        }

        [TargetedPatchingOptOut("Performance critical to inline across NGen image boundaries")]
        public override sbyte ReadSByte()
        {
            return ThrowOnPastData(base.ReadSByte());
        }

        [SecuritySafeCritical]
        public override float ReadSingle()
        {
            return ThrowOnPastData(base.ReadSingle());
        }

        [SecuritySafeCritical]
        public override string ReadString()
        {
            return ThrowOnPastData(base.ReadString());
        }

        public override ushort ReadUInt16()
        {
            return ThrowOnPastData(base.ReadUInt16());
        }

        public override uint ReadUInt32()
        {
            return ThrowOnPastData(base.ReadUInt32());
        }

        public override ulong ReadUInt64()
        {
            return ThrowOnPastData(base.ReadUInt64());
        }
    }
}
