/*
 * A string field with an optional maximum length and a validation regex pattern. Both are only
 * stored, and nothing here applies them to Value.
 */
using System;

namespace RALBEREN.EvmeFen.Parser.AedG5Parser_implementation
{
    internal class XMLFieldString : XMLField
    {
        private Nullable<int> _maxLen;
        private string _validationRegex;

        public XMLFieldString()
        {
        }

        public Nullable<int> MaxLength { get { return _maxLen; } set { _maxLen = value; } }
        public string ValidationRegex { get { return _validationRegex; } set { _validationRegex = value; } }
    }
}
