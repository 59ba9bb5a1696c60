/*
 * Stores one header record: an integer version and three values kept as strings exactly as
 * assigned. Nothing here converts text to numbers, so callers parse the string properties
 * themselves. The strings start null and the version starts at 0.
 */
using System;

namespace RALBEREN.EvmeFen.Parser.AedG5Parser_implementation
{
    internal class GenericSubAnnHeader
    {
        
        private int m_headerversion;
        private String m_hexId;
        private String m_hextype_msk;
        private String m_hexnum_pckt_msk;

        public GenericSubAnnHeader() 
        {
     
        }

        public int HeaderVersion 
        {
            get { return m_headerversion; }
            set { m_headerversion = value; }
        }

        public String HexId
        {
            get { return m_hexId; }
            set { m_hexId = value; }
        }

        public String HexType_msk
        {
            get { return m_hextype_msk; }
            set { m_hextype_msk = value; }
        }

        public String HexNum_pckt_msk
        {
            get { return m_hexnum_pckt_msk; }
            set { m_hexnum_pckt_msk = value; }
        }


    }
}
