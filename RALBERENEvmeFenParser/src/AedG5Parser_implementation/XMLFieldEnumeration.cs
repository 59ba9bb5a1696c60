/*
 * A field whose allowed values are a string list, which the constructor creates empty so values
 * can be added at once.
 */
using System;
using System.Collections.Generic;

namespace RALBEREN.EvmeFen.Parser.AedG5Parser_implementation
{
    internal class XMLFieldEnumeration : XMLField
    {
        private List<String> _enumValues;

        public XMLFieldEnumeration()
        {
            EnumValues = new List<string>();
        }

        public List<String> EnumValues { get { return _enumValues; } set { _enumValues = value; } }
    }
}
