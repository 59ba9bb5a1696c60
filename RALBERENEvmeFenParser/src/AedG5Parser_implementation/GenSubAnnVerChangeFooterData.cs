/*
 * Holds the fields of one footer record as plain properties: an integer version, which starts at
 * 0, and three strings that stay null until set. Nothing is parsed or validated here; callers fill
 * and read the values.
 */
using System;

namespace RALBEREN.EvmeFen.Parser.AedG5Parser_implementation
{
    internal class GenSubAnnVerChangeFooterData   
    {
        private int m_footerVersion = 0;

        private String m_eyecatcher;
        private String m_dmaskName;
        private String m_dmaskValue;

        public GenSubAnnVerChangeFooterData()
        {
            
        }

        public int FooterVersion 
        {
            get { return m_footerVersion; }
            set { m_footerVersion = value; }
        }

        public String Eyecatcher
        {
            get { return m_eyecatcher; }
            set { m_eyecatcher = value; }
        }

        public String DmaskName
        {
            get { return m_dmaskName; }
            set { m_dmaskName = value; }
        }

        public String DmaskValue
        {
            get { return m_dmaskValue; }
            set { m_dmaskValue = value; }
        }


    }
}
