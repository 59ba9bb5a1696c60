/*
 * Plain holders for a named definition and its enumerated values: DataDefEnum pairs a name with an
 * integer, and DataDefinition keeps a name with a dictionary of such pairs keyed by integer.
 * Neither constructor sets anything.
 */
using System.Collections.Generic;

namespace RALBEREN.EvmeFen.Parser.AedG5Parser_implementation
{
    internal class DataDefEnum
    {
        #region Data Member
        private string m_Name;
        private int m_Value;
        #endregion

        #region Constructor
        public DataDefEnum()
        {
           
        }

        #endregion

        #region Public Properties

        public string Name { get { return m_Name; } set { m_Name = value; } }
        public int Value { get { return m_Value; } set { m_Value = value; } }

        #endregion
    }

    internal class DataDefinition
    {
        #region Data member
        private string m_DataDefName;
        private Dictionary<int, DataDefEnum> m_DefEnums;
        #endregion

        #region Constructor
        public DataDefinition()
        {
            
        }

        #endregion

        #region Public Property

        public string DataDefName
        {
             get {return m_DataDefName ;}
             set { m_DataDefName = value ;}
        }


        /// <summary>
        /// Null until assigned; nothing here keeps a dictionary key equal to its entry's Value.
        /// </summary>
        public Dictionary<int, DataDefEnum> DefEnums
        {
            get { return m_DefEnums; }
            set { m_DefEnums = value; }
        }

        #endregion
    }
}
