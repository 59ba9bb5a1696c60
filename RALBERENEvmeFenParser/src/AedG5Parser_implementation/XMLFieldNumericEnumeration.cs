/*
 * A field whose allowed values are an int list, which the constructor creates empty rather than
 * leaving null.
 */
using System.Collections.Generic;

namespace RALBEREN.EvmeFen.Parser.AedG5Parser_implementation
{
    internal class XMLFieldNumericEnumeration : XMLField
    {
        private List<int> _enumValues;

        public XMLFieldNumericEnumeration()
        {
            EnumValues = new List<int>();
        }

        public List<int> EnumValues { get { return _enumValues; } set { _enumValues = value; } }
    }
}
