/*
 * Contract for a web service client: list the catalog with GetAvailableItems, then read one item
 * by its Guid into a file or a returned string, optionally as JSON.
 */
using System;
using System.Collections.Generic;
using System.Net.NetworkInformation;

namespace RALBEREN.EvmeFen.Transfer
{
    public interface IWebServiceClient
    {
        WebServiceType ServiceType { get; }

        string BaseURL { get; set; }

        List<WebServiceCatalogItem> GetAvailableItems();

        void Read(string destinationFilePath, Guid targetItem);

        void Read(string destinationFilePath, Guid targetItem, bool asJSON);

        /// <summary>
        /// Unlike the other Read overloads, this one returns the content instead of taking a
        /// destination file path.
        /// </summary>
        string Read(Guid targetItem, bool asJSON);

        void CancelRead();

        event ProgressHandler Progress;

        string TransferLog { get; }

        bool EnableLogging { get; set; }

        int MaxLogEntries { get; set; }

        bool IncludeXSeriesAudioInCase { get; set; }

        /// <summary>
        /// Credentials are set-only, so callers cannot read them back.
        /// </summary>
        string UserName { set; }

        string Password { set; }

        PhysicalAddress BluetoothMacAddress { get; set; }
    }
}
