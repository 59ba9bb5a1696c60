/*
 * Reads and writes patient demographic data on a networked device over HTTP, using an
 * IWebTransferClient for the requests themselves. Each request builds a fresh header set with
 * Basic credentials and a deflate Accept-Encoding entry, hands it to the client, and targets the
 * URL built from the device address and baseUrl. GetData parses the PatientDemographicInfo object
 * out of the JSON reply and marks the device as checked. UpdateDevice refuses to run until that
 * has happened, then uploads the edited fields and turns an HTTP 409 reply into its own
 * WebException.
 */
using System;
using System.Net;
using System.Text;
using System.Net.NetworkInformation;
using RALBEREN.EvmeFen.License;
using System.Net.Security;
using RALBEREN.EvmeFen.Resource;
using RALBEREN.EvmeFen.Utils;
using System.Linq;


namespace RALBEREN.EvmeFen.Transfer
{
    /// <summary>
    /// An instance holds credentials and the read-before-write flag, so GetData and UpdateDevice
    /// for one device go through the same instance.
    /// </summary>
    public class PatientDemographicClient
    {
        /// <summary>
        /// Blank credentials fall back to the default user name and password resources in
        /// WriteCredentialsToHeader.
        /// </summary>
        private string _userName = string.Empty;
        private string _password = string.Empty;
        private string _address;
        /// <summary>
        /// Set only by a successful GetData and never reset, so every later update on the same
        /// instance passes the check.
        /// </summary>
        private bool _hasCheckedDevice;
        private string _uriSuffix => "http://" + _address + baseUrl + '/';
        /// <summary>
        /// Internal and replaceable; the two-argument constructor installs a given client instead
        /// of a CommunicationClient.
        /// </summary>
        internal IWebTransferClient communicationClient;
        private bool certificateValidationWasIgnored;
        internal string baseUrl = "/data/v3/PatientDemographic";

        /// <summary>
        /// Every public constructor chains here, so each enforces the Aed license minimum and
        /// creates a CommunicationClient before its own body runs.
        /// </summary>
        internal PatientDemographicClient()
        {
            License.License.RequireMinimumLicense(LicenseType.Aed);

            communicationClient = new CommunicationClient();

            CheckForInvalidCertIssues();
        }

        /// <summary>
        /// Provides the ability to get and set the patient demographic Info
        /// </summary>
        /// <param name="address">IP address of the device</param>
        public PatientDemographicClient(string address) : this()
        {
            _address = address;
        }
        
        /// <summary>
        /// Provides the ability to get and set the patient demographic Info
        /// </summary>
        /// <param name="address">Discovered device address</param>
        public PatientDemographicClient(DiscoveryAddress address) : this(address.AddressAsString)
        {
            // Call other constructor
        }

        /// <summary>
        /// Provides the ability to get and set the patient demographic Info
        /// 
        /// For Bluetooth LE based communication only!
        /// </summary>
        /// <param name="physicalBluetoothAddress">Physical (MAC) address of the device obtained via Bluetooth scanning (See BluetoothManager)</param>
        public PatientDemographicClient(PhysicalAddress physicalBluetoothAddress) : this(BluetoothManager.GetInstance().GetLocalAddress().ToString())
        {
            // The client is given the device's Bluetooth MAC address, while _address holds the
            // local adapter address used in the URL.
            communicationClient.SetMacAddress(physicalBluetoothAddress);
        }

        /// <summary>
        /// Does not chain to the parameterless constructor, so no license check runs and _address
        /// stays null; the CERTIFICATE argument is not stored.
        /// </summary>
        internal PatientDemographicClient(string CERTIFICATE, IWebTransferClient client)
        {
            communicationClient = client;
        }

        /// <summary>
        /// The OPTIONAL AED UserName
        /// </summary>
        public string UserName
        {
            // Write-only; an empty or whitespace value counts as unset.
            set { _userName = value; }
        }

        /// <summary>
        /// The OPTIONAL AED Password
        /// </summary>
        public string Password
        {
            set { _password = value; }
        }

        /// <summary>
        /// Makes the call to the AED over the LAN to retrieve the patient info
        /// </summary>
        /// <returns></returns>
        public IPatientDemographicInfo GetData()
        {
            var headers = new WebHeaderCollection();
            WriteCredentialsToHeader(headers);
            WriteAcceptedCompressionMethodsToHeader(headers, CompressionMethod.Deflate);
            communicationClient.SetHeaders(headers, "application/json");
            var returnHeaders = new WebHeaderCollection();
            // The out parameter replaces returnHeaders; the response headers are not used
            // afterwards.
            var receivedBytes = communicationClient.DownloadData(_uriSuffix, headers, out returnHeaders);

            // The reply bytes are decoded as UTF-8, and only the PatientDemographicInfo member of
            // the JSON is deserialized.
            var patientDemographicInfo = SerializationUtils<PatientDemographicInfo>.FromJSON(
                Encoding.UTF8.GetString(receivedBytes).GetSubObject("PatientDemographicInfo"));
            
            // Set only after the download and parse both succeed, so an exception in either keeps
            // UpdateDevice blocked.
            _hasCheckedDevice = true;
            return patientDemographicInfo;
        }

        /// <summary>
        /// Makes the call to the AED over the LAN to set the patient info
        /// </summary>
        /// <param name="patientDemographicInfo"></param>
        public void UpdateDevice(IPatientDemographicInfo patientDemographicInfo)
        {
            // GetData must have succeeded on this instance first.
            if (!_hasCheckedDevice)
                throw new Exception("Unable to save data because it has not been retrieved from the device");

            var lanHeaders = new WebHeaderCollection();
            WriteCredentialsToHeader(lanHeaders);
            WriteAcceptedCompressionMethodsToHeader(lanHeaders, CompressionMethod.Deflate);

            communicationClient.SetHeaders(lanHeaders, "application/json");

            // ToJsonString writes only the six editable fields, not SerialNumber or UnitId.
            var jsonAsString = (patientDemographicInfo as PatientDemographicInfo).ToJsonString();
            var returnHeaders = new WebHeaderCollection();
            try
            {
                communicationClient.UploadFile(_uriSuffix, jsonAsString, lanHeaders, out returnHeaders);
            }
            catch (WebException webException)
            {
                // A 409 Conflict is rethrown with a clearer message and the original as inner
                // exception; any other web error, or one without a response, is rethrown
                // unchanged.
                var response = webException.Response as HttpWebResponse;
                if (response != null && response.StatusCode == HttpStatusCode.Conflict)
                {
                    throw new WebException("The data has changed since it was last retrieved.", webException);
                }
                throw;
            }
        }

        /// <summary>
        /// Writes the username:password to the header if any exist
        /// </summary>
        /// <param name="headers"></param>
        private void WriteCredentialsToHeader(WebHeaderCollection headers)
        {
            if (headers == null)
                return;
        
            // Each part falls back on its own: a blank user name with a set password still sends
            // the default user name.
            string credentials =
                $"{(string.IsNullOrWhiteSpace(_userName) ? Resources.RestDiscoveryDefaultUserName : _userName)}:" +
                $"{(string.IsNullOrWhiteSpace(_password) ? Resources.RestDiscoveryDefaultPassword : _password)}";
            // Example: user "u" and password "p" give "u:p", encoded as UTF-8 then Base64 into
            // "Basic dTpw".
            headers[HttpRequestHeader.Authorization] = $"Basic {Convert.ToBase64String(Encoding.UTF8.GetBytes(credentials))}";
        }

        /// <summary>
        /// Accepts the certificates presented by the devices
        /// </summary>
        private void CheckForInvalidCertIssues()
        {
            if (!certificateValidationWasIgnored)
            {
                try
                {
                    ServicePointManager.ServerCertificateValidationCallback = delegate (object sender, System.Security.Cryptography.X509Certificates.X509Certificate certificate, 
                                                                                        System.Security.Cryptography.X509Certificates.X509Chain chain, SslPolicyErrors sslPolicyErrors)
                    {
                        return true;
                    };
                    certificateValidationWasIgnored = true;
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Adds the compression method to the Accept-Encoding header
        /// </summary>
        private void WriteAcceptedCompressionMethodsToHeader(WebHeaderCollection headers, CompressionMethod method)
        {
            // With null headers nothing is written, as in WriteCredentialsToHeader.
            if (headers == null)
                return;

            // This is to make sure there are no compression methods defined 
            if (string.IsNullOrWhiteSpace(headers[HttpRequestHeader.AcceptEncoding]))
            {
                // The enum name is lowercased, so Deflate becomes "deflate"; an existing "gzip"
                // value instead becomes "gzip, deflate", and repeated calls append duplicates.
                headers[HttpRequestHeader.AcceptEncoding] = method.ToString().ToLowerInvariant();
                return;
            }

            // Append the method to the compression methods already defined
            headers[HttpRequestHeader.AcceptEncoding] =
                $"{headers[HttpRequestHeader.AcceptEncoding]}, {method.ToString().ToLowerInvariant()}";
        }
    }
}
