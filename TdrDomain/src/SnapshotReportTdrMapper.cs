using System;
using System.Collections.Generic;
using Domain;

namespace TdrDomain
{
    /// <summary>
    /// Represents the SnapshotReportTdrMapper class
    /// </summary>
    public class SnapshotReportTdrMapper : TdrBase
    {
        #region Record byte counts
        /// <summary>
        /// Total number of bytes in record locals for record version 1
        /// </summary>
        public const int ByteCount_v1 = 4      // DeviceEventCode       4 UINT32
                                        + 72   // Snapshot ID          36 UNICODE16
                                        + 1    // Snapshot Type         1 UINT8
                                        + 1    // Patient Mode          1 UINT8
                                        + 20   // Snapshot String      10 UNICODE16
                                        + 2    // HeaderData1           2 UINT16
                                        + 2    // HeaderData2           2 UINT16
                                        + 2    // HeaderData3           2 UINT16
                                        + 4    // PreEventSampleTime    4 UINT32
                                        + 2    // ChartSpeed            2 UINT16
                                        + BytesAfterTrend_v1;

        /// <summary>
        /// Total number of bytes in record locals for record version 2
        /// </summary>
        public const int ByteCount_v2 = ByteCount_v1
                                        + 2     // SyncState 1 UINT8, Padding2 1 UINT8
                                        + 12;   // Waveform1Offset, Waveform2Offset, Waveform3Offset  4 UINT32 each

        /// <summary>
        /// Total number of bytes in record locals for record version 3
        /// </summary>
        public const int ByteCount_v3 = ByteCount_v2;

        /// <summary>
        /// Total number of bytes in record locals for record version 4
        /// </summary>
        public const int ByteCount_v4 = ByteCount_v3;

        /// <summary>
        /// Total number of bytes in record locals for record version 5
        /// </summary>
        public const int ByteCount_v5 = ByteCount_v4;

        /// <summary>
        /// Total number of bytes in record locals for record version 6
        /// </summary>
        public const int ByteCount_v6 = ByteCount_v5
                                        + 4;   // EcgLeadLabels 1 UINT8, NotchSetting 1 UINT8, Padding 2 UINT16

        /// <summary>
        /// Total number of bytes in record locals for record version 7
        /// </summary>
        public const int ByteCount_v7 = ByteCount_v6
                                        + 4;   // Waveform4Offset 4 UINT32

        /// <summary>
        /// Total number of bytes in record locals for record version 8
        /// </summary>
        public const int ByteCount_v8 = ByteCount_v7;

        /// <summary>
        /// Total number of bytes in record locals for record version 9
        /// </summary>
        public const int ByteCount_v9 = ByteCount_v8
                                        - 48;  // Snapshot ID stored as 24 ASCII bytes instead of 72 Unicode bytes

        /// <summary>
        /// Total number of bytes in record locals for record version 10
        /// </summary>
        public const int ByteCount_v10 = ByteCount_v9;

        /// <summary>
        /// Total number of bytes in record locals for record version 11
        /// </summary>
        public const int ByteCount_v11 = ByteCount_v10
                                         + 12   // Snapshot ID stored as 36 ASCII bytes
                                         + 36;  // UniqueCaseId 36 ASCII
        #endregion Record byte counts

        #region Bytes after Trend count
        /// <summary>
        /// Number of bytes that occur after Trend data in the record for record version 1
        /// </summary>
        public const int BytesAfterTrend_v1 = 2   // Waveform count           2 UINT16
                                            + 2;  // Padding                  2 UINT16
        /// <summary>
        /// Number of bytes that occur after Trend data in the record for record version 2
        /// </summary>
        public const int BytesAfterTrend_v2 =  BytesAfterTrend_v1 
                                            + 4   // Waveform1Offset           4 UINT32
                                            + 4   // Waveform2Offset           4 UINT32
                                            + 4;  // Waveform3Offset           4 UINT32

        /// <summary>
        /// Number of bytes that occur after Trend data in the record for record version 3
        /// </summary>
        public const int BytesAfterTrend_v3 = BytesAfterTrend_v2;

        /// <summary>
        /// Number of bytes that occur after Trend data in the record for record version 4
        /// </summary>
        public const int BytesAfterTrend_v4 = BytesAfterTrend_v3;

        /// <summary>
        /// Number of bytes that occur after Trend data in the record for record version 5
        /// </summary>
        public const int BytesAfterTrend_v5 = BytesAfterTrend_v2; //same as version 2

        /// <summary>
        /// Number of bytes that occur after Trend data in the record for record version 6
        /// </summary>
        public const int BytesAfterTrend_v6 = BytesAfterTrend_v5; //same as version 5

        /// <summary>
        /// Number of bytes that occur after Trend data in the record for record version 7
        /// </summary>
        public const int BytesAfterTrend_v7 = BytesAfterTrend_v6
                                            + 4;  // Waveform4Offset           4 UINT32
        /// <summary>
        /// Number of bytes that occur after Trend data in the record for record version 8
        /// </summary>
        public const int BytesAfterTrend_v8 = BytesAfterTrend_v7;
        /// <summary>
        /// Number of bytes that occur after Trend data in the record for record version 9
        /// </summary>
        public const int BytesAfterTrend_v9 = BytesAfterTrend_v8;
        /// <summary>
        /// Number of bytes that occur after Trend data in the record for record version 10
        /// </summary>
        public const int BytesAfterTrend_v10 = BytesAfterTrend_v9;
        /// <summary>
        /// Number of bytes that occur after Trend data in the record for record version 11
        /// </summary>
        public const int BytesAfterTrend_v11 = BytesAfterTrend_v10;
        #endregion
        #region Binary Descriptor Titles
        /// <summary>
        /// Binary descriptor title
        /// </summary>
        public const string TdrTitleXidTriggerCode = "XID Trigger Code";
        /// <summary>
        /// Binary descriptor title
        /// </summary>
        public const string TdrTitleSnapshotId = "Snapshot ID";
        /// <summary>
        /// Binary descriptor title
        /// </summary>
        public const string TdrTitleUniqueCaseId = "Unique Case ID";
        /// <summary>
        /// Binary descriptor title
        /// </summary>
        public const string TdrTitleSnapshotType = "Snapshot Type";
        /// <summary>
        /// Binary descriptor title
        /// </summary>
        public const string TdrTitlePatientMode = "Patient Mode";
        /// <summary>
        /// Binary descriptor title
        /// </summary>
        public const string TdrTitleSnapshotString = "Snapshot String";
        /// <summary>
        /// Binary descriptor title
        /// </summary>
        public const string TdrTitleHeaderData1 = "Header Data 1";
        /// <summary>
        /// Binary descriptor title
        /// </summary>
        public const string TdrTitleHeaderData2 = "Header Data 2";
        /// <summary>
        /// Binary descriptor title
        /// </summary>
        public const string TdrTitleHeaderData3 = "Header Data 3";
        /// <summary>
        /// Binary descriptor title
        /// </summary>
        public const string TdrTitleEcgLeadLabels = "ECG Lead Labels";
        /// <summary>
        /// Binary descriptor title
        /// </summary>
        public const string TdrTitleNotchSetting = "Notch Setting";
        /// <summary>
        /// Binary descriptor title
        /// </summary>
        public const string TdrTitlePreEventSampleTime = "Pre-Event Sample Time";
        /// <summary>
        /// Binary descriptor title
        /// </summary>
        public const string TdrTitleChartSpeed = "Chart Speed";
        /// <summary>
        /// Binary descriptor title
        /// </summary>
        public const string TdrTitleSyncState = "Sync State";
        /// <summary>
        /// Binary descriptor title
        /// </summary>
        public const string TdrTitleWaveformCount = "Waveform Count";
        /// <summary>
        /// Binary descriptor title
        /// </summary>
        public const string TdrTitleWaveform1Offset = "Waveform 1 Offset";
        /// <summary>
        /// Binary descriptor title
        /// </summary>
        public const string TdrTitleWaveform2Offset = "Waveform 2 Offset";
        /// <summary>
        /// Binary descriptor title
        /// </summary>
        public const string TdrTitleWaveform3Offset = "Waveform 3 Offset";
        /// <summary>
        /// Binary descriptor title
        /// </summary>
        public const string TdrTitleWaveform4Offset = "Waveform 4 Offset";
        /// <summary>
        /// Binary descriptor title
        /// </summary>
        public const string TdrTitlePadding = "Padding";
        #endregion

        #region BinaryToDomain

        #region ToBinary
        

        /// <summary>
        /// ToBinary converter
        /// </summary>
        /// <param name="dobj">to convert</param>
        /// <param name="dataExceptions">Exceptions encountered returned here. Defaults applied.</param>
        /// <returns>byte[]</returns>
        public static byte[] ToBinary(SnapshotReport dobj, ref List<Exception> dataExceptions)
        {
            // The buffer is sized from the record's full length (header, locals, trend and every
            // waveform), passed through GetBinarySize. The two-argument overload then fills it
            // starting at offset 0.
            byte[] buf = new byte[dobj.GetBinarySize(TotalByteCount( dobj))];
            dataExceptions = ToBinary(dobj, ref buf, 0);
            return buf;
        }

        /// <summary>
        /// ToBinary converter
        /// </summary>
        /// <param name="dobj">to convert</param>
        /// <param name="buf">out byte[]</param>
        /// <param name="offset">int</param>
        /// <returns>List of exceptions encountered</returns>
        public static List<Exception> ToBinary(SnapshotReport dobj, ref byte[] buf, int offset)
        {
            var exceptions = new List<Exception>();
            try
            {
                StandardHeaderTdrMapper.ToBinary(dobj.Header, ref buf, offset);

                int pos = offset + StandardHeaderTdrMapper.TotalByteCount();

                // When the record came from FromBinary, OriginalBinary holds the record locals
                // without the trend bytes. The rebuild copies those bytes back verbatim and
                // re-serializes only the trend and the waveforms. Any edits to scalar properties
                // are therefore not written on this path.
                if (dobj.OriginalBinary != null)
                {
                    // For example, in version 2 ByteCount is 128 and BytesAfterTrend is 16. So the
                    // first 112 bytes of OriginalBinary go before the trend and the last 16 go
                    // after it.
                    int offsetAfterTrend = BytesAfterTrend(dobj);
                    // Catch-all, copy everything during rebuild from original binary --
                    Buffer.BlockCopy(
                        dobj.OriginalBinary, 0,
                        buf, iPlusPlus(ref pos, ByteCount(dobj) - offsetAfterTrend),
                        ByteCount(dobj) - offsetAfterTrend);

                    // The trend block sits between the two copied slices. Its length depends on
                    // the record, so pos must advance by the trend size before the tail slice is
                    // copied.
                    TrendDataElementTdrMapper.ToBinary(dobj.Trend, ref buf, iPlusPlus(ref pos,
                        TrendDataElementTdrMapper.TotalByteCount(dobj)));

                    // The tail slice starts in OriginalBinary where the first slice ended. In the
                    // buffer it lands right after the trend, so it holds the waveform count,
                    // padding and any waveform offsets.
                    Buffer.BlockCopy(
                        dobj.OriginalBinary, ByteCount(dobj) - offsetAfterTrend,
                        buf, iPlusPlus(ref pos, offsetAfterTrend),
                        offsetAfterTrend);

                    // From version 2 on, waveform positions come from the stored offsets, not from
                    // the running position. They are used as direct indexes into buf, with no
                    // added base offset.
                    if (dobj.Header.RecordVersion > 1)
                    {
                        pos = (int) dobj.Waveform1Offset;
                    }
                    // The loop reads Waveforms by WaveformCount, so the array must hold at least
                    // that many entries.
                    for (int i = 0; i < dobj.WaveformCount; i++)
                    {
                        List<System.Exception> tempDataExceptions = WaveformDataElementTdrMapper.ToBinary(
                            dobj.Waveforms[i],
                            ref buf,
                            pos);
                        if (tempDataExceptions != null)
                        {
                            exceptions.AddRange(tempDataExceptions);
                        }
                        // Only four offsets exist, so for a fifth index pos is left unchanged.
                        // FromBinary never produces a count above 4.
                        if (dobj.Header.RecordVersion > 1)
                        {
                            switch (i)
                            {
                                case 0:
                                    pos = (int)dobj.Waveform2Offset;
                                    break;
                                case 1:
                                    pos = (int)dobj.Waveform3Offset;
                                    break;
                                case 2:
                                    pos = (int)dobj.Waveform4Offset;
                                    break;
                                default:
                                    break;
                            }

                        }
                        else
                        {
                            // Version 1 has no offset table, so its waveforms are packed back to
                            // back right after one another.
                            pos += WaveformDataElementTdrMapper.TotalByteCount(dobj.Waveforms[i]);
                        }
                    }
                    // The catch-all path returns here. The field-by-field rebuild below runs only
                    // when there is no original binary.
                    return exceptions;
                }
                // There is no original binary -- rebuild from scratch

                // Device Event Code
                Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.DeviceEventCode), 0, buf, iPlusPlus(ref pos, 4), 4);
                // The Snapshot ID width follows the record version. Versions 11 and up use 36
                // ASCII bytes, 9–10 use 24 ASCII bytes, and older versions use 36 UTF-16
                // characters in 72 bytes. FromBinary and GetBinaryDescriptor must branch on the
                // same thresholds, or every later field shifts.
                if (dobj.Header.RecordVersion > 10)
                {
                    // Snapshot ID Ascii
                    Buffer.BlockCopy(ConversionUtil.GetAsciiBytes(dobj.SnapshotId, 36), 0, buf, iPlusPlus(ref pos, 36), 36);
                }
                else if (dobj.Header.RecordVersion > 8)
                {
                    // Snapshot ID Ascii
                    Buffer.BlockCopy(ConversionUtil.GetAsciiBytes(dobj.SnapshotId, 24), 0, buf, iPlusPlus(ref pos, 24), 24);
                }
                else
                {
                    // Snapshot ID Unicode
                    Buffer.BlockCopy(ConversionUtil.GetUnicodeBytes(dobj.SnapshotId, 36), 0, buf, iPlusPlus(ref pos, 72), 72);
                }

                // Snapshot Type
                buf[iPlusPlus(ref pos, 1)] = dobj.SnapshotType;

                // Patient Mode
                buf[iPlusPlus(ref pos, 1)] = dobj.PatientMode;

                // Snapshot String
                Buffer.BlockCopy(ConversionUtil.GetUnicodeBytes(dobj.SnapshotString, 10), 0, buf, iPlusPlus(ref pos, 20), 20);
                // The Unique Case ID exists only from version 11. It sits between the Snapshot
                // String and Header Data 1, so it is written in that order even though the
                // byte-count constants list it last.
                if (dobj.Header.RecordVersion > 10)
                {
                    // Unique Case Id
                    Buffer.BlockCopy(ConversionUtil.GetAsciiBytes(dobj.UniqueCaseId, 36), 0, buf, iPlusPlus(ref pos, 36), 36);
                }
                // Header Data 1
                Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.HeaderData1), 0, buf, iPlusPlus(ref pos, 2), 2);

                // Header Data 2
                Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.HeaderData2), 0, buf, iPlusPlus(ref pos, 2), 2);

                // Header Data 3
                Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.HeaderData3), 0, buf, iPlusPlus(ref pos, 2), 2);
                // Version 6 adds four bytes here: ECG lead labels, notch setting and 2 padding
                // bytes. They go before Pre-Event Sample Time, matching the order FromBinary
                // reads.
                if (dobj.Header.RecordVersion > 5)
                {
                    // EcgLeadLabels
                    buf[iPlusPlus(ref pos, 1)] = dobj.EcgLeadLabels;

                    // NotchSetting
                    buf[iPlusPlus(ref pos, 1)] = dobj.NotchSetting;

                    // Padding
                    Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.Padding1), 0, buf, iPlusPlus(ref pos, 2), 2);
                }

                // Pre-Event Sample Time
                Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.PreEventSampleTime), 0, buf, iPlusPlus(ref pos, 4), 4);

                // Chart Speed
                Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.ChartSpeed), 0, buf, iPlusPlus(ref pos, 2), 2);
                // Sync State and its padding byte exist from version 2. They are the last locals
                // before the trend block.
                if (dobj.Header.RecordVersion > 1)
                {
                    // Sync State
                    buf[iPlusPlus(ref pos, 1)] = dobj.SyncState;

                    // Padding
                    buf[iPlusPlus(ref pos, 1)] = dobj.Padding2;
                }

                // Trend
                TrendDataElementTdrMapper.ToBinary(dobj.Trend, ref buf, iPlusPlus(ref pos, TrendDataElementTdrMapper.TotalByteCount(dobj)));

                // Waveform Count
                Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.WaveformCount), 0, buf, iPlusPlus(ref pos, 2), 2);

                // Padding
                Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.Padding3), 0, buf, iPlusPlus(ref pos, 2), 2);

                // There's more data in the file to write from this point.
                if (dobj.Header.RecordVersion > 1)
                {
                    // Waveform 1 Offset
                    Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.Waveform1Offset), 0, buf, iPlusPlus(ref pos, 4), 4);

                    // Waveform 2 Offset
                    Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.Waveform2Offset), 0, buf, iPlusPlus(ref pos, 4), 4);

                    // Waveform 3 Offset
                    Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.Waveform3Offset), 0, buf, iPlusPlus(ref pos, 4), 4);

                    // The fourth waveform offset exists only from version 7. Earlier versions
                    // carry three offsets, which fits their 16-byte after-trend size.
                    if (dobj.Header.RecordVersion > 6)
                    {
                        // Waveform 4 Offset
                        Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.Waveform4Offset), 0, buf, iPlusPlus(ref pos, 4), 4);
                    }


                    // After the offset table, writing jumps to the first waveform's stored offset.
                    // Any gap between the table and the waveform data is left as zeros from the
                    // new buffer.
                    pos = (int)dobj.Waveform1Offset;
                }

                // Waveforms
                for (int i = 0; i < dobj.WaveformCount; i++)
                {
                    List<System.Exception> tempDataExceptions = WaveformDataElementTdrMapper.ToBinary(
                        dobj.Waveforms[i],
                        ref buf,
                        pos);
                    if (tempDataExceptions != null)
                    {
                        exceptions.AddRange(tempDataExceptions);
                    }
                    // Same stepping rule as the rebuild path: stored offsets from version 2,
                    // back-to-back packing in version 1.
                    if (dobj.Header.RecordVersion > 1)
                    {
                        switch (i)
                        {
                            case 0:
                                pos = (int)dobj.Waveform2Offset;
                                break;
                            case 1:
                                pos = (int)dobj.Waveform3Offset;
                                break;
                            case 2:
                                pos = (int)dobj.Waveform4Offset;
                                break;
                            default:
                                break;
                        }

                    }
                    else
                    {
                        pos += WaveformDataElementTdrMapper.TotalByteCount(dobj.Waveforms[i]);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception stops the write. The buffer is returned partly filled and the
                // caller learns of the failure only through this list.
                exceptions.Add(ex);
            }

            return exceptions;

        }
        #endregion ToBinary

        #region FromBinary

        /// <summary>
        /// FromBinary converter
        /// </summary>
        /// <param name="header"></param>
        /// <param name="buf">byte[]</param>
        /// <param name="offset">int</param>
        /// <param name="mediaRecord"></param>
        /// <returns>SnapshotReport</returns>
        public static SnapshotReport FromBinary(StandardHeader header, byte[] buf, int offset, MediaRecord mediaRecord)
        {
            // FromBinary always returns a report. When parsing fails, the error goes to
            // mediaRecord and the fields read so far stay set.
            SnapshotReport report = new SnapshotReport();
            // This records the length of the whole source buffer, not the length of this record.
            report.OriginalBinarySize = buf.Length;
            try
            {
                report.Header = header;
                ushort version = header.RecordVersion;
                // A version above the highest handled value is reported and parsed with the
                // version 1 layout. Versions 12 and below skip this check, and the branches below
                // treat them by the same thresholds as version 11.
                if (version > 12)
                {
                    mediaRecord.AddException(new ApplicationException(string.Format("Record version ({0}) greater than current record version. Record version 1 assumed.", version)));
                    version = 1; //make a guess that new record is a superset of old record.
                }
                // offset here points just past the standard header. The helper overload adds the
                // header size before calling this method.
                int pos = offset;

                // Device Event Code
                report.DeviceEventCode = ConversionUtil.GetUint(buf, iPlusPlus(ref pos, 4));

                // The local version, not Header.RecordVersion, drives this parse. If the version
                // was clamped to 1, the header still keeps the real value, which the waveform
                // stepping and ByteCount use.
                if (version > 10)
                {
                    // Snapshot ID Ascii
                    report.SnapshotId = ConversionUtil.GetAsciiString(buf, iPlusPlus(ref pos, 36), 36);
                }
                else if (version > 8)
                {
                    // Snapshot ID Ascii
                    report.SnapshotId = ConversionUtil.GetAsciiString(buf, iPlusPlus(ref pos, 24), 24);
                }
                else
                {
                    // Snapshot ID Unicode
                    report.SnapshotId = ConversionUtil.GetUnicodeString(buf, iPlusPlus(ref pos, 72), 36);
                }

                // Snapshot Type
                report.SnapshotType = buf[iPlusPlus(ref pos, 1)];

                // Patient Mode
                report.PatientMode = buf[iPlusPlus(ref pos, 1)];

                // Snapshot String
                report.SnapshotString = ConversionUtil.GetUnicodeString(buf, iPlusPlus(ref pos, 20), 10);
                // Unique Case ID is present only from version 11, and it sits between the Snapshot
                // String and Header Data 1.
                if (version > 10)
                {
                    // Unique Case Id
                    report.UniqueCaseId = ConversionUtil.GetAsciiString(buf, iPlusPlus(ref pos, 36), 36);
                }
                // Header Data 1
                report.HeaderData1 = ConversionUtil.GetUshort(buf, iPlusPlus(ref pos, 2));

                // Header Data 2
                report.HeaderData2 = ConversionUtil.GetUshort(buf, iPlusPlus(ref pos, 2));

                // Header Data 3
                report.HeaderData3 = ConversionUtil.GetUshort(buf, iPlusPlus(ref pos, 2));

                // This block mirrors the version 6 fields in ToBinary. The order and widths must
                // stay in step with it.
                if (version > 5)
                {
                    // EcgLeadLabels
                    report.EcgLeadLabels = buf[iPlusPlus(ref pos, 1)];

                    // NotchSetting
                    report.NotchSetting = buf[iPlusPlus(ref pos, 1)];

                    // Padding
                    report.Padding1 = ConversionUtil.GetUshort(buf, iPlusPlus(ref pos, 2));
                }

                // Pre-Event Sample Time
                report.PreEventSampleTime = ConversionUtil.GetUint(buf, iPlusPlus(ref pos, 4));

                // Chart Speed
                report.ChartSpeed = ConversionUtil.GetUshort(buf, iPlusPlus(ref pos, 2));
                // Sync State and its padding byte exist only from version 2.
                if (version > 1)
                {
                    // Sync State
                    report.SyncState = buf[iPlusPlus(ref pos, 1)];

                    // Padding
                    report.Padding2 = buf[iPlusPlus(ref pos, 1)];
                }

                // Trend
                report.Trend = TrendDataElementTdrMapper.FromBinary(buf, iPlusPlus(ref pos, TrendDataElementTdrMapper.TotalByteCount(report)), report, mediaRecord);

                // Waveform Count
                report.WaveformCount = ConversionUtil.GetUshort(buf, iPlusPlus(ref pos, 2));

                // Padding
                report.Padding3 = ConversionUtil.GetUshort(buf, iPlusPlus(ref pos, 2));
                // Versions 2 and up store waveform positions explicitly. Reading continues at
                // Waveform1Offset, not at the end of the offset table.
                if (version > 1)
                {
                    report.Waveform1Offset = ConversionUtil.GetUint(buf, iPlusPlus(ref pos, 4));
                    report.Waveform2Offset = ConversionUtil.GetUint(buf, iPlusPlus(ref pos, 4));
                    report.Waveform3Offset = ConversionUtil.GetUint(buf, iPlusPlus(ref pos, 4));
                    if (version > 6)
                    {
                        report.Waveform4Offset = ConversionUtil.GetUint(buf, iPlusPlus(ref pos, 4));
                    }
                    pos = (int)report.Waveform1Offset;
                }

                // Waveforms
                if (report.WaveformCount <= 4)
                {
                    // With a count of 0, Waveforms stays null. Callers that index it must check
                    // WaveformCount first.
                    if (report.WaveformCount > 0)
                    {
                        report.Waveforms = new WaveformDataElement[report.WaveformCount];
                    }
                    for (int i = 0; i < report.WaveformCount; i++)
                    {
                        report.Waveforms[i] = WaveformDataElementTdrMapper.FromBinary(buf, pos, report, mediaRecord);
                        // This check uses the header version, not the possibly clamped local
                        // version. For a clamped record, the stored offsets are used even though
                        // they were not read.
                        if (report.Header.RecordVersion > 1)
                        {
                            switch (i)
                            {
                                case 0:
                                    pos = (int)report.Waveform2Offset;
                                    break;
                                case 1:
                                    pos = (int)report.Waveform3Offset;
                                    break;
                                case 2:
                                    pos = (int)report.Waveform4Offset;
                                    break;
                                default:
                                    break;
                            }

                        }
                        else
                        {
                            // Version 1 waveforms follow each other directly, so each waveform's
                            // total size moves to the next one.
                            pos += WaveformDataElementTdrMapper.TotalByteCount(report.Waveforms[i]);
                        }
                    }
                }
                else
                {
                    mediaRecord.AddException(new ApplicationException(
                        String.Format("WaveformCount ({0}) is greater than 4. Data record may be corrupt. Waveform data not read; count set to 0.",
                        report.WaveformCount)));
                    report.WaveformCount = 0;
                }

                report.OriginalBinary = new byte[ByteCount(report)];
                int offsetAfterTrend = BytesAfterTrend(report);
                // The first slice runs from the start of the locals up to the trend. For version
                // 7, that is 136 minus 20, or 116 bytes.
                Buffer.BlockCopy(buf, offset, report.OriginalBinary, 0, ByteCount(report) - offsetAfterTrend);
                // The second slice skips the trend in the source by adding its size. It is then
                // placed directly after the first slice, so the trend leaves no gap in
                // OriginalBinary.
                Buffer.BlockCopy(buf, offset + (ByteCount(report) - offsetAfterTrend) +  TrendDataElementTdrMapper.TotalByteCount(report), report.OriginalBinary, ByteCount(report) - offsetAfterTrend, offsetAfterTrend);
            }
            catch (Exception ex)
            {
                // Parse errors are collected, not thrown, so one bad record does not stop the
                // reading of others.
                mediaRecord.AddException(ex);
            }
            return report;
        }

        

        /// <summary>
        /// FromBinaryHelper
        /// 
        /// convenice method to build a domain object from binary and avoid creating a media record in public contexts
        /// </summary>
        /// <param name="buf">byte[]</param>
        /// <param name="offset">int</param>
        /// <returns>SnapshotReport</returns>
        public static SnapshotReport FromBinary(byte[] buf, int offset)
        {
            // The header is parsed from the same buffer, and the record locals start right after
            // its fixed size.
            StandardHeader header = StandardHeaderTdrMapper.FromBinary(buf, offset);
            // This media record exists only to collect exceptions for this call. It is not
            // returned, so those exceptions are not visible to the caller.
            MediaRecord mediaRecord = new MediaRecord(buf, MediaStatus.OkData, offset);
            return FromBinary(header, buf, offset + StandardHeaderTdrMapper.TotalByteCount(), mediaRecord);
        }

        #endregion FromBinary
        #endregion BinaryToDomain

        #region DomainToBinary

        #endregion DomainToBinary

        #region BinaryDescriptor

       /// <summary>
       /// Returns binary ToBinary and its descriptor for data exceptions
       /// </summary>
       /// <param name="dobj"></param>
       /// <param name="dataExceptions"></param>
       /// <returns></returns>
       public static List<BinaryDescriptor> GetBinaryDescriptor(SnapshotReport dobj, ref List<Exception> dataExceptions)
       {
            return GetBinaryDescriptor(dobj, 0, ref dataExceptions);
       }

       /// <summary>
       /// Returns the binary descriptor list, limiting each waveform to maxWaveRecords records (0 for all)
       /// </summary>
       /// <param name="dobj"></param>
       /// <param name="maxWaveRecords"></param>
       /// <param name="dataExceptions"></param>
       /// <returns></returns>
       public static List<BinaryDescriptor> GetBinaryDescriptor(SnapshotReport dobj, int maxWaveRecords, ref List<Exception> dataExceptions)
       {
            // Any list passed in is replaced. Exceptions from ToBinary and from the waveform
            // descriptors end up in this new list.
            dataExceptions = new List<Exception>();
            // The descriptors point into a freshly serialized buffer. When OriginalBinary is set,
            // the shown bytes come from it rather than from the current property values.
            byte[] buf = ToBinary(dobj, ref dataExceptions);
            // Header.ElapsedTime is used as the uid that tags every descriptor in this record,
            // including the trend and waveform entries.
            uint uid = dobj.Header.ElapsedTime;
            List<BinaryDescriptor> descriptor = StandardHeaderTdrMapper.GetBinaryDescriptor(dobj.Header);
            // Field positions continue from the end of the header descriptors. This keeps
            // StartByte relative to the start of the whole record.
            int byteIdx = BinaryDescriptor.TotalByteCount(descriptor);
            descriptor.Add(BinaryDescriptor.GetDescriptor(TdrTitleXidTriggerCode, buf, iPlusPlus(ref byteIdx, 4), 4, dobj.DeviceEventCode, uid));
            // This uses the same Snapshot ID width branches as ToBinary and FromBinary: 36 ASCII
            // bytes, 24 ASCII bytes, or 72 Unicode bytes.
            if (dobj.Header.RecordVersion > 10)
            {
                // SnapshotId ascii
                descriptor.Add(BinaryDescriptor.GetDescriptorAscii(TdrTitleSnapshotId, buf, iPlusPlus(ref byteIdx, 36), 36, dobj.SnapshotId, uid));
            }
            else if (dobj.Header.RecordVersion > 8)
            {
                // SnapshotId ascii
                descriptor.Add(BinaryDescriptor.GetDescriptorAscii(TdrTitleSnapshotId, buf, iPlusPlus(ref byteIdx, 24), 24, dobj.SnapshotId, uid));
            }
            else
            {
                // SnapshotId Unicode
                descriptor.Add(BinaryDescriptor.GetDescriptor(TdrTitleSnapshotId, buf, iPlusPlus(ref byteIdx, 72), 72, dobj.SnapshotId, uid));
            }
            
            descriptor.Add(BinaryDescriptor.GetDescriptor(TdrTitleSnapshotType, buf, iPlusPlus(ref byteIdx, 1), 1, dobj.SnapshotType, uid));
            descriptor.Add(BinaryDescriptor.GetDescriptor(TdrTitlePatientMode, buf, iPlusPlus(ref byteIdx, 1), 1, dobj.PatientMode, uid));
            descriptor.Add(BinaryDescriptor.GetDescriptor(TdrTitleSnapshotString, buf, iPlusPlus(ref byteIdx, 20), 20, dobj.SnapshotString, uid));
            if (dobj.Header.RecordVersion > 10)
            {
                descriptor.Add(BinaryDescriptor.GetDescriptorAscii(TdrTitleUniqueCaseId, buf, iPlusPlus(ref byteIdx, 36), 36, dobj.UniqueCaseId, uid));
            }
            descriptor.Add(BinaryDescriptor.GetDescriptor(TdrTitleHeaderData1, buf, iPlusPlus(ref byteIdx, 2), 2, dobj.HeaderData1, uid));
            descriptor.Add(BinaryDescriptor.GetDescriptor(TdrTitleHeaderData2, buf, iPlusPlus(ref byteIdx, 2), 2, dobj.HeaderData2, uid));
            descriptor.Add(BinaryDescriptor.GetDescriptor(TdrTitleHeaderData3, buf, iPlusPlus(ref byteIdx, 2), 2, dobj.HeaderData3, uid));
            if (dobj.Header.RecordVersion > 5)
            {
                descriptor.Add(BinaryDescriptor.GetDescriptor(TdrTitleEcgLeadLabels, buf, iPlusPlus(ref byteIdx, 1), 1, dobj.EcgLeadLabels, uid));
                descriptor.Add(BinaryDescriptor.GetDescriptor(TdrTitleNotchSetting, buf, iPlusPlus(ref byteIdx, 1), 1, dobj.NotchSetting, uid));
                descriptor.Add(BinaryDescriptor.GetDescriptor(TdrTitlePadding, buf, iPlusPlus(ref byteIdx, 2), 2, dobj.Padding1, uid));
            }
            descriptor.Add(BinaryDescriptor.GetDescriptor(TdrTitlePreEventSampleTime, buf, iPlusPlus(ref byteIdx, 4), 4, dobj.PreEventSampleTime, uid));
            descriptor.Add(BinaryDescriptor.GetDescriptor(TdrTitleChartSpeed, buf, iPlusPlus(ref byteIdx, 2), 2, dobj.ChartSpeed, uid));
            if (dobj.Header.RecordVersion > 1)
            {
                descriptor.Add(BinaryDescriptor.GetDescriptor(TdrTitleSyncState, buf, iPlusPlus(ref byteIdx, 1), 1, dobj.SyncState, uid));
                descriptor.Add(BinaryDescriptor.GetDescriptor(TdrTitlePadding, buf, iPlusPlus(ref byteIdx, 1), 1, dobj.Padding2, uid));
            }

            // Add the TrendDataElement Binary Descriptor list and adjust it to the overall position and uid.
            List<BinaryDescriptor> trendDescriptor = TrendDataElementTdrMapper.GetBinaryDescriptor(dobj.Trend);
            // Trend descriptors are numbered from 0 within the trend. They are shifted to the
            // trend's place in the record and re-tagged with this record's uid.
            foreach (BinaryDescriptor b in trendDescriptor)
            {
                b.StartByte += byteIdx;
                b.Uid = uid;
                descriptor.Add(b);
            }
            // The trend size is added separately because the loop above adjusts only the trend
            // entries, not byteIdx.
            byteIdx +=  TrendDataElementTdrMapper.TotalByteCount(dobj);

            descriptor.Add(BinaryDescriptor.GetDescriptor(TdrTitleWaveformCount, buf, iPlusPlus(ref byteIdx, 2), 2, dobj.WaveformCount, uid));
                       descriptor.Add(BinaryDescriptor.GetDescriptor(TdrTitlePadding, buf, iPlusPlus(ref byteIdx, 2), 2, dobj.Padding3, uid));
            if (dobj.Header.RecordVersion > 1)
            {
                descriptor.Add(BinaryDescriptor.GetDescriptor(TdrTitleWaveform1Offset, buf, iPlusPlus(ref byteIdx, 4), 4, dobj.Waveform1Offset, uid));
                descriptor.Add(BinaryDescriptor.GetDescriptor(TdrTitleWaveform2Offset, buf, iPlusPlus(ref byteIdx, 4), 4, dobj.Waveform2Offset, uid));
                descriptor.Add(BinaryDescriptor.GetDescriptor(TdrTitleWaveform3Offset, buf, iPlusPlus(ref byteIdx, 4), 4, dobj.Waveform3Offset, uid));
                if (dobj.Header.RecordVersion > 6)
                {
                    descriptor.Add(BinaryDescriptor.GetDescriptor(TdrTitleWaveform4Offset, buf, iPlusPlus(ref byteIdx, 4), 4, dobj.Waveform4Offset, uid));
                }
                // From version 2, waveform descriptors start at the stored offset, matching where
                // ToBinary wrote the waveform.
                byteIdx = (int)dobj.Waveform1Offset; //set till start of waveform data
            }
            // Occurrence numbers count waveforms from 1 so that repeated waveform field titles can
            // be told apart.
            int occurance = 1;
            int[] byteIncrements = GetWaveformByteIncrement(dobj);

            for (int i = 0; i < dobj.WaveformCount; i++)
            {
                int numberOfWaveRecords = 0;
                // A maxWaveRecords of 0 means every data record of each waveform is listed. Any
                // other value is passed as the per-waveform count, even if the waveform holds
                // fewer records.
                if (maxWaveRecords == 0)
                {
                    numberOfWaveRecords = dobj.Waveforms[i].NumberOfDataRecords;
                }
                else
                {
                    numberOfWaveRecords = maxWaveRecords;
                }

                // The compression header size and the per-record size let the waveform descriptor
                // find each data record past the compression header.
                var waveformDesc = WaveformDataElementTdrMapper.GetBinaryDescriptor(dobj.Waveforms[i], numberOfWaveRecords, ref dataExceptions, CompressionOffset( dobj.Waveforms[i]), byteIncrements[i]);
                foreach (var b in waveformDesc)
                {
                    // Waveform descriptors are relative to their waveform, so they are shifted by
                    // that waveform's start.
                    b.StartByte += byteIdx;
                    b.Uid = uid;
                    b.Occurrance = occurance;
                    descriptor.Add(b);
                }
                occurance++;

                // This stepping must match ToBinary, or descriptor positions will not line up with
                // the bytes in buf.
                if (dobj.Header.RecordVersion > 1)
                {
                    switch (i)
                        {
                            case 0:
                                byteIdx = (int)dobj.Waveform2Offset;
                                break;
                            case 1:
                                byteIdx = (int)dobj.Waveform3Offset;
                                break;
                            case 2:
                                byteIdx = (int)dobj.Waveform4Offset;
                                break;
                            default:
                                break;
                        }
                }
                else
                {
                    byteIdx += WaveformDataElementTdrMapper.TotalByteCount(dobj.Waveforms[i]);
                }
            }
            return descriptor;

        }
        #endregion BinaryDescriptors

        #region Utilities
        /// <summary>
        /// GetWaveformOffsets
        /// 
        /// </summary>
        /// <param name="dobjBase">SnapshotReport</param>
        /// <returns></returns>
        public static int[] GetWaveformOffsets(DomainBase dobjBase)
        {
            // The argument is expected to be a SnapshotReport. Any other type makes dobj null, and
            // the next line throws.
            var dobj = dobjBase as SnapshotReport;
            int[] offsets = new int[dobj.WaveformCount];
            if (dobj.Header.RecordVersion > 1)
            {
                // The length checks keep this safe when there are fewer than four waveforms. A
                // count of 0 returns an empty array.
                if (offsets.Length > 0)
                    offsets[0] = WaveformDataElementTdrMapper.ByteCount(dobj) + (int)dobj.Waveform1Offset;
                if (offsets.Length > 1)
                    offsets[1] = WaveformDataElementTdrMapper.ByteCount(dobj) + (int)dobj.Waveform2Offset;
                if (offsets.Length > 2)
                    offsets[2] = WaveformDataElementTdrMapper.ByteCount(dobj) + (int)dobj.Waveform3Offset;
                if (offsets.Length > 3)
                    offsets[3] = WaveformDataElementTdrMapper.ByteCount(dobj) + (int)dobj.Waveform4Offset;
            }
            else
            {
                for (int i = 0; i < offsets.Length; i++)
                {
                    offsets[i] = (i == 0) ? ByteCount(dobj) : offsets[i - 1] + WaveformDataElementTdrMapper.TotalByteCount(dobj.Waveforms[i - 1]);
                }                
            }
            return offsets;
        }

        /// <summary>
        /// Since all compression header byte count is currently 4 bytes in length (increment from start of waveform),
        /// we can either process via the specific sub method or return offset to raw data by incrementing current record
        /// </summary>
        /// <param name="waveform"></param>
        /// <returns></returns>
        public static int CompressionOffset(WaveformDataElement waveform)
        {
            // Compression codes 1 and 2 each put a 4-byte header ahead of the raw data. Code 0 and
            // any other value give 0.
            int offset = 0;
            switch (waveform.Compression)
            {
                case 0:
                    offset = 0; //No compression
                    break;
                case 1:
                    offset = 4; //Low pass filter
                    break;
                case 2:
                    offset = 4; //Amplitude Deadband
                    break;
            }
            return offset;
        }
        
        
        /// <summary>
        /// Returns the start of the raw data of each waveform, past its compression header
        /// </summary>
        /// <param name="dobjBase"></param>
        /// <returns></returns>
        public static int[] GetWaveformDataStart(DomainBase dobjBase)
        {
            // For example, a waveform at position 300 with compression code 1 has its raw data
            // starting at 304.
            int[] offsets = GetWaveformOffsets(dobjBase);
            var dobj = dobjBase as SnapshotReport;
            // Both arrays are sized by WaveformCount, and Waveforms must hold that many entries.
            int[] dataStart = new int[dobj.WaveformCount];
            for (int i = 0; i < dataStart.Length; i++)
            {
                dataStart[i] = offsets[i] + CompressionOffset(dobj.Waveforms[i]);
            }
            return dataStart;
        }


        /// <summary>
        /// Returns the data record size of each waveform
        /// </summary>
        /// <param name="dobjBase"></param>
        /// <returns></returns>
        public static int[] GetWaveformByteIncrement(DomainBase dobjBase)
        {
            var dobj = dobjBase as SnapshotReport;
            int[] byteIncrements = new int[dobj.WaveformCount];

            for (int i = 0; i < byteIncrements.Length; i++)
            {
                // DataRecordSize is the step between successive data records of one waveform.
                // GetBinaryDescriptor passes it per waveform.
                byteIncrements[i] = dobj.Waveforms[i].DataRecordSize;
            }
            return byteIncrements;
        }

        /// <summary>
        /// returns the total byte count for the supplied domain record with respect to the record version.
        /// </summary>
        /// <param name="dobj">domain record to process</param>
        /// <returns>byte count</returns>
        public static int TotalByteCount(SnapshotReport dobj)
        {
            // The total is the header, the record locals, the trend, and every waveform. It is
            // used to size the ToBinary buffer, so all these parts must report the sizes they
            // actually write.
            int byteCount = StandardHeaderTdrMapper.TotalByteCount() + ByteCount(dobj) + TrendDataElementTdrMapper.TotalByteCount(dobj);
            for (int i = 0; i < dobj.WaveformCount; i++)
            {
                byteCount += WaveformDataElementTdrMapper.TotalByteCount(dobj.Waveforms[i]);
            }
            return byteCount;
        }

        /// <summary>
        /// returns the total byte count (in record buffer) for this record with respect to the record version.
        /// </summary>
        /// <param name="dobj">domain record to process</param>
        /// <returns>byte count</returns>
        public static int ByteCount(SnapshotReport dobj)
        {
            int byteCount = 0;
            // Versions group by layout. ByteCount_v11 works out to 136, the same as ByteCount_v7
            // (88 + 48), so version 11 sharing the v7 value gives the same size. Version 12 uses
            // the version 11 layout. Versions outside 2–12 fall back to the version 1 size of 114.
            switch (dobj.Header.RecordVersion)
            {
                case 12:
                case 11:
                case 7:
                case 8:
                    byteCount = ByteCount_v7;
                    break;
                case 10:
                case 9:
                    byteCount = ByteCount_v9;
                    break;
                case 6:
                    byteCount = ByteCount_v6;
                    break;
                case 5:
                case 4:
                case 3:
                case 2:
                    byteCount = ByteCount_v2;
                    break;

                default:
                    byteCount = ByteCount_v1;
                    break;
            }
            return byteCount;
        }

        private static int BytesAfterTrend(SnapshotReport dobj)
        {
            int byteCount = 0;
            // Versions 7 and up have 20 bytes after the trend: count, padding and four offsets.
            // Versions 2–6 have 16 bytes, and everything else has 4.
            switch (dobj.Header.RecordVersion)
            {
                case 12:
                case 11:
                case 10:
                case 9:
                case 8:
                case 7:
                    byteCount = BytesAfterTrend_v7;
                    break;
                case 6:
                case 5:
                case 4:
                case 3:
                case 2:
                    byteCount = BytesAfterTrend_v2;
                    break;

                default:
                    byteCount = BytesAfterTrend_v1;
                    break;
            }
            return byteCount;
        }

        /// <summary>
        /// Returns record count offset from start of record
        /// </summary>
        /// <param name="dobj">usually a snapshot record or a requested waveform record</param>
        /// <param name="waveNumber">wave number of 0 thru 3</param>
        /// <returns></returns>
        public static int RecordCountOffset(SnapshotReport dobj, int waveNumber)
        {
            int byteOffset = 0;
            // From version 2, the position comes from the stored offset for waveNumber 0–3. Any
            // other number gives 0 before the record-count offset within the waveform is added.
            if (dobj.Header.RecordVersion > 1)
            {
                switch (waveNumber)
                {
                    case 0:
                        byteOffset = (int)dobj.Waveform1Offset;
                        break;
                    case 1:
                        byteOffset = (int)dobj.Waveform2Offset;
                        break;
                    case 2:
                        byteOffset = (int)dobj.Waveform3Offset;
                        break;
                    case 3:
                        byteOffset = (int)dobj.Waveform4Offset;
                        break;
                    default:
                        break;
                }
            }
            else
            {
                byteOffset = ByteCount(dobj);
                for (int i = 0; i < waveNumber; i++)
                {
                    byteOffset += WaveformDataElementTdrMapper.TotalByteCount(dobj.Waveforms[i]);
                }
            }

            // The returned value is the waveform's position plus the place of the record count
            // inside the waveform element.
            return byteOffset + WaveformDataElementTdrMapper.RecordCountOffset(dobj);
        }

        /// <summary>
        /// a constant size of two bytes per count
        /// </summary>
        /// <param name="dobj">record to process</param>
        /// <returns></returns>
        public static int RecordCountBytes(SnapshotReport dobj)
        {
            // The width of the record-count field is defined by the waveform mapper.
            return WaveformDataElementTdrMapper.RecordCountBytes(dobj);
        }
        #endregion Utilities
    }
}
