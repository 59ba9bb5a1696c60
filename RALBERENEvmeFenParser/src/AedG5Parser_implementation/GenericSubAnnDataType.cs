/*
 * Groups packets under one data type, identified by an integer id and a name.
 */
using System;
using System.Collections.Generic;
using RALBEREN.EvmeFen.Utils;



namespace RALBEREN.EvmeFen.Parser.AedG5Parser_implementation
{
    internal class GenericSubAnnDataType
    {

        private int m_typeID;
        private String m_typename;
        private List<GenericSubAnnPacket> m_packets;


        public GenericSubAnnDataType() 
        {
     
        }

        public int TypeID
        {
            get { return m_typeID; }
            set { m_typeID = value; }
        }

        public String TypeName
        {
            get { return m_typename; }
            set { m_typename = value; }
        }


        /// <summary>
        /// Null until assigned, because the constructor creates no list; callers must set it before
        /// adding packets.
        /// </summary>
        public List<GenericSubAnnPacket> Packets
        {
            get { return m_packets; }
            set { m_packets = value; }
        }

    }
}
