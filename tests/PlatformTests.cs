using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Domain;
using Platform;
using Xunit;

namespace Tests
{
    [Collection("TdrByteOrder")]
    public class PlatformTests : IDisposable
    {
        private readonly string mPath = Path.Combine(Path.GetTempPath(), "PlatformTests-" + Guid.NewGuid());

        public PlatformTests()
        {
            TdrProperties.BigEndian = true;
        }

        public void Dispose()
        {
            File.Delete(mPath);
        }

        /// <summary>
        /// A record: its length (u32) then filler bytes numbered from first.
        /// </summary>
        private static byte[] Record(int length, byte first)
        {
            byte[] record = Enumerable.Range(0, length).Select(i => (byte)(first + i)).ToArray();
            Buffer.BlockCopy(ConversionUtil.GetBytes((uint)length), 0, record, 0, 4);
            return record;
        }

        /// <summary>
        /// The 20-byte link before a record in a partition. Status bits are active low: a cleared
        /// bit marks the backward pointer, payload and forward pointer 1 as written.
        /// </summary>
        private static byte[] Link(ushort status, uint length, uint backward, uint forward1, uint forward2 = uint.MaxValue)
        {
            return ConversionUtil.GetBytes(status).Concat(ConversionUtil.GetBytes((ushort)0)).Concat(ConversionUtil.GetBytes(length))
                .Concat(ConversionUtil.GetBytes(backward)).Concat(ConversionUtil.GetBytes(forward1)).Concat(ConversionUtil.GetBytes(forward2)).ToArray();
        }

        private const ushort Written = 0xFFF8;
        private const ushort EndOfDataLink = 0xFFFF;

        [Fact]
        public void FileMediaReadsTheLengthPrefixedRecordsOfATdrFile()
        {
            byte[][] records = { Record(40, 0x10), Record(28, 0x80), Record(60, 0x30) };
            File.WriteAllBytes(mPath, records.SelectMany(r => r).ToArray());

            using (FileStream stream = new FileStream(mPath, FileMode.Open))
            {
                MediaInterface media = new FileMedia(new FileIo(stream));
                List<MediaRecord> read = new List<MediaRecord>();
                for (MediaRecord record = media.ReadRecord(); record.Status != MediaStatus.EndOfData; record = media.ReadRecord())
                {
                    read.Add(record);
                }

                Assert.Equal(records, read.Select(r => r.DataBuffer).ToArray());
                Assert.Equal(new long[] { 0, 40, 68 }, read.Select(r => r.DataBufferOffset).ToArray());
                Assert.All(read, r => Assert.Equal(MediaStatus.OK, r.Status));

                media.SetPosition(0);
                Assert.Equal(MediaStatus.OK, media.NextRecord());
                media.SetBookmark("second");
                Assert.Equal(MediaStatus.OK, media.NextRecord());
                Assert.True(media.GotoBookmark("second"));
                byte[] buffer = new byte[100];
                Assert.Equal(28, media.ReadRecord(buffer, 0));
                Assert.Equal(records[1], buffer.Take(28).ToArray());
                Assert.False(media.GotoBookmark("none"));
            }
        }

        /// <summary>
        /// A version 2 .tdp file: its header names where each partition starts; the records of a
        /// partition are linked by forward pointers relative to the partition start. The disclosure
        /// log holds two records with a gap between them, then an end-of-data link; the circular
        /// 12-lead partition starts reading at its first record offset; a record whose payload is
        /// not marked written is read with an exception.
        /// </summary>
        [Fact]
        public void PartitionMediaReadsTheRecordsOfEachPartitionOfATdpFile()
        {
            const uint disclosureStart = 128, twelveLeadStart = 512, fileLength = 1024;
            byte[] file = new byte[fileLength];
            Action<byte[], long> put = (bytes, at) => Buffer.BlockCopy(bytes, 0, file, (int)at, bytes.Length);

            // header: id word, version 2, nine partitions (start, first record), case summary,
            // system counters, file length
            put(ConversionUtil.GetBytes((ushort)0xC000), 0);
            put(ConversionUtil.GetBytes((ushort)2), 2);
            for (int i = 0; i < 9; i++)
            {
                put(ConversionUtil.GetBytes(uint.MaxValue), 4 + i * 8 + 4);
            }
            put(ConversionUtil.GetBytes(disclosureStart), 4);
            put(ConversionUtil.GetBytes(0u), 8);
            put(ConversionUtil.GetBytes(twelveLeadStart), 12);
            put(ConversionUtil.GetBytes(40u), 16);
            put(ConversionUtil.GetBytes(fileLength), 4 + 72 + 8);

            byte[] first = Record(36, 0x11), second = Record(44, 0x51), twelveLead = Record(30, 0x71), stale = Record(28, 0x91);
            // disclosure log: link at 0, record, 8 bytes gap, link at 72, record, end-of-data link at 136
            put(Link(Written, 36, uint.MaxValue, 64), disclosureStart);
            put(first, disclosureStart + 20);
            put(new byte[] { 0xEE, 0xEE, 0xEE, 0xEE, 0xEE, 0xEE, 0xEE, 0xEE }, disclosureStart + 56);
            put(Link(Written, 44, 0, 128), disclosureStart + 64);
            put(second, disclosureStart + 84);
            put(Link(EndOfDataLink, 0, 0, 0), disclosureStart + 128);
            // 12-lead partition: first record at offset 40, then one not marked written
            put(Link(Written, 30, uint.MaxValue, 90), twelveLeadStart + 40);
            put(twelveLead, twelveLeadStart + 60);
            put(Link(Written | 0x0002, 28, 40, uint.MaxValue, uint.MaxValue), twelveLeadStart + 90);
            put(stale, twelveLeadStart + 110);
            File.WriteAllBytes(mPath, file);

            using (FileStream stream = new FileStream(mPath, FileMode.Open))
            {
                byte[] header = new byte[4];
                stream.Read(header, 0, 4);
                TdpFileDescriptor descriptor = new TdpFileDescriptor(header, stream.Length, false);
                byte[] partitionInfo = new byte[descriptor.BytesAfterHeader];
                stream.Read(partitionInfo, 0, partitionInfo.Length);
                descriptor.SetPartitionDetails(partitionInfo);

                List<PartitionDescriptor> partitions = descriptor.ActivePartitionsList;
                Assert.Equal(new[] { TdpFileDescriptor.NameDisclosure, TdpFileDescriptor.NameTwelveLeadSnapshot }, partitions.Select(p => p.PartitionName).ToArray());
                Assert.Equal(twelveLeadStart, partitions[0].PartitionEnd);

                MediaInterface disclosure = MediaInterfaceFactory.GetMediaInterface(stream, mPath, descriptor, partitions[0], 0);
                Assert.IsType<PartitionMedia>(disclosure);
                MediaRecord one = disclosure.ReadRecord();
                Assert.Equal(first, one.DataBuffer);
                Assert.True(one.HasStorageGap);
                Assert.Equal(new byte[] { 0xEE, 0xEE, 0xEE, 0xEE, 0xEE, 0xEE, 0xEE, 0xEE }, one.GapBuffer);
                MediaRecord two = disclosure.ReadRecord();
                Assert.Equal(second, two.DataBuffer);
                Assert.False(two.HasExceptions);
                Assert.Equal(disclosureStart + 64, two.MediaLinkOffset);
                Assert.Equal(MediaStatus.EndOfData, disclosure.ReadRecord().Status);

                MediaInterface twelveLeads = MediaInterfaceFactory.GetMediaInterface(stream, mPath, descriptor, partitions[1], 0);
                Assert.IsType<CircularPartition>(twelveLeads);
                Assert.Equal(twelveLead, twelveLeads.ReadRecord().DataBuffer);
                MediaRecord notWritten = twelveLeads.ReadRecord();
                Assert.Equal(stale, notWritten.DataBuffer);
                Assert.Equal(MediaStatus.FileEnd, notWritten.Status);
                Assert.Contains(notWritten.Exceptions, e => e.Message.Contains("payload written status is false"));
            }
        }
    }
}
