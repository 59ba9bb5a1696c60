using System;

namespace RALBEREN.EvmeFen.Parser.AedG5Parser_implementation
{
    /// <summary>
    /// Has the same shape as the int field but with uint bounds, so negative limits cannot be
    /// stored. Null means unset, and nothing here enforces the limits on Value.
    /// </summary>
    internal class XMLFieldUInt : XMLField
    {
        private Nullable<uint> _minVal;
        private Nullable<uint> _maxVal;
        private Nullable<uint> _increment;
        private Nullable<uint> _uiIncrement;

        public XMLFieldUInt()
        {
        }

        public Nullable<uint> MinValue { get { return _minVal; } set { _minVal = value; } }
        public Nullable<uint> MaxValue { get { return _maxVal; } set { _maxVal = value; } }
        public Nullable<uint> Increment { get { return _increment; } set { _increment = value; } }
        public Nullable<uint> UIIncrement { get { return _uiIncrement; } set { _uiIncrement = value; } }
    }
}
