/*
 * Declares two internal contracts: IPreparable, with a single Execute step, and
 * IWebTransferClient, for downloads and uploads that carry headers plus compression, MAC address
 * and timeout settings.
 */
using System.IO;
using System.Net;
using System.Net.NetworkInformation;
using RALBEREN.EvmeFen.Transfer;

#region Visitor Pattern (behavioral)

internal interface IPreparable
{
    void Execute();
}
#endregion

#region Flyweight Pattern (structural)

internal interface IWebTransferClient
{
    byte[] DownloadData(string url, WebHeaderCollection requestHeaders, out WebHeaderCollection responseHeaders);
    void UploadFile(string url, string filePath, WebHeaderCollection requestHeaders, out WebHeaderCollection responseHeaders);
    void SetHeaders(WebHeaderCollection headers, string name);
    /// <summary>
    /// method selects Deflate or Gzip from CompressionMethod.
    /// </summary>
    Stream Compress(Stream rawstream, CompressionMethod method);
    void SetMacAddress(PhysicalAddress macAddr);
    void SetTimeout(int timeout);
}
#endregion
