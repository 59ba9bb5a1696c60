/*
 * Pairs a packet number with its list of MskNameValue entries; the list is null until a caller
 * assigns one, because the constructor creates none.
 */
using System.Collections.Generic;

namespace RALBEREN.EvmeFen.Parser.AedG5Parser_implementation
{
    internal class GenericSubAnnPacket
    {
        private int m_packet_num;
        private List<MskNameValue> m_mskNameValueList;

        public GenericSubAnnPacket()
        {
        
        }

        public int Packet_num
        {
            get { return m_packet_num; }
            set { m_packet_num = value; }
        }

        public List<MskNameValue> MaskNameValue
        {
            get { return m_mskNameValueList; }
            set { m_mskNameValueList = value; }
        }


    }
}
