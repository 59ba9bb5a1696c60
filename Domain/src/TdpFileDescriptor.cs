/*
 * Describes the partition layout of a TDP file, with each named log partition held in one shared
 * dictionary of PartitionDescriptor objects. A constructor sets the version, either given directly
 * or read from the first header bytes, and creates the set of partitions that version has.
 * SetPartitionDetails must be called next with the bytes that follow the header. It fills in start
 * offsets, first-record offsets and counters, then works out where each partition ends and numbers
 * the active ones. After that, ActivePartitionsList and the corruption properties read the
 * finished descriptors.
 */
namespace Domain
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;

    /// <summary>
    /// Domain Class for a TDP File
    /// </summary>
    public class TdpFileDescriptor
    {
        /// <summary>
        /// Only used in the error text for an unsupported version; with overrideError, such files
        /// are read with the version 4 layout.
        /// </summary>
        public const ushort LatestVersion = 4;

        /// <summary>
        /// Header id masks. 0xFF12 matches IdBitsV0 and is version 0. 0xC001 matches only
        /// IdBitsV1Plus, so the real version is read from bytes 2–3. 0x4000 matches neither and is
        /// rejected.
        /// </summary>
        private const ushort IdBitsV0 = 0xFF00;
        private const ushort IdBitsV1Plus = 0xC000;

        /// <summary>
        /// Version 0 files have no partition table, so these sizes (1 MiB, 8 MiB and 4 MiB) are
        /// compared to the file length to infer which logs the file holds.
        /// </summary>
        public const int ServiceLogPartitionSizeV0 = 1024 * 1024;
        public const int DisclosurePartitionSizeV0 = 1024 * 1024 * 8;
        public const int TwelveLeadPartitionSizeV0 = 1024 * 1024 * 4;

        /// <summary>
        /// These names are the keys of mPartitions and the entries of partitionInfoOrder, so each
        /// must stay distinct.
        /// </summary>
        public const string NameDisclosure = "DisclosureLog";
        public const string NameTwelveLeadSnapshot = "TwelveLeadSnapshot";
        public const string NameCaseIndex = "CaseIndex";
        public const string NameContinuousWaveform = "ContinuousWaveform";
        public const string NameMaintenance = "MaintenanceLog";
        public const string NameSystem = "SystemLog";
        public const string NameDefibTrace = "TraceLog";
        public const string NameTrend = "TrendLog";
        public const string NameBootStrap = "BootStrap";

        #region Private Fields

        // intrinsic data
        private ushort mVersion;
        private uint mCurrentCaseSummary;
        private uint mSystemCounters;
        private long mFileLength;
        private long mHeaderFileLength;
        private uint mFRAM;
        private uint mSingleCaseId;

        // derived data
        private Dictionary<string, PartitionDescriptor> mPartitions;

        #endregion

        #region Public Properties - Intrinsic Data

        public ushort Version
        {
            get { return mVersion; }
        }

        public uint CurrentCaseSummary
        {
            get { return mCurrentCaseSummary; }
        }

        public uint SystemCounters
        {
            get { return mSystemCounters; }
        }

        public long FileLength
        {
            get { return mFileLength; }
        }

        public long HeaderFileLength
        {
            get { return mHeaderFileLength; }
        }

        public uint FRAM
        {
            get { return mFRAM; }
        }


        public uint SingleCaseId
        {
            get { return mSingleCaseId; }
        }

        /// <summary>
        /// Zero means no single case; mSingleCaseId is only read from the header for versions above
        /// 2, so it stays zero for earlier files.
        /// </summary>
        public bool HasSingleCase
        {
            get {return (SingleCaseId != 0); }
        }
        #endregion

        #region Public Properties - Derived Data

        public Dictionary<string, PartitionDescriptor> Partitions
        {
            get { return mPartitions; }
        }

        /// <summary>
        /// Built fresh on each call, so it reflects the PartitionStart values at that moment.
        /// </summary>
        public List<PartitionDescriptor> ActivePartitionsList
        {
            get
            {
                // Keyed by PartitionStart, so the returned list is ordered by ascending start
                // offset.
                SortedDictionary<uint, PartitionDescriptor> activePartitions = new SortedDictionary<uint,PartitionDescriptor>();
                foreach (PartitionDescriptor partition in mPartitions.Values)
                {
                    // Version 0 files include every created partition regardless of IsActive.
                    if (Version != 0 && ! partition.IsActive)
                    {
                        continue;
                    }

                    // Two included partitions with the same start are reported as an error instead
                    // of one silently replacing the other.
                    if (! activePartitions.ContainsKey(partition.PartitionStart))
                    {
                        activePartitions.Add(partition.PartitionStart, partition);
                    }
                    else
                    {
                        throw new ApplicationException(string.Format("Two active partitions ({0} and {1}) have the same starting address 0x{2:X8}",
                            activePartitions[partition.PartitionStart].PartitionName, 
                            partition.PartitionName, 
                            partition.PartitionStart));
                    }
                }

                return activePartitions.Values.ToList();
            }
        }
        #endregion

        #region Construction / Initialization

        // these partition names MUST be in the same order as in ReplayService (FW4)
        private string[] partitionInfoOrder = { NameDisclosure, NameTwelveLeadSnapshot, NameCaseIndex, 
                                                NameContinuousWaveform, NameMaintenance, NameSystem, 
                                                NameDefibTrace, NameTrend, NameBootStrap };

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="fileLength">The length of the TDP file in bytes</param>
        /// <param name="fileVersion">The version of the tdp file header</param>
        public TdpFileDescriptor(long fileLength, ushort fileVersion)
        {
            // No header bytes are parsed here; the caller supplies the version.
            mFileLength = fileLength;
            mVersion = fileVersion;

            createPartitions(false);
        }


        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="header">The first 4 bytes of the TDP file</param>
        /// <param name="fileLength">The length of the TDP file in bytes</param>
        public TdpFileDescriptor(byte[] header, long fileLength, bool overrideError)
        {
            mFileLength = fileLength;

            // take lsb of file fileVersion
            ushort tdpRawVal = ConversionUtil.GetUshort(header, 0);
            // The IdBitsV0 test must come first, because any value with all of 0xFF00 set also has
            // both 0xC000 bits set.
            if ((tdpRawVal & IdBitsV0) == IdBitsV0)
            {
                mVersion = 0;
            }
            else if  ((tdpRawVal & IdBitsV1Plus) == IdBitsV1Plus)
            {
                mVersion = ConversionUtil.GetUshort(header, 2);
            }
            else
            {
                throw new ApplicationException(string.Format("Invalid TDP file format specified by file header 0x{0:X4}", tdpRawVal));
            }

            createPartitions(overrideError);
        }

        /// <summary>
        /// The size of the partition table that SetPartitionDetails reads, which grows with the
        /// version. Version 1 ends at the system counters (byte 80). Versions 0 and 2 give 84,
        /// adding the header file length. Version 3 and above give 92, covering the single case id
        /// and FRAM fields.
        /// </summary>
        public int BytesAfterHeader
        {
            get
            {
                int result = 0;
                if (this.mVersion == 1)
                {
                    result = 80;
                }
                else if (this.mVersion < 3)
                {
                    result = 84;
                }
                else
                {
                    result = 92;                    
                }
                return result;
            }
        }


        /// <summary>
        /// Replaces any previous dictionary, so the partitions always match the current mVersion.
        /// </summary>
        private void createPartitions(bool overrideError)
        {
            mPartitions = new Dictionary<string, PartitionDescriptor>();

            if (mVersion == 0)
            {
                createPartitions_v0(overrideError);
            }
            else if (mVersion == 1 || mVersion == 2)
            {
                createPartitions_v1plus();
            }
            else if (mVersion == 3)
            {
                createPartitions_v3plus();
            }
            else if (mVersion == 4)
            {
                createPartitions_v4();
            }
            else
            {
                // Without the override, the exception leaves mPartitions as an empty dictionary.
                if (overrideError)
                {
                    createPartitions_v4();                  
                }
                else
                {
                    throw new ApplicationException(string.Format("File version {0} is greater than the versions supported by this TDRViewer. " +
                                            "An attempt will be made to read this file as version {1}, but data may be missing or marked as invalid. " +
                                            "Upgrade to the latest TDRViewer version to ensure full access to all log data.", mVersion, LatestVersion));
                }
            }
        }

        /// <summary>
        /// With no partition table, the layout is chosen only from the file length. A 1 MiB file
        /// holds just the System partition, and an 8 MiB file holds just Disclosure. A 12 MiB file,
        /// or any other length when overrideError is set, is treated as Disclosure in the first 8
        /// MiB followed by TwelveLeadSnapshot up to the file end.
        /// </summary>
        private void createPartitions_v0(bool overrideError)
        {
            // each log's header specifies the start, but the end must be inferred
            if (mFileLength == Domain.TdpFileDescriptor.ServiceLogPartitionSizeV0)
            {
                // this is a Maint or Sys log
                mPartitions.Add(NameSystem, new PartitionDescriptor(NameSystem, false));
                mPartitions[NameSystem].PartitionEnd = (uint)mFileLength;
            }
            else if (mFileLength == Domain.TdpFileDescriptor.DisclosurePartitionSizeV0)
            {
                // this is a Disc log
                mPartitions.Add(NameDisclosure, new PartitionDescriptor(NameDisclosure, false));
                mPartitions[NameDisclosure].PartitionStart = 0;
                mPartitions[NameDisclosure].PartitionEnd = (uint)mFileLength;
                mPartitions[NameDisclosure].FirstRecordOrOffset = 0;
            }
            else if (overrideError || mFileLength == Domain.TdpFileDescriptor.DisclosurePartitionSizeV0 + Domain.TdpFileDescriptor.TwelveLeadPartitionSizeV0)
            {
                // dual log file, first is D Log
                mPartitions.Add(NameDisclosure, new PartitionDescriptor(NameDisclosure, false));
                mPartitions[NameDisclosure].PartitionStart = 0;
                mPartitions[NameDisclosure].PartitionEnd = DisclosurePartitionSizeV0;
                mPartitions[NameDisclosure].FirstRecordOrOffset = 0;

                // second is 12 Lead
                mPartitions.Add(NameTwelveLeadSnapshot, new PartitionDescriptor(NameTwelveLeadSnapshot, true));
                mPartitions[NameTwelveLeadSnapshot].PartitionStart = DisclosurePartitionSizeV0;
                mPartitions[NameTwelveLeadSnapshot].PartitionEnd = (uint)mFileLength;
            }
            else
            {
                // Reached only for an unmatched length without overrideError, leaving mPartitions
                // empty.
                throw new ApplicationException("Invalid tdp file size detected; data may be corrupt. Available data will be read.");
            }
        }
        /// <summary>
        /// Versions 1 to 4 all get these same nine partitions; their offsets are filled in later by
        /// SetPartitionDetails.
        /// </summary>
        private void createPartitions_v1plus()
        {
            mPartitions.Add(NameDisclosure, new PartitionDescriptor(NameDisclosure, false));
            mPartitions.Add(NameTwelveLeadSnapshot, new PartitionDescriptor(NameTwelveLeadSnapshot, true));
            mPartitions.Add(NameCaseIndex, new PartitionDescriptor(NameCaseIndex, false));
            mPartitions.Add(NameContinuousWaveform, new PartitionDescriptor(NameContinuousWaveform, true));
            mPartitions.Add(NameMaintenance, new PartitionDescriptor(NameMaintenance, true));
            mPartitions.Add(NameSystem,  new PartitionDescriptor(NameSystem, true));
            mPartitions.Add(NameDefibTrace, new PartitionDescriptor(NameDefibTrace, true));
            mPartitions.Add(NameTrend, new PartitionDescriptor(NameTrend, true));
            mPartitions.Add(NameBootStrap, new PartitionDescriptor(NameBootStrap, false));
        }
        /// <summary>
        /// Version 4 uses the version 3 layout, which in turn is the version 1 layout.
        /// </summary>
        private void createPartitions_v4()
        {
            createPartitions_v3plus();
        }
        private void createPartitions_v3plus()
        {
            createPartitions_v1plus();
        }

        #endregion
        #region Public Methods

        /// <summary>
        /// For version 1 and above, the table starts with nine 8-byte entries in partitionInfoOrder
        /// order, each a start offset then a first-record offset (bytes 0–71). Bytes 72 and 76 hold
        /// the case summary and system counters. Byte 80 holds the header file length (version 2
        /// and above), byte 84 the single case id (version 3 and above) and byte 88 the FRAM value
        /// (version 4 and above).
        /// </summary>
        public void SetPartitionDetails(byte[] partitonInfo)
        {                                                        
            if (mVersion > 0)
            {
                // get partition details
                for (int i = 0; i < partitionInfoOrder.Length; i++)
                {
                    uint partitionStart = ConversionUtil.GetUint(partitonInfo, i * 8);
                    // Every name in partitionInfoOrder exists here, because versions above 0
                    // always create all nine partitions.
                    mPartitions[partitionInfoOrder[i]].PartitionStart = partitionStart;                    
                    mPartitions[partitionInfoOrder[i]].FirstRecordOrOffset = ConversionUtil.GetUint(partitonInfo, i * 8 + 4);
                }

                // system counters
                mCurrentCaseSummary = ConversionUtil.GetUint(partitonInfo, partitionInfoOrder.Length * 8);
                mSystemCounters = ConversionUtil.GetUint(partitonInfo, partitionInfoOrder.Length * 8 + 4);
                
                if(mVersion > 3)
                {
                    mFRAM = ConversionUtil.GetUint(partitonInfo, partitionInfoOrder.Length * 8 + 16);
                }

                // mark the end - each partition ends one after the next one starts
                foreach (PartitionDescriptor partition in mPartitions.Values)
                {
                    // Each partition ends at the smallest start greater than its own. For starts
                    // 0x0, 0x100000 and 0x800000, the ends are 0x100000, 0x800000 and then the
                    // file length for the last. Partitions sharing a start get the same end.
                    partition.PartitionEnd = uint.MaxValue;

                    foreach (PartitionDescriptor next in mPartitions.Values)
                    {
                        if (next.PartitionStart > partition.PartitionStart)
                        {
                            partition.PartitionEnd = Math.Min(next.PartitionStart, partition.PartitionEnd);
                        }
                    }

                    // if this partition is the last, then ends at the file end
                    if (partition.PartitionEnd == uint.MaxValue)
                    {
                        partition.PartitionEnd = (uint)mFileLength;
                    }
                }
            }

            // set parition numbers for 'active' partitions)
            {
                // Numbers start at 1 in ascending start order; this also runs for version 0, using
                // the starts set during creation. A duplicate start throws here, before the length
                // fields below are read.
                int partitionNum = 1;
                foreach (PartitionDescriptor partition in ActivePartitionsList)
                {
                    partition.PartitionNumber = partitionNum++;
                }
            }

            // now get size information, to compare to the length of the file we've been given
            if (mVersion > 1)
            {
                // This runs after all partition data is set, so a caller that catches the length
                // mismatch below still has a usable descriptor.
                mHeaderFileLength = ConversionUtil.GetUint(partitonInfo, (partitionInfoOrder.Length * 8) + 8);
                if (mVersion > 2)
                {
                    mSingleCaseId = ConversionUtil.GetUint(partitonInfo, (partitionInfoOrder.Length * 8) + 12);
                }
                // Example: a header length of 16777216 against an actual 12582912 reports 16.00 MB
                // versus 12.00 MB.
                if (mHeaderFileLength != mFileLength)
                {
                    throw new ApplicationException(
                        string.Format(
                            "The file length specified in the file header ({0:F2} MB) is not equal to the actual file length ({1:F2} MB). " +
                            "Data may be missing or corrupt. TDRViewer will proceed with reading the file. " +
                            "Consider transferring the log file from the device again.",
                            mHeaderFileLength / 1024f / 1024f, mFileLength / 1024f / 1024f));
                }                
            }            
        }

        public bool HasPartitionCorruption
        {
            get
            {
                // False when there are no partitions; the loop stops at the first corrupt one.
                bool result = false;

                foreach (PartitionDescriptor partition in Partitions.Values)
                {
                    if (partition.IsCorrupt)
                    {
                        result = true;
                        break;
                    }
                }

                return result;
            }
        }

        public string CorruptPartitionString
        {
            get
            {
                // Comma-separated names of the corrupt partitions in dictionary enumeration order,
                // or an empty string when none are corrupt.
                StringBuilder result = new StringBuilder();

                foreach (PartitionDescriptor partition in Partitions.Values)
                {
                    if (partition.IsCorrupt)
                    {
                        if (result.Length > 0)
                        {
                            result.Append(", ");
                        }

                        result.Append(partition.PartitionName);
                    }
                }

                return result.ToString();
            }
        }
        #endregion
    }
}
