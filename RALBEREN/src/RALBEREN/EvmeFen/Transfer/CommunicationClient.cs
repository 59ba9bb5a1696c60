/*
 * Sends GET downloads and JSON PUT uploads, either as ordinary web requests or over Bluetooth
 * through the BluetoothManager singleton. The Bluetooth path is taken when the URL authority is a
 * known MAC address or when a MAC address has been set on the client. DownloadData rewrites the
 * URL to HTTPS, reads the reply and decompresses gzip or deflate bodies through Compress. On the
 * Bluetooth path, UploadFile instead builds raw HTTP/1.1 request text with GetHeader and reads the
 * reply status with GetStatusCode. Both methods use the MAC address, Accept value and timeout
 * stored on the instance, so these must be set before the call. Both log failures through
 * LogFormat, rethrow, and close the Bluetooth peer client when done.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Text;
using System.Threading;
using RALBEREN.EvmeFen.Resource;
using RALBEREN.EvmeFen.Utils.Log;

namespace RALBEREN.EvmeFen.Transfer
{
    /// <summary>
    /// Holds only per-instance settings, so one instance can be reused for several calls with the
    /// same MAC address, Accept value and timeout.
    /// </summary>
    internal sealed class CommunicationClient : IWebTransferClient
    {
        #region Properties
        /// <summary>
        /// While this is non-null, every download and upload takes the Bluetooth path, whatever
        /// host the URL names.
        /// </summary>
        private PhysicalAddress macAddress;
        /// <summary>
        /// Applied only when the request is an HttpWebRequest and the value is not blank or
        /// whitespace.
        /// </summary>
        private string accept;
        /// <summary>
        /// Milliseconds, defaulting to 60000 (60 s); the Bluetooth upload path never reads it.
        /// </summary>
        protected int TimeoutMs = 60000;

        public PhysicalAddress GetMacAddress()
        {
            return macAddress;
        }

        public void SetMacAddress(PhysicalAddress address)
        {
            macAddress = address;
        }

        public int GetTimeout()
        {
            return TimeoutMs;
        }

        public void SetTimeout(int timeout)
        {
            TimeoutMs = timeout;
        }

        public string Accept()
        {
            return accept;
        }

        public void Accept(string value)
        {
            accept = value;
        }
        #endregion

        #region CommunicationClient created,disposed
        public CommunicationClient()
        {
        }
        #endregion

        #region CommunicationClient Methoden
        /// <summary>
        /// Returns the full response body as bytes, decompressed if the response declares gzip or
        /// deflate, and hands back the response headers through the out parameter.
        /// </summary>
        public byte[] DownloadData(string serviceUrl, WebHeaderCollection requestHeaders, out WebHeaderCollection responseHeaders)
        {
            WebRequest webReq = null;
            byte[] ret;
            bool useBluetooth = false;
            responseHeaders = null;

            //Überprüfen ob der URL eine Bluetooth Adresse enthält. An dieser Stelle wird die Url angepasst.
            webReq = WebRequest.Create(serviceUrl);
            if (BluetoothManager.Instance.ContainsMacAdress(webReq.RequestUri.Authority) || (GetMacAddress() != null))
            {

                var uriBuilder = new UriBuilder(webReq.RequestUri) { Scheme = Uri.UriSchemeHttps, Port = webReq.RequestUri.IsDefaultPort ? -1 : webReq.RequestUri.Port };

                if (GetMacAddress() == null)
                {
                    // On this branch the URL's own port stays in the builder.
                    BluetoothManager.Instance.GetBluetoothServicePin(webReq.RequestUri.Authority, false);
                }
                else
                {
                    // A returned value replaces the URL port; null keeps the port from the URL.
                    int? port = BluetoothManager.Instance.GetBluetoothServicePin(GetMacAddress(), false);
                    if (port.HasValue)
                    {
                        uriBuilder.Port = port.Value;
                    }
                }

                // The request is created again because the URI of an existing WebRequest cannot be
                // changed.
                webReq = WebRequest.Create(uriBuilder.Uri);
                useBluetooth = true;
            }
            webReq.Headers = requestHeaders;
            webReq.Method = "GET";
            webReq.Timeout = TimeoutMs;

            if (!string.IsNullOrWhiteSpace(this.Accept()) && webReq is HttpWebRequest)
            {
                ((HttpWebRequest)webReq).Accept = this.Accept();
            }

            var memory = new MemoryStream();

            try
            {
                if (useBluetooth)
                {
                    // Adds three seconds to every Bluetooth download on top of TimeoutMs.
                    System.Threading.Thread.Sleep(3000);
                }


                // This throw sits inside the try block, so it is logged and the peer client is
                // still closed in finally.
                if (useBluetooth && !BluetoothManager.Instance.IsBluetoothAvaliable())
                {
                    throw new Exception("Bluetooth deactivated or not enabled");
                }

                using (WebResponse webResponse = webReq.GetResponse())
                {
                    Stream responseStream;

                    using (responseStream = webResponse.GetResponseStream())
                    {
                        Stream readStream = responseStream;
                        responseHeaders = webResponse.Headers;

                        if (responseHeaders[HttpResponseHeader.ContentEncoding] != null)
                        {
                            // Deflate is tested first and the match is a case-sensitive substring
                            // test, so a header such as "gzip, deflate" selects the deflate
                            // branch.
                            if (responseHeaders[HttpResponseHeader.ContentEncoding].Contains(CompressionMethod.Deflate.ToString().ToLowerInvariant()))
                            {
                                //Strip off the first 2 bytes - we can't process this with the .NET classes.
                                responseStream.ReadByte();
                                responseStream.ReadByte();
                                // Deflate bodies in HTTP carry a two-byte zlib header, but
                                // DeflateStream reads only raw deflate data, hence the two bytes
                                // skipped above.
                                readStream = Compress(responseStream, CompressionMethod.Deflate);
                            }
                            else if (responseHeaders[HttpResponseHeader.ContentEncoding].Contains(CompressionMethod.Gzip.ToString().ToLowerInvariant()))
                            {
                                readStream = Compress(responseStream, CompressionMethod.Gzip);
                            }
                        }
                        // If the encoding is missing or unrecognised, readStream is still the raw
                        // response stream and is copied unchanged.
                        readStream.CopyTo(memory);
                    }
                    memory.Seek(0, System.IO.SeekOrigin.Begin);
                }
                ret = memory.ToArray();
            }
            catch (Exception e)
            {
                // The exception is logged and rethrown with its original stack trace.
                LogFormat(CommunicationClientStrings.Error, e);
                throw;
            }
            finally
            {
                // Runs on success and failure alike; close errors are only logged, so they cannot
                // hide the original exception or a result already read.
                if (useBluetooth)
                {
                    try
                    {
                        BluetoothManager.Instance.ClosePeerClient();
                    }
                    catch (Exception ex)
                    {
                        LogFormat(CommunicationClientStrings.CloseBTConnection, ex);
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Sends json as the request body and returns nothing; any reply status other than 200 OK
        /// ends in a WebException.
        /// </summary>
        public void UploadFile(string serviceUrl, string json, WebHeaderCollection requestHeaders, out WebHeaderCollection responseHeaders)
        {
            WebRequest webReq;
            bool useBluetooth = false;
            responseHeaders = null;

            try
            {
                webReq = WebRequest.Create(serviceUrl);

                if (BluetoothManager.Instance.ContainsMacAdress(webReq.RequestUri.Authority) || (GetMacAddress() != null))
                {
                    if (GetMacAddress() == null)
                    {
                        // Passes true here, where DownloadData passes false for the same lookup.
                        BluetoothManager.Instance.GetBluetoothServicePin(webReq.RequestUri.Authority, true);
                    }
                    else
                    {
                        BluetoothManager.Instance.GetBluetoothServicePin(GetMacAddress(), true);
                    }
                    useBluetooth = true;

                    if (useBluetooth)
                    {
                        Thread.Sleep(3000);
                    }

                    if (useBluetooth && !BluetoothManager.Instance.IsBluetoothAvaliable())
                    {
                        throw new Exception("Bluetooth deactivated or not enabled");
                    }
                    // The authorization value comes from requestHeaders, so a null requestHeaders
                    // fails here before any data is sent.
                    var statusCode = GetStatusCode(BluetoothManager.Instance.GetBluetoothData(GetHeader(webReq.RequestUri.AbsolutePath, requestHeaders[HttpRequestHeader.Authorization], json)));

                    // Only 200 is accepted; e.g. a reply of "HTTP/1.1 201 Created" throws.
                    if (statusCode != HttpStatusCode.OK)
                    {
                        throw new WebException(string.Format("Unknow response code {0}", statusCode));
                    }
                }
                else
                {
                    // Ordinary path: the JSON is sent as an HTTP PUT with the configured headers,
                    // timeout and Accept value.
                    webReq.Headers = requestHeaders;
                    webReq.ContentType = "application/json";
                    webReq.Method = "PUT";
                    webReq.Timeout = GetTimeout();
                    if (!string.IsNullOrWhiteSpace(this.Accept()) && webReq is HttpWebRequest)
                    {
                        ((HttpWebRequest)webReq).Accept = this.Accept();
                    }
                    // The request is only sent by GetResponse.
                    var stream = webReq.GetRequestStream();
                    // The body is encoded as UTF-8, the same charset the Bluetooth path declares.
                    byte[] sendBytes = Encoding.UTF8.GetBytes(json);
                    stream.Write(sendBytes, 0, sendBytes.Length);
                    // The request stream must be closed before GetResponse, or the body is not
                    // completed.
                    stream.Close();

                    using (WebResponse webResponse = webReq.GetResponse())
                    {
                        HttpStatusCode sc;

                        // Responses that are not HttpWebResponse have no status code, so the check
                        // is skipped for them.
                        if ((webResponse is HttpWebResponse) && (sc = ((HttpWebResponse)webResponse).StatusCode) != HttpStatusCode.OK)
                        {
                            throw new WebException(string.Format("Unknow response code {0}", sc));
                        }
                    }
                }
            }
            catch (Exception e)
            {
                LogFormat(CommunicationClientStrings.Error, e);
                throw;
            }
            finally
            {
                if (useBluetooth)
                {
                    try
                    {
                        BluetoothManager.Instance.ClosePeerClient();
                    }
                    catch (Exception ex)
                    {
                        LogFormat(CommunicationClientStrings.CloseBTConnection, ex);
                    }
                }
            }
        }

        private string GetHeader(string url, string authorization, string json)
        {
            // Content-Length counts UTF-8 bytes, not characters; e.g. a body "{\"a\":\"ä\"}" has 9
            // characters but 10 bytes in UTF-8.
            return "PUT " + url + " HTTP/1.1" + Environment.NewLine +
                     "Authorization: " + authorization + Environment.NewLine +
                     "Content-Type: application/json; charset=utf-8" + Environment.NewLine +
                     "Accept-Encoding: gzip, deflate" + Environment.NewLine +
                     "Host: " + "0.0.0.0" + Environment.NewLine +
                     "Content-Length: " + Encoding.UTF8.GetByteCount(json) + Environment.NewLine + Environment.NewLine + json + Environment.NewLine;

        }

        private HttpStatusCode GetStatusCode(string response)
        {
            // Takes the second space-separated token of the first non-empty line that starts with
            // "HTTP/1.1"; e.g. "HTTP/1.1 404 Not Found" gives "404".
            var firstLine = response.Split(new string[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault(a => a.StartsWith("HTTP/1.1")).Split(new char[] { ' ' })[1];
            // Enum.Parse accepts numeric text, so "404" yields NotFound, and a number the enum
            // does not name still parses to that value.
            return (HttpStatusCode)Enum.Parse(typeof(HttpStatusCode), firstLine);
        }

        /// <summary>
        /// Decompresses the response stream with the given compression method
        /// and returns the result as a stream positioned at its start.
        /// </summary>
        public Stream Compress(Stream responseStream, CompressionMethod compressionMethod)
        {
            // Returns null rather than throwing when there is nothing readable.
            if (responseStream == null || !responseStream.CanRead)
                return null;

            var outputStream = new MemoryStream();

            switch (compressionMethod)
            {
                case CompressionMethod.Deflate:
                    var deflateStream = new DeflateStream(responseStream, CompressionMode.Decompress);
                    // The whole decompressed body is copied into memory, so the caller may close
                    // the source stream afterwards.
                    deflateStream.CopyTo(outputStream);
                    break;
                case CompressionMethod.Gzip:
                    var gzipStream = new GZipStream(responseStream, CompressionMode.Decompress);
                    gzipStream.CopyTo(outputStream);
                    break;
                default:
                    // DownloadData only ever calls this with Deflate or Gzip.
                    throw new ArgumentException("Cannot decompress the response stream. Compression method is unknown.");
            }

            // Rewound so the caller's CopyTo starts at the first decompressed byte.
            outputStream.Seek(0, SeekOrigin.Begin);

            return outputStream;
        }

        /// <summary>
        /// delegiert den Aufruf an den Logger
        /// </summary>
        /// <param name="entry">Logeintrag</param>
        protected void LogMessage(string entry)
        {
            // Each entry carries the runtime type name, the current local time and the message
            // text.
            AppLog.Instance.LogEntry(
                CommunicationClientStrings.LogEntry,
                new object[] { this.GetType().Name, DateTime.Now, entry });
        }

        /// <summary>
        /// delegiert den Aufruf an den Logger
        /// </summary>
        /// <param name="entry">Logeintrag</param>
        /// <param name="data">Logdaten</param>
        protected void LogFormat(string entry, params object[] data)
        {
            // entry is used as the format string; e.g. a "{0}" in it is replaced by the first item
            // in data.
            LogMessage(string.Format(entry, data));
        }

        /// <summary>
        /// headers is only checked for null and is never changed; a blank acceptValue leaves the
        /// stored Accept value as it was.
        /// </summary>
        public void SetHeaders(WebHeaderCollection headers, string acceptValue)
        {
            if (headers == null)
            {
                return;
            }
            if (string.IsNullOrWhiteSpace(acceptValue))
            {
                return;
            }
            Accept(acceptValue);
        }
        #endregion
    }
}
