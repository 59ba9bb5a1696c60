// Written for this build: the base of the web service clients and its factory were missing. It
// holds what CatalogClient and the callers of IWebServiceClient use: the settings, the request
// headers, the transport (CommunicationClient), progress and the transfer log.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Security;
using System.Text;

namespace RALBEREN.EvmeFen.Transfer
{
    /// <summary>
    /// A client of a device's web service, of one service type.
    /// </summary>
    public abstract class WebServiceClient : IWebServiceClient
    {
        protected readonly WebServiceType _ServiceType;
        protected string _UserName;
        protected string _Password;
        private readonly IWebTransferClient _client;
        private readonly List<string> _log = new List<string>();
        private PhysicalAddress _bluetoothMacAddress;
        private ProgressHandler _progress;

        /// <summary>
        /// Creates the client that serves the given type.
        /// </summary>
        public static IWebServiceClient Create(WebServiceType serviceType)
        {
            switch (serviceType)
            {
                case WebServiceType.XCase:
                case WebServiceType.XTwelveLead:
                case WebServiceType.XTrend:
                case WebServiceType.XSnapshot:
                case WebServiceType.XAudio:
                    return new CatalogClient(serviceType);
                default:
                    throw new NotSupportedException(serviceType.ToString());
            }
        }

        protected WebServiceClient(WebServiceType serviceType)
        {
            _ServiceType = serviceType;
            _client = new CommunicationClient();
            TotalProgressPhases = 1;
            MaxLogEntries = 1000;
            // The devices present certificates of their own, which are accepted.
            ServicePointManager.ServerCertificateValidationCallback = delegate (object sender, System.Security.Cryptography.X509Certificates.X509Certificate certificate,
                System.Security.Cryptography.X509Certificates.X509Chain chain, SslPolicyErrors sslPolicyErrors)
            {
                return true;
            };
        }

        public WebServiceType ServiceType
        {
            get { return _ServiceType; }
        }

        public string BaseURL { get; set; }

        public string UserName
        {
            set { _UserName = value; }
        }

        public string Password
        {
            set { _Password = value; }
        }

        public PhysicalAddress BluetoothMacAddress
        {
            get { return _bluetoothMacAddress; }
            set
            {
                _bluetoothMacAddress = value;
                _client.SetMacAddress(value);
            }
        }

        public bool EnableLogging { get; set; }

        public int MaxLogEntries { get; set; }

        public string TransferLog
        {
            get
            {
                lock (_log)
                {
                    return string.Join(Environment.NewLine, _log);
                }
            }
        }

        public event ProgressHandler Progress
        {
            add { _progress += value; }
            remove { _progress -= value; }
        }

        /// <summary>
        /// The phase that SetProgress reports in, counted from 0.
        /// </summary>
        protected int CurrentProgressPhase { get; set; }

        /// <summary>
        /// The number of phases that the whole read is split into.
        /// </summary>
        protected int TotalProgressPhases { get; set; }

        public abstract List<WebServiceCatalogItem> GetAvailableItems();

        public abstract void Read(string destinationFilePath, Guid targetItem);

        public abstract void Read(string destinationFilePath, Guid targetItem, bool asJSON);

        public abstract string Read(Guid targetItem, bool asJSON);

        public abstract void CancelRead();

        public abstract bool IncludeXSeriesAudioInCase { get; set; }

        protected abstract void AddAuthorizationHeader(WebHeaderCollection headers);

        /// <summary>
        /// Asks for the reply compressed with the given method.
        /// </summary>
        protected void AddCompressionHeader(WebHeaderCollection headers, CompressionMethod method)
        {
            headers[HttpRequestHeader.AcceptEncoding] = method.ToString().ToLowerInvariant();
        }

        /// <summary>
        /// Accept is a restricted header: the transport sets it on the request.
        /// </summary>
        protected void AddAcceptHeader(WebHeaderCollection headers, string accept)
        {
            _client.SetHeaders(headers, accept);
        }

        protected string ReadWebServiceString(string url, WebHeaderCollection headers)
        {
            return Encoding.UTF8.GetString(ReadWebServiceBytes(url, headers));
        }

        protected byte[] ReadWebServiceBytes(string url, WebHeaderCollection headers)
        {
            WebHeaderCollection responseHeaders;
            Log(url);
            return _client.DownloadData(url, headers, out responseHeaders);
        }

        /// <summary>
        /// Reports the percent of the current phase as a percent of the whole read.
        /// </summary>
        protected void SetProgress(int percent)
        {
            if (_progress != null)
            {
                int phases = Math.Max(1, TotalProgressPhases);
                _progress((CurrentProgressPhase * 100 + percent) / phases);
            }
        }

        protected void Log(string entry)
        {
            if (!EnableLogging)
            {
                return;
            }
            lock (_log)
            {
                _log.Add(string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} {1}", DateTime.Now, entry));
                while (_log.Count > Math.Max(0, MaxLogEntries))
                {
                    _log.RemoveAt(0);
                }
            }
        }

        protected void Log(string format, object[] args)
        {
            Log(string.Format(format, args));
        }
    }
}
