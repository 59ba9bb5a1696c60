/*
 * Declares the model behind the main menu. It keeps the last folder used for each file type, opens
 * and saves the supported formats, and forwards display, search, property and print-option
 * requests. Print, preview and close notifications reach subscribers through the ObjectDelegate
 * and EventDelegate callbacks.
 */
using System;
using DataTransfer;
using Domain;

namespace Presenter
{
    public interface IMainMenuModel
    {
        void SubscribePrintSelection(ObjectDelegate listener);
        void SubscribePrintPreviewSelection(ObjectDelegate listener);
        void SubscribeApplicationClose(EventDelegate listener);

        string LastXmlFolder { get; set; }
        string LastXslFolder { get; set; }
        string LastXslOutputFolder { get; set; }
        string LastTdrFolder { get; set; }
        string LastAedAdvisoryFolder { get; set; }
        string LastCsvFolder { get; set; }
        string LastTransformFolder { get; set; }

        String FileNameNoExt { get; }

        DtoDataRecord SelectedDataRecord { get; }

        /// <summary>
        /// The XML, JSON and TDP openers return an int, while OpenTdrFile returns nothing.
        /// </summary>
        int OpenXmlFile(String fileName);
        int OpenJsonFile(String fileName);
        void OpenTdrFile(String fileName);
        int OpenTdpFile(String fileName);
        void SaveBinaryRecord(String fileName);
        void SaveXmlFile(String fileName, bool originalXml);
        void SaveXmlSegment(String fileName);
        void SaveTdrFile(String fileName);
        /// <summary>
        /// There are two overloads: one picks records by a byte record type id, the other by a
        /// partition name string.
        /// </summary>
        void SaveCsvFile(String fileName, byte recordTypeId);
        void SaveCsvFile(String fileName, string partitionName);
        void SaveTransformFile(string fileName, string xsltTransformFile, bool includeMaintenance, bool includeSystem, bool includeTrace);

        void ShowPlayback();
        void DisplayRawData(bool display);
        void RefreshDisplay();
        void BigEndianFiles(bool bigEndian);
        void RefreshDateTimeDisplays();
        void GetPrintOptions();
        void GetPrintPreviewOptions();
        void QuickSearch(String searchText);
        void SetProperty(string propName, string propValue);
        string GetProperty(String propName, String defaultValue);
        void InstallAltovaXml();
        void InstallRalberenRootCertificate();
        void CloseApplication();
    }
}
