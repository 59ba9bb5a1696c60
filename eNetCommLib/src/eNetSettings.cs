/*
 * Loads this library's settings from an XML configuration file and from values passed in by the
 * caller, then serves them to the rest of the library. Init resets every field, builds the
 * data-folder paths from assembly metadata, and validates the file. If the file is missing or
 * invalid, it writes a default file with appSettings keys and WCF client endpoints. It then loads
 * the file and parses appSettings, writing back any keys it added or changed. Next it rewrites
 * every endpoint address onto the caller's server address and picks a secured or unsecured binding
 * from the resulting scheme. Getters and the Get*Settings methods expose the result, so they
 * reflect a completed Init only.
 */
using eNetCommLib.Settings;
using eNetCommLib.Settings.Bindings;
using eNetCommLib.Settings.Bindings.Secure;
using NLog;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Net;
using System.Reflection;
using System.ServiceModel.Channels;
using System.ServiceModel.Configuration;
using System.Xml;

namespace eNetCommLib
{

    /// <summary>
    /// Process-wide settings holder reached through Instance. All state lives in instance fields
    /// that Init overwrites, so a second Init call replaces every value from the first one rather
    /// than merging with it.
    /// </summary>
    internal class eNetSettings
    {

        /// <summary>
        /// Result codes kept in SettingsError and returned by the parsing helpers.
        /// ERROR_APP_CONFIG_CHANGED is a signal rather than a failure: ParseAppSettings returns it
        /// when it added or rewrote a key, and ParseConfigFile reacts by saving the file.
        /// </summary>
        internal enum Error
        {
            NONE,
            ERROR_LOADING_CONFIG_FILE,
            ERROR_PARSING_CONFIG_FILE,
            ERROR_INVALID_ENCRYPTION_ENABLED_PARAM,
            ERROR_INVALID_ENCRYPTION_KEY_PARAM,
            ERROR_INVALID_STREAMING_ENABLED_PARAM,
            ERROR_INVALID_LISTENER_PORT_PARAM,
            ERROR_INVALID_LISTENER_IP_PARAM,
            ERROR_INVALID_IP_INDEX_PARAM,
            ERROR_INVALID_BUFFER_SIZE_PARAM,
            ERROR_INVALID_DEBUG_ENABLED_PARAM,
            ERROR_INVALID_WEBTRAILS_COUNT_PARAM,
            ERROR_INVALID_BYPASS_HTTP_CERTIFICATE_PARAM,
            ERROR_INVALID_DLL_DIRECTORY_PARAM,
            ERROR_INVALID_SERVER_ADDRESS_PARAM,
            ERROR_INVALID_SETTINGS_VERSION_PARAM,
            /// <summary>
            /// Returned only when every key parsed but at least one was added or rewritten.
            /// ParseConfigFile uses it to decide whether to save the configuration.
            /// </summary>
            ERROR_APP_CONFIG_CHANGED,
            MAX_ERROR
        };

        #region Constants //

        /// <summary>
        /// appSettings key names read by ParseAppSettings and written by CreateAppSettingsSection.
        /// Renaming one makes existing files miss the key, which then gets re-added with its
        /// default value.
        /// </summary>
        private const string KEY_BOOL_IS_ENCRYPTION_ENABLED = "Encrypt";
        private const string KEY_INTEGER_ENCRYPTION_SEED = "EncryptKey";
        private const string KEY_BOOL_IS_STREAMING_ENABLED = "StreamingEnabled";
        private const string KEY_INTEGER_LISTENER_PORT = "ListenerPort";
        private const string KEY_IPADDRESS_LISTENER_IP = "ServerIP";
        private const string KEY_INTEGER_IP_INDEX = "IPIndex";
        private const string KEY_INTEGER_BUFFER_SIZE = "BufferSize";
        private const string KEY_INTEGER_WEB_CALLS_TRYING_COUNT = "WebTrailsCount";
        private const string KEY_STRING_SERVER_ADDRESS = "ServerAddress";
        private const string KEY_INTEGER_SETTINGS_VERSION = "SettingsVersion";
        private const string KEY_DEBUG_ENABLED = "DebugEnabled";

        /// <summary>
        /// Key for the download folder. Its default value is the per-product data directory, so it
        /// can only be written after InitSystemVariables has computed that path.
        /// </summary>
        private const string KEY_CONFIG_WEB_DOWNLOAD_DIRECTORY = "webDownloadDirectory";

        /// <summary>
        /// Fallback server root. It is written into new files, and it replaces the server address
        /// when the caller passes an empty string or the key is absent from the file.
        /// </summary>
        private const string PRODUCTION_SERVER_ADDRESS = "https://www.service-host.example/";

        #endregion

        #region Members //

        //VS Values
        private string _dllName;
        /// <summary>
        /// Assembly name plus ".dll.config". Both the data-folder path and the path beside the DLL
        /// end with this name.
        /// </summary>
        private string _dllConfigFileName;
        private string _dllCompanyName;
        /// <summary>
        /// CommonApplicationData joined with the assembly's company attribute. This is the parent
        /// of the data directory.
        /// </summary>
        private string _dllAppDataPath;
        private string _dllProductName;
        /// <summary>
        /// Per-product data folder that ends with a backslash. It is the default config location
        /// and the default download folder.
        /// </summary>
        private string _dllDataDirectory;
        /// <summary>
        /// Config path beside the DLL itself, exposed through DllConfigPath. Init reads and writes
        /// the data-folder path instead.
        /// </summary>
        private string _dllConfigPath;

        private Logger _logger;

        /// <summary>
        /// Configuration opened by LoadConfigFile. ParseConfigFile saves it when app settings
        /// changed, and ParseWebSettings reads its serviceModel sections.
        /// </summary>
        private Configuration _loadedDllconfiguration;
        /// <summary>
        /// serviceModel client, bindings and behaviors sections, captured by ParseWebSettings. The
        /// bindings section is passed to each endpoint singleton's GetBinding.
        /// </summary>
        private ClientSection _clientSection;
        private BindingsSection _bindingSection;
        private BehaviorsSection _behaviorsSection;

        /// <summary>
        /// Binding configuration elements exposed through properties. InitSystemVariables clears
        /// them to null, and within this class they are assigned only through their setters.
        /// </summary>
        private WSHttpBindingElement _deviceServiceBindingElement;
        private WSHttpBindingElement _facilityServiceBindingElement;
        private BasicHttpBindingElement _transactionServiceBindingElement;
        private BasicHttpBindingElement _autoCompleteServiceBindingElement;

        /// <summary>
        /// Runtime bindings chosen per service by ParseWebSettings. Each one is the secured or the
        /// unsecured variant, depending on whether the rewritten endpoint address is https.
        /// </summary>
        private Binding _contactServiceBinding;
        private Binding _decodeServiceBinding;
        private Binding _deviceServiceBinding;
        private Binding _facilityServiceBinding;
        private Binding _transactionServiceBinding;
        private Binding _autoCompleteServiceBinding;

        /// <summary>
        /// Endpoint elements from the client section, stored after ParseWebSettings has rewritten
        /// their Address and BindingConfiguration. They stay null for any service whose endpoint
        /// name is absent from the file.
        /// </summary>
        private ChannelEndpointElement _contactEndPointElement;
        private ChannelEndpointElement _decodeEndPointElement;
        private ChannelEndpointElement _deviceEndPointElement;
        private ChannelEndpointElement _facilityEndPointElement;
        private ChannelEndpointElement _transactionEndPointElement;
        private ChannelEndpointElement _autoCompleteEndPointElement;


        internal string DllName { get { return _dllName; } }
        internal string DllConfigFileName { get { return _dllConfigFileName; } }
        internal string DllCompanyName { get { return _dllCompanyName; } }
        internal string DllAppDataPath { get { return _dllAppDataPath; } }
        internal string DllProductName { get { return _dllProductName; } }
        internal string DllDataDirectory { get { return _dllDataDirectory; } }
        internal string DllConfigPath { get { return _dllConfigPath; } }
        internal Configuration LoadedDllconfiguration { get { return _loadedDllconfiguration; } }

        /// <summary>
        /// These setters let other code replace a binding after Init. A later Init call overwrites
        /// any such replacement.
        /// </summary>
        internal Binding ContactServiceBinding { get { return _contactServiceBinding; } set { _contactServiceBinding = value; } }
        internal Binding DecodeServiceBinding { get { return _decodeServiceBinding; } set { _decodeServiceBinding = value; } }
        internal Binding DeviceServiceBinding { get { return _deviceServiceBinding; } set { _deviceServiceBinding = value; } }
        internal Binding FacilityServiceBinding { get { return _facilityServiceBinding; } set { _facilityServiceBinding = value; } }
        internal Binding TransactionServiceBinding { get { return _transactionServiceBinding; } set { _transactionServiceBinding = value; } }
        internal Binding AutoCompleteServiceBinding { get { return _autoCompleteServiceBinding; } set { _autoCompleteServiceBinding = value; } }

        internal WSHttpBindingElement DeviceServiceBindingElement { get { return _deviceServiceBindingElement; } set { _deviceServiceBindingElement = value; } }
        internal WSHttpBindingElement FacilityServiceBindingElement { get { return _facilityServiceBindingElement; } set { _facilityServiceBindingElement = value; } }
        internal BasicHttpBindingElement TransactionServiceBindingElement { get { return _transactionServiceBindingElement; } set { _transactionServiceBindingElement = value; } }
        internal BasicHttpBindingElement AutoCompleteServiceBindingElement { get { return _autoCompleteServiceBindingElement; } set { _autoCompleteServiceBindingElement = value; } }

        internal ChannelEndpointElement ContactEndPointElement { get { return _contactEndPointElement; } set { _contactEndPointElement = value; } }
        internal ChannelEndpointElement DecodeEndPointElement { get { return _decodeEndPointElement; } set { _decodeEndPointElement = value; } }
        internal ChannelEndpointElement DeviceEndPointElement { get { return _deviceEndPointElement; } set { _deviceEndPointElement = value; } }
        internal ChannelEndpointElement FacilityEndPointElement { get { return _facilityEndPointElement; } set { _facilityEndPointElement = value; } }
        internal ChannelEndpointElement TransactionEndPointElement { get { return _transactionEndPointElement; } set { _transactionEndPointElement = value; } }
        internal ChannelEndpointElement AutoCompleteEndPointElement { get { return _autoCompleteEndPointElement; } set { _autoCompleteEndPointElement = value; } }

        //Config Values
        internal readonly string KEY_BOOL_BYPASS_HTTP_CERT = "ByPasshttpCert";
        /// <summary>
        /// appSettings key names kept as assembly-visible readonly fields, so other classes can
        /// read these settings by the same names. CreateAppSettingsSection writes all three, but
        /// only the base-directory and bypass keys are parsed here.
        /// </summary>
        internal readonly string KEY_STRING_BASE_DIRECTORY = "BaseDirectory";
        internal readonly string KEY_STRING_SERVER_TYPE = "ServerType";


        internal readonly long ENCRYPT_LONG1 = 1258745698876L;
        internal readonly decimal ENCRYPT_DECIMAL = 75872140369.34m;
        internal readonly long ENCRYPT_LONG2 = 1425876982369874L;

        /// <summary>
        /// Path of the config file actually used. InitSystemVariables sets it to the data-folder
        /// path, and Init replaces it when the caller passes a non-empty path.
        /// </summary>
        private string _dllDataConfigPath = "";
        /// <summary>
        /// Reset to NONE by InitSystemVariables. Init sets it from ParseConfigFile, or to
        /// ERROR_LOADING_CONFIG_FILE when the file cannot be opened.
        /// </summary>
        private Error _settingsError = Error.NONE;

        /// <summary>
        /// Parsed appSettings values. The -1, false and null initial values remain until
        /// ParseAppSettings runs, so they also show that a field has not been parsed yet.
        /// </summary>
        private bool _encryptionEnabled = false;
        private int _encryptionKey = -1;
        private bool _streamingEnabled = false;
        private int _listenerPort = -1;
        private IPAddress _listenerIp = null;
        private int _ipIndex = -1;
        private int _bufferSize = -1;
        private bool _debugEnabled = false;
        private int _webTrialsCount = -1;
        private bool _bypassHttpCertificate = false;
        private string _dllDirectory = "";
        private string _serverAddress = "";
        private int _settingsVersion = 0;

        /// <summary>
        /// Proxy values come only from the EnetProxySettings passed to Init, never from the config
        /// file.
        /// </summary>
        private string _proxyAddress = "";
        private string _proxyPort = "";
        private bool _proxyEnabled = false;
        private string _proxyUsername = "";
        private string _proxyPassword = "";
        private bool _proxyAuthenticationEnabled = false;

        
        internal string DllDataConfigPath { get { return _dllDataConfigPath; } }
        internal Error SettingsError { get { return _settingsError; } }

        internal bool EncryptionEnabled { get { return _encryptionEnabled; } }
        internal int EncryptionKey { get { return _encryptionKey; } }
        internal bool StreamingEnabled { get { return _streamingEnabled; } }
        internal int ListenerPort { get { return _listenerPort; } }
        internal IPAddress ListenerIp { get { return _listenerIp; } }
        internal int IpIndex { get { return _ipIndex; } }
        internal int BufferSize { get { return _bufferSize; } }
        internal bool DebugEnabled { get { return _debugEnabled; } }
        internal int WebTrialsCount { get { return _webTrialsCount; } }
        internal bool BypassHttpCertificate { get { return _bypassHttpCertificate; } }        
        internal string DllDirectory { get { return _dllDirectory; } }
        internal string ServerAddress { get { return _serverAddress; } }
        internal int SettingsVersion { get { return _settingsVersion; } }

        internal string ProxyAddress { get { return _proxyAddress; } }
        internal string ProxyPort { get { return _proxyPort; } }
        internal bool ProxyEnabled { get { return _proxyEnabled; } }
        internal string ProxyUsername { get { return _proxyUsername; } }
        internal string ProxyPassword { get { return _proxyPassword; } }
        internal bool ProxyAuthenticationEnabled { get { return _proxyAuthenticationEnabled; } }

        /// <summary>
        /// Starts as the data directory in InitSystemVariables, is replaced by Init's
        /// downloadDirectory argument, and can be changed again by ParseAppSettings.
        /// </summary>
        private string _webDownloadDirectory;
        internal string WebDownloadDirectory { get { return _webDownloadDirectory; } }
        #endregion

        private static eNetSettings _instance;
        public static eNetSettings Instance
        {
            get
            {
                // Created lazily on first access. The constructor only sets up the logger, so
                // nothing is loaded until Init is called.
                if (_instance == null)
                {
                    _instance = new eNetSettings();
                }
                return _instance;
            }
        }

        private eNetSettings()
        {
            _logger = eNetLogging.GeteNetLogger("eNetSettings");
            // Three blank Info entries are written ahead of the creation message.
            _logger.Log(LogLevel.Info, "");
            _logger.Log(LogLevel.Info, "");
            _logger.Log(LogLevel.Info, "");
            _logger.Log(LogLevel.Info, "eNet Settings are created");
        }

        #region Public methods //
        
        /// <summary>
        /// Returns false only when the config file exists but cannot be opened. A value that fails
        /// to parse, or a failed save, throws an eNetSettingsException out of this method instead.
        /// The call order matters: InitSystemVariables must run first because it computes the
        /// default path and the data directory used by default creation. The caller's server
        /// address and download directory must be stored before parsing, because ParseAppSettings
        /// compares them with the file and writes them back into it.
        /// </summary>
        public bool Init(string configFilePath, string downloadDirectory,  string serverAddress, EnetProxySettings proxySettings)
        {
            bool isSuccess = true;           

            // Wipes every field, including bindings and proxy values, and recomputes the
            // assembly-derived paths. Anything left from a previous Init is gone after this call.
            InitSystemVariables();

            // These override the values just reset. An empty server address is replaced by the
            // production default later, inside ParseAppSettings.
            _serverAddress = serverAddress;
            _webDownloadDirectory = downloadDirectory;

            // An empty configFilePath keeps the data-folder default, which is
            // CommonApplicationData\Company\Product\AssemblyName.dll.config.
            if (configFilePath.Length != 0)
            {
                _dllDataConfigPath = configFilePath;
            }

            // IsConfigFileExist deletes a file that is empty or lacks a system.serviceModel node.
            // Such a file is then recreated from defaults here, and any custom values in it are
            // lost.
            if (!IsConfigFileExist(_dllDataConfigPath))
            {
                CreateDefaultConfigFile(_dllDataConfigPath);               
            }

            // The second existence check covers a case where CreateDefaultConfigFile did not
            // produce a file, such as an empty path. In that case nothing is parsed, and the
            // fields keep their reset values.
            if (IsConfigFileExist(_dllDataConfigPath) == true)
            {
                if (LoadConfigFile(_dllDataConfigPath))
                {
                    // ParseConfigFile also rewrites endpoint addresses and selects bindings. As
                    // shown, it returns NONE whenever it does not throw.
                    _settingsError = ParseConfigFile();
                }
                else
                {
                    _settingsError = Error.ERROR_LOADING_CONFIG_FILE;
                    isSuccess = false;
                }               
            }

            // Proxy values are stored after parsing. They are only applied to the process when
            // InitiateWebProxy is called.
            SetEnetProxySettings(proxySettings);

            return isSuccess;
        }

        /// <summary>
        /// Sets the process-wide WebRequest.DefaultWebProxy when the proxy is enabled. When it is
        /// disabled, nothing is changed, so any earlier default proxy stays in place. Must run
        /// after Init, because it reads the proxy fields that Init copies from the caller.
        /// </summary>
        public void InitiateWebProxy()
        {
            if(_proxyEnabled)
            {
                string proxyAddress = ProxyAddress.Replace("http://", "");
                if (proxyAddress.EndsWith("/"))
                {
                    proxyAddress = proxyAddress.Remove(proxyAddress.LastIndexOf("/"));
                }
               
                // Convert.ToInt32 throws FormatException for a non-numeric port string and leaves
                // the default proxy unchanged.
                var proxy = new WebProxy(proxyAddress, Convert.ToInt32(ProxyPort));

                if (ProxyAuthenticationEnabled)
                {
                    proxy.Credentials = new NetworkCredential(ProxyUsername, ProxyPassword);
                }

                // WebRequest.DefaultWebProxy is static, so every later WebRequest in the process
                // uses this proxy unless it sets its own.
                WebRequest.DefaultWebProxy = proxy;
            }
        }

        /// <summary>
        /// Snapshot of the parsed server-side values in a new object, so later changes to this
        /// singleton do not affect it. The encryption flag and key are not copied into it.
        /// </summary>
        public EnetServerSettings GetEnetServerSettings()
        {
            return new EnetServerSettings
            {
                BufferSize = _bufferSize,
                DebuggingEnabled = _debugEnabled,
                ListenerIP = _listenerIp,
                ListenerIPIndex = _ipIndex,
                ListenerPort = _listenerPort,
                RetryCount = _webTrialsCount,
                StreamingEnabled = _streamingEnabled,
                XORSeed ="",
                ServerAddress = _serverAddress,
                WebDownloadDirectory = _webDownloadDirectory
            };
        }

        /// <summary>
        /// Collects settings from each endpoint singleton whose IsActive flag is set.
        /// ParseWebSettings clears all twelve flags before it matches endpoints, so the list
        /// depends on state set during and after that pass. Within each service pair the unsecured
        /// variant comes first.
        /// </summary>
        public List<EnetServiceSettings> GetEnetServiceSettings()
        {
            var enetServiceSettings = new List<EnetServiceSettings>();

            if(UnsecuredContactServiceBasicHttpEndPoint.Instance.IsActive)
            {
                enetServiceSettings.Add(UnsecuredContactServiceBasicHttpEndPoint.Instance.GetServiceSettings());
            }

            if (ContactServiceWSHttpEndPoint.Instance.IsActive)
            {
                enetServiceSettings.Add(ContactServiceWSHttpEndPoint.Instance.GetServiceSettings());
            }

            if (UnsecuredDecodeServiceBasicHttpEndPoint.Instance.IsActive)
            {
                enetServiceSettings.Add(UnsecuredDecodeServiceBasicHttpEndPoint.Instance.GetServiceSettings());
            }

            if (DecodeServiceWSHttpEndPoint.Instance.IsActive)
            {
                enetServiceSettings.Add(DecodeServiceWSHttpEndPoint.Instance.GetServiceSettings());
            }

            if (UnsecuredDeviceServiceBasicHttpEndPoint.Instance.IsActive)

            {
                enetServiceSettings.Add(UnsecuredDeviceServiceBasicHttpEndPoint.Instance.GetServiceSettings());
            }

            if (DeviceServiceWSHttpEndPoint.Instance.IsActive)
            {
                enetServiceSettings.Add(DeviceServiceWSHttpEndPoint.Instance.GetServiceSettings());
            }

            if (UnsecuredFacilityServiceBasicHttpEndPoint.Instance.IsActive)
            {
                enetServiceSettings.Add(UnsecuredFacilityServiceBasicHttpEndPoint.Instance.GetServiceSettings());
            }

            if (FacilityServiceWSHttpEndPoint.Instance.IsActive)
            {
                enetServiceSettings.Add(FacilityServiceWSHttpEndPoint.Instance.GetServiceSettings());
            }

            if (UnsecuredTransactionServiceBasicHttpEndPoint.Instance.IsActive)
            {
                enetServiceSettings.Add(UnsecuredTransactionServiceBasicHttpEndPoint.Instance.GetServiceSettings());
            }

            if (TransactionServiceBasicHttpEndPoint.Instance.IsActive)
            {
                enetServiceSettings.Add(TransactionServiceBasicHttpEndPoint.Instance.GetServiceSettings());
            }

            if (UnsecuredAutoCompleteSoap.Instance.IsActive)
            {
                enetServiceSettings.Add(UnsecuredAutoCompleteSoap.Instance.GetServiceSettings());
            }

            if (AutoCompleteSoap.Instance.IsActive)
            {
                enetServiceSettings.Add(AutoCompleteSoap.Instance.GetServiceSettings());
            }
            return enetServiceSettings;
        }

        /// <summary>
        /// Returns a new object built from the proxy values that Init copied in, so callers can
        /// read the settings back in the same shape they passed them.
        /// </summary>
        public EnetProxySettings GetEnetProxySettings()
        {
            return new EnetProxySettings
            {
                PortNumber = _proxyPort,
                ProxyServerEnabled = _proxyEnabled,
                ServerAddress = _proxyAddress,
                ProxyUserName = _proxyUsername,
                ProxyPassword = _proxyPassword,
                UseAuthentication = _proxyAuthenticationEnabled
            };
        }

        #endregion

        /// <summary>
        /// Copies each proxy property into the matching field without validation. The port stays a
        /// string until InitiateWebProxy converts it.
        /// </summary>
        private void SetEnetProxySettings(EnetProxySettings proxySettings)
        {
            _proxyPort = proxySettings.PortNumber;
            _proxyEnabled = proxySettings.ProxyServerEnabled;
            _proxyAddress = proxySettings.ServerAddress;
            _proxyUsername = proxySettings.ProxyUserName;
            _proxyPassword = proxySettings.ProxyPassword;
            _proxyAuthenticationEnabled = proxySettings.UseAuthentication;
        }

        /// <summary>
        /// Resets all state to defaults and computes the assembly-derived paths. Every local starts
        /// at the same value as its field's initializer, so one call returns the singleton to a
        /// fresh state. It always returns true, and it throws only if an assembly attribute or a
        /// path call fails.
        /// </summary>
        private bool InitSystemVariables()
        {
            Error eError = Error.NONE;
            string dllDirectory = "";
            string dllName = "";
            string dllConfigFileName = "";
            string dllCompanyName = "";
            string dllAppDataPath = "";
            string dllProductName = "";
            string dllDataDirectory = "";
            string dllDataConfigPath = "";
            Configuration dllConfiguration = null;
            bool encryptionEnabled = false;
            bool debugEnabled = false;
            int encryptionKey = -1;
            bool streamingEnabled = false;
            int listenerPort = -1;
            IPAddress listenerIp = null;
            int ipIndex = -1;
            int bufferSize = -1;
            int webTrailsCount = -1;
            bool bypassHttpCertificate = false;
            string dllPath = "";
            string serverAddress = "";
            int settingsVersion = 0;

            string proxyAddress = "";
            string proxyPort = "";
            string proxyUsername = "";
            string proxyPassword = "";
            bool proxyAuthenticationEnabled = false;
            bool proxyEnabled = false;


            ClientSection clientSection = null;
            BindingsSection bindingSection = null;
            BehaviorsSection behaviorsSection = null;

            Binding contactServiceBinding = null;
            Binding decodeServiceBinding = null;
            Binding deviceServiceBinding = null;
            Binding facilityServiceBinding = null;
            Binding transactionServiceBinding = null;
            Binding autoCompleteServiceBinding = null;

            WSHttpBindingElement deviceBindingElement = null;
            WSHttpBindingElement facilityBindingElement = null;
            BasicHttpBindingElement transactionBindingElement = null;
            BasicHttpBindingElement autoCompleteBindingElement = null;

            ChannelEndpointElement contactEndPointElement = null;
            ChannelEndpointElement decodeEndPointElement = null;
            ChannelEndpointElement deviceEndPointElement = null;
            ChannelEndpointElement facilityEndPointElement = null;
            ChannelEndpointElement transactionEndPointElement = null;
            ChannelEndpointElement autoCompleteEndPointElement = null;

            dllDirectory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetName().CodeBase).Replace(@"file:\", "");
            dllName = Assembly.GetExecutingAssembly().GetName().Name;
            dllConfigFileName = dllName + ".dll.config";
            // Indexing [0] requires the assembly to carry AssemblyCompanyAttribute. Without it,
            // the array is empty and the index throws IndexOutOfRangeException. The same holds for
            // the product attribute two lines down.
            dllCompanyName = ((AssemblyCompanyAttribute)Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyCompanyAttribute), true)[0]).Company;
            dllAppDataPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\" + dllCompanyName;
            dllProductName = ((AssemblyProductAttribute)Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyProductAttribute), true)[0]).Product;
            // Example: company "Co" and product "Prod" give "<CommonApplicationData>\Co\Prod\".
            // The trailing backslash lets the next line append the file name directly.
            dllDataDirectory = string.Format(@"{0}\{1}\", dllAppDataPath, dllProductName);
            dllDataConfigPath = string.Format(@"{0}{1}", dllDataDirectory, dllConfigFileName);
            // The config path beside the DLL. Init does not use it for loading.
            dllPath = Path.Combine(dllDirectory, dllConfigFileName);
            // Default download folder. Init overwrites it with the caller's value right after this
            // method returns.
            _webDownloadDirectory = dllDataDirectory;

            // Assigns every field from the locals, clearing parse results, bindings and endpoints
            // from any earlier Init.
            _settingsError = eError;
            _dllDirectory = dllDirectory;

            _dllName = dllName;
            _dllConfigFileName = dllConfigFileName;
            _dllCompanyName = dllCompanyName;
            _dllAppDataPath = dllAppDataPath;
            _dllProductName = dllProductName;
            _dllDataDirectory = dllDataDirectory;
            _dllDataConfigPath = dllDataConfigPath;
            _dllConfigPath = dllPath;

            _loadedDllconfiguration = dllConfiguration;

            _encryptionEnabled = encryptionEnabled;
            _debugEnabled = debugEnabled;
            _encryptionKey = encryptionKey;
            _streamingEnabled = streamingEnabled;
            _listenerPort = listenerPort;
            _listenerIp = listenerIp;
            _ipIndex = ipIndex;            
            _bufferSize = bufferSize;
           
            _webTrialsCount = webTrailsCount;
            _bypassHttpCertificate = bypassHttpCertificate;

            _serverAddress = serverAddress;
            _settingsVersion = settingsVersion;

            _proxyAddress = proxyAddress;
            _proxyPort = proxyPort;
            _proxyUsername = proxyUsername;
            _proxyPassword = proxyPassword;
            _proxyAuthenticationEnabled = proxyAuthenticationEnabled;
            _proxyEnabled = proxyEnabled;

            _clientSection = clientSection;
            _bindingSection = bindingSection;
            _behaviorsSection = behaviorsSection;

            _contactServiceBinding = contactServiceBinding;
            _decodeServiceBinding = decodeServiceBinding;
            _deviceServiceBinding = deviceServiceBinding;
            _facilityServiceBinding = facilityServiceBinding;
            _transactionServiceBinding = transactionServiceBinding;
            _autoCompleteServiceBinding = autoCompleteServiceBinding;

            _deviceServiceBindingElement = deviceBindingElement;
            _facilityServiceBindingElement = facilityBindingElement;
            _transactionServiceBindingElement = transactionBindingElement;
            _autoCompleteServiceBindingElement = autoCompleteBindingElement;

            _contactEndPointElement = contactEndPointElement;
            _decodeEndPointElement = decodeEndPointElement;
            _deviceEndPointElement = deviceEndPointElement;
            _facilityEndPointElement = facilityEndPointElement;
            _transactionEndPointElement = transactionEndPointElement;
            _autoCompleteEndPointElement = autoCompleteEndPointElement;

            return true;
        }

        /// <summary>
        /// Checks that the file exists and is usable, deleting it when it is not. The name hides a
        /// side effect: an existing file that is zero-length, or not valid by IsValidXML, is
        /// deleted and reported as missing, so the caller recreates it.
        /// </summary>
        private bool IsConfigFileExist(string configFilePath)
        {
            bool isSuccess = true;

            // File.Exists returns false for an empty path or a path it cannot access, so those
            // cases count as missing too.
            if (File.Exists(configFilePath) == false)
            {
                _logger.Log(LogLevel.Info,"eNetCommLib Config file doesn't exist!!");
                isSuccess = false;
            }
            else if (File.Exists(configFilePath) == true)
            {
                FileInfo fileInfo = new FileInfo(configFilePath);
                // The length check runs first, so an empty file is deleted without being parsed as
                // XML.
                if ((fileInfo.Length == 0) || (IsValidXML(configFilePath) == false))
                {
                    // Deleting here keeps the later default creation from working on top of a
                    // broken file.
                    File.Delete(configFilePath);
                    isSuccess = false;
                }
            }

            return isSuccess;
        }

        /// <summary>
        /// Writes a new config file at FilePath holding default appSettings and the serviceModel
        /// bindings and endpoints. It returns false only for an empty path, and exceptions from
        /// opening or saving are not caught here.
        /// </summary>
        private bool CreateDefaultConfigFile(string FilePath)
        {
            bool isSuccess = true;

            // An empty path cannot be mapped to a file, so nothing is created, and Init skips
            // loading.
            if (FilePath.Length == 0)
            {
                return false;
            }

            ExeConfigurationFileMap fileMap = new ExeConfigurationFileMap();
            fileMap.ExeConfigFilename = FilePath;
            // Mapping the exe config onto FilePath lets the library keep its own file apart from
            // the host application's config.
            Configuration dllNewConfigutation = ConfigurationManager.OpenMappedExeConfiguration(fileMap, ConfigurationUserLevel.None);

            //Create Section for custom keys in the application configuration file
            CreateAppSettingsSection(dllNewConfigutation);

            //Create Section for the services(system.ServiceModel) in the application configuration file
            CreateSystemServiceModelSection(dllNewConfigutation);

            // ConfigurationSaveMode.Modified writes the sections added above, which creates the
            // file on disk.
            dllNewConfigutation.Save(ConfigurationSaveMode.Modified);

            return isSuccess;
        }

        /// <summary>
        /// Adds one entry per key with the same defaults that ParseAppSettings fills in for a
        /// missing key. The two methods must stay in step, or a new file and a repaired file will
        /// differ. It always returns true.
        /// </summary>
        private bool CreateAppSettingsSection(Configuration dllConfiguration)
        {
            dllConfiguration.AppSettings.Settings.Add(KEY_BOOL_IS_ENCRYPTION_ENABLED, "False");
            dllConfiguration.AppSettings.Settings.Add(KEY_INTEGER_ENCRYPTION_SEED, "0");
            dllConfiguration.AppSettings.Settings.Add(KEY_BOOL_IS_STREAMING_ENABLED, "False");
            dllConfiguration.AppSettings.Settings.Add(KEY_INTEGER_LISTENER_PORT, "30001");
            dllConfiguration.AppSettings.Settings.Add(KEY_IPADDRESS_LISTENER_IP, IPAddress.Any.ToString());
            dllConfiguration.AppSettings.Settings.Add(KEY_INTEGER_IP_INDEX, (-1).ToString());
            dllConfiguration.AppSettings.Settings.Add(KEY_INTEGER_BUFFER_SIZE, "1024");
            dllConfiguration.AppSettings.Settings.Add(KEY_INTEGER_WEB_CALLS_TRYING_COUNT, "10");
            dllConfiguration.AppSettings.Settings.Add(KEY_BOOL_BYPASS_HTTP_CERT, "False");
            dllConfiguration.AppSettings.Settings.Add(KEY_STRING_BASE_DIRECTORY, "");
            dllConfiguration.AppSettings.Settings.Add(KEY_STRING_SERVER_ADDRESS, PRODUCTION_SERVER_ADDRESS);
            dllConfiguration.AppSettings.Settings.Add(KEY_INTEGER_SETTINGS_VERSION, "1");
            dllConfiguration.AppSettings.Settings.Add(KEY_DEBUG_ENABLED, "False");
            dllConfiguration.AppSettings.Settings.Add(KEY_STRING_SERVER_TYPE, "Production");
            // Uses _dllDataDirectory, so InitSystemVariables must have run before this call, as it
            // does in Init.
            dllConfiguration.AppSettings.Settings.Add(KEY_CONFIG_WEB_DOWNLOAD_DIRECTORY, _dllDataDirectory);
            return true;
        }

        /// <summary>
        /// Adds the binding configurations and six default client endpoints to system.serviceModel.
        /// There are eight basicHttp and four wsHttp binding elements, covering the secured and
        /// unsecured variant of each service. The endpoint singletons themselves are added as the
        /// binding elements, so their names must be the ones the endpoints' BindingConfiguration
        /// refers to.
        /// </summary>
        private bool CreateSystemServiceModelSection(Configuration dllConfiguration)
        {
            // The section group is created if the configuration has none yet, so the Add calls
            // below always have a target.
            ServiceModelSectionGroup serviceModelSectionGroup = (ServiceModelSectionGroup)dllConfiguration.SectionGroups.Get("system.serviceModel");

            if (serviceModelSectionGroup == null)
            {
                serviceModelSectionGroup = new ServiceModelSectionGroup();
                dllConfiguration.SectionGroups.Add("system.serviceModel", serviceModelSectionGroup);
            }

            //Add bindings to the configuration file.
            var autoCompleteSoap = AutoCompleteSoap.Instance;
            // Adding the same singleton twice to one configuration would collide on its name. This
            // method is only reached for a newly created file.
            serviceModelSectionGroup.Bindings.BasicHttpBinding.Bindings.Add(autoCompleteSoap);

            var transactionServiceBasicHttpEndPoint = TransactionServiceBasicHttpEndPoint.Instance;
            serviceModelSectionGroup.Bindings.BasicHttpBinding.Bindings.Add(transactionServiceBasicHttpEndPoint);

            var unsecuredAutoCompleteSoap = UnsecuredAutoCompleteSoap.Instance;
            serviceModelSectionGroup.Bindings.BasicHttpBinding.Bindings.Add(unsecuredAutoCompleteSoap);

            var unsecuredContactServiceBasicHttpEndPoint = UnsecuredContactServiceBasicHttpEndPoint.Instance;
            serviceModelSectionGroup.Bindings.BasicHttpBinding.Bindings.Add(unsecuredContactServiceBasicHttpEndPoint);

            var unsecuredDeviceServiceBasicHttpEndPoint = UnsecuredDeviceServiceBasicHttpEndPoint.Instance;
            serviceModelSectionGroup.Bindings.BasicHttpBinding.Bindings.Add(unsecuredDeviceServiceBasicHttpEndPoint);

            var unsecuredDecodeServiceBasicHttpEndPoint = UnsecuredDecodeServiceBasicHttpEndPoint.Instance;
            serviceModelSectionGroup.Bindings.BasicHttpBinding.Bindings.Add(unsecuredDecodeServiceBasicHttpEndPoint);

            var unsecuredFacilityServiceBasicHttpEndPoint = UnsecuredFacilityServiceBasicHttpEndPoint.Instance;
            serviceModelSectionGroup.Bindings.BasicHttpBinding.Bindings.Add(unsecuredFacilityServiceBasicHttpEndPoint);

            var unsecuredTransactionServiceBasicHttpEndPoint = UnsecuredTransactionServiceBasicHttpEndPoint.Instance;
            serviceModelSectionGroup.Bindings.BasicHttpBinding.Bindings.Add(unsecuredTransactionServiceBasicHttpEndPoint);

            var decodeServiceWSHttpEndPoint = DecodeServiceWSHttpEndPoint.Instance;
            serviceModelSectionGroup.Bindings.WSHttpBinding.Bindings.Add(decodeServiceWSHttpEndPoint);

            var deviceServiceWSHttpEndPoint = DeviceServiceWSHttpEndPoint.Instance;
            serviceModelSectionGroup.Bindings.WSHttpBinding.Bindings.Add(deviceServiceWSHttpEndPoint);

            var facilityServiceWSHttpEndPoint = FacilityServiceWSHttpEndPoint.Instance;
            serviceModelSectionGroup.Bindings.WSHttpBinding.Bindings.Add(facilityServiceWSHttpEndPoint);

            var contactServicewsHttpEndPoint = ContactServiceWSHttpEndPoint.Instance;
            serviceModelSectionGroup.Bindings.WSHttpBinding.Bindings.Add(contactServicewsHttpEndPoint);

            //Create the default endpoints
            var endpointAutoCompleteSoap = new ChannelEndpointElement
            {
                Address = new Uri("https://www.service-host.example/legacy/autocomplete.asmx"),
                Binding = "basicHttpBinding",
                BindingConfiguration = "AutoCompleteSoap",
                Contract = "AutoComplete.AutoCompleteSoap",
                Name = "AutoCompleteSoap"
            };
            // Each endpoint Name is one of the exact strings ParseWebSettings matches on, and each
            // address contains a "Services" or "legacy" segment that CreateServiceAddress looks
            // for. Changing either breaks binding selection or address rewriting.
            serviceModelSectionGroup.Client.Endpoints.Add(endpointAutoCompleteSoap);

            var endpointTransactionBasicHttpEndPoint = new ChannelEndpointElement
            {
                Address = new Uri("https://www.service-host.example/Services/TransactionService.svc"),
                Binding = "basicHttpBinding",
                BindingConfiguration = "TransactionServiceBasicHttpEndPoint",
                Contract = "TransactionServiceProxy.ITransactionService",
                Name = "TransactionServiceBasicHttpEndPoint"
            };
            serviceModelSectionGroup.Client.Endpoints.Add(endpointTransactionBasicHttpEndPoint);

            var endpointContactServiceWSHttpEndPoint = new ChannelEndpointElement
            {
                Address = new Uri("https://www.service-host.example/Services/ContactService.svc"),
                Binding = "wsHttpBinding",
                BindingConfiguration = "ContactServiceWSHttpEndPoint",
                Contract = "ContactServiceProxy.IContactService",
                Name = "ContactServiceWSHttpEndPoint"
            };
            serviceModelSectionGroup.Client.Endpoints.Add(endpointContactServiceWSHttpEndPoint);

            var endpointDecodeServiceWSHttpEndPoint = new ChannelEndpointElement
            {
                Address = new Uri("https://www.service-host.example/Services/DecodeService.svc"),
                Binding = "wsHttpBinding",
                BindingConfiguration = "DecodeServiceWSHttpEndPoint",
                Contract = "DecodeServiceProxy.IDecodeService",
                Name = "DecodeServiceWSHttpEndPoint"
            };
            serviceModelSectionGroup.Client.Endpoints.Add(endpointDecodeServiceWSHttpEndPoint);

            var endpointDeviceServiceWSHttpEndPoint = new ChannelEndpointElement
            {
                Address = new Uri("https://www.service-host.example/Services/DeviceService.svc"),
                Binding = "wsHttpBinding",
                BindingConfiguration = "DeviceServiceWSHttpEndPoint",
                Contract = "DeviceServiceProxy.IDeviceService",
                Name = "DeviceServiceWSHttpEndPoint"
            };
            serviceModelSectionGroup.Client.Endpoints.Add(endpointDeviceServiceWSHttpEndPoint);

            var endpointFacilityServiceWSHttpEndPoint = new ChannelEndpointElement
            {
                Address = new Uri("https://www.service-host.example/Services/FacilityService.svc"),
                Binding = "wsHttpBinding",
                BindingConfiguration = "FacilityServiceWSHttpEndPoint",
                Contract = "FacilityServiceProxy.IFacilityService",
                Name = "FacilityServiceWSHttpEndPoint"
            };
            serviceModelSectionGroup.Client.Endpoints.Add(endpointFacilityServiceWSHttpEndPoint);

            return true;
        }

        /// <summary>
        /// Reads each appSettings key in a fixed order and applies the same pattern to each one. A
        /// present key with an empty value gets the built-in default, a present value is converted,
        /// and a missing key is added with its default and flags the file as changed. A conversion
        /// failure goes to ThrowEnetSettingException, which logs and throws, so the first bad key
        /// stops the whole Init. It returns ERROR_APP_CONFIG_CHANGED when anything was added or
        /// rewritten.
        /// </summary>
        private Error ParseAppSettings(Configuration dllConfiguration)
        {
            bool configFileChanged = false;

            //Parser Encryption Enabled flag
            try
            {
                // The indexer returns null for a missing key, which is what sends control to the
                // add-default branch.
                if (dllConfiguration.AppSettings.Settings[KEY_BOOL_IS_ENCRYPTION_ENABLED] != null)
                {
                    // Convert.ToBoolean accepts "True" or "False" in any letter case. Any other
                    // text, such as "yes", throws FormatException and ends parsing.
                    if (string.IsNullOrEmpty(dllConfiguration.AppSettings.Settings[KEY_BOOL_IS_ENCRYPTION_ENABLED].Value))
                    {
                        _encryptionEnabled = false;
                    }
                    else
                    {
                        _encryptionEnabled = Convert.ToBoolean(dllConfiguration.AppSettings.Settings[KEY_BOOL_IS_ENCRYPTION_ENABLED].Value);
                    }
                }
                else
                {
                    // The key is added both to the in-memory configuration and, once
                    // ParseConfigFile saves, to the file.
                    dllConfiguration.AppSettings.Settings.Add(KEY_BOOL_IS_ENCRYPTION_ENABLED, "False");
                    _encryptionEnabled = false;
                    configFileChanged = true;
                }
            }
            catch (Exception e)
            {
                ThrowEnetSettingException("eNetCommLib Encryption flag is invalid", e);
                return Error.ERROR_INVALID_ENCRYPTION_ENABLED_PARAM;
            }

            //Parser Encryption Key
            try
            {
                if (dllConfiguration.AppSettings.Settings[KEY_INTEGER_ENCRYPTION_SEED] != null)
                {
                    if (string.IsNullOrEmpty(dllConfiguration.AppSettings.Settings[KEY_INTEGER_ENCRYPTION_SEED].Value))
                    {
                        _encryptionKey = 0;
                    }
                    else
                    {
                        _encryptionKey = Convert.ToInt32(dllConfiguration.AppSettings.Settings[KEY_INTEGER_ENCRYPTION_SEED].Value);
                    }
                }
                else
                {
                    dllConfiguration.AppSettings.Settings.Add(KEY_INTEGER_ENCRYPTION_SEED, "0");
                    _encryptionKey = 0;
                    configFileChanged = true;
                }
            }
            catch (Exception e)
            {
                ThrowEnetSettingException("eNetCommLib Encryption key is invalid", e);
                return Error.ERROR_INVALID_ENCRYPTION_KEY_PARAM;
            }

            //Parser Streaming Enabled flag
            try
            {
                if (dllConfiguration.AppSettings.Settings[KEY_BOOL_IS_STREAMING_ENABLED] != null)
                {
                    if (string.IsNullOrEmpty(dllConfiguration.AppSettings.Settings[KEY_BOOL_IS_STREAMING_ENABLED].Value))
                    {
                        _streamingEnabled = false;
                    }
                    else
                    {
                        _streamingEnabled = Convert.ToBoolean(dllConfiguration.AppSettings.Settings[KEY_BOOL_IS_STREAMING_ENABLED].Value);
                    }
                }
                else
                {
                    dllConfiguration.AppSettings.Settings.Add(KEY_BOOL_IS_STREAMING_ENABLED, "False");
                    _streamingEnabled = false;
                    configFileChanged = true;
                }

            }
            catch (Exception e)
            {
                ThrowEnetSettingException("eNetCommLib Streaming flag is invalid", e);
                return Error.ERROR_INVALID_STREAMING_ENABLED_PARAM;
            }

            //Parser Listener Port Number
            try
            {
                if (dllConfiguration.AppSettings.Settings[KEY_INTEGER_LISTENER_PORT] != null)
                {
                    // For the port, IP and index keys the blank test uses Trim, so a value of
                    // spaces counts as empty. Example: "   " gives port 30001.
                    if (string.IsNullOrEmpty(dllConfiguration.AppSettings.Settings[KEY_INTEGER_LISTENER_PORT].Value.Trim()))
                    {
                        _listenerPort = 30001;
                    }
                    else
                    {
                        // Int32 conversion accepts surrounding spaces and signs, and applies no
                        // port range, so "70000" is stored as is.
                        _listenerPort = Convert.ToInt32(dllConfiguration.AppSettings.Settings[KEY_INTEGER_LISTENER_PORT].Value);
                    }
                }
                else
                {
                    dllConfiguration.AppSettings.Settings.Add(KEY_INTEGER_LISTENER_PORT, "30001");
                    _listenerPort = 30001;
                    configFileChanged = true;
                }
            }
            catch (Exception e)
            {
                ThrowEnetSettingException("eNetCommLib Listener port number is invalid", e);
                return Error.ERROR_INVALID_LISTENER_PORT_PARAM;
            }

            //Parser Listener IP Address flag
            try
            {
                if (dllConfiguration.AppSettings.Settings[KEY_IPADDRESS_LISTENER_IP] != null)
                {
                    if (string.IsNullOrEmpty(dllConfiguration.AppSettings.Settings[KEY_IPADDRESS_LISTENER_IP].Value.Trim()))
                    {
                        _listenerIp = IPAddress.Any;
                    }
                    else
                    {
                        // IPAddress.Parse throws FormatException for host names or malformed text,
                        // which stops Init through the catch.
                        _listenerIp = IPAddress.Parse(dllConfiguration.AppSettings.Settings[KEY_IPADDRESS_LISTENER_IP].Value);
                    }
                }
                else
                {
                    dllConfiguration.AppSettings.Settings.Add(KEY_IPADDRESS_LISTENER_IP, IPAddress.Any.ToString());
                    _listenerIp = IPAddress.Any;
                    configFileChanged = true;
                }
            }
            catch (Exception e)
            {
                ThrowEnetSettingException("eNetCommLib Listener Ip Address is invalid", e);
                return Error.ERROR_INVALID_LISTENER_IP_PARAM;
            }

            //Parser Ip Index flag
            try
            {
                if (dllConfiguration.AppSettings.Settings[KEY_INTEGER_IP_INDEX] != null)
                {
                    if (string.IsNullOrEmpty(dllConfiguration.AppSettings.Settings[KEY_INTEGER_IP_INDEX].Value.Trim()))
                    {
                        _ipIndex = -1;
                    }
                    else
                    {
                        _ipIndex = Convert.ToInt32(dllConfiguration.AppSettings.Settings[KEY_INTEGER_IP_INDEX].Value);
                    }
                }
                else
                {
                    dllConfiguration.AppSettings.Settings.Add(KEY_INTEGER_IP_INDEX, (-1).ToString());
                    _ipIndex = -1;
                    configFileChanged = true;
                }
            }
            catch (Exception e)
            {
                ThrowEnetSettingException("eNetCommLib Ip index is invalid", e);
                return Error.ERROR_INVALID_IP_INDEX_PARAM;
            }

            //Parser buffer size flag
            try
            {
                if (dllConfiguration.AppSettings.Settings[KEY_INTEGER_BUFFER_SIZE] != null)
                {
                    if (string.IsNullOrEmpty(dllConfiguration.AppSettings.Settings[KEY_INTEGER_BUFFER_SIZE].Value))
                    {
                        _bufferSize = 1024;
                    }
                    else
                    {
                        _bufferSize = Convert.ToInt32(dllConfiguration.AppSettings.Settings[KEY_INTEGER_BUFFER_SIZE].Value);
                    }
                }
                else
                {
                    dllConfiguration.AppSettings.Settings.Add(KEY_INTEGER_BUFFER_SIZE, "1024");
                    _bufferSize = 1024;
                    configFileChanged = true;
                }
            }
            catch (Exception e)
            {
                ThrowEnetSettingException("eNetCommLib Buffer size is invalid", e);
                return Error.ERROR_INVALID_BUFFER_SIZE_PARAM;
            }

            //Parser Debug enabled flag
            try
            {
                if (dllConfiguration.AppSettings.Settings[KEY_DEBUG_ENABLED] != null)
                {
                    if (string.IsNullOrEmpty(dllConfiguration.AppSettings.Settings[KEY_DEBUG_ENABLED].Value))
                    {
                        _debugEnabled = false;
                    }
                    else
                    {
                        _debugEnabled = Convert.ToBoolean(dllConfiguration.AppSettings.Settings[KEY_DEBUG_ENABLED].Value);
                    }
                }
                else
                {
                    dllConfiguration.AppSettings.Settings.Add(KEY_DEBUG_ENABLED, "False");
                    _debugEnabled = false;
                    configFileChanged = true;
                }

            }
            catch (Exception e)
            {
                ThrowEnetSettingException("eNetCommLib Buffer size is invalid", e);
                return Error.ERROR_INVALID_DEBUG_ENABLED_PARAM;
            }

            //Parser Web trails count flag
            try
            {
                if (dllConfiguration.AppSettings.Settings[KEY_INTEGER_WEB_CALLS_TRYING_COUNT] != null)
                {
                    if (string.IsNullOrEmpty(dllConfiguration.AppSettings.Settings[KEY_INTEGER_WEB_CALLS_TRYING_COUNT].Value))
                    {
                        _webTrialsCount = 10;
                    }
                    else
                    {
                        _webTrialsCount = Convert.ToInt32(dllConfiguration.AppSettings.Settings[KEY_INTEGER_WEB_CALLS_TRYING_COUNT].Value);
                    }
                }
                else
                {
                    dllConfiguration.AppSettings.Settings.Add(KEY_INTEGER_WEB_CALLS_TRYING_COUNT, "10");
                    _webTrialsCount = 10;
                    configFileChanged = true;
                }
            }
            catch (Exception e)
            {
                ThrowEnetSettingException("eNetCommLib Web trial number is invalid", e);
                return Error.ERROR_INVALID_WEBTRAILS_COUNT_PARAM;
            }

            //Parser By pass Http certificate flag
            try
            {
                if (dllConfiguration.AppSettings.Settings[KEY_BOOL_BYPASS_HTTP_CERT] != null)
                {
                    if (string.IsNullOrEmpty(dllConfiguration.AppSettings.Settings[KEY_BOOL_BYPASS_HTTP_CERT].Value))
                    {
                        _bypassHttpCertificate = false;
                    }
                    else
                    {
                        _bypassHttpCertificate = Convert.ToBoolean(dllConfiguration.AppSettings.Settings[KEY_BOOL_BYPASS_HTTP_CERT].Value);
                    }
                }
                else
                {
                    dllConfiguration.AppSettings.Settings.Add(KEY_BOOL_BYPASS_HTTP_CERT, "False");
                    _bypassHttpCertificate = false;
                    configFileChanged = true;
                }

            }
            catch (Exception e)
            {
                ThrowEnetSettingException("eNetCommLib By Pass HTTP certificate is invalid", e);
                return Error.ERROR_INVALID_BYPASS_HTTP_CERTIFICATE_PARAM;
            }

            //Parser DLL Directory
            try
            {
                if (dllConfiguration.AppSettings.Settings[KEY_STRING_BASE_DIRECTORY] != null)
                {
                    if (string.IsNullOrEmpty(dllConfiguration.AppSettings.Settings[KEY_STRING_BASE_DIRECTORY].Value))
                    {
                        _dllDirectory = "";
                    }
                    else
                    {
                        _dllDirectory = dllConfiguration.AppSettings.Settings[KEY_STRING_BASE_DIRECTORY].Value;
                    }
                }
                else
                {
                    dllConfiguration.AppSettings.Settings.Add(KEY_STRING_BASE_DIRECTORY, "");
                    _dllDirectory = "";
                    configFileChanged = true;
                }
            }
            catch (Exception e)
            {
                ThrowEnetSettingException("eNetCommLib DLL directory path is invalid", e);
                return Error.ERROR_INVALID_DLL_DIRECTORY_PARAM;
            }

            //Parser download directory.
            try
            {
                if (dllConfiguration.AppSettings.Settings[KEY_CONFIG_WEB_DOWNLOAD_DIRECTORY] != null)
                {
                    if (string.IsNullOrEmpty(dllConfiguration.AppSettings.Settings[KEY_CONFIG_WEB_DOWNLOAD_DIRECTORY].Value))
                    {
                        // An empty configured value selects the data directory. The caller's
                        // download directory is ignored in this case, and no folder is created
                        // here.
                        _webDownloadDirectory = _dllDataDirectory;
                    }
                    else
                    {
                        // The caller's value wins. Example: file has "D:\Old" and Init received
                        // "D:\New"; the entry is removed and re-added as "D:\New", and the file is
                        // marked for saving.
                        if (dllConfiguration.AppSettings.Settings[KEY_CONFIG_WEB_DOWNLOAD_DIRECTORY].Value != _webDownloadDirectory)
                        {
                            dllConfiguration.AppSettings.Settings.Remove(KEY_CONFIG_WEB_DOWNLOAD_DIRECTORY);
                            dllConfiguration.AppSettings.Settings.Add(KEY_CONFIG_WEB_DOWNLOAD_DIRECTORY,
                                _webDownloadDirectory);
                            configFileChanged = true;
                        }

                        // A value with invalid path characters falls back to the data directory in
                        // memory, while the file keeps the value written just above.
                        if (_webDownloadDirectory.IndexOfAny(Path.GetInvalidPathChars()) != -1)
                        {
                            _webDownloadDirectory = _dllDataDirectory;
                        }
                        // Directory.CreateDirectory also creates missing parent folders. A failure
                        // here is reported as a directory-path error.
                        if (!Directory.Exists(_webDownloadDirectory))
                        {
                            Directory.CreateDirectory(_webDownloadDirectory);
                        }
                    }

                }
                else
                {
                    // A missing key is filled with the data directory, and that directory also
                    // replaces the caller's value in memory.
                    dllConfiguration.AppSettings.Settings.Add(KEY_CONFIG_WEB_DOWNLOAD_DIRECTORY, _dllDataDirectory);
                    _webDownloadDirectory = _dllDataDirectory;
                    configFileChanged = true;
                }
            }
            catch (Exception e)
            {
                ThrowEnetSettingException("eNetCommLib DLL directory path is invalid", e);
                return Error.ERROR_INVALID_DLL_DIRECTORY_PARAM;
            }


            // Use caller set the serverAddress save to config file.
            try
            {
                if (dllConfiguration.AppSettings.Settings[KEY_STRING_SERVER_ADDRESS] != null)
                {
                    // As with the download folder, the address passed to Init overrides the file,
                    // and the file is rewritten to match, even when the caller passed an empty
                    // string.
                    if(dllConfiguration.AppSettings.Settings[KEY_STRING_SERVER_ADDRESS].Value != _serverAddress)
                    {
                        dllConfiguration.AppSettings.Settings.Remove(KEY_STRING_SERVER_ADDRESS);
                        dllConfiguration.AppSettings.Settings.Add(KEY_STRING_SERVER_ADDRESS,  _serverAddress);
                        configFileChanged = true;
                    }

                    // An empty caller address is replaced in memory by the production default
                    // after being written to the file. ParseWebSettings therefore always rebases
                    // onto a non-empty root.
                    if (_serverAddress == "")
                    {
                        _serverAddress = PRODUCTION_SERVER_ADDRESS;
                    }
                }
                else
                {
                    // When the key is absent, the caller's address is replaced by the production
                    // default, both in memory and in the file.
                    dllConfiguration.AppSettings.Settings.Add(KEY_STRING_SERVER_ADDRESS, PRODUCTION_SERVER_ADDRESS);
                    _serverAddress = PRODUCTION_SERVER_ADDRESS;
                    configFileChanged = true;
                }
            }
            catch (Exception ex)
            {
                // This catch does not return a code of its own. ThrowEnetSettingException throws,
                // so a failure here also ends parsing.
                ThrowEnetSettingException("eNetCommLib server address is invalid", ex);
            }

            //Parser settings version flag
            try
            {
                if (dllConfiguration.AppSettings.Settings[KEY_INTEGER_SETTINGS_VERSION] != null)
                {
                    // Unlike the other keys, there is no empty-value branch: int.Parse throws for
                    // an empty or non-numeric string, which reports a settings-version error.
                    _settingsVersion = int.Parse(dllConfiguration.AppSettings.Settings[KEY_INTEGER_SETTINGS_VERSION].Value);
                }
                else
                {
                    dllConfiguration.AppSettings.Settings.Add(KEY_INTEGER_SETTINGS_VERSION, "1");
                    _settingsVersion = 1;
                    configFileChanged = true;
                }
            }
            catch (Exception e)
            {
                ThrowEnetSettingException("eNetCommLib settings version is invalid", e);
                return Error.ERROR_INVALID_SETTINGS_VERSION_PARAM;
            }

            // A single flag covers every key, so the caller saves once no matter how many entries
            // changed.
            if (configFileChanged)
            {
                return Error.ERROR_APP_CONFIG_CHANGED;
            }

            return Error.NONE;
        }

        /// <summary>
        /// Resolves each client endpoint to a runtime binding. It first marks every endpoint
        /// singleton inactive, then walks the client endpoints. Each address is rebased onto
        /// _serverAddress, and the secured or unsecured binding is chosen from the resulting
        /// scheme. Changes are made to the in-memory configuration after ParseConfigFile's save, so
        /// the rewritten addresses are not written to the file by this code. It returns NONE.
        /// </summary>
        private Error ParseWebSettings(Configuration dllConfiguration)
        {
            //Step 1. Access the Settings for Client.
            _clientSection = (ClientSection)dllConfiguration.GetSection("system.serviceModel/client");

            // These casts assume the sections exist. IsValidXML has already required a
            // system.serviceModel node before loading.
            _bindingSection = (BindingsSection)dllConfiguration.GetSection("system.serviceModel/bindings");

            _behaviorsSection = (BehaviorsSection)dllConfiguration.GetSection("system.serviceModel/behaviors");

            //Set services not active by default.
            ContactServiceWSHttpEndPoint.Instance.IsActive = false;
            // The flags are cleared so that a previous Init cannot leave a service marked active
            // in GetEnetServiceSettings.
            UnsecuredContactServiceBasicHttpEndPoint.Instance.IsActive = false;

            DecodeServiceWSHttpEndPoint.Instance.IsActive = false;
            UnsecuredDecodeServiceBasicHttpEndPoint.Instance.IsActive = false;

            DeviceServiceWSHttpEndPoint.Instance.IsActive = false;
            UnsecuredDeviceServiceBasicHttpEndPoint.Instance.IsActive = false;

            FacilityServiceWSHttpEndPoint.Instance.IsActive = false;
            UnsecuredFacilityServiceBasicHttpEndPoint.Instance.IsActive = false;

            TransactionServiceBasicHttpEndPoint.Instance.IsActive = false;
            UnsecuredTransactionServiceBasicHttpEndPoint.Instance.IsActive = false;

            AutoCompleteSoap.Instance.IsActive = false;
            UnsecuredAutoCompleteSoap.Instance.IsActive = false;

            //Step 2. Get all the endpoints - (Proxy Endpoints)
            foreach (ChannelEndpointElement endPointElement in _clientSection.Endpoints)
            {
                // The stored address is replaced, so the original host in the file is only used to
                // locate the service path.
                string serviceUrl = endPointElement.Address.ToString();
                serviceUrl = CreateServiceAddress(_serverAddress, serviceUrl);
                // A scheme other than https, as in the example above, selects the unsecured
                // basicHttp variant, even for endpoints whose Binding attribute is wsHttpBinding.
                bool isHttps = IsHttpsAddress(serviceUrl);
                endPointElement.Address = new Uri(serviceUrl);

                // Only exact, case-sensitive endpoint names are handled. Other endpoints still get
                // their address rewritten but get no binding. If two endpoints share a name, the
                // later one wins.
                if (endPointElement.Name == "ContactServiceWSHttpEndPoint")
                {
                    if (isHttps)
                    {
                        _contactServiceBinding = ContactServiceWSHttpEndPoint.Instance.GetBinding(_bindingSection);
                    }
                    else
                    {
                        _contactServiceBinding = UnsecuredContactServiceBasicHttpEndPoint.Instance.GetBinding(_bindingSection);
                    }
                    // Only BindingConfiguration is changed to the chosen binding's name. The
                    // endpoint's Binding attribute keeps the value from the file.
                    endPointElement.BindingConfiguration = _contactServiceBinding.Name;
                    // The same pattern repeats for each service below: pick the binding by scheme,
                    // point the endpoint at it, then keep the element.
                    _contactEndPointElement = endPointElement;
                }
                else if (endPointElement.Name == "DecodeServiceWSHttpEndPoint")
                {
                    if (isHttps)
                    {
                        _decodeServiceBinding = DecodeServiceWSHttpEndPoint.Instance.GetBinding(_bindingSection);
                    }
                    else
                    {
                        _decodeServiceBinding = UnsecuredDecodeServiceBasicHttpEndPoint.Instance.GetBinding(_bindingSection);
                    }
                    endPointElement.BindingConfiguration = _decodeServiceBinding.Name;
                    _decodeEndPointElement = endPointElement;
                }
                else if (endPointElement.Name == "DeviceServiceWSHttpEndPoint")
                {
                    if (isHttps)
                    {
                        _deviceServiceBinding = DeviceServiceWSHttpEndPoint.Instance.GetBinding(_bindingSection);
                    }
                    else
                    {
                        _deviceServiceBinding = UnsecuredDeviceServiceBasicHttpEndPoint.Instance.GetBinding(_bindingSection);
                    }
                    endPointElement.BindingConfiguration = _deviceServiceBinding.Name;
                    _deviceEndPointElement = endPointElement;
                }

                else if (endPointElement.Name == "FacilityServiceWSHttpEndPoint")
                {
                    if (isHttps)
                    {
                        _facilityServiceBinding = FacilityServiceWSHttpEndPoint.Instance.GetBinding(_bindingSection);
                    }
                    else
                    {
                        _facilityServiceBinding = UnsecuredFacilityServiceBasicHttpEndPoint.Instance.GetBinding(_bindingSection);
                    }
                    endPointElement.BindingConfiguration = _facilityServiceBinding.Name;
                    _facilityEndPointElement = endPointElement;
                }

                else if (endPointElement.Name == "TransactionServiceBasicHttpEndPoint")
                {
                    if (isHttps)
                    {
                        _transactionServiceBinding = TransactionServiceBasicHttpEndPoint.Instance.GetBinding(_bindingSection);
                    }
                    else
                    {
                        _transactionServiceBinding = UnsecuredTransactionServiceBasicHttpEndPoint.Instance.GetBinding(_bindingSection);
                    }
                    endPointElement.BindingConfiguration =
                        _transactionServiceBinding.Name;
                    _transactionEndPointElement = endPointElement;
                }

                else if (endPointElement.Name == "AutoCompleteSoap")
                {
                    if (isHttps)
                    {
                        _autoCompleteServiceBinding = AutoCompleteSoap.Instance.GetBinding(_bindingSection);
                    }
                    else
                    {
                        _autoCompleteServiceBinding = UnsecuredAutoCompleteSoap.Instance.GetBinding(_bindingSection);
                    }
                    endPointElement.BindingConfiguration = _autoCompleteServiceBinding.Name;
                    _autoCompleteEndPointElement = endPointElement;
                }
            }

            // Endpoints missing from the file leave their binding and element fields null, because
            // InitSystemVariables reset them.
            return Error.NONE;
        }

        /// <summary>
        /// Opens FilePath as a mapped exe configuration into _loadedDllconfiguration. It returns
        /// false for an empty path or when opening throws, and Init turns that into
        /// ERROR_LOADING_CONFIG_FILE.
        /// </summary>
        private bool LoadConfigFile(string FilePath)
        {
            bool isSuccess = true;

            // An empty path is rejected before any file access.
            if (FilePath.Length == 0)
            {
                return false;
            }
            if (File.Exists(FilePath))
            {
                FileInfo fileInfo = new FileInfo(FilePath);
                // Repeats the validation from IsConfigFileExist, so a file that became invalid
                // since that check is deleted before opening.
                if (fileInfo.Length == 0 || IsValidXML(FilePath) == false)
                {
                    File.Delete(FilePath);
                }
            }

            ExeConfigurationFileMap fileMap = new ExeConfigurationFileMap();
            fileMap.ExeConfigFilename = FilePath;
            try
            {
                // Exceptions are caught only around the open, so a failure in the validation above
                // propagates to Init.
                _loadedDllconfiguration = ConfigurationManager.OpenMappedExeConfiguration(fileMap, ConfigurationUserLevel.None);
            }
            catch (Exception e)
            {
                // The exception is logged rather than rethrown, and the false result becomes the
                // only signal to the caller.
                _logger.Error(e, "LoadConfigFile exception");
                return false;
            }
            return isSuccess;
        }

        /// <summary>
        /// Parses appSettings, saves the configuration when keys were added or rewritten, and then
        /// resolves endpoints. Parsing errors arrive as exceptions, not as return codes, so the
        /// NONE result means everything completed.
        /// </summary>
        private Error ParseConfigFile()
        {
            // Check AppConfig part.
            Error appSettingsError = ParseAppSettings(_loadedDllconfiguration);
        
            // The save happens before ParseWebSettings, so it writes appSettings changes without
            // the endpoint address rewrites made afterwards.
            if (appSettingsError == Error.ERROR_APP_CONFIG_CHANGED)
            {
                try
                {
                    // Modified mode writes only the changed sections back to the file.
                    _loadedDllconfiguration.Save(ConfigurationSaveMode.Modified);
                }
                catch (Exception e)
                {
                    // A save failure is rethrown as eNetSettingsException, so Init does not
                    // complete.
                    ThrowEnetSettingException("eNetCommLib client configuration file cannot be saved", e);
                }
            }

            //parse web setting for each endpoint.
            ParseWebSettings(_loadedDllconfiguration);

            // Any code other than APP_CONFIG_CHANGED is not propagated from here.
            return Error.NONE;
        }

        public string CreateServiceAddress(string serverAddress, string serviceUrl)
        {
            string lowerString = serviceUrl.ToLower();
            // Searching a lowercase copy makes the match case-insensitive, and the index is then
            // used to cut the original string so its casing is kept.
            int pos = lowerString.IndexOf("services", 0);
            if (pos < 0)
            {
                pos = lowerString.IndexOf("legacy", 0);
            }

            // A URL with neither segment is returned unchanged, so its original host is used.
            if (pos < 0)
            {
                return serviceUrl;
            }

            // Everything before the match, including scheme and host, is dropped.
            serviceUrl = serviceUrl.Substring(pos);

            // An address without a scheme is assumed to be https. This check is case-sensitive, so
            // only a lowercase "http" prefix avoids the added scheme.
            if (!serverAddress.StartsWith("http"))
            {
                serverAddress = "https://" + serverAddress;
            }

            // Trailing slashes are removed so that joining with "/" gives exactly one separator.
            serverAddress = serverAddress.TrimEnd('/');

            // The joined URL keeps the original path casing, for example "Services/X.svc".
            serviceUrl = serverAddress + "/" + serviceUrl;

            return serviceUrl;
        }

        /// <summary>
        /// Case-insensitive "https" prefix test. Its result decides between the secured and
        /// unsecured binding singletons in ParseWebSettings.
        /// </summary>
        private bool IsHttpsAddress(string address)
        {
            if (address.ToLower().StartsWith("https"))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Logs the message, with the inner exception when there is one, then throws
        /// eNetSettingsException. It never returns normally, so the code after each call site is
        /// not reached.
        /// </summary>
        private void ThrowEnetSettingException(string msg, Exception e)
        {
            eNetSettingsException settingsException = null;
            if (e == null)
            {
                settingsException = new eNetSettingsException(msg);
                _logger.Error(msg);
            }
            else
            {
                settingsException = new eNetSettingsException(msg, e);
                _logger.Error(e, msg);
            }

            // The inner exception is kept on the thrown exception, so callers can see the original
            // conversion or I/O error.
            throw settingsException;
        }

        /// <summary>
        /// Reads the whole file and accepts it only if it parses as XML and has a
        /// configuration/system.serviceModel node. Because callers delete any file that fails this
        /// test, a well-formed config without that node is deleted and recreated from defaults.
        /// </summary>
        private bool IsValidXML(string filePath)
        {
            ConfigXmlDocument testDoc = new ConfigXmlDocument();
            try
            {
                // File.ReadAllText exceptions are not caught here, so an unreadable file
                // propagates an IOException or access error instead of returning false.
                string fileContent = File.ReadAllText(filePath);
                testDoc.LoadXml(fileContent);
                //Validate the system.serviceModel part.
                if (testDoc.SelectSingleNode("configuration/system.serviceModel") == null)
                {
                    // A file with only appSettings fails here, because ParseWebSettings needs the
                    // serviceModel sections.
                    return false;
                }
            }
            catch (XmlException)
            {
                // Only XML parse errors count as invalid. Other exceptions from reading or loading
                // the file propagate to the caller.
                return false;
            }

            return true;
        }
    }

}
