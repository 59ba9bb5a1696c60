/*
 * Exercises the process-wide eNetSettings singleton against a config file in a fresh temporary
 * folder for each test. Each test calls Init with a config path, a download directory, a server
 * address and proxy settings. It then reads the appSettings XML straight from disk and checks what
 * the singleton reports for the server, the services and the endpoints. xUnit builds a new
 * instance of the class for each test, so the constructor creates the folder and Dispose removes
 * it. WCF-typed members are read through reflection in Member.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Xml.Linq;
using eNetCommLib;
using Xunit;

namespace Tests
{
    /// <summary>
    /// eNetSettings is one instance per process and Init sets the default web proxy, so these
    /// tests run alone.
    /// </summary>
    [CollectionDefinition("eNetSettings", DisableParallelization = true)]
    public class eNetSettingsCollection { }

    [Collection("eNetSettings")]
    public class eNetCommLibTests : IDisposable
    {
        /// <summary>
        /// The GUID in "N" format is 32 hex digits with no hyphens, so every test instance gets its
        /// own folder and leftover runs never collide.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "eNetCommLibTests-" + Guid.NewGuid().ToString("N"));
        private readonly string _configPath;

        public eNetCommLibTests()
        {
            Directory.CreateDirectory(_folder);
            // Only the path is set here; the file does not exist until Init creates it or a test
            // writes it.
            _configPath = Path.Combine(_folder, "eNetCommLib.dll.config");
        }

        public void Dispose()
        {
            // Passing true deletes the config file and anything else under the folder; without it
            // Delete throws on a non-empty folder.
            Directory.Delete(_folder, true);
        }

        private static EnetProxySettings Proxy() => new EnetProxySettings
        {
            ProxyServerEnabled = true,
            ServerAddress = "http://127.0.0.1/",
            PortNumber = "3128",
            UseAuthentication = true,
            ProxyUserName = "user",
            ProxyPassword = "secret"
        };

        /// <summary>
        /// Reads a WCF-typed member without the test project referencing System.ServiceModel.
        /// </summary>
        private static object Member(object target, string name)
        {
            // Looks up public and non-public instance properties. GetProperty returns null for an
            // unknown name, so a renamed member fails as a NullReferenceException rather than as
            // an assertion.
            return target.GetType().GetProperty(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(target);
        }

        private string AppSetting(string key)
        {
            // Single throws when the key is missing or appears twice, so each lookup also checks
            // that the key occurs exactly once.
            return XDocument.Load(_configPath).Root.Element("appSettings").Elements("add")
                .Single(e => (string)e.Attribute("key") == key).Attribute("value").Value;
        }

        [Fact]
        public void Init_CreatesTheConfigFileAndPointsTheServicesAtTheServer()
        {
            var settings = eNetSettings.Instance;
            var downloads = Path.Combine(_folder, "downloads");

            Assert.True(settings.Init(_configPath, downloads, "http://127.0.0.1:8090/", Proxy()));

            Assert.Equal("http://127.0.0.1:8090/", AppSetting("ServerAddress"));
            // 30001 and 1024 are not passed to Init; they are the values a newly created file
            // receives.
            Assert.Equal("30001", AppSetting("ListenerPort"));
            Assert.Equal(downloads, AppSetting("webDownloadDirectory"));
            var server = settings.GetEnetServerSettings();
            Assert.Equal(30001, server.ListenerPort);
            Assert.Equal(1024, server.BufferSize);
            Assert.Equal(downloads, server.WebDownloadDirectory);
            // An http server gets the plain bindings, and the endpoints move onto it.
            Assert.Equal(new[] { "UnsecuredContactServiceBasicHttpEndPoint", "UnsecuredDecodeServiceBasicHttpEndPoint",
                    "UnsecuredDeviceServiceBasicHttpEndPoint", "UnsecuredFacilityServiceBasicHttpEndPoint",
                    "UnsecuredTransactionServiceBasicHttpEndPoint", "UnsecuredAutoCompleteSoap" },
                settings.GetEnetServiceSettings().Select(s => s.Name));
            Assert.Equal(new Uri("http://127.0.0.1:8090/Services/TransactionService.svc"), Member(Member(settings, "TransactionEndPointElement"), "Address"));
            Assert.Equal(new Uri("http://127.0.0.1:8090/legacy/autocomplete.asmx"), Member(Member(settings, "AutoCompleteEndPointElement"), "Address"));
            Assert.Equal("UnsecuredTransactionServiceBasicHttpEndPoint", Member(Member(settings, "TransactionServiceBinding"), "Name"));

            // InitiateWebProxy replaces the default proxy for the whole process, so the previous
            // one is saved here and restored in finally.
            var previousProxy = WebRequest.DefaultWebProxy;
            try
            {
                settings.InitiateWebProxy();
                var proxy = Assert.IsType<WebProxy>(WebRequest.DefaultWebProxy);
                Assert.Equal(new Uri("http://127.0.0.1:3128/"), proxy.Address);
                Assert.Equal("user", ((NetworkCredential)proxy.Credentials).UserName);
            }
            finally
            {
                WebRequest.DefaultWebProxy = previousProxy;
            }
        }

        [Fact]
        public void Init_OnAnExistingFile_KeepsItsValuesAndTakesTheNewServer()
        {
            var settings = eNetSettings.Instance;
            Assert.True(settings.Init(_configPath, _folder, "http://127.0.0.1:8090/", Proxy()));
            var document = XDocument.Load(_configPath);
            // Writing 40002 between the two Init calls shows that a second Init keeps values
            // already in the file and replaces only ServerAddress.
            document.Root.Element("appSettings").Elements("add").Single(e => (string)e.Attribute("key") == "ListenerPort").SetAttributeValue("value", "40002");
            document.Save(_configPath);

            // This https address has no trailing slash, yet the FacilityService URI below still
            // gets exactly one slash, and all six services turn secure.
            Assert.True(settings.Init(_configPath, _folder, "https://127.0.0.1:8443", Proxy()));

            Assert.Equal(40002, settings.GetEnetServerSettings().ListenerPort);
            Assert.Equal("https://127.0.0.1:8443", AppSetting("ServerAddress"));
            Assert.Equal(new Uri("https://127.0.0.1:8443/Services/FacilityService.svc"), Member(Member(settings, "FacilityEndPointElement"), "Address"));
            Assert.True(settings.GetEnetServiceSettings().All(s => s.IsSecure));
            Assert.Equal(6, settings.GetEnetServiceSettings().Count);
        }

        [Fact]
        public void Init_ReplacesABrokenFileAndRejectsAnInvalidValue()
        {
            var settings = eNetSettings.Instance;
            // The file parses but has no entries; Init still succeeds and writes the default
            // values.
            File.WriteAllText(_configPath, "<configuration><appSettings /></configuration>");
            Assert.True(settings.Init(_configPath, _folder, "http://127.0.0.1:8090/", Proxy()));
            Assert.Equal("30001", AppSetting("ListenerPort"));

            var document = XDocument.Load(_configPath);
            document.Root.Element("appSettings").Elements("add").Single(e => (string)e.Attribute("key") == "ListenerPort").SetAttributeValue("value", "not a port");
            document.Save(_configPath);
            // A ListenerPort that cannot be read as a number makes Init throw
            // eNetSettingsException instead of returning false.
            Assert.Throws<eNetSettingsException>(() => settings.Init(_configPath, _folder, "http://127.0.0.1:8090/", Proxy()));
        }
    }
}
