/*
 * Converts a continuous-waveform record between its domain object and the binary layout, and lists
 * that layout field by field as descriptors. After the standard header comes a 12-byte fixed block
 * (patient mode, padding, three header words, lead labels, notch setting and waveform count) and
 * then one 4-byte offset per waveform. Each waveform element sits at its stored offset and is
 * handled by WaveformDataElementTdrMapper. ToBinary, FromBinary and GetBinaryDescriptor each walk
 * the body with iPlusPlus, so field order and widths must match in all three. Both conversion
 * directions catch their errors and collect them rather than letting them escape.
 */
using System;
using System.Collections.Generic;
using Domain;

namespace TdrDomain
{
    /// <summary>
    /// Static-only mapper that takes iPlusPlus and CopyBuffer from TdrBase; its static
    /// GetWaveformOffsets and GetWaveformByteIncrement hide the same-named base methods rather than
    /// override them.
    /// </summary>
    public class ContinuousWaveformTdrMapper : TdrBase
    {
        #region Record Constants

        /// <summary>
        /// Upper limit on waveforms; FromBinary repeats this value as a local 8 when it checks the
        /// stored count.
        /// </summary>
        public const ushort MaxWaveCount_v1 = 8;
        /// <summary>
        /// 44 bytes: the 12 fixed bytes before the offset table plus 8 slots of 4 bytes. ByteCount
        /// reports this size whatever count is stored.
        /// </summary>
        public const int ByteCount_v1 = 12 + (MaxWaveCount_v1 * 4);

        /// <summary>
        /// Titles for the descriptors built by GetBinaryDescriptor; TdrTitleWaveformOffset gets a
        /// 1-based index appended with no space, as in "Waveform Offset1".
        /// </summary>
        public const string TdrTitlePatientMode = "Patient Mode";
        public const string TdrTitleHeaderData1 = "Header Data 1";
        public const string TdrTitleHeaderData2 = "Header Data 2";
        public const string TdrTitleHeaderData3 = "Header Data 3";
        public const string TdrTitleEcgLeadLabels = "ECG Lead Labels";
        public const string TdrTitleNotchSetting = "Notch Setting";
        public const string TdrTitleWaveformCount = "Waveform Count";
        public const string TdrTitleWaveformOffset = "Waveform Offset";
        public const string TdrTitlePadding = "Padding";

        #endregion


        #region Conversion Routines

        /// <summary>
        /// Convert a Domain ContinuousWaveform object to it's binary TDR format.
        /// </summary>
        /// <param name="dobj">ContinuousWaveform object to convert</param>
        /// <returns>Binary array representing a TDR file</returns>
        public static Byte[] ToBinary(ContinuousWaveform dobj, ref List<Exception> dataExceptions)
        {
            // The buffer size comes from dobj.GetBinarySize applied to TotalByteCount, and the
            // caller's list is replaced by the one the writer returns.
            byte[] buf = new byte[dobj.GetBinarySize(TotalByteCount(dobj))];
            dataExceptions = ToBinary(dobj, ref buf, 0);
            return buf;
        }

        /// <summary>
        /// Convert a Domain ContinuousWaveform object to it's TDR binary format
        /// </summary>
        /// <param name="dobj">ContinuousWaveform Object to convert</param>
        /// <param name="buf">Output buffer</param>
        public static List<Exception> ToBinary(ContinuousWaveform dobj, ref byte[] buf, int offset)
        {
            List<Exception> dataExceptions = new List<Exception>();

            // Any exception stops the write at that field and goes into the returned list, so buf
            // may be only partly filled.
            try
            {
                // Standard Data Header
                StandardHeaderTdrMapper.ToBinary(dobj.Header, ref buf, offset);

                // Main data structure
                int ofst = offset + StandardHeaderTdrMapper.TotalByteCount();

                // For a record read from binary, the stored body bytes are copied back unchanged
                // after the header and only the waveform elements are serialized over them, so
                // changed fixed fields are not written in this branch.
                if (dobj.OriginalBinary != null)
                {
                    System.Buffer.BlockCopy(dobj.OriginalBinary, 0, buf, iPlusPlus(ref ofst, dobj.OriginalBinary.Length), dobj.OriginalBinary.Length);
                    for (int i = 0; i < dobj.WaveformCount; i++)
                    {
                        // Stored offsets are used directly as indexes into buf, without adding
                        // offset or the header size.
                        ofst = (int)dobj.WaveformOffset[i];
                        List<Exception>  eList = WaveformDataElementTdrMapper.ToBinary(dobj.Waveforms[i], ref buf, ofst);
                        if (eList != null)
                        {
                            dataExceptions.AddRange(eList);
                        }
                    }
                }
                else
                {
                    // Patient Mode
                    buf[iPlusPlus(ref ofst, 1)] = dobj.PatientMode;

                    // The padding byte is written back as held on the object, not forced to zero.
                    buf[iPlusPlus(ref ofst, 1)] = dobj.Padding1;

                    // Header data 1
                    System.Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.HeaderData1), 0, buf, iPlusPlus(ref ofst, 2), 2);

                    // Header data 2
                    System.Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.HeaderData2), 0, buf, iPlusPlus(ref ofst, 2), 2);

                    // Header data 3
                    System.Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.HeaderData3), 0, buf, iPlusPlus(ref ofst, 2), 2);

                    // Ecg Lead Labels
                    buf[iPlusPlus(ref ofst, 1)] = dobj.EcgLeadLabels;

                    // Notch Setting
                    buf[iPlusPlus(ref ofst, 1)] = dobj.NotchSetting;

                    // Waveform count
                    System.Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.WaveformCount), 0, buf, iPlusPlus(ref ofst, 2), 2);

                    // Waveform offset
                    for (int i = 0; i < dobj.WaveformCount; i++)
                    {
                        // Only WaveformCount offsets are written; with 3 waveforms the table takes
                        // 12 bytes, not the 32 counted in ByteCount_v1.
                        System.Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.WaveformOffset[i]), 0, buf, iPlusPlus(ref ofst, 4), 4);
                    }
                    // Elements go to their own stored offsets, so the sequential position reached
                    // above is discarded.
                    for (int i = 0; i < dobj.WaveformCount; i++)
                    {
                        ofst = (int)dobj.WaveformOffset[i];
                        List<Exception> eList = WaveformDataElementTdrMapper.ToBinary(dobj.Waveforms[i], ref buf, ofst);
                        if (eList != null)
                        {
                            dataExceptions.AddRange(eList);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                dataExceptions.Add(ex);
            }

            return dataExceptions;
        }

        /// <summary>
        /// Read the Treatise TDR header.
        /// </summary>
        /// <param name="header">Standard Domain Header Object</param>
        /// <param name="buf">Input buffer</param>
        /// <param name="offset">Read offset (in bytes)</param>
        /// <returns>ContinuousWaveform object</returns>
        public static ContinuousWaveform FromBinary(StandardHeader header, Byte[] buf, int offset, MediaRecord mediaRecord)
        {
            ContinuousWaveform dobj = new ContinuousWaveform();
            // Records the length of the whole input buffer, not of this record alone.
            dobj.OriginalBinarySize = buf.Length;

            try
            {
                // Standard Data Header
                dobj.Header = header;

                ushort ver = header.RecordVersion;
                // A version above 2 is reported and treated as 1, and parsing carries on; the
                // layout read below is the same for every version.
                if (ver > 2)
                {
                    mediaRecord.AddException(new ApplicationException(String.Format(
                        "Record version ({0}) greater than current record version. Record version {1} assumed.",
                        ver, (ushort)1)));
                    ver = 1;
                }

                int ofst = offset;

                // Patient mode
                dobj.PatientMode = buf[iPlusPlus(ref ofst, 1)];

                // Padding
                dobj.Padding1 = buf[iPlusPlus(ref ofst, 1)];

                // Header data 1
                dobj.HeaderData1 = ConversionUtil.GetUshort(buf, iPlusPlus(ref ofst, 2));

                // Header data 2
                dobj.HeaderData2 = ConversionUtil.GetUshort(buf, iPlusPlus(ref ofst, 2));

                // Header data 3
                dobj.HeaderData3 = ConversionUtil.GetUshort(buf, iPlusPlus(ref ofst, 2));

                // Ecg Lead Labels
                dobj.EcgLeadLabels = buf[iPlusPlus(ref ofst, 1)];

                // Notch Setting
                dobj.NotchSetting = buf[iPlusPlus(ref ofst, 1)];

                // Waveform Count
                dobj.WaveformCount = ConversionUtil.GetUshort(buf, iPlusPlus(ref ofst, 2));

                // Waveform Offset
                dobj.WaveformOffset = new uint[dobj.WaveformCount];
                // All offsets are read before the count is checked, so an oversized count still
                // reads count*4 bytes here and can throw on a short buffer, which the catch
                // reports.
                for (int i = 0; i < dobj.WaveformCount; i++)
                {
                    dobj.WaveformOffset[i] = ConversionUtil.GetUint(buf, iPlusPlus(ref ofst, 4));
                }

                // Waveform objects
                ushort MaxWaveCount = 8;
                // With a count of 0 no element array is made and the loop is skipped. A count of 9
                // fails this test, is reported and reset to 0, while WaveformOffset keeps its 9
                // entries.
                if (dobj.WaveformCount <= MaxWaveCount)
                {
                    if (dobj.WaveformCount > 0)
                    {
                        dobj.Waveforms = new WaveformDataElement[dobj.WaveformCount];
                    }
                    for (int i = 0; i < dobj.WaveformCount; i++)
                    {
                        // As in ToBinary, the stored offset is an absolute index into buf.
                        ofst = (int)dobj.WaveformOffset[i];
                        dobj.Waveforms[i] = WaveformDataElementTdrMapper.FromBinary(buf, ofst, dobj, mediaRecord);
                    }
                }
                else
                {
                    mediaRecord.AddException(new ApplicationException(String.Format(
                        "WaveformCount ({0}) is greater than {1}. Data record may be corrupt. Waveform data not read; count set to 0.",
                        dobj.WaveformCount, MaxWaveCount)));
                    dobj.WaveformCount = 0;
                }
            }
            catch (Exception ex)
            {
                mediaRecord.AddException(ex);
            }
            // This runs in its own try so the 44-byte body is stored in OriginalBinary even when
            // parsing above failed. A short buffer keeps what exists, and CopyBuffer's exception
            // is reported here.
            try
            {
                CopyBuffer(buf, offset, dobj, ByteCount(dobj));
            }
            catch (Exception ex)
            {
                mediaRecord.AddException(ex);
            }

            return dobj;
        }

        /// <summary>
        /// Parses the standard header at offset, makes a fresh MediaRecord to collect problems, and
        /// starts the body right after the header.
        /// </summary>
        public static ContinuousWaveform FromBinary(Byte[] buf, int offset)
        {
            StandardHeader header = StandardHeaderTdrMapper.FromBinary(buf, offset);
            MediaRecord mediaRecord = new MediaRecord(buf, MediaStatus.OK, (long)offset);
            return FromBinary(header, buf, (offset + StandardHeaderTdrMapper.TotalByteCount()), mediaRecord);
        }

        public static List<BinaryDescriptor> GetBinaryDescriptor(ContinuousWaveform dobj, ref List<Exception> dataExceptions)
        {
            // A limit of 0 means every data record of each waveform is described.
            return GetBinaryDescriptor(dobj, 0, ref dataExceptions);
        }
        public static List<BinaryDescriptor> GetBinaryDescriptor(ContinuousWaveform dobj, int maxWaveRecords, ref List<Exception> dataExceptions)
        {
            dataExceptions = new List<Exception>();

            // ToBinary replaces the list just created with its own, and that list is then passed
            // by ref to each waveform's descriptor call.
            Byte[] data = ToBinary(dobj, ref dataExceptions);

            // Every descriptor gets the header's ElapsedTime as its Uid.
            uint xid = dobj.Header.ElapsedTime;

            List<BinaryDescriptor> desc = StandardHeaderTdrMapper.GetBinaryDescriptor(dobj.Header);
            // Body descriptors start where the header descriptors end and must follow the same
            // order and widths as ToBinary.
            int ofst = BinaryDescriptor.TotalByteCount(desc);
            desc.Add(BinaryDescriptor.GetDescriptor(TdrTitlePatientMode, data, iPlusPlus(ref ofst, 1), 1, dobj.PatientMode, xid));
            desc.Add(BinaryDescriptor.GetDescriptor(TdrTitlePadding, data, iPlusPlus(ref ofst, 1), 1, dobj.Padding1, xid));
            desc.Add(BinaryDescriptor.GetDescriptor(TdrTitleHeaderData1, data, iPlusPlus(ref ofst, 2), 2, dobj.HeaderData1, xid));
            desc.Add(BinaryDescriptor.GetDescriptor(TdrTitleHeaderData2, data, iPlusPlus(ref ofst, 2), 2, dobj.HeaderData2, xid));
            desc.Add(BinaryDescriptor.GetDescriptor(TdrTitleHeaderData3, data, iPlusPlus(ref ofst, 2), 2, dobj.HeaderData3, xid));
            desc.Add(BinaryDescriptor.GetDescriptor(TdrTitleEcgLeadLabels, data, iPlusPlus(ref ofst, 1), 1, dobj.EcgLeadLabels, xid));
            desc.Add(BinaryDescriptor.GetDescriptor(TdrTitleNotchSetting, data, iPlusPlus(ref ofst, 1), 1, dobj.NotchSetting, xid));
            desc.Add(BinaryDescriptor.GetDescriptor(TdrTitleWaveformCount, data, iPlusPlus(ref ofst, 2), 2, dobj.WaveformCount, xid));

            for (int i = 0; i < dobj.WaveformCount; i++)
            {
                desc.Add(
                    BinaryDescriptor.GetDescriptor(
                    String.Format("{0}{1}", TdrTitleWaveformOffset, i + 1),
                    data, iPlusPlus(ref ofst, 4), 4, dobj.WaveformOffset[i], xid));
            }

            // Waveform descriptors come back relative to the element start; they are shifted by
            // the stored offset and numbered with a 1-based occurrence per waveform.
            int occ = 1;
            int[] byteIncr = GetWaveformByteIncrement(dobj);
            for (int i = 0; i < dobj.WaveformCount; i++)
            {
                ofst = (int)dobj.WaveformOffset[i];
                // A limit of 0 selects the waveform's own NumberOfDataRecords; any other value is
                // passed on unchanged for every waveform.
                int maxRecords = (maxWaveRecords == 0 ? dobj.Waveforms[i].NumberOfDataRecords : maxWaveRecords);
                List<BinaryDescriptor> wDesc = WaveformDataElementTdrMapper.GetBinaryDescriptor(dobj.Waveforms[i], maxRecords, ref dataExceptions,
                    CompressionOffset(dobj.Waveforms[i]), byteIncr[i]);
                foreach (BinaryDescriptor wdobj in wDesc)
                {
                    wdobj.StartByte += ofst;
                    wdobj.Uid = xid;
                    wdobj.Occurrance = occ;
                    desc.Add(wdobj);
                }
                ++occ;
            }

            return desc;
        }

        /// <returns>Offsets are stored with respect to the base index from the start of the binary
        /// data for the object.</returns>
        public static int[] GetWaveformOffsets(DomainBase dobjBase)
        {
            // dobjBase must be a ContinuousWaveform, or the as-cast gives null and the next line
            // throws. Each result is the stored offset plus the waveform element's ByteCount.
            ContinuousWaveform dobj = dobjBase as ContinuousWaveform;
            int[] data = new int[dobj.WaveformCount];
            for (int i = 0; i < data.Length; i++)
            {
                data[i] = WaveformDataElementTdrMapper.ByteCount(dobj) +
                    (int)dobj.WaveformOffset[i];
            }

            return data;
        }

        /// <summary>
        /// Compression 1 and 2 give 4 bytes of min-max data before the samples; 0 and any other
        /// value give 0.
        /// </summary>
        public static int CompressionOffset(WaveformDataElement waveform)
        {
            int ofst = 0;

            switch (waveform.Compression)
            {
                case 0:
                    ofst = 0 /* no offset */;
                    break;
                case 1:
                    ofst = 4 /* Min-Max offset */;
                    break;
                case 2:
                    ofst = 4 /* Min-Max offset */;
                    break;
            }

            return ofst;
        }

        public static int[] GetWaveformDataStart(DomainBase dobjBase)
        {
            int[] startData = GetWaveformOffsets(dobjBase);
            ContinuousWaveform dobj = dobjBase as ContinuousWaveform;
            int[] data = new int[dobj.WaveformCount];
            for (int i = 0; i < data.Length; i++)
            {
                // With a stored offset of 200, element ByteCount B and compression 2, data starts
                // at 200 + B + 4.
                data[i] = startData[i] + CompressionOffset(dobj.Waveforms[i]);
            }

            return data;
        }

        /// <summary>
        /// Returns one DataRecordSize per waveform, used as the per-record step when describing
        /// waveform data.
        /// </summary>
        public static int[] GetWaveformByteIncrement(DomainBase dobjBase)
        {
            ContinuousWaveform dobj = dobjBase as ContinuousWaveform;
            int[] data = new int[dobj.WaveformCount];
            for (int i = 0; i < data.Length; i++)
            {
                data[i] = dobj.Waveforms[i].DataRecordSize;
            }

            return data;
        }

        #endregion

        #region "Size" Properties


        /// <summary>
        /// Header, 44-byte body, the trend element total and each waveform element's total;
        /// ToBinary passes the result through GetBinarySize rather than using it directly.
        /// </summary>
        public static int TotalByteCount(ContinuousWaveform dobj)
        {
            int bytes = StandardHeaderTdrMapper.TotalByteCount() +
                ByteCount(dobj) +
                TrendDataElementTdrMapper.TotalByteCount(dobj);

            for (int i = 0; i < dobj.WaveformCount; i++)
            {
                bytes += WaveformDataElementTdrMapper.TotalByteCount(dobj.Waveforms[i]);
            }

            return bytes;
        }

        /// <summary>
        /// Every record version, 1 or any other, gets ByteCount_v1 (44).
        /// </summary>
        public static int ByteCount(ContinuousWaveform dobj)
        {
            int bytes = 0;

            ushort ver = dobj.Header.RecordVersion;
            if (ver == 1)
            {
                bytes = ByteCount_v1;
            }
            else
            {
                bytes = ByteCount_v1;
            }

            return bytes;
        }

        #endregion

        /// <summary>
        /// Gives the absolute position of a waveform's record-count field: its stored offset plus
        /// the element-relative offset. waveNumber is 0-based and must be below WaveformCount.
        /// </summary>
        public static int RecordCountOffset(ContinuousWaveform dobj, int waveNumber)
        {
            return (int)dobj.WaveformOffset[waveNumber] + WaveformDataElementTdrMapper.RecordCountOffset(dobj);
        }
        public static int RecordCountBytes(ContinuousWaveform dobj)
        {
            // The width of the record-count field comes from the element mapper.
            return WaveformDataElementTdrMapper.RecordCountBytes(dobj);
        }
    }
}
