/*
 * Summary record whose properties read and write entries of the inherited field collection by
 * fixed resource keys instead of holding their own storage.
 */
using System.Windows.Forms;

using RALBEREN.EvmeFen.Resource;
using RALBEREN.EvmeFen.Utils;

namespace RALBEREN.EvmeFen.Parser.AedG5Parser_implementation
{
    // ************************** AEDSummaryData ************************** //
    
    /// <summary>
    /// Implements AED Summary details
    /// </summary>
    internal class AEDSummaryData : XMLFieldData
    {
        #region Constructor
        public AEDSummaryData()
        {
        }
        #endregion

        #region Public Properties

        /// <summary>
        /// Reads go through GetValueString and writes through ModifyValueString with the same key,
        /// so Serial, Model and FirmwareVer always reflect the underlying fields, including values
        /// brought in by ImportValues.
        /// </summary>
        public string Serial
        {
            get { return GetValueString(NonTranslatedResources.SummaryAedSerialNum); }
            set { this.ModifyValueString(NonTranslatedResources.SummaryAedSerialNum, value); }
        }

        public string Model
        {
            get { return GetValueString(NonTranslatedResources.SummaryAedModel); }
            set { ModifyValueString(NonTranslatedResources.SummaryAedModel, value); }
        }

        public string FirmwareVer
        {
            get { return GetValueString(NonTranslatedResources.SummaryFirmwareVer); }
            set { ModifyValueString(NonTranslatedResources.SummaryFirmwareVer, value); }
        }

        #endregion
   }
}
