/*
 * Carries everything parsed for one rescue as public fields: configuration and summary snapshots,
 * incident, event list, ECG and puck data, timestamps, error flags and shock count. Setting Parent
 * also points every entry in Events back at this object. The shock lookup scans an event list for
 * the first annotation near a given offset.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;
using RALBEREN.EvmeFen.Resource;
using RALBEREN.EvmeFen.Utils;

namespace RALBEREN.EvmeFen.Parser.AedG5Parser_implementation
{
    // ************************** AEDRescueData ************************** //
    
    /// <summary>
    /// Implements AED Resucce MetaData 
    /// </summary>
    internal class AEDRescueData
    {
        #region Data Member
        private AEDRescue m_Parent;

        #region Configuration
        /// <summary>
        /// All details relates to configuration of the AED device.
        /// </summary>
        public AEDConfigurationData ConfigData;
        #endregion

        #region Summary Data
        /// <summary>
        /// Holds all details relating to the general information of the device.
        /// </summary>
        public AEDSummaryData AEDData;
        #endregion

        #region Incident
        public IncidentData Incident;
        #endregion

        #region Events List

        public List<RescueMetaData> Events;
        #endregion

        #region ECG Data
        public ECGData ECGData;
        #endregion

        #region PuckData
        public PuckData PuckData;
        #endregion

        public Nullable<DateTime> LastModified;

        public Nullable<DateTime> Created;

        public bool RescueReadError = false;

        public bool SnapShotDataError = false;

        public int SnapShotUTCOffset;

        public int NumOFShocks = 0;

        public int RescueNum;

        #endregion

        public XmlNode RescueNode;

        #region Public Methods
        public AEDRescueData()
        {
            
        }

        /// <summary>
        /// Gets or sets the Parent object of type AEDRescue
        /// </summary>
        public AEDRescue Parent
        {
            get { return m_Parent; }
            set
            {
                m_Parent = value;
                // Events must be non-null here, and the constructor leaves it null, so Events has
                // to be assigned before Parent.
                foreach (RescueMetaData DataItem in this.Events) 
                {
                    DataItem.Parent = this;
                }
            }
        }

        /// <summary>
        /// Returns true once the annotation is built; a failed impedance read sets impedance to -1,
        /// while defi_energy still takes the target charge energy.
        /// </summary>
        bool GetEnergyImpedanceFromAnnotation(ref int defi_energy, ref int impedance, RescueMetaData DataItem) 
        {
            RescueAnnotationBiphasic Shock = new RescueAnnotationBiphasic(DataItem);
            if (Shock == null)
                return false;

            defi_energy = Shock.Target_Charge_Engergy_J;

            if (!Shock.GetEnergyImpedance(ref impedance))
                impedance = -1;

            return true;
        }

        public bool GetShockEnergyAndImpedance(ref int defi_energy, ref int impedance,
            List<RescueMetaData> MetaDataList, int ShockOffset)
        {
            int terminationShockOffset = 125;

            // The window reaches 125 either side and excludes its ends: for ShockOffset 1000,
            // leftBound is 875 and only DataOffset values 876 to 1124 qualify. A ShockOffset of
            // 125 or less gives leftBound <= 0 and returns false at once.
            int leftBound = ShockOffset - terminationShockOffset;
            if (leftBound <= 0)
                return false;
            int nextOffset;
            foreach (RescueMetaData DataItem in MetaDataList) 
            {
                nextOffset = DataItem.DataOffset;
                // Only the first event inside the window is used, and its result is returned
                // directly; later events are never tried.
                if (nextOffset > leftBound && nextOffset < ShockOffset + terminationShockOffset)
                {
                    if (GetEnergyImpedanceFromAnnotation(ref defi_energy, ref impedance, DataItem))
                        return true;
                    else
                        return false;
                }    
            }
            // Reached when no event falls inside the window: true comes back with defi_energy and
            // impedance left as passed in.
            return true;

        }
        #endregion    
      
    }
}
