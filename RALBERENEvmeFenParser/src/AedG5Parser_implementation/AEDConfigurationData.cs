/*
 * Configuration record that exposes two entries of the inherited field collection by resource key
 * and can accept pending field changes.
 */
using RALBEREN.EvmeFen.Resource;

namespace RALBEREN.EvmeFen.Parser.AedG5Parser_implementation
{
    // ************************** AEDConfigurationData ************************** //
    /// <summary>
    /// Implements AED Configuration details
    /// </summary>
    internal class AEDConfigurationData : XMLFieldData
    {
        #region Constructor
        public AEDConfigurationData()
        {
        }

        #endregion

        public void AcceptChanges()
        {
            this.AcceptFieldChanges();
        }

        public XMLFieldInt TimeZoneFld
        {
            // The as cast yields null if the field under this key is not an XMLFieldInt;
            // AED.ConvertToAEDLocalTime checks for null before reading IsDefined.
            get { return this.Get(NonTranslatedResources.ConfigTimeZone) as XMLFieldInt; }
        }

        public string UserDefinedID
        {
            get { return GetValueString(NonTranslatedResources.ConfigUserDefId); }
        }

    }
}
