/*
 * An int field with optional min, max, increment and UI increment, where null means unset. The
 * bounds are signed, but both increments are uint. Nothing here checks Value against them.
 */
using System;

namespace RALBEREN.EvmeFen.Parser.AedG5Parser_implementation
{
    internal class XMLFieldInt : XMLField
    {
        private Nullable<int> _minVal;
        private Nullable<int> _maxVal;
        private Nullable<uint> _increment;
        private Nullable<uint> _uiIncrement;

        public XMLFieldInt()
        {
        }

        public Nullable<int> MinValue { get { return _minVal; } set { _minVal = value; } }
        public Nullable<int> MaxValue { get { return _maxVal; } set { _maxVal = value; } }
        public Nullable<uint> Increment { get { return _increment; } set { _increment = value; } }
        public Nullable<uint> UIIncrement { get { return _uiIncrement; } set { _uiIncrement = value; } }
    }
}
