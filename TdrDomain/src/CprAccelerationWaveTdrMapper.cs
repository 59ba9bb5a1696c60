/*
 * Converts a CprAccelerationWave record to and from binary and describes its fields. After the
 * standard header, the body is an 8-byte timestamp, a 4-byte sample count, and then the
 * WaveformData samples as 2-byte values, read and written in that order with a running offset.
 * ByteCount picks the body size from the header's RecordVersion and feeds TotalByteCount.
 * TotalByteCount sizes buffers, supplies the length stamped on write, and is checked on read. The
 * waveform helpers report where samples begin and how far apart they are.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Domain;

namespace TdrDomain
{
    public class CprAccelerationWaveTdrMapper : TdrBase
    {
        #region Constants

        /// <summary>
        /// 12 bytes hold the timestamp and sample count, then 1000 bytes hold 2-byte samples, so
        /// the layout agrees only when WaveformData has 500 entries.
        /// </summary>
        public const int ByteCount_v1 = 12 + 1000;
        #region Derived Table Titles
        /// <summary>
        /// Position of the sample count within the body, just past the 8-byte timestamp.
        /// </summary>
        public const int RecordCountOffset_v1 = 8;
        public const string TdrTitleTimestamp = "Timestamp";
        public const string TdrTitleSampleCount = "Sample Count";
        public const string TdrTitleWaveformData = "Waveform Data";
        #endregion

        #endregion

        #region Instance

        public static byte[] ToBinary(CprAccelerationWave dobj)
        {
            var buf = new byte[TotalByteCount(dobj)];
            ToBinary(dobj, ref buf, 0);

            return buf;
        }

        /// <summary>
        /// When OriginalBinary is set, its bytes are copied verbatim after the header and field
        /// encoding is skipped, so a parsed record is written back as it was read; otherwise the
        /// fields are encoded one after another.
        /// </summary>
        public static void ToBinary(CprAccelerationWave dobj, ref byte[] buf, int offset)
        {
            StandardHeaderTdrMapper.ToBinary(dobj.Header, ref buf, offset);

            var offsetLocal = offset;
            var bordBytes = ConversionUtil.GetBytes(CprAccelerationWaveTdrMapper.TotalByteCount(dobj));

            // The first SIZEOF_UINT bytes of the header just written are replaced with the total
            // record size.
            Buffer.BlockCopy(bordBytes, 0, buf, offsetLocal, ConversionUtil.SIZEOF_UINT);

            offsetLocal = offset + StandardHeaderTdrMapper.TotalByteCount();

            if (dobj.OriginalBinary != null)
            {
                Buffer.BlockCopy(dobj.OriginalBinary, 0, buf, iPlusPlus(ref offsetLocal, dobj.OriginalBinary.Length), dobj.OriginalBinary.Length);
                return;
            }

            const int byteCount = 8;
            Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.Timestamp), 0, buf, iPlusPlus(ref offsetLocal, byteCount), byteCount);
            Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.SampleCount), 0, buf,
                             iPlusPlus(ref offsetLocal, ConversionUtil.SIZEOF_UINT), ConversionUtil.SIZEOF_UINT);

            // Each sample takes SIZEOF_USHORT bytes, and the loop covers the whole array, so the
            // array length decides how many bytes are written.
            for (int i = 0; i < dobj.WaveformData.Length; ++i)
            {
                Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.WaveformData[i]), 0, buf,
                                 iPlusPlus(ref offsetLocal, ConversionUtil.SIZEOF_USHORT), ConversionUtil.SIZEOF_USHORT);
            }
        }

        /// <summary>
        /// offset points at the body, past the header that is passed in. A version above 2 is noted
        /// but still read with the version 1 layout; a length mismatch is also only noted.
        /// </summary>
        public static CprAccelerationWave FromBinary(StandardHeader header, byte[] buf, int offset, MediaRecord mediaRecord)
        {
            var dobj = new CprAccelerationWave();
            try
            {
                dobj.Header = header;

                var recordVersion = header.RecordVersion;
                if (recordVersion > 2)
                {
                    mediaRecord.AddException(new ApplicationException(
                        string.Format("Record version ({0}) greater than current record version. Record version 1 assumed.", recordVersion)));
                }

                if (dobj.Header.Length != TotalByteCount(dobj))
                {
                    mediaRecord.AddException(new ApplicationException(
                        string.Format("Specified record length ({0}) for {1}, does not match expected length ({2}).",
                            dobj.Header.Length, dobj.DisplayName, CprAccelerationWaveTdrMapper.TotalByteCount(dobj))));
                }

                var offsetLocal = offset;

                dobj.Timestamp = ConversionUtil.GetUlong(buf, iPlusPlus(ref offsetLocal, 8));
                dobj.SampleCount = ConversionUtil.GetUint(buf, iPlusPlus(ref offsetLocal, 4));

                for (int i = 0; i < dobj.WaveformData.Length; ++i)
                {
                    dobj.WaveformData[i] = ConversionUtil.GetUshort(buf, iPlusPlus(ref offsetLocal, ConversionUtil.SIZEOF_USHORT));
                }
            }
            catch (Exception exc)
            {
                mediaRecord.AddException(exc);
            }

            // Runs in its own try so that the raw body, ByteCount bytes from offset, is still
            // handed to CopyBuffer when field parsing failed part way.
            try
            {
                CopyBuffer(buf, offset, dobj, ByteCount(dobj));
            }
            catch (Exception copyExc)
            {
                mediaRecord.AddException(copyExc);
            }

            return dobj;
        }

        public static CprAccelerationWave FromBinary(byte[] buf, int offset)
        {
            var header = StandardHeaderTdrMapper.FromBinary(buf, offset);
            var mediaRecord = new MediaRecord(buf, MediaStatus.OK, offset);
            return FromBinary(header, buf, offset + StandardHeaderTdrMapper.TotalByteCount(), mediaRecord);
        }

        /// <summary>
        /// Offsets are measured in the buffer ToBinary produces and begin after the header
        /// descriptors. Only the first maxLeadRecords samples are listed, each with Count as its
        /// 1-based index and TotalCount as the full sample count. For example, maxLeadRecords 3 on
        /// 500 samples yields Count 1 to 3, each with TotalCount 500. A value of zero or less never
        /// matches the break test, so every sample is listed.
        /// </summary>
        public static List<BinaryDescriptor> GetBinaryDescriptor(CprAccelerationWave dobj, int maxLeadRecords)
        {
            var buf = ToBinary(dobj);
            var elapsedTime = dobj.Header.ElapsedTime;

            var bdList = StandardHeaderTdrMapper.GetBinaryDescriptor(dobj.Header);

            var offset = BinaryDescriptor.TotalByteCount(bdList);

            bdList.Add(BinaryDescriptor.GetDescriptor(TdrTitleTimestamp, buf, iPlusPlus(ref offset, 8), 8, dobj.Timestamp, elapsedTime));
            bdList.Add(BinaryDescriptor.GetDescriptor(TdrTitleSampleCount, buf, iPlusPlus(ref offset, 4), 4, dobj.SampleCount, elapsedTime));

            for (int i = 0; i < dobj.WaveformData.Length; ++i)
            {
                var bd = BinaryDescriptor.GetDescriptor(TdrTitleWaveformData, buf, offset, 2, dobj.WaveformData[i], elapsedTime);
                bd.Count = i + 1;
                bd.TotalCount = dobj.WaveformData.Length;

                bdList.Add(bd);

                offset += 2;

                if (i == (maxLeadRecords - 1))
                    break;
            }

            return bdList;
        }

        /// <summary>
        /// The argument must be a CprAccelerationWave, because any other type makes the as-cast
        /// yield null before WaveformOffset is read. This method and GetWaveformDataStart both
        /// return the single WaveformOffset.
        /// </summary>
        public static int[] GetWaveformOffsets(DomainBase dobjBase)
        {
            var dobj = dobjBase as CprAccelerationWave;

            return new int[] {dobj.WaveformOffset};
        }

        public static int[] GetWaveformDataStart(DomainBase dobjBase)
        {
            var dobj = dobjBase as CprAccelerationWave;

            return new int[] {dobj.WaveformOffset};
        }

        /// <summary>
        /// Samples are SIZEOF_USHORT bytes apart, matching how ToBinary writes them.
        /// </summary>
        public static int[] GetWaveformByteIncrement(DomainBase dobjBase)
        {
            return new int[] { ConversionUtil.SIZEOF_USHORT };
        }

        /// <summary>
        /// Position of the sample count from the record start: header size plus 8 for version 1,
        /// while any other version yields just the header size.
        /// </summary>
        public static int RecordCountOffset(CprAccelerationWave dobj)
        {
            var count_version_offset = 0;

            var version = dobj.Header.RecordVersion;
            if (version == 1)
                count_version_offset = RecordCountOffset_v1;

            return StandardHeaderTdrMapper.TotalByteCount() + count_version_offset;
        }

        /// <summary>
        /// The sample count field is stored as a uint.
        /// </summary>
        public static int RecordCountBytes(CprAccelerationWave dobj)
        {
            return ConversionUtil.SIZEOF_UINT;
        }

        public static int TotalByteCount(CprAccelerationWave dobj)
        {
            return StandardHeaderTdrMapper.TotalByteCount() + ByteCount(dobj);
        }

        /// <summary>
        /// Every version, including unknown ones, maps to the version 1 body size.
        /// </summary>
        public static int ByteCount(CprAccelerationWave dobj)
        {
            int byteCount = 0;

            int version = dobj.Header.RecordVersion;
            switch (version)
            {
                case 1:
                    byteCount = ByteCount_v1;
                    break;

                default:
                    byteCount = ByteCount_v1;
                    break;
            }

            return byteCount;
        }

        #endregion
    }
}
