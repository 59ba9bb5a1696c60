/*
 * Holds one loaded device record: summary data, configuration and a list of rescues, each filled
 * from files by the Load methods. LoadSummaryData imports into the existing summary object,
 * LoadConfig replaces the configuration's data object, and LoadRescues parses rescue data and
 * attaches it to new AEDRescue objects whose Parent points back here. ConvertToAEDLocalTime reads
 * the loaded configuration, so its result depends on whether LoadConfig ran first. Each Load
 * method throws FileNotFoundException carrying only the file name when a path does not exist.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using RALBEREN.EvmeFen.Utils;
using RALBEREN.EvmeFen.Resource;

namespace RALBEREN.EvmeFen.Parser.AedG5Parser_implementation
{
    // ************************** AED ************************** //
    internal class AED
    {
        #region Data Member
        private AEDSummaryData  m_Data;
        private AEDConfiguration m_Configuration;
        /// <summary>
        /// Exposed only as an IEnumerable through Rescues, so outside code cannot add to it;
        /// AddRescue is the only writer.
        /// </summary>
        private IList<AEDRescue> m_RescueList;
        private DirectoryInfo m_TimeDirectory;

        #endregion

        #region Constructor

        public AED()
        {
            // Configuration gets its Parent only here; an object assigned later through the
            // Configuration setter keeps whatever Parent it already had.
            this.m_RescueList = new List<AEDRescue>();
            this.Data = new AEDSummaryData();
            m_Configuration = new AEDConfiguration();
            Configuration.Parent = this;
        }
        #endregion

        #region Public Member
        public AEDSummaryData Data
        {
            get { return m_Data; }
            set { m_Data = value; }
        }
        public IEnumerable<AEDRescue> Rescues { get { return m_RescueList; } }
        public AEDConfiguration Configuration
        {
            get { return m_Configuration;  }
            set { m_Configuration = value;  }
        }

        public DirectoryInfo TimeDirectory
        {
            get { return m_TimeDirectory; }
            set { m_TimeDirectory = value; }
        }
        #endregion

        
        #region Private Member
        /// <summary>
        /// Returns the new rescue whether or not AddRescue kept it in the list.
        /// </summary>
        private AEDRescue AddNewRescue()
        {
            AEDRescue newRescue = new AEDRescue();
            newRescue.Parent = this;
            AddRescue(newRescue);
            return newRescue;
        }

        private void AddRescue (AEDRescue rescue)
        {
            if (rescue == null)
                return;

            if (rescue.Data == null)
                return;

            // A rescue whose RescueNum matches any listed one is dropped silently, as are a null
            // rescue and one with null Data.
            foreach (AEDRescue aedRescue in m_RescueList)
            {
                if (aedRescue.Data != null)
                {
                    if (aedRescue.Data.RescueNum == rescue.Data.RescueNum)
                        return;
                }
            }

            m_RescueList.Add(rescue);
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// From GMT to AED Local Time. 
        /// </summary>
        public DateTime ConvertToAEDLocalTime(DateTime dtGMT, int UTCOffset)
        {
            // Conversion happens only when the loaded configuration defines a time zone field;
            // otherwise the GMT value is returned unchanged and UTCOffset is ignored.
            if (Configuration != null && Configuration.Data != null && Configuration.Data.TimeZoneFld != null 
                && Configuration.Data.TimeZoneFld.IsDefined == true)
                return Globals.ConvertToAEDLocalTime(dtGMT, UTCOffset);
            else
                return dtGMT;
        }

        /// <summary>
        /// Load Summary Data.
        /// </summary>
        public void LoadSummaryData(string summaryDataPath)
        {            
            if (File.Exists(summaryDataPath))
            {   
                // Values go into the existing summary object, so references already held to Data
                // stay valid.
                m_Data.ImportValues(DataConverter.ToAEDData(summaryDataPath), true);
            }
            else
                throw new FileNotFoundException(Path.GetFileName(summaryDataPath));
        }

        /// <summary>
        /// Load Configuration Data.
        /// </summary>
        public void LoadConfig(string configPath)
        {
            if (File.Exists(configPath))
            {
                var config = DataConverter.ToAEDConfig(configPath);
                // The new data is accepted before it replaces the old object; the AEDConfiguration
                // wrapper and its Parent stay the same.
                config.AcceptChanges();                
                m_Configuration.Data = config;
            }
            else
                throw new FileNotFoundException(Path.GetFileName(configPath));
        }

        public void LoadRescues(string intFilePath, string resFilePath)
        {
            if (!File.Exists(intFilePath))
                throw new FileNotFoundException(Path.GetFileName(intFilePath));
            if (!File.Exists(resFilePath))
                throw new FileNotFoundException(Path.GetFileName(resFilePath));

            OutputXMLDocument m_doc;
            ReadResFormat res;
            m_doc = new OutputXMLDocument(intFilePath);
            res = new ReadResFormat(resFilePath);

            if (m_doc == null || res == null)
                return;
            // ReadFile must run before Rsxd is passed to ToRescues2 below.
            res.ReadFile();

            foreach (AEDRescueData rescueData in m_doc.ToRescues2(this, res.Rsxd))
            {
                // The duplicate check runs while the rescue still holds placeholder data with
                // RescueNum 0, before rescueData is assigned. A rescue is therefore left out of
                // the list only when a listed one already has RescueNum 0, and it still receives
                // its data. Example: parsed numbers 3, 0 and 5 give list entries for 3 and 0,
                // while the rescue for 5 is filled but not listed.
                AEDRescue aedResuce = AddNewRescue();
                if (aedResuce != null)
                {
                    aedResuce.Data = rescueData;
                }
            }
        }
       
        #endregion

    }
}
