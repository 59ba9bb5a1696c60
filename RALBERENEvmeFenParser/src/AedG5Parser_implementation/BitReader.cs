/*
 * Tests single bits of a 16-bit mask, with bit 0 the least significant: for mask 5, offsets 0 and
 * 2 are set and offset 1 is not.
 */
using System;

namespace RALBEREN.EvmeFen.Parser.AedG5Parser_implementation
{
    internal class BitReader
    {
        private uint bits;
        private int size;

        public BitReader(ushort bitmask)
        {
            bits = (uint)bitmask;
            size = 16;
        }

        public bool BitAt(int offset)
        {
            if (offset >= size || offset < 0)
                throw new ArgumentOutOfRangeException(i.eg(-2013789358));

            return (((bits >> offset) & 1) == 1);
        }

        /// <summary>
        /// Unlike the instance method, this one does no range check.
        /// </summary>
        public static bool BitAt(int offset, ushort number)
        {
            return (((number >> offset) & 1) == 1);
        }
    }
}
