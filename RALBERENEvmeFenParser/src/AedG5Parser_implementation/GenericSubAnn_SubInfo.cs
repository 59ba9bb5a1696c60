/*
 * Plain record of a name, a value and an integer offset; the name and value stay strings with no
 * parsing, and all three are only stored and returned.
 */
using System;

namespace RALBEREN.EvmeFen.Parser.AedG5Parser_implementation
{
    internal class GenericSubAnn_SubInfo
    {
        private String m_name;
        private String m_value;
        private int m_offset;

        public GenericSubAnn_SubInfo() 
        { 
        }

        public String Name
        {
            get { return m_name; }
            set { m_name = value; }
        }

        public String Value
        {
            get { return m_value; }
            set { m_value = value; }
        }

        public int OffSet
        {
            get { return m_offset; }
            set { m_offset = value; }
        }

    }
}
