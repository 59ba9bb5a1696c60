/*
 * One rescue belonging to an AED: it links the rescue's data back to itself and itself back to the
 * owning AED.
 */
using RALBEREN.EvmeFen.Resource;
using RALBEREN.EvmeFen.Utils;


namespace RALBEREN.EvmeFen.Parser.AedG5Parser_implementation
{
    // ************************** AEDRescue ************************** //
    //. Information on an individual rescue
    internal class AEDRescue
    {
        #region Data Member

        private AED m_parent;
        private AEDRescueData m_RescueData;

        #endregion // end data member

        #region Constructor

        public AEDRescue()
        {
            // A fresh rescue carries placeholder data with RescueNum 0, which is the number
            // AED.AddRescue compares when the rescue is added.
            m_RescueData = new AEDRescueData();
            m_RescueData.RescueNum = 0;
        }
        #endregion // end constructor

        #region Public Members

        public AEDRescueData Data
        {
            get
            {
                return m_RescueData;
            }
            set
            {
                // Assigning also sets the data's Parent, which walks its Events list, so the value
                // must be non-null and have Events assigned, or a NullReferenceException follows.
                m_RescueData = value;
                m_RescueData.Parent = this;
            }
        }

        /// <summary>
        /// Gets or Sets the Parent object of type AED
        /// </summary>
        public AED Parent
        {
            get { return m_parent; }
            set { m_parent = value; }
        }

        #endregion // end public members
    }
}
