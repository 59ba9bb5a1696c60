using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using DataTransfer;
using Domain;
using Platform;

namespace DataSource
{
    public delegate void MessageDelegate(string message, string title);
    public delegate void ReadRecordDelegate(DtoDataRecord ddr);

    /// <summary>
    /// Reads a whole TDP file: the header version in the first 4 bytes, the partition table after
    /// it, then each active partition's records, chained by 20-byte preamble links. Records are
    /// numbered from 1 in the order read; ReadCases also groups them into the cases of their
    /// NewCase records.
    /// </summary>
    public class TdpFile
    {
        private const int HeaderSize = 4;

        /// <summary>
        /// Partitions whose records belong to a case; the service logs do not.
        /// </summary>
        private static readonly string[] CasePartitions = { TdpFileDescriptor.NameDisclosure, TdpFileDescriptor.NameTwelveLeadSnapshot,
                                                            TdpFileDescriptor.NameContinuousWaveform, TdpFileDescriptor.NameTrend };

        private readonly MessageDelegate mMessage;
        private readonly ReadRecordDelegate mReadRecord;
        private FileStream mFileStream;
        private bool mShowMessages;

        public TdpFile(MessageDelegate message, ReadRecordDelegate readRecord)
        {
            mMessage = message;
            mReadRecord = readRecord;
            RecordNumber = 1;
            DataRecordList = new SortedDictionary<uint, DtoDataRecord>();
            EcgRecordList = new SortedDictionary<string, DtoDataRecord>();
        }

        public string DataSourceName { get; private set; }
        public TdpFileDescriptor FileDescriptor { get; private set; }
        public int FileMajorVersion { get; private set; }

        /// <summary>
        /// The number the next record read will get.
        /// </summary>
        public uint RecordNumber { get; private set; }

        public SortedDictionary<ushort, CaseDto> CaseList { get; private set; }
        public SortedDictionary<uint, DtoDataRecord> DataRecordList { get; private set; }
        public SortedDictionary<string, DtoDataRecord> EcgRecordList { get; private set; }
        public SystemCountersDto SystemCounters { get; private set; }
        public DeviceConfigurationDto DeviceConfiguration { get; private set; }
        public FRAMDto FRAM { get; private set; }

        public bool Open(string fileName)
        {
            return Open(fileName, true);
        }

        /// <summary>
        /// Opens the file and reads its header and partition table. A version newer than the
        /// supported ones is read with the latest layout. Returns false when the file cannot be
        /// read or is no TDP file. With showMessages false, warnings are not reported.
        /// </summary>
        public bool Open(string fileName, bool showMessages)
        {
            DataSourceName = fileName;
            mShowMessages = showMessages;
            try
            {
                mFileStream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read);
                byte[] header = new byte[HeaderSize];
                if (mFileStream.Read(header, 0, HeaderSize) != HeaderSize)
                {
                    throw new ApplicationException("The file is too short for a TDP file header");
                }

                try
                {
                    FileDescriptor = new TdpFileDescriptor(header, mFileStream.Length, false);
                }
                catch (ApplicationException ex)
                {
                    // An unsupported version is read as the latest; an invalid header throws again.
                    FileDescriptor = new TdpFileDescriptor(header, mFileStream.Length, true);
                    message(ex.Message, "File Version");
                }
                FileMajorVersion = FileDescriptor.Version;

                byte[] partitionInfo = new byte[FileDescriptor.Version > 0 ? FileDescriptor.BytesAfterHeader : 0];
                mFileStream.Read(partitionInfo, 0, partitionInfo.Length);
                try
                {
                    FileDescriptor.SetPartitionDetails(partitionInfo);
                }
                catch (ApplicationException ex)
                {
                    // The partition details are set before a file length mismatch is reported.
                    message(ex.Message, "File Length");
                }
                return true;
            }
            catch (Exception ex)
            {
                message(String.Format("{0} could not be opened: {1}", fileName, ex.Message), "File Open Error");
                Close();
                return false;
            }
        }

        public void Close()
        {
            if (mFileStream != null)
            {
                mFileStream.Close();
                mFileStream = null;
            }
        }

        /// <summary>
        /// Reads the records of every active partition (the trace log only when trace data is
        /// loaded), then the system counters, current case summary and FRAM records the header
        /// points at. Returns the number of records in error.
        /// </summary>
        public int ReadRecords()
        {
            int errors = 0;
            foreach (PartitionDescriptor partition in FileDescriptor.ActivePartitionsList)
            {
                if (partition.PartitionName == TdpFileDescriptor.NameDefibTrace && !TdrProperties.LoadDefibTraceData)
                {
                    continue;
                }
                MediaInterface media = MediaInterfaceFactory.GetMediaInterface(mFileStream, DataSourceName, FileDescriptor, partition, 0);
                errors += readPartition(media, partition);
            }

            SystemCounters = readRecordAt(FileDescriptor.SystemCounters, ref errors) as SystemCountersDto;
            readRecordAt(FileDescriptor.CurrentCaseSummary, ref errors);
            FRAM = readRecordAt(FileDescriptor.FRAM, ref errors) as FRAMDto;
            DeviceConfiguration = DataRecordList.Values.OfType<DeviceConfigurationDto>().LastOrDefault();
            return errors;
        }

        /// <summary>
        /// Reads the records, then makes a case of each NewCase record and adds to it the records of
        /// the case partitions that carry its case list id.
        /// </summary>
        public int ReadCases()
        {
            int errors = ReadRecords();

            CaseList = new SortedDictionary<ushort, CaseDto>();
            foreach (NewCaseDto newCaseDto in DataRecordList.Values.OfType<NewCaseDto>())
            {
                CaseList[newCaseDto.Header.CaseListId] = new CaseDto(newCaseDto);
            }

            foreach (DtoDataRecord ddr in DataRecordList.Values)
            {
                CaseDto caseDto;
                if (!(ddr is CaseListIndexDto) && CasePartitions.Contains(ddr.PartitionName) &&
                    CaseList.TryGetValue(ddr.Header.CaseListId, out caseDto))
                {
                    caseDto.AddEvent(ddr.RecordNumber, ddr);
                    if (ddr is CaseSummaryDto)
                    {
                        caseDto.CaseSummaryDto = ddr as CaseSummaryDto;
                    }
                }
            }
            return errors;
        }

        /// <summary>
        /// Reads from the partition's first record until its end of data. A circular partition
        /// ends when it comes back to a record already read.
        /// </summary>
        private int readPartition(MediaInterface media, PartitionDescriptor partition)
        {
            int errors = 0;
            uint count = 0;
            HashSet<long> linkOffsets = new HashSet<long>();

            while (true)
            {
                MediaRecord mediaRecord = media.ReadRecord();
                if ((mediaRecord.DataBuffer == null && !mediaRecord.HasExceptions) || !linkOffsets.Add(mediaRecord.MediaLinkOffset))
                {
                    break;
                }

                if (addRecord(mediaRecord))
                {
                    errors++;
                }

                if (mediaRecord.DataBuffer == null || mediaRecord.Status == MediaStatus.FileEnd || mediaRecord.Status == MediaStatus.DataCorruption)
                {
                    break;
                }

                if (++count >= TdrProperties.MaxDataRecords)
                {
                    message(String.Format("Maximum of {0} records were read in partion {1}. This may be caused by a Preamble pointer error. Modify the Max Record setting to read more records.", count, partition.PartitionName), "Max Records Reached");
                    break;
                }
            }
            return errors;
        }

        /// <summary>
        /// Reads the record whose header starts at the file offset; 0 means there is none.
        /// </summary>
        private DtoDataRecord readRecordAt(uint offset, ref int errors)
        {
            if (offset == 0 || offset == PartitionDescriptor.EmptyPartitionFlag || offset >= mFileStream.Length)
            {
                return null;
            }

            byte[] length = new byte[4];
            mFileStream.Seek(offset, SeekOrigin.Begin);
            mFileStream.Read(length, 0, length.Length);
            byte[] buffer = new byte[Math.Min(ConversionUtil.GetUint(length, 0), mFileStream.Length - offset)];
            mFileStream.Seek(offset, SeekOrigin.Begin);
            mFileStream.Read(buffer, 0, buffer.Length);

            MediaRecord mediaRecord = new MediaRecord(null, buffer, MediaStatus.Good, offset, null, offset);
            uint recordNumber = RecordNumber;
            if (addRecord(mediaRecord))
            {
                errors++;
            }
            return DataRecordList.ContainsKey(recordNumber) ? DataRecordList[recordNumber] : null;
        }

        /// <summary>
        /// Turns the media record into its DTO and lists it; a record that cannot be decoded is
        /// kept as unknown raw data. Returns true when the record is in error.
        /// </summary>
        private bool addRecord(MediaRecord mediaRecord)
        {
            DtoDataRecord ddr;
            try
            {
                ddr = DtoObjectFactory.GetDtoObject(null, mediaRecord);
            }
            catch (Exception ex)
            {
                mediaRecord.AddException(ex);
                ddr = new UnknownRecordDto(mediaRecord.DataBuffer);
                ddr.MediaRecord = new MediaRecordDto(mediaRecord);
            }
            if (ddr == null)
            {
                return false;
            }

            ddr.RecordNumber = RecordNumber++;
            DataRecordList.Add(ddr.RecordNumber, ddr);
            ddr.GetPayloadDetails(EcgRecordList);
            ddr.GetConfigurations();

            if (mReadRecord != null)
            {
                mReadRecord(ddr);
            }
            return ddr.MediaRecord.HasExceptions;
        }

        private void message(string text, string title)
        {
            if (mShowMessages && mMessage != null)
            {
                mMessage(text, title);
            }
        }
    }
}
