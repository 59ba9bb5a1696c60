/*
 * A double field with optional min and max bounds, where null means unset. Nothing here checks
 * Value against them.
 */
using System;

namespace RALBEREN.EvmeFen.Parser.AedG5Parser_implementation
{
    internal class XMLFieldDouble : XMLField
    {
        private Nullable<double> _minVal;
        private Nullable<double> _maxVal;

        public XMLFieldDouble()
        {
        }

        public Nullable<double> MinValue { get { return _minVal; } set { _minVal = value; } }
        public Nullable<double> MaxValue { get { return _maxVal; } set { _maxVal = value; } }
    }
}
