/*
 * Wraps the configuration data of one AED with a link back to that AED. The constructor supplies
 * empty data, so Data is non-null until it is replaced, as LoadConfig does; the AED constructor
 * sets Parent.
 */
namespace RALBEREN.EvmeFen.Parser.AedG5Parser_implementation
{
    // ************************** AEDConfiguration **************************
    internal class AEDConfiguration
    {
        #region Data Member
        private AEDConfigurationData m_ConfigData;
        private AED m_Parent;
        #endregion

        #region Constructor
        public AEDConfiguration()
        {
            m_ConfigData = new AEDConfigurationData();
        }

        #endregion

        #region Public Member

        public AEDConfigurationData Data
        {
            get { return m_ConfigData; }
            set { m_ConfigData = value; }
        }

        public AED Parent
        {
            get { return m_Parent; }
            set { m_Parent = value; }
        }
        #endregion
    }
}
