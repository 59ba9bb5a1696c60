/*
 * Keeps the folder monitor definitions in an XML settings file under the application data Settings
 * folder and converts between that file and FolderMonitor objects. The constructor makes sure the
 * folder exists, binds an XmlSettings instance to the file with the root name
 * folder_monitor_settings, and loads right away, so a new instance already holds the stored
 * monitors. Load and Save share that one XmlSettings object. Load rebuilds the list from the
 * indexed folder_monitor nodes, and Save rewrites the whole document from the list in its current
 * order.
 */
using Telranor.Utilities;
using NLog;
using NLog.Fluent;
using System;
using System.Collections.Generic;
using System.IO;

namespace Telranor.eNet.Messenger
{
    //==============================================================================================================================================
    internal class FolderMonitorSettings
    {
        /// <summary>
        /// This value is written as the version on save and is the fallback when the file holds no
        /// version.
        /// </summary>
        private const int FOLDER_MONITOR_SETTINGS_VERSION = 0;
        private const string FOLDER_MONITOR_SETTINGS_FILE_NAME = "FolderMonitors.xml";
        private XmlSettings _xmlSettings = null;
        private int _version = 0;
        private List<FolderMonitor> _folderMonitors = new List<FolderMonitor>();

        //==================
        public int Version
        {
            get { return _version; }
            set { _version = value; }
        }
        //==================
        public List<FolderMonitor> FolderMonitors
        {
            get { return _folderMonitors; }
            set { _folderMonitors = value; }
        }
        //==================

        //==============================================================================================================================================
        public FolderMonitorSettings()
        {
            string settingsFolder = Path.Combine(Paths.GetGdAppDataDirectory(), "e-Net", "Settings");
            if (!Directory.Exists(settingsFolder))
            {
                Directory.CreateDirectory(settingsFolder);
            }
            // This part of the path is joined with a backslash instead of Path.Combine, so it
            // assumes Windows separators.
            string settingsFilePath = settingsFolder + "\\" + FOLDER_MONITOR_SETTINGS_FILE_NAME;
            _xmlSettings = new XmlSettings(settingsFilePath, "folder_monitor_settings");

            Load();
        }

        //==============================================================================================================================================
        public void Load()
        {
            _xmlSettings.Load();
            Version = _xmlSettings.GetSetting("version", FOLDER_MONITOR_SETTINGS_VERSION);

            // The list is cleared in place rather than replaced, so code holding the list returned
            // by FolderMonitors sees the reloaded entries.
            _folderMonitors.Clear();
            int folderMonitorCount = _xmlSettings.GetSiblingSettingCount("folder_monitors/folder_monitor");
            for (int i = 0; i < folderMonitorCount; ++i)
            {
                // Each field is read with the new FolderMonitor's own value as the fallback, so a
                // missing child node leaves that field at its FolderMonitor default.
                var folderMonitor = new FolderMonitor();
                // Boolean.Parse accepts only True or False in any letter case; any other stored
                // text throws FormatException and stops the load.
                folderMonitor.Enabled = Boolean.Parse(_xmlSettings.GetSiblingSetting("folder_monitors/folder_monitor/enabled", i, folderMonitor.Enabled.ToString()));
                folderMonitor.Title = _xmlSettings.GetSiblingSetting("folder_monitors/folder_monitor/title", i, folderMonitor.Title);
                folderMonitor.Path = _xmlSettings.GetSiblingSetting("folder_monitors/folder_monitor/path", i, folderMonitor.Path);
                folderMonitor.IgnoredExtensions = _xmlSettings.GetSiblingSetting("folder_monitors/folder_monitor/ignored_extensions", i, folderMonitor.IgnoredExtensions);
                folderMonitor.QuickMessageTitle = _xmlSettings.GetSiblingSetting("folder_monitors/folder_monitor/quick_message_title", i, folderMonitor.QuickMessageTitle);
                folderMonitor.CaseTemplateGuid = _xmlSettings.GetSiblingSetting("folder_monitors/folder_monitor/case_template_guid", i, folderMonitor.CaseTemplateGuid);
                FolderMonitorRoutingMode routingMode;
                // TryParse keeps the default routing mode when the stored text names no member, so
                // a bad value here does not stop the load.
                if (Enum.TryParse(_xmlSettings.GetSiblingSetting("folder_monitors/folder_monitor/routing_mode", i, folderMonitor.RoutingMode.ToString()), out routingMode))
                    folderMonitor.RoutingMode = routingMode;
                folderMonitor.StartArguments = _xmlSettings.GetSiblingSetting("folder_monitors/folder_monitor/start_arguments", i, folderMonitor.StartArguments);

                _folderMonitors.Add(folderMonitor);
            }
            // Whatever version the file held, the property equals the constant once a load
            // finishes.
            Version = FOLDER_MONITOR_SETTINGS_VERSION;
        }
        //==============================================================================================================================================
        public void Save()
        {
            // The document is cleared first so that nodes for monitors removed since the last load
            // are not kept. The running count keeps the nth list item paired with the nth
            // folder_monitor node.
            _xmlSettings.Clear();
            _xmlSettings.SetSetting("version", Version);

            _xmlSettings.DeleteSiblingSettings("folder_monitors/folder_monitor");
            int count = 0;
            foreach (FolderMonitor fm in _folderMonitors)
            {
                _xmlSettings.SetSiblingSetting("folder_monitors/folder_monitor", "enabled", count, fm.Enabled.ToString());
                _xmlSettings.SetSiblingSetting("folder_monitors/folder_monitor", "title", count, fm.Title);
                _xmlSettings.SetSiblingSetting("folder_monitors/folder_monitor", "path", count, fm.Path);
                _xmlSettings.SetSiblingSetting("folder_monitors/folder_monitor", "ignored_extensions", count, fm.IgnoredExtensions);
                _xmlSettings.SetSiblingSetting("folder_monitors/folder_monitor", "quick_message_title", count, fm.QuickMessageTitle);
                _xmlSettings.SetSiblingSetting("folder_monitors/folder_monitor", "case_template_guid", count, fm.CaseTemplateGuid);
                _xmlSettings.SetSiblingSetting("folder_monitors/folder_monitor", "routing_mode", count, fm.RoutingMode.ToString());
                _xmlSettings.SetSiblingSetting("folder_monitors/folder_monitor", "start_arguments", count, fm.StartArguments);
                ++count;

            }

            _xmlSettings.Save();
        }

    }

}
