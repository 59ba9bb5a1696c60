/*
 * Shared vocabulary for the transfer layer: enums name sources, destinations, statuses and target
 * services, and delegates and interfaces define how flash, serial, USB, discovery and
 * serialization components expose reads, cancellation, progress and results. The interfaces state
 * no call order and hold no state. The three transfer interfaces report through the same
 * ProgressHandler event type. IRealtimeInfo is the record that NewFileHandler delivers and that
 * IRealtimeInfoSerializer writes to and reads back from a file path.
 */
using System;
using System.Collections.Generic;

namespace RALBEREN.EvmeFen.Transfer
{
    /// <summary>
    /// IWebTransferClient.Compress takes one of these; default(CompressionMethod) is Deflate
    /// because it is 0.
    /// </summary>
    public enum CompressionMethod
    {
        Deflate = 0,
        Gzip = 1
    }

    /// <summary>
    /// Zero is Unknown here and in DestinationType, DistributionListStatusType, InfoSourceType and
    /// InfoType, so an unset field of any of these types reads as Unknown.
    /// </summary>
    [Serializable]
    public enum CustomerStatusType
    {
        Unknown = 0,
        Valid = 1,
        DoesNotExist = 2,
        Empty = 3,
        Invalid = 4,
        Unsupported = 5
    }

    [Serializable]
    public enum DestinationType
    {
        Unknown = 0,
        Email = 1,
        Fax = 2,
        DistributionList = 3
    }

    public enum DiscoveryTargetService
    {
        Invalid = 0,
        MCaseUpload = 1,
        MTwelveLeadUpload = 2,
        MVitalTrendsUpload = 3,
        ECaseUpload = 4,
        ETwelveLeadUpload = 5,
        EVitalTrendUpload = 6,
        XCaseService = 7,
        XTwelveLeadService = 8,
        XStreamingService = 9,
        XVitalTrendService = 10,
        XSnapshotService = 11,
        XAllServices = 12,
        XAudioService = 13,
        /// <summary>
        /// General and the next member are aliases of XAllServices, so all three equal 12 and a
        /// switch cannot give them separate case labels.
        /// </summary>
        General = XAllServices,
        HemoSphereMonitor = XAllServices
    }

    [Serializable]
    public enum DistributionListStatusType
    {
        Unknown = 0,
        Good = 1,
        DoesNotExist = 2,
        Empty = 3,
        AllInvalidContents = 4,
        SomeInvalidContents = 5,
        Unsupported = 6
    }

    public delegate void FileTransferStartedHandler();

    [Serializable]
    public enum FlashReaderType
    {
        Generic = 0,
        Omnidrive = 1
    }

    public enum Gender
    {
        Male = 0,
        Female = 1
    }

    public delegate CustomerStatusType GetCustomerStatusHandler(string userName, string password);

    public delegate DistributionListStatusType GetDistributionListStatusHandler(string userName, string password, string listName);

    /// <summary>
    /// Addresses are available three ways: returned from DiscoverNow, through VisibleAddresses, or
    /// by name through the indexer. The interface extends IDisposable, so holders of an
    /// implementation are responsible for disposing it.
    /// </summary>
    public interface IDiscovery : IDisposable
    {
        DiscoveryTargetService TargetService { get; }
        event EventHandler<DiscoveryEventArgs> Found;
        event EventHandler Starting;
        event EventHandler Finished;
        List<DiscoveryAddress> VisibleAddresses { get; }
        int MaximumDuration { get; set; }
        List<DiscoveryAddress> DiscoverNow();
        void Cancel();
        DiscoveryAddress this[string name] { get; }
    }

    public interface IFlashTransfer
    {
        /// <summary>
        /// MemoryWindow and ReaderType are write-only; a caller can read SuggestedMemoryWindow and
        /// assign it to MemoryWindow before calling Read.
        /// </summary>
        int MemoryWindow { set; }
        int SuggestedMemoryWindow { get; }
        FlashReaderType ReaderType { set; }
        void EraseCard();
        void Read(string filePath);
        void CancelRead();
        event ProgressHandler Progress;
    }

    public interface IPatientDemographicInfo
    {
        string FirstName { get; set; }
        string MiddleName { get; set; }
        string LastName { get; set; }
        int Age { get; set; }
        Gender Gender { get; set; }
        string PatientId { get; set; }
        string SerialNumber { get; }
        string UnitId { get; }
    }

    public interface IRealtimeInfo
    {
        InfoSourceType InfoSource { get; set; }
        byte[] HeaderData { get; set; }
        InfoType InfoType { get; set; }
        string FileName { get; set; }
        byte[] FileData { get; set; }
        byte[] EncryptionKey { get; set; }
        string Destination { get; set; }
        string DestinationName { get; set; }
        DestinationType DestinationType { get; set; }
        string CustomerId { get; set; }
        string PatientFirstName { get; set; }
        string PatientLastName { get; set; }
        string PatientMiddleName { get; set; }
        string PatientId { get; set; }
        string RunNumber { get; set; }
        int AssetKey { get; set; }
    }

    public interface IRealtimeInfoSerializer
    {
        void Serialize(IRealtimeInfo info, string filePath);
        IRealtimeInfo Deserialize(string filePath);
    }

    public interface ISerialTransfer
    {
        /// <summary>
        /// Port and Baud are write-only, so they can be set before Read but not read back through
        /// this interface.
        /// </summary>
        int Port { set; }
        int Baud { set; }
        void Read(string filePath);
        void CancelRead();
        event ProgressHandler Progress;
    }

    public interface IUsbTransfer
    {
        void Erase(string drive);
        string[] Read(string drive, string folder);
        void CancelRead();
        event ProgressHandler Progress;
    }

    [Serializable]
    public enum InfoSourceType
    {
        Unknown = 0,
        Dun = 1,
        Interlink = 2,
        FileSystemWatcher = 3,
        Pelican = 4
    }

    [Serializable]
    public enum InfoType
    {
        Unknown = 0,
        Twl = 1,
        Vth = 2,
        Vtr = 3,
        Ful = 4,
        Crd = 5,
        Dck = 6,
        Ral = 7
    }

    public enum NetworkSecurityType
    {
        /// <summary>
        /// WPA is 0, so default(NetworkSecurityType) is WPA rather than Open.
        /// </summary>
        WPA = 0,
        WEP = 1,
        Open = 2
    }

    public delegate void NewFileHandler(IRealtimeInfo info, string userName, string password);

    /// <summary>
    /// The flash, serial and USB transfer interfaces raise this; the int is named percent, but the
    /// delegate itself puts no bound on it.
    /// </summary>
    public delegate void ProgressHandler(int percent);

    [Serializable]
    public enum WebServiceType
    {
        DataCommCase = 0,
        DataCommStreaming = 1,
        XCase = 2,
        XTwelveLead = 3,
        XTrend = 4,
        XSnapshot = 5,
        XStreaming = 6,
        XAudio = 7,
        /// <summary>
        /// Case and CaseData alias XCase (2), and TwelveLead and Report alias XTwelveLead (3), so
        /// each group compares equal and serializes as the same number.
        /// </summary>
        Case = XCase,
        CaseData = XCase,
        TwelveLead = XTwelveLead,
        Report = XTwelveLead
    }
}
