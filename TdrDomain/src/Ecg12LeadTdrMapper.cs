/*
 * Converts a 12-lead ECG record between its domain object and a versioned binary layout, and
 * describes that layout field by field. The ToBinary overloads all end in one writer. It lays down
 * the standard header, then either the stored original bytes or a body built field by field
 * according to Header.RecordVersion, then up to maxLeadRecords 18-byte lead records and an
 * optional analysis block. FromBinary reads the same fields in the same order, derives leads III,
 * aVR, aVL and aVF, and adds any exception it catches to a MediaRecord. GetBinaryDescriptor walks
 * the layout a third time to label byte ranges. ByteCount, TotalByteCount and RecordCountOffset
 * give the sizes and positions that all three walks must agree with, so a layout change must be
 * made in every walk and in the size constants.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Domain;

namespace TdrDomain
{
    /// <summary>Maps an object of type Ecg to a byte array.</summary>
    public class Ecg12LeadTdrMapper : TdrBase
    {
        /// <summary>
        /// Version 1 body: a 72-byte Unicode twelve-lead ID, then CableId 2, RecordCount 2,
        /// SampleRate 4, Amplitude 4, AmplitudeUnitsOfMeasure 2, Compression 2, ResponseFilterLow
        /// 1, ResponseFilterHigh 1 and HeartRate 2 bytes, which gives 72 + 20 = 92.
        /// </summary>
        public const int ByteCount_v1 = 92;
        /// <summary>
        /// Version 2 writes the same fields as version 1. Only the lead status encoding differs,
        /// because the XOR of the status word applies below version 2 alone.
        /// </summary>
        public const int ByteCount_v2 = 92;
        /// <summary>
        /// From version 3 the four one-byte fields EcgLeadLabels, HrSource, NotchSetting and
        /// HrDataFlags follow Compression: 92 + 4 = 96.
        /// </summary>
        public const int ByteCount_v3 = 96;
        /// <summary>
        /// Version 4 adds AnalysisFlag and a two-byte padding word after HeartRate: 96 + 4 = 100.
        /// </summary>
        public const int ByteCount_v4 = 100;
        /// <summary>
        /// Version 5 keeps 100 bytes by splitting the padding word into PaceMarkersOn and one
        /// padding byte.
        /// </summary>
        public const int ByteCount_v5 = 100;
        /// <summary>
        /// Version 6 adds seven 44-byte Unicode text fields, an 84-byte department name, and Age
        /// and Gender: 100 + 308 + 84 + 4 = 496. Version 7 adds only the trend block, which is
        /// counted outside this constant.
        /// </summary>
        public const int ByteCount_v6 = 496;
        public const int ByteCount_v7 = 496;
        /// <summary>
        /// Versions 8 to 10 replace the 72-byte Unicode ID with a 24-byte ASCII ID: 496 - 72 + 24 =
        /// 448.
        /// </summary>
        public const int ByteCount_v8 = 448;
        public const int ByteCount_v9 = 448;
        public const int ByteCount_v10 = 448;
        /// <summary>
        /// Version 11 writes two 36-byte ASCII fields, TwelveLeadId and UniqueCaseId, in place of
        /// the 24-byte ID: 448 - 24 + 72 = 496.
        /// </summary>
        public const int ByteCount_v11 = 496; //has padding at the end until the footer
        /// <summary>
        /// Position of RecordCount inside the body, before the header size is added. The 72-byte ID
        /// plus the 2-byte CableId gives 74.
        /// </summary>
        public const int RecordCountOffset_v1 = 74;
        public const int RecordCountOffset_v2 = RecordCountOffset_v1;
        public const int RecordCountOffset_v3 = RecordCountOffset_v1;
        public const int RecordCountOffset_v4 = RecordCountOffset_v1;
        public const int RecordCountOffset_v5 = RecordCountOffset_v1;
        public const int RecordCountOffset_v6 = RecordCountOffset_v1;
        public const int RecordCountOffset_v7 = RecordCountOffset_v1;
        /// <summary>
        /// For versions 8 to 10 the 24-byte ID plus the 2-byte CableId gives 26.
        /// </summary>
        public const int RecordCountOffset_v8 = 26;
        public const int RecordCountOffset_v9 = 26;
        public const int RecordCountOffset_v10 = 26;
        /// <summary>
        /// Version 11's two 36-byte IDs plus CableId also sum to 74, so it shares the version 1
        /// value.
        /// </summary>
        public const int RecordCountOffset_v11 = RecordCountOffset_v1;
        /// <summary>
        /// Labels that GetBinaryDescriptor gives to each field's descriptor. The lead records use
        /// the literal "Lead Data" instead, and TdrTitlePadding labels both the one-byte and the
        /// two-byte padding variants.
        /// </summary>
        public const string TdrTitleTwelveLeadId = "Twelve Lead ID";
        public const string TdrTitleUniqueCaseId = "Unique Case ID";
        public const string TdrTitleCableId = "Cable ID";
        public const string TdrTitleSampleRate = "Sample Rate";
        public const string TdrTitleRecordCount = "Record Count";
        public const string TdrTitleAmplitude = "Amplitude";
        public const string TdrTitleAmplitudeUnitsOfMeasure = "Amplitude Units Of Measure";
        public const string TdrTitleCompression = "Compression";
        public const string TdrTitleEcgLeadLabels = "ECG Lead Labels";
        public const string TdrTitleHrSource = "Heart Rate Source";
        public const string TdrTitleNotchSetting = "Notch Setting";
        public const string TdrTitleHrDataFlags = "HR Data Flags";
        public const string TdrTitleResponseFilterLow = "Response Filter Low";
        public const string TdrTitleResponseFilterHigh = "Response Filter High";
        public const string TdrTitleHeartRate = "Heart Rate";
        public const string TdrTitleAnalysisFlag = "Analysis Flag";
        public const string TdrTitlePaceMarkersOn = "Pace Markers On";
        public const string TdrTitlePadding = "Padding";
        public const string TdrTitlePatientId = "PatientId";
        public const string TdrTitleLastName = "LastName";
        public const string TdrTitleFirstName = "FirstName";
        public const string TdrTitleMiddleName = "MiddleName";
        public const string TdrTitleDepartmentName = "DepartmentName";
        public const string TdrTitleUnitId = "UnitId";
        public const string TdrTitleSerialNumber = "SerialNumber";
        public const string TdrTitleSoftwareVersion = "SoftwareVersion";
        public const string TdrTitleAge = "Age";
        public const string TdrTitleGender = "Gender";

        /// <summary>
        /// Creates byte array.
        /// </summary>
        /// <param name="dobj">the domain object to convert</param>
        /// <returns>the converted byte array</returns>
        public static byte[] ToBinary(Ecg12Lead dobj)
        {
            // Writes the whole record, header included, with every lead record.
            return ToBinary(dobj, true);
        }

        /// <summary>
        /// Creates byte array.
        /// </summary>
        /// <param name="dobj">the domain object to convert</param>
        /// <param name="inclHdr">whether to include the header</param>
        /// <returns>the converted byte array</returns>
        public static byte[] ToBinary(Ecg12Lead dobj, bool inclHdr)
        {
            // Passes dobj.RecordCount as the limit, so every lead record is written.
            return ToBinary(dobj, dobj.RecordCount, inclHdr);
        }

        /// <summary>
        /// Creates byte array.
        /// </summary>
        /// <param name="dobj">the domain object to convert</param>
        /// <param name="maxLeadRecords">the maximum lead records</param>
        /// <returns>the converted byte array</returns>
        public static byte[] ToBinary(Ecg12Lead dobj, int maxLeadRecords)
        {
            // Includes the header by default.
            return ToBinary(dobj, maxLeadRecords, true);
        }

        /// <summary>
        /// Creates byte array.
        /// </summary>
        /// <param name="dobj">the domain object to convert</param>
        /// <param name="maxLeadRecords">the maximum lead records</param>
        /// <param name="inclHdr">whether to include the header</param>
        /// <returns>the converted byte array</returns>
        public static byte[] ToBinary(Ecg12Lead dobj, int maxLeadRecords, bool inclHdr)
        {
            // Sizes the array from maxLeadRecords rather than RecordCount, so a capped write gets
            // a matching length. For example, a version 8 record with 5000 records capped at 2500
            // needs header + 448 + trend + 2500 × 18 + analysis bytes.
            int byteCount = TotalByteCount(dobj, maxLeadRecords);
            if (!inclHdr)
            {
                // Without the header the body is written from index 0, so the standard header's
                // size is taken off the total.
                byteCount -= StandardHeaderTdrMapper.TotalByteCount();
            }
            byte[] buf = new byte[byteCount];
            // Writing starts at 0 because the array is freshly allocated to the exact size.
            ToBinary(dobj, ref buf, 0, maxLeadRecords, inclHdr);
            return buf;
        }

        /// <summary>
        /// Puts data in buf.
        /// </summary>
        /// <param name="dobj">the domain object to convert</param>
        /// <param name="buf">the converted byte array</param>
        /// <param name="offset">the start within buf at which to begin populating the array</param>
        /// <remarks>The TDR buf must be set before calling this method.</remarks>
        public static void ToBinary(Ecg12Lead dobj, ref byte[] buf, int offset)
        {
            // Uses every lead record and includes the header.
            ToBinary(dobj, ref buf, offset, dobj.RecordCount);
        }

        /// <summary>
        /// Puts data in buf.
        /// </summary>
        /// <param name="dobj">the domain object to convert</param>
        /// <param name="buf">the converted byte array</param>
        /// <param name="offset">the start within buf at which to begin populating the array</param>
        /// <param name="maxLeadRecords">the maximum lead records</param>
        /// <remarks>The TDR buf must be set before calling this method.</remarks>
        public static void ToBinary(Ecg12Lead dobj, ref byte[] buf, int offset, int maxLeadRecords)
        {
            // Includes the header by default.
            ToBinary(dobj, ref buf, offset, maxLeadRecords, true);
        }

        /// <summary>
        /// Puts data in buf.
        /// </summary>
        /// <param name="dobj">the domain object to convert</param>
        /// <param name="buf">the converted byte array</param>
        /// <param name="offset">the start within buf at which to begin populating the array</param>
        /// <param name="maxLeadRecords">the maximum lead records</param>
        /// <param name="inclHdr">whether to include the header</param>
        /// <remarks>The TDR buf must be set before calling this method.</remarks>
        public static void ToBinary(Ecg12Lead dobj, ref byte[] buf, int offset, int maxLeadRecords, bool inclHdr)
        {
            // i is the write cursor. Each iPlusPlus call below hands the copy the current position
            // and moves i past the field's width, so the order of these calls is the binary
            // layout. The byte-count constants match the sum of these widths.
            int i = offset;
            if (inclHdr)
            {
                // The header is written at offset, ahead of the body.
                StandardHeaderTdrMapper.ToBinary(dobj.Header, ref buf, offset);
                // Overwrites the first four bytes at offset, just written by the header mapper,
                // with the record length from TotalByteCount(dobj). That length counts the header
                // and all RecordCount lead records.
                Buffer.BlockCopy(ConversionUtil.GetBytes(TotalByteCount(dobj)), 0, buf, offset, sizeof(uint));
                // Body fields start right after the header.
                i += StandardHeaderTdrMapper.TotalByteCount();
            }
            // The stored original bytes are reused only when no lead records are being dropped.
            // Asking for fewer than RecordCount records takes the field-by-field path, which can
            // stop early.
            if (dobj.OriginalBinary != null && maxLeadRecords >= dobj.RecordCount) //original binary
            {
                // reuse original binary to preserve underlying 'unknown' bytes of data - this is necessary for the device to accept it
                int originalBinaryLength = (dobj.HasAnalysis ? dobj.OriginalBinary.Length - Ecg12LeadAnalysisTdrMapper.TotalByteCount(dobj) : dobj.OriginalBinary.Length);
                // Copies the body bytes as stored. On this path no domain fields other than
                // Analysis are read, so changes made to them on dobj do not reach the output.
                Buffer.BlockCopy(dobj.OriginalBinary, 0, buf, iPlusPlus(ref i, originalBinaryLength), originalBinaryLength);
                if (dobj.HasAnalysis && dobj.Analysis != null)
                {
                    // The analysis block goes directly after the copied bytes.
                    Ecg12LeadAnalysisTdrMapper.ToBinary(dobj.Analysis, ref buf, iPlusPlus(ref i, Ecg12LeadAnalysisTdrMapper.TotalByteCount(dobj)));
                }
            }
            else
            {
                // The ID layout depends on the version: above 10 it is two 36-byte ASCII fields,
                // from 8 to 10 one 24-byte ASCII field, and at 7 and below one 72-byte Unicode
                // field. FromBinary and GetBinaryDescriptor branch on the same thresholds.
                if (dobj.Header.RecordVersion > 10)
                {
                    Buffer.BlockCopy(ConversionUtil.GetAsciiBytes(dobj.TwelveLeadId, 36), 0, buf, iPlusPlus(ref i, 36), 36);
                    Buffer.BlockCopy(ConversionUtil.GetAsciiBytes(dobj.UniqueCaseId, 36), 0, buf, iPlusPlus(ref i, 36), 36);
                }
                else if (dobj.Header.RecordVersion > 7)
                {
                    Buffer.BlockCopy(ConversionUtil.GetAsciiBytes(dobj.TwelveLeadId, 24), 0, buf, iPlusPlus(ref i, 24), 24);
                }
                else //version 7 and below
                { 
                    // 36 characters fill 72 bytes, two bytes per character.
                    Buffer.BlockCopy(ConversionUtil.GetUnicodeBytes(dobj.TwelveLeadId, 36), 0, buf, iPlusPlus(ref i, 72), 72); //initialized to zero
                }

                // These six fields, together with the two filter bytes and HeartRate below, appear
                // in every version and take 20 bytes. They are in the same order FromBinary reads
                // them.
                Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.CableId), 0, buf, iPlusPlus(ref i, sizeof(ushort)), sizeof(ushort));
                Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.RecordCount), 0, buf, iPlusPlus(ref i, sizeof(ushort)), sizeof(ushort));
                Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.SampleRate), 0, buf, iPlusPlus(ref i, sizeof(uint)), sizeof(uint));
                Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.Amplitude), 0, buf, iPlusPlus(ref i, sizeof(uint)), sizeof(uint));
                Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.AmplitudeUnitsOfMeasure), 0, buf, iPlusPlus(ref i, sizeof(ushort)), sizeof(ushort));
                Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.Compression), 0, buf, iPlusPlus(ref i, sizeof(ushort)), sizeof(ushort));
                // From version 3 the four single-byte settings sit between Compression and the
                // response filters.
                if (dobj.Header.RecordVersion > 2)
                {
                    buf[iPlusPlus(ref i, sizeof(byte))] = dobj.EcgLeadLabels;
                    buf[iPlusPlus(ref i, sizeof(byte))] = dobj.HrSource;
                    buf[iPlusPlus(ref i, sizeof(byte))] = dobj.NotchSetting;
                    buf[iPlusPlus(ref i, sizeof(byte))] = dobj.HrDataFlags;
                }
                buf[iPlusPlus(ref i, sizeof(byte))] = dobj.ResponseFilterLow;
                buf[iPlusPlus(ref i, sizeof(byte))] = dobj.ResponseFilterHigh;
                Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.HeartRate), 0, buf, iPlusPlus(ref i, sizeof(ushort)), sizeof(ushort));
                // Version 4 adds AnalysisFlag and two padding bytes. Version 5 and later split
                // those two bytes into PaceMarkersOn and one padding byte, so the body stays 100
                // bytes either way.
                if (dobj.Header.RecordVersion > 3)
                {
                    Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.AnalysisFlag), 0, buf, iPlusPlus(ref i, sizeof(ushort)), sizeof(ushort));
                    if (dobj.Header.RecordVersion > 4)
                    {
                        buf[iPlusPlus(ref i, sizeof(byte))] = dobj.PaceMarkersOn;
                        buf[iPlusPlus(ref i, sizeof(byte))] = dobj.Padding2_v5;
                    }
                    else 
                    {
                        Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.Padding2), 0, buf, iPlusPlus(ref i, sizeof(ushort)), sizeof(ushort));
                    }
                }

                // version > 5
                if (dobj.Header.RecordVersion > 5)
                {
                    // Each text field is a fixed slot of 22 characters in 44 bytes, and the
                    // department name is 42 characters in 84 bytes. Together with Age and Gender
                    // these 396 bytes take the body from 100 to 496.
                    Buffer.BlockCopy(ConversionUtil.GetUnicodeBytes(dobj.PatientId, 22), 0, buf, iPlusPlus(ref i, 44), 44); //pad with zeroes
                    Buffer.BlockCopy(ConversionUtil.GetUnicodeBytes(dobj.LastName, 22), 0, buf, iPlusPlus(ref i, 44), 44); //pad with zeroes
                    Buffer.BlockCopy(ConversionUtil.GetUnicodeBytes(dobj.FirstName, 22), 0, buf, iPlusPlus(ref i, 44), 44); //pad with zeroes
                    Buffer.BlockCopy(ConversionUtil.GetUnicodeBytes(dobj.MiddleName, 22), 0, buf, iPlusPlus(ref i, 44), 44); //pad with zeroes
                    Buffer.BlockCopy(ConversionUtil.GetUnicodeBytes(dobj.DepartmentName, 42), 0, buf, iPlusPlus(ref i, 84), 84); //pad with zeroes
                    Buffer.BlockCopy(ConversionUtil.GetUnicodeBytes(dobj.UnitId, 22), 0, buf, iPlusPlus(ref i, 44), 44); //pad with zeroes
                    Buffer.BlockCopy(ConversionUtil.GetUnicodeBytes(dobj.SerialNumber, 22), 0, buf, iPlusPlus(ref i, 44), 44); //pad with zeroes
                    Buffer.BlockCopy(ConversionUtil.GetUnicodeBytes(dobj.SoftwareVersion, 22), 0, buf, iPlusPlus(ref i, 44), 44); //pad with zeroes
                    // Age and Gender close the fixed body as two-byte values.
                    Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.Age), 0, buf, iPlusPlus(ref i, sizeof(ushort)), sizeof(ushort));
                    Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.Gender), 0, buf, iPlusPlus(ref i, sizeof(ushort)), sizeof(ushort));
                }
                // The trend block appears only from version 7. Its size comes from
                // TrendDataElementTdrMapper.TotalByteCount, and TotalByteCount adds it under the
                // same condition.
                if (dobj.Header.RecordVersion > 6)
                {
                    TrendDataElementTdrMapper.ToBinary(dobj.Trend, ref buf, iPlusPlus(ref i, TrendDataElementTdrMapper.TotalByteCount(dobj)));
                }

                // Records where the lead records begin, measured from offset, so it includes the
                // header only when inclHdr wrote one. FromBinary measures it from the body start
                // instead.
                dobj.LeadDataOffset = i - offset;
                for (int j = 0; j < dobj.RecordCount; j++)
                {
                    // Below version 2 the low eight status bits are inverted, so 0x0001 is written
                    // as 0x00FE. FromBinary applies the same XOR on read, so a round trip returns
                    // the original value.
                    ushort leadDataStatus = (dobj.Header.RecordVersion < 2 ? (ushort)(dobj.LeadDataStatus[j] ^ 0xFF) : dobj.LeadDataStatus[j]);
                    Buffer.BlockCopy(ConversionUtil.GetBytes(leadDataStatus), 0, buf, iPlusPlus(ref i, sizeof(short)), sizeof(short));
                    Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.LeadI[j]), 0, buf, iPlusPlus(ref i, sizeof(short)), sizeof(short));
                    Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.LeadII[j]), 0, buf, iPlusPlus(ref i, sizeof(short)), sizeof(short));
                    Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.LeadV1[j]), 0, buf, iPlusPlus(ref i, sizeof(short)), sizeof(short));
                    Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.LeadV2[j]), 0, buf, iPlusPlus(ref i, sizeof(short)), sizeof(short));
                    Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.LeadV3[j]), 0, buf, iPlusPlus(ref i, sizeof(short)), sizeof(short));
                    Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.LeadV4[j]), 0, buf, iPlusPlus(ref i, sizeof(short)), sizeof(short));
                    Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.LeadV5[j]), 0, buf, iPlusPlus(ref i, sizeof(short)), sizeof(short));
                    Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.LeadV6[j]), 0, buf, iPlusPlus(ref i, sizeof(short)), sizeof(short));
                    // Stops after maxLeadRecords records. With 5000 records and a limit of 2500,
                    // the last record written is j = 2499. When the limit is at least RecordCount
                    // this break never fires.
                    if (j == maxLeadRecords - 1)
                    {
                        break;
                    }
                }
                // The analysis block follows the last lead record written, which is where the
                // caller's buffer size expects it.
                if (dobj.HasAnalysis && dobj.Analysis != null)
                {
                    Ecg12LeadAnalysisTdrMapper.ToBinary(dobj.Analysis, ref buf, iPlusPlus(ref i, Ecg12LeadAnalysisTdrMapper.TotalByteCount(dobj)));
                }
            }
        }

        /// <summary>
        /// Creates a domain object from binary.
        /// </summary>
        /// <param name="header">the already parsed standard header</param>
        /// <param name="buf">the binary encoded object</param>
        /// <param name="offset">the start of the object in the byte array.</param>
        /// <param name="mediaRecord">the media record</param>
        public static Ecg12Lead FromBinary(StandardHeader header, byte[] buf, int offset, MediaRecord mediaRecord)
        {
            // offset points at the body, because the header has already been parsed and is passed
            // in.
            Ecg12Lead ecg = new Ecg12Lead();
            int i = offset;
            // Any exception inside this block is added to mediaRecord, and the partly filled ecg
            // is still returned. Callers must therefore inspect mediaRecord to learn that parsing
            // failed.
            try
            {
                ecg.Header = header;
                // Branches on the same version thresholds as ToBinary so the cursor lands on the
                // same field boundaries.
                if (ecg.Header.RecordVersion > 10)
                {
                    ecg.TwelveLeadId = ConversionUtil.GetAsciiString(buf, iPlusPlus(ref i, 36), 36);
                    ecg.UniqueCaseId = ConversionUtil.GetAsciiString(buf, iPlusPlus(ref i, 36), 36);
                }
                else if (ecg.Header.RecordVersion > 7)
                {
                    ecg.TwelveLeadId = ConversionUtil.GetAsciiString(buf, iPlusPlus(ref i, 24), 24);
                }
                else //version 7 and below
                {
                    // 72 bytes are decoded as 36 two-byte characters.
                    ecg.TwelveLeadId = (ConversionUtil.GetUnicodeString(buf, iPlusPlus(ref i, 72), 36));
                }
                // The order and widths mirror ToBinary. RecordCount, read here, later sizes the
                // lead arrays and feeds the length check.
                ecg.CableId = ConversionUtil.GetUshort(buf, iPlusPlus(ref i, sizeof(short)));
                ecg.RecordCount = ConversionUtil.GetUshort(buf, iPlusPlus(ref i, sizeof(short)));
                ecg.SampleRate = ConversionUtil.GetUint(buf, iPlusPlus(ref i, sizeof(uint)));
                ecg.Amplitude = ConversionUtil.GetUint(buf, iPlusPlus(ref i, sizeof(uint)));
                ecg.AmplitudeUnitsOfMeasure = ConversionUtil.GetUshort(buf, iPlusPlus(ref i, sizeof(short)));
                ecg.Compression = ConversionUtil.GetUshort(buf, iPlusPlus(ref i, sizeof(short)));

                // The four single-byte settings exist only from version 3. Reading them for older
                // records would shift every later field by four bytes.
                if (ecg.Header.RecordVersion > 2)
                {
                    ecg.EcgLeadLabels = buf[iPlusPlus(ref i, sizeof(byte))];
                    ecg.HrSource = buf[iPlusPlus(ref i, sizeof(byte))];
                    ecg.NotchSetting = buf[iPlusPlus(ref i, sizeof(byte))];
                    ecg.HrDataFlags = buf[iPlusPlus(ref i, sizeof(byte))];
                }
                ecg.ResponseFilterLow = buf[iPlusPlus(ref i, sizeof(byte))];
                ecg.ResponseFilterHigh = buf[iPlusPlus(ref i, sizeof(byte))];
                ecg.HeartRate = ConversionUtil.GetUshort(buf, iPlusPlus(ref i, sizeof(short)));

                // Version 4 has a two-byte padding word. From version 5 the same two bytes hold
                // PaceMarkersOn and one padding byte.
                if (ecg.Header.RecordVersion > 3)
                {
                    ecg.AnalysisFlag = ConversionUtil.GetUshort(buf, iPlusPlus(ref i, sizeof(short)));
                    if (ecg.Header.RecordVersion > 4)
                    {
                        ecg.PaceMarkersOn = buf[iPlusPlus(ref i, sizeof(byte))];
                        ecg.Padding2_v5 = buf[iPlusPlus(ref i, sizeof(byte))];
                    }
                    else
                    {
                        ecg.Padding2 = ConversionUtil.GetUshort(buf, iPlusPlus(ref i, sizeof(short)));
                    }
                }
                
                // version 6 and up
                if (ecg.Header.RecordVersion > 5)
                {          
                    // The text fields are read at the same fixed widths they are written with, 44
                    // bytes for 22 characters and 84 bytes for 42.
                    ecg.PatientId = ConversionUtil.GetUnicodeString(buf, iPlusPlus(ref i, 44), 22);
                    ecg.LastName = ConversionUtil.GetUnicodeString(buf, iPlusPlus(ref i, 44), 22);
                    ecg.FirstName = ConversionUtil.GetUnicodeString(buf, iPlusPlus(ref i, 44), 22);
                    ecg.MiddleName = ConversionUtil.GetUnicodeString(buf, iPlusPlus(ref i, 44), 22);
                    ecg.DepartmentName = ConversionUtil.GetUnicodeString(buf, iPlusPlus(ref i, 84), 42);
                    ecg.UnitId = ConversionUtil.GetUnicodeString(buf, iPlusPlus(ref i, 44), 22);
                    ecg.SerialNumber = ConversionUtil.GetUnicodeString(buf, iPlusPlus(ref i, 44), 22);
                    ecg.SoftwareVersion = ConversionUtil.GetUnicodeString(buf, iPlusPlus(ref i, 44), 22);
                    ecg.Age = ConversionUtil.GetUshort(buf, iPlusPlus(ref i, sizeof(short)));
                    ecg.Gender = ConversionUtil.GetUshort(buf, iPlusPlus(ref i, sizeof(short)));
                }

                // Compares the length stored in the header with what the version and RecordCount
                // imply. A version 8 record with 5000 records expects header + 448 + trend + 90000
                // + analysis. A mismatch is only recorded, and reading continues with the computed
                // layout.
                if (ecg.Header.Length != TotalByteCount(ecg))
                {
                    mediaRecord.AddException( 
                        new ApplicationException(
                            string.Format("Specified record length ({0}) for {1}, does not match expected length ({2}).", 
                                ecg.Header.Length, ecg.DisplayName, TotalByteCount(ecg))));
                }

                // The trend block is read here from version 7 on, matching how TotalByteCount and
                // ToBinary count and write it.
                if (ecg.Header.RecordVersion > 6)
                {
                    ecg.Trend = TrendDataElementTdrMapper.FromBinary(buf, iPlusPlus(ref i, TrendDataElementTdrMapper.TotalByteCount(ecg)), ecg, mediaRecord);
                }

                // Every array is sized by RecordCount. There are thirteen: the status words, the
                // eight stored leads, and the four derived leads III, aVR, aVL and aVF.
                ecg.LeadDataStatus = new ushort[(int) ecg.RecordCount];
                ecg.LeadI = new short[(int) ecg.RecordCount];
                ecg.LeadII = new short[(int) ecg.RecordCount];
                ecg.LeadIII = new short[(int) ecg.RecordCount];
                ecg.LeadV1 = new short[(int) ecg.RecordCount];
                ecg.LeadV2 = new short[(int) ecg.RecordCount];
                ecg.LeadV3 = new short[(int) ecg.RecordCount];
                ecg.LeadV4 = new short[(int) ecg.RecordCount];
                ecg.LeadV5 = new short[(int) ecg.RecordCount];
                ecg.LeadV6 = new short[(int) ecg.RecordCount];
                ecg.aVR = new short[(int) ecg.RecordCount];
                ecg.aVL = new short[(int) ecg.RecordCount];
                ecg.aVF = new short[(int) ecg.RecordCount];
                // 0xFF for records below version 2 and 0 otherwise, matching the versions whose
                // status bits are inverted.
                ecg.StatusDisplayFilter = (ushort) (header.RecordVersion < 2 ? 0xFF : 0);
                // Measured from the body start, because offset already skips the header.
                ecg.LeadDataOffset = i - offset;
                for (ushort j = 0; j < ecg.RecordCount; j++)
                {
                    // Reading the status word undoes the version 1 inversion done by ToBinary.
                    ecg.LeadDataStatus[j] = ConversionUtil.GetUshort(buf, iPlusPlus(ref i, sizeof(short)));
                    if (header.RecordVersion < 2) ecg.LeadDataStatus[j] ^= 0xFF; //flip the bits 
                    ecg.LeadI[j] = ConversionUtil.GetShort(buf, iPlusPlus(ref i, sizeof(short)));
                    ecg.LeadII[j] = ConversionUtil.GetShort(buf, iPlusPlus(ref i, sizeof(short)));
                    // Lead III is II minus I, so I = 100 and II = 300 give 200.
                    ecg.LeadIII[j] = (short) (ecg.LeadII[j] - ecg.LeadI[j]);
                    ecg.LeadV1[j] = ConversionUtil.GetShort(buf, iPlusPlus(ref i, sizeof(short)));
                    ecg.LeadV2[j] = ConversionUtil.GetShort(buf, iPlusPlus(ref i, sizeof(short)));
                    ecg.LeadV3[j] = ConversionUtil.GetShort(buf, iPlusPlus(ref i, sizeof(short)));
                    ecg.LeadV4[j] = ConversionUtil.GetShort(buf, iPlusPlus(ref i, sizeof(short)));
                    ecg.LeadV5[j] = ConversionUtil.GetShort(buf, iPlusPlus(ref i, sizeof(short)));
                    ecg.LeadV6[j] = ConversionUtil.GetShort(buf, iPlusPlus(ref i, sizeof(short)));
                    // Integer division truncates toward zero. With I = 100 and II = 300, aVR =
                    // -400 / 2 = -200, aVL = 100 - 150 = -50 and aVF = 300 - 50 = 250. With I = 3
                    // and II = 0, aVR = -3 / 2 = -1.
                    ecg.aVR[j] = (short) (-1*(ecg.LeadI[j] + ecg.LeadII[j])/2); //-(RA + LA) / 2 = -((LeadI - LeadII) + LeadII) / 2 = -(LeadI + LeadII) / 2
                    ecg.aVL[j] = (short) (ecg.LeadI[j] - (ecg.LeadII[j]/2)); //+(LA - (RA + LL) / 2 = (LeadI - LeadII) - (LeadII - 0) / 2 = (LeadI - (LeadII/2))
                    ecg.aVF[j] = (short) (ecg.LeadII[j] - (ecg.LeadI[j]/2)); //+(LL - (RA + LA) / 2 = (LeadII - 0) - ((LeadI - LeadII) + LeadII) / 2 = (LeadII - (LeadI/2))
                }

                // The analysis block is read from the position just after the last lead record.
                if (ecg.HasAnalysis)
                {
                    ecg.Analysis = Ecg12LeadAnalysisTdrMapper.FromBinary(buf, iPlusPlus(ref i, Ecg12LeadAnalysisTdrMapper.TotalByteCount(ecg)), ecg, mediaRecord);
                }
            }
            catch (Exception ex)
            {
                mediaRecord.AddException(ex);
            }

            // This is a separate try, so the copy below is still attempted when the parse above
            // failed partway.
            try
            {
                // The body length, excluding the header, computed from the parsed version and
                // RecordCount. It is handed to CopyBuffer together with the body start offset.
                int originalLength = TotalByteCount(ecg) - StandardHeaderTdrMapper.TotalByteCount();
                CopyBuffer(buf,offset,ecg,originalLength);
            }
            catch (Exception ex)
            {
                mediaRecord.AddException(ex);
            }
            return ecg;
        }


        /// <summary>
        /// Builds a domain object from the given byte array.
        /// </summary>
        /// <param name="buf">the byte array</param>
        /// <param name="offset">the start index in the byte array</param>
        /// <returns>No <c>null</c> refs</returns>
        public static Ecg12Lead FromBinary(byte[] buf, int offset)
        {
            // The header is parsed at offset, and the body is read from the position one header
            // size later.
            StandardHeader header = StandardHeaderTdrMapper.FromBinary(buf, offset);
            // A fresh MediaRecord with the default status collects the exceptions raised by this
            // parse.
            MediaRecord mediaRecord = new MediaRecord(buf, default(MediaStatus), offset);
            return FromBinary(
                header,
                buf,
                offset + StandardHeaderTdrMapper.TotalByteCount(),
                mediaRecord
                );
        }

        /// <summary>
        /// Creates a list of binary descriptors for a binary.
        /// </summary>
        public static List<BinaryDescriptor> GetBinaryDescriptor(Ecg12Lead dobj)
        {
            // Lists every lead record.
            return GetBinaryDescriptor(dobj, dobj.RecordCount);
        }

        /// <summary>
        /// Creates a list of binary descriptors for a binary.
        /// </summary>
        public static List<BinaryDescriptor> GetBinaryDescriptor(Ecg12Lead dobj, int maxLeadRecords)
        {
            // buf is built with the header and every lead record, so descriptor positions index
            // into the full layout even when maxLeadRecords is smaller.
            byte[] buf = ToBinary(dobj);
            // ElapsedTime serves as the uid on every descriptor, including the trend and analysis
            // descriptors added below.
            uint uid = dobj.Header.ElapsedTime;
            List<BinaryDescriptor> lst = StandardHeaderTdrMapper.GetBinaryDescriptor(dobj.Header);
            // startByte begins where the header descriptors end. It advances in the same order and
            // by the same widths as ToBinary, so each range lines up with buf.
            int startByte = BinaryDescriptor.TotalByteCount(lst);

            if (dobj.Header.RecordVersion > 10)
            {
                lst.Add(BinaryDescriptor.GetDescriptorAscii(TdrTitleTwelveLeadId, buf, iPlusPlus(ref startByte, 36), 36, dobj.TwelveLeadId, uid));
                lst.Add(BinaryDescriptor.GetDescriptorAscii(TdrTitleUniqueCaseId, buf, iPlusPlus(ref startByte, 36), 36, dobj.UniqueCaseId, uid));
            }
            else if (dobj.Header.RecordVersion > 7)
            {
                lst.Add(BinaryDescriptor.GetDescriptorAscii(TdrTitleTwelveLeadId, buf, iPlusPlus(ref startByte, 24), 24, dobj.TwelveLeadId, uid));
            }
            else //version 7 and below
            { 
                // For versions 7 and below the 72-byte Unicode ID gets the general descriptor
                // rather than the ASCII one.
                lst.Add(BinaryDescriptor.GetDescriptor(TdrTitleTwelveLeadId, buf, iPlusPlus(ref startByte, 72), 72, dobj.TwelveLeadId, uid));
            }

            lst.Add(BinaryDescriptor.GetDescriptor(TdrTitleCableId, buf, iPlusPlus(ref startByte, sizeof(short)), sizeof(short), dobj.CableId, uid));
            lst.Add(BinaryDescriptor.GetDescriptor(TdrTitleRecordCount, buf, iPlusPlus(ref startByte, sizeof(short)), sizeof(short), dobj.RecordCount, uid));
            lst.Add(BinaryDescriptor.GetDescriptor(TdrTitleSampleRate, buf, iPlusPlus(ref startByte, sizeof(uint)), sizeof(uint), dobj.SampleRate, uid));
            lst.Add(BinaryDescriptor.GetDescriptor(TdrTitleAmplitude, buf, iPlusPlus(ref startByte, sizeof(uint)), sizeof(uint), dobj.Amplitude, uid));
            lst.Add(BinaryDescriptor.GetDescriptor(TdrTitleAmplitudeUnitsOfMeasure, buf, iPlusPlus(ref startByte, sizeof(short)), sizeof(short), dobj.AmplitudeUnitsOfMeasure, uid));
            lst.Add(BinaryDescriptor.GetDescriptor(TdrTitleCompression, buf, iPlusPlus(ref startByte, sizeof(short)), sizeof(short), dobj.Compression, uid));
            if (dobj.Header.RecordVersion > 2)
            {
                lst.Add(BinaryDescriptor.GetDescriptor(TdrTitleEcgLeadLabels, buf, iPlusPlus(ref startByte, sizeof(byte)), sizeof(byte), dobj.EcgLeadLabels, uid));
                lst.Add(BinaryDescriptor.GetDescriptor(TdrTitleHrSource, buf, iPlusPlus(ref startByte, sizeof(byte)), sizeof(byte), dobj.HrSource, uid));
                lst.Add(BinaryDescriptor.GetDescriptor(TdrTitleNotchSetting, buf, iPlusPlus(ref startByte, sizeof(byte)), sizeof(byte), dobj.NotchSetting, uid));
                lst.Add(BinaryDescriptor.GetDescriptor(TdrTitleHrDataFlags, buf, iPlusPlus(ref startByte, sizeof(byte)), sizeof(byte), dobj.HrDataFlags, uid));
            }
            lst.Add(BinaryDescriptor.GetDescriptor(TdrTitleResponseFilterLow, buf, iPlusPlus(ref startByte, sizeof(byte)), sizeof(byte), dobj.ResponseFilterLow, uid));
            lst.Add(BinaryDescriptor.GetDescriptor(TdrTitleResponseFilterHigh, buf, iPlusPlus(ref startByte, sizeof(byte)), sizeof(byte), dobj.ResponseFilterHigh, uid));
            lst.Add(BinaryDescriptor.GetDescriptor(TdrTitleHeartRate, buf, iPlusPlus(ref startByte, sizeof(short)), sizeof(short), dobj.HeartRate, uid));
            if (dobj.Header.RecordVersion > 3)
            {
                lst.Add(BinaryDescriptor.GetDescriptor(TdrTitleAnalysisFlag, buf, iPlusPlus(ref startByte, sizeof(short)), sizeof(short), dobj.AnalysisFlag, uid));
                if (dobj.Header.RecordVersion > 4)
                {
                    lst.Add(BinaryDescriptor.GetDescriptor(TdrTitlePaceMarkersOn, buf, iPlusPlus(ref startByte, sizeof(byte)), sizeof(byte), dobj.PaceMarkersOn, uid));
                    lst.Add(BinaryDescriptor.GetDescriptor(TdrTitlePadding, buf, iPlusPlus(ref startByte, sizeof(byte)), sizeof(byte), dobj.Padding2_v5, uid));
                }
                else
                {
                    lst.Add(BinaryDescriptor.GetDescriptor(TdrTitlePadding, buf, iPlusPlus(ref startByte, sizeof(short)), sizeof(short), dobj.Padding2, uid));
                }
            }
            // version >= 6
            if (dobj.Header.RecordVersion > 5)
            {
                lst.Add(BinaryDescriptor.GetDescriptor(TdrTitlePatientId, buf, iPlusPlus(ref startByte, 44), 44, dobj.PatientId, uid));
                lst.Add(BinaryDescriptor.GetDescriptor(TdrTitleLastName, buf, iPlusPlus(ref startByte, 44), 44, dobj.LastName, uid));
                lst.Add(BinaryDescriptor.GetDescriptor(TdrTitleFirstName, buf, iPlusPlus(ref startByte, 44), 44, dobj.FirstName, uid));
                lst.Add(BinaryDescriptor.GetDescriptor(TdrTitleMiddleName, buf, iPlusPlus(ref startByte, 44), 44, dobj.MiddleName, uid));
                lst.Add(BinaryDescriptor.GetDescriptor(TdrTitleDepartmentName, buf, iPlusPlus(ref startByte, 84), 84, dobj.DepartmentName, uid));
                lst.Add(BinaryDescriptor.GetDescriptor(TdrTitleUnitId, buf, iPlusPlus(ref startByte, 44), 44, dobj.UnitId, uid));
                lst.Add(BinaryDescriptor.GetDescriptor(TdrTitleSerialNumber, buf, iPlusPlus(ref startByte, 44), 44, dobj.SerialNumber, uid));
                lst.Add(BinaryDescriptor.GetDescriptor(TdrTitleSoftwareVersion, buf, iPlusPlus(ref startByte, 44), 44, dobj.SoftwareVersion, uid));
                lst.Add(BinaryDescriptor.GetDescriptor(TdrTitleAge, buf, iPlusPlus(ref startByte, sizeof(short)), sizeof(short), dobj.Age, uid));
                lst.Add(BinaryDescriptor.GetDescriptor(TdrTitleGender, buf, iPlusPlus(ref startByte, sizeof(short)), sizeof(short), dobj.Gender, uid));
            }
            if (dobj.Header.RecordVersion > 6)
            {
                // Trend descriptors arrive with positions relative to the trend block. Adding
                // startByte, which still points at the start of that block, moves them to buf
                // positions.
                foreach (BinaryDescriptor desc in TrendDataElementTdrMapper.GetBinaryDescriptor(dobj.Trend))
                {
                    desc.StartByte += startByte;
                    desc.Uid = uid;
                    lst.Add(desc);
                }
            }
            // The cursor moves past the trend block only from version 7 on.
            startByte += (dobj.Header.RecordVersion > 6 ? TrendDataElementTdrMapper.TotalByteCount(dobj) : 0);  
            // One descriptor covers each 18-byte lead record.
            for (int j = 0; j < dobj.RecordCount; j++)
            {
                BinaryDescriptor desc = BinaryDescriptor.GetDescriptor("Lead Data", buf, iPlusPlus(ref startByte, 18), 18, "", uid);
                // With status 1 and leads 10 through 80, the text reads "0x0001", a line break,
                // "10 20 30 40", another line break, then "50 60 70 80".
                desc.TextData = string.Format("0x{0:X4}{9}{1} {2} {3} {4}{9}{5} {6} {7} {8}", dobj.LeadDataStatus[j], dobj.LeadI[j], dobj.LeadII[j], dobj.LeadV1[j], dobj.LeadV2[j], dobj.LeadV3[j], dobj.LeadV4[j], dobj.LeadV5[j], dobj.LeadV6[j], Environment.NewLine);
                // Count is the record's 1-based position. TotalCount stays RecordCount even when
                // fewer records are listed.
                desc.Count = j + 1;
                desc.TotalCount = dobj.RecordCount;
                desc.DetailView = true;
                lst.Add(desc);
                if (j == maxLeadRecords - 1)
                {
                    // After the last listed record the cursor skips the unlisted ones. 5000
                    // records capped at 100 skip 4900 × 18 = 88200 bytes, so the analysis
                    // descriptors still point where buf holds the analysis.
                    startByte += (dobj.RecordCount - maxLeadRecords)*18;
                    break;
                }
            }
            if (dobj.HasAnalysis && dobj.Analysis != null)
            {
                // Analysis descriptors are shifted the same way as the trend descriptors, from
                // block-relative to buf positions.
                foreach (BinaryDescriptor desc in Ecg12LeadAnalysisTdrMapper.GetBinaryDescriptor(dobj.Analysis))
                {
                    desc.StartByte += startByte;
                    desc.Uid = uid;
                    lst.Add(desc);
                }
                startByte += Ecg12LeadAnalysisTdrMapper.ByteCount(dobj);
            }
            return lst;
        }

        /// <summary>Gets the offsets for the waveforms in the data packet.</summary>
        /// <returns>the offsets</returns>
        public static int[] GetWaveformOffsets(DomainBase dobjBase)
        {
            // dobjBase must be an Ecg12Lead. The as cast yields null otherwise, and the next lines
            // read Header from it.
            Ecg12Lead dobj = (dobjBase as Ecg12Lead);
            int[] offsets = new int[12]; //12 leads
            // The base is 28, plus the fixed body for this version, plus the trend block from
            // version 7, plus the 2-byte status word, which places it at the first stored lead
            // value of the first record.
            int firstLeadOffset = 28 
                + ByteCount(dobj)
                + (dobj.Header.RecordVersion > 6 ? TrendDataElementTdrMapper.TotalByteCount(dobj) : 0)
                + sizeof(short); //ushort lead data status;
            // Each entry is a byte offset into the first lead record. The 18-byte stride from
            // GetWaveformByteIncrement moves each offset to the same field in later records.
            offsets[0] = firstLeadOffset; //i
            offsets[1] = firstLeadOffset + 2; //ii
            offsets[2] = firstLeadOffset; //iii
            offsets[3] = firstLeadOffset; //v1
            offsets[4] = firstLeadOffset; //v2
            offsets[5] = firstLeadOffset; //v3
            offsets[6] = firstLeadOffset + 2*2; //v4
            offsets[7] = firstLeadOffset + 2*3; //v5
            offsets[8] = firstLeadOffset + 2*4; //v6
            offsets[9] = firstLeadOffset + 2*5; //avr
            offsets[10] = firstLeadOffset + 2*6; //aVL
            offsets[11] = firstLeadOffset + 2*7; //aVF
            return offsets;
        }

        /// <summary>Returns the number of bytes that contain the number of waveform data records.</summary>
        /// <param name="dobj">the domain object.</param>
        /// <returns>the number of bytes</returns>
        public static int RecordCountBytes(Ecg12Lead dobj)
        {
            // Matches the two-byte ushort RecordCount field that ToBinary writes. The value does
            // not depend on dobj.
            return sizeof(short);
        }

        /// <summary>Gets an int array containing the number of bytes to increment when
        /// plotting successive points in the waveforms of this object.</summary>
        public static int[] GetWaveformByteIncrement(DomainBase dobj)
        {
            // Every entry is 18, the size of one lead record, because all stored lead values of
            // one sample share a record.
            int[] increments = new int[12];
            for (int idx = 0; idx < increments.Length; idx++)
            {
                increments[idx] = 2 * 9; //2 bytes per channel, 9 channels (removed 3, aVR, aVL, and aVF)
            }
            return increments;
        }

        /// <summary>
        /// Gets TDR byte count.
        /// </summary>
        /// <param name="dobj">the domain object to determine the size of</param>
        /// <returns>the TDR byte count</returns>
        public static int TotalByteCount(Ecg12Lead dobj)
        {
            // Counts every lead record.
            return TotalByteCount(dobj, (int) dobj.RecordCount);
        }

        /// <summary>
        /// Gets TDR byte count.
        /// </summary>
        /// <param name="dobj">the domain object to determine the size of</param>
        /// <param name="recordCount">the count of records to use to calculate the size</param>
        /// <returns>the TDR byte count</returns>
        public static int TotalByteCount(Ecg12Lead dobj, int recordCount)
        {
            // Sums the header, the fixed body, the trend block from version 7, 18 bytes per record
            // and the analysis block above version 4. The analysis block is counted whether or not
            // HasAnalysis is set. Version 8 with 5000 records gives header + 448 + trend + 90000 +
            // analysis.
            return StandardHeaderTdrMapper.TotalByteCount()
                   + ByteCount(dobj)
                   + (dobj.Header.RecordVersion > 6 ? TrendDataElementTdrMapper.TotalByteCount(dobj) : 0)
                   + recordCount*18 //lead data status short + 8 waveform data shorts = 2 + 16 = 18 bytes per record
                   + (dobj.Header.RecordVersion > 4 ? Ecg12LeadAnalysisTdrMapper.ByteCount(dobj) : 0);
        }

        /// <summary>
        /// Gets the record count offset.
        /// </summary>
        /// <param name="dobj">the domain object</param>
        /// <returns>the offset</returns>
        public static int RecordCountOffset(Ecg12Lead dobj)
        {
            // Unknown versions, including 0 and any above 11, fall back to 74.
            int offset = 0;
            switch (dobj.Header.RecordVersion)
            {
                // Version 11's two 36-byte IDs end at the same position as the 72-byte Unicode ID,
                // so RecordCount sits at 74 in both.
                case 11:
                    offset = RecordCountOffset_v11;
                    break;
                case 10:
                    offset = RecordCountOffset_v10;
                    break;
                case 9:
                    offset = RecordCountOffset_v9;
                    break;
                case 8:
                    offset = RecordCountOffset_v8;
                    break;
                case 7:
                    offset = RecordCountOffset_v7;
                    break;
                case 6:
                    offset = RecordCountOffset_v6;
                    break;
                case 5:
                    offset = RecordCountOffset_v5;
                    break;
                case 4:
                    offset = RecordCountOffset_v4;
                    break;
                case 3:
                    offset = RecordCountOffset_v3;
                    break;
                case 2:
                    offset = RecordCountOffset_v2;
                    break;
                default:
                    offset = RecordCountOffset_v1;
                    break;
            }
            // The header size is added so the result is measured from the start of the record,
            // header included.
            return StandardHeaderTdrMapper.TotalByteCount() + offset;
        }

        /// <summary>
        /// Gets the byte count for this Ecg. Assumes the normal 10 second/500samples/12lead record length.
        /// </summary>
        /// <param name="dobj">the ecg object</param>
        /// <returns>The number of bytes</returns>
        public static int ByteCount(Ecg12Lead dobj)
        {
            // Returns only the fixed body for the version. The header, trend block, lead records
            // and analysis are added by TotalByteCount.
            int count = 0;
            // Versions above 11 are sized as version 11, whose layout they are written and read
            // with; other unknown versions fall back to the 92-byte version 1 layout.
            switch (dobj.Header.RecordVersion)
            {
                case 11:
                    count = ByteCount_v11;
                    break;
                case 10:
                    count = ByteCount_v10;
                    break;
                case 9:
                    count = ByteCount_v9;
                    break;
                case 8:
                    count = ByteCount_v8;
                    break;
                case 7:
                    count = ByteCount_v7;
                    break;
                case 6:
                    count = ByteCount_v6;
                    break;
                case 5:
                    count = ByteCount_v5;
                    break;
                case 4:
                    count = ByteCount_v4;
                    break;
                case 3:
                    count = ByteCount_v3;
                    break;
                case 2:
                    count = ByteCount_v2;
                    break;
                default:
                    count = dobj.Header.RecordVersion > 11 ? ByteCount_v11 : ByteCount_v1;
                    break;
            }
            return count;
        }
    }
}
