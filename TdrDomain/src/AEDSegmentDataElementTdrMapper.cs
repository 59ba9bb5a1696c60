/*
 * Converts an AED segment data element between its object form and a fixed 60-byte layout that has
 * no standard header of its own: a 4-byte report id, two 8-byte times, then twenty 2-byte fields.
 * ToBinary either copies OriginalBinary as it stands or writes each property in layout order at a
 * cursor advanced by that field's width. FromBinary reads the same fields in the same order and
 * records failures on the supplied MediaRecord instead of throwing. GetBinaryDescriptor encodes
 * the element through ToBinary and labels each field's byte range with the title constants. All
 * three methods must keep the same field order and widths, or the written, read and described
 * offsets drift apart.
 */
namespace TdrDomain
{
    using System;
    using System.Collections.Generic;
    using Domain;

    public class AEDSegmentDataElementTdrMapper : TdrBase
    {
        #region Class Constants

        /// <summary>
        /// Sum of the field widths: 4 for ReportId, plus 8 and 8 for the two times, plus 20 fields
        /// of 2 bytes gives 60. Adding, removing or resizing a field means changing this count and
        /// all three field lists together.
        /// </summary>
        public const int ByteCount_v1 = 60;

        /// <summary>
        /// Display labels paired with each field's byte range in GetBinaryDescriptor; they are not
        /// written into the binary.
        /// </summary>
        public const string TdrTitleReportId = "Report ID";
        public const string TdrTitleStartTime = "Start Time";
        public const string TdrTitleEndTime = "End Time";
        public const string TdrTitleMode = "Mode";
        public const string TdrTitleSegNum = "Segment Number";
        public const string TdrTitleShockResult = "Shock Result";
        public const string TdrTitleShockCase = "Shock Case";
        public const string TdrTitleNa = "NA";
        public const string TdrTitleQrsr = "QRS";
        public const string TdrTitleQrsv = "QRSV";
        public const string TdrTitlePmax = "PMAX";
        public const string TdrTitlePavg = "PAVG";
        public const string TdrTitlePercentWidth = "% Width";
        public const string TdrTitleNsr = "NSR";
        public const string TdrTitleAvar = "AVAR";
        public const string TdrTitleAveWidth = "AVE Width";
        public const string TdrTitleNpks = "NPKS";
        public const string TdrTitleCprFlags = "CPR Flags";
        public const string TdrTitleAdcAmsa = "ADC AMSA";
        public const string TdrTitleAdcEfv = "ADC EFV";
        public const string TdrTitleAdcFlatness = "ADC Flatness";
        public const string TdrTitleAdcNoiseCnt = "ADC Noise Count";
        public const string TdrTitleAdcDecision = "ADC Decision";

        #endregion

        #region Code

        public static byte[] ToBinary(AEDSegmentDataElement dobj)
        {
            // TotalByteCount ignores its argument and returns 60, so Container has no effect on
            // the array size.
            byte[] binary = new byte[TotalByteCount(dobj.Container)];

            // Writing at offset 0 makes the field positions in the returned array match the
            // offsets GetBinaryDescriptor assigns.
            ToBinary(dobj, ref binary, 0);

            return binary;
        }

        /// <summary>
        /// Converts the object to binary and copies it into the provided array.
        /// </summary>
        public static void ToBinary(AEDSegmentDataElement dobj, ref byte[] buf, int offset)
        {
            // Running write cursor; each iPlusPlus call below is given the field's width, so
            // fields land back to back from offset.
            int jdx = offset;
            

            // A stored OriginalBinary takes precedence over the individual properties, so property
            // changes do not reach the output while it is set.
            if (dobj.OriginalBinary != null)
            {
                // Copies the full OriginalBinary length starting at offset, so the caller's buffer
                // needs that much room past offset.
                Buffer.BlockCopy(dobj.OriginalBinary, 0, buf, offset, dobj.OriginalBinary.Length);
            }
            else
            {
                // ReportId takes 4 bytes and each time takes 8, so Mode starts 20 bytes past
                // offset. The remaining properties take 2 bytes apiece, and the last one ends at
                // offset + 60.
                Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.ReportId), 0, buf, iPlusPlus(ref jdx, 4), 4);
                Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.StartTime), 0, buf, iPlusPlus(ref jdx, 8), 8);
                Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.EndTime), 0, buf, iPlusPlus(ref jdx, 8), 8);
                Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.Mode), 0, buf, iPlusPlus(ref jdx, 2), 2);
                Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.SegNum), 0, buf, iPlusPlus(ref jdx, 2), 2);
                Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.ShockResult), 0, buf, iPlusPlus(ref jdx, 2), 2);
                Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.ShockCase), 0, buf, iPlusPlus(ref jdx, 2), 2);
                Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.Na), 0, buf, iPlusPlus(ref jdx, 2), 2);
                Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.Qrsr), 0, buf, iPlusPlus(ref jdx, 2), 2);
                Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.Qrsv), 0, buf, iPlusPlus(ref jdx, 2), 2);
                Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.Pmax), 0, buf, iPlusPlus(ref jdx, 2), 2);
                Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.Pavg), 0, buf, iPlusPlus(ref jdx, 2), 2);
                Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.PercentWidth), 0, buf, iPlusPlus(ref jdx, 2), 2);
                Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.Nsr), 0, buf, iPlusPlus(ref jdx, 2), 2);
                Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.Avar), 0, buf, iPlusPlus(ref jdx, 2), 2);
                Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.AveWidth), 0, buf, iPlusPlus(ref jdx, 2), 2);
                Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.Npks), 0, buf, iPlusPlus(ref jdx, 2), 2);
                Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.CprFlags), 0, buf, iPlusPlus(ref jdx, 2), 2);
                // FromBinary reads the five ADC values back as ushort, while the earlier 2-byte
                // fields are read as short; each still occupies exactly 2 bytes here.
                Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.AdcAmsa), 0, buf, iPlusPlus(ref jdx, 2), 2);
                Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.AdcEfv), 0, buf, iPlusPlus(ref jdx, 2), 2);
                Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.AdcFlatness), 0, buf, iPlusPlus(ref jdx, 2), 2);
                Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.AdcNoiseCnt), 0, buf, iPlusPlus(ref jdx, 2), 2);
                Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.AdcDecision), 0, buf, iPlusPlus(ref jdx, 2), 2);
            }
        }

        /// <summary>
        /// Reads the object from the provided array.
        /// 
        /// This FromBinary will not advance the start position by the TotalByteCount of either the standard header or the object. 
        /// 
        /// </summary>
        public static AEDSegmentDataElement FromBinary(byte[] buf, int offset, DomainDataRecord container, MediaRecord mediaRecord)
        {
            // Reading begins at offset itself and no header is skipped, so callers pass the
            // position of the element's first byte.
            int jdx = offset;

            // The element is tied to its container at construction, before any field is read.
            AEDSegmentDataElement dobj = new AEDSegmentDataElement(container);

            // A read failure, such as a buffer too short for all 60 bytes, stops the remaining
            // assignments and leaves later properties at their defaults. The exception is recorded
            // on mediaRecord rather than thrown.
            try
            {
                dobj.ReportId = ConversionUtil.GetInt(buf, iPlusPlus(ref jdx, 4));
                dobj.StartTime = ConversionUtil.GetUlong(buf, iPlusPlus(ref jdx, 8));
                dobj.EndTime = ConversionUtil.GetUlong(buf, iPlusPlus(ref jdx, 8));
                dobj.Mode = ConversionUtil.GetShort(buf, iPlusPlus(ref jdx, 2));
                dobj.SegNum = ConversionUtil.GetShort(buf, iPlusPlus(ref jdx, 2));
                dobj.ShockResult = ConversionUtil.GetShort(buf, iPlusPlus(ref jdx, 2));
                dobj.ShockCase = ConversionUtil.GetShort(buf, iPlusPlus(ref jdx, 2));
                dobj.Na = ConversionUtil.GetShort(buf, iPlusPlus(ref jdx, 2));
                dobj.Qrsr = ConversionUtil.GetShort(buf, iPlusPlus(ref jdx, 2));
                dobj.Qrsv = ConversionUtil.GetShort(buf, iPlusPlus(ref jdx, 2));
                dobj.Pmax = ConversionUtil.GetShort(buf, iPlusPlus(ref jdx, 2));
                dobj.Pavg = ConversionUtil.GetShort(buf, iPlusPlus(ref jdx, 2));
                dobj.PercentWidth = ConversionUtil.GetShort(buf, iPlusPlus(ref jdx, 2));
                dobj.Nsr = ConversionUtil.GetShort(buf, iPlusPlus(ref jdx, 2));
                dobj.Avar = ConversionUtil.GetShort(buf, iPlusPlus(ref jdx, 2));
                dobj.AveWidth = ConversionUtil.GetShort(buf, iPlusPlus(ref jdx, 2));
                dobj.Npks = ConversionUtil.GetShort(buf, iPlusPlus(ref jdx, 2));
                dobj.CprFlags = ConversionUtil.GetShort(buf, iPlusPlus(ref jdx, 2));
                dobj.AdcAmsa = ConversionUtil.GetUshort(buf, iPlusPlus(ref jdx, 2));
                dobj.AdcEfv = ConversionUtil.GetUshort(buf, iPlusPlus(ref jdx, 2));
                dobj.AdcFlatness = ConversionUtil.GetUshort(buf, iPlusPlus(ref jdx, 2));
                dobj.AdcNoiseCnt = ConversionUtil.GetUshort(buf, iPlusPlus(ref jdx, 2));
                dobj.AdcDecision = ConversionUtil.GetUshort(buf, iPlusPlus(ref jdx, 2));
            }
            catch (Exception ex)
            {
                mediaRecord.AddException(ex);
            }

            // This step has its own try, so CopyBuffer is still attempted after a failed field
            // read. It is given the 60 bytes that ByteCount returns, counted from offset.
            try
            {
                CopyBuffer(buf, offset, dobj, ByteCount(dobj.Container));
            }
            catch (Exception ex)
            {
                mediaRecord.AddException(ex);
            }

            // The element is returned even when an exception was recorded, so callers check
            // mediaRecord to learn whether it is complete.
            return dobj;
        }

        public static List<BinaryDescriptor> GetBinaryDescriptor(AEDSegmentDataElement dobj)
        {
            // The element is encoded first so each descriptor can point at its bytes. When
            // OriginalBinary is set, the described bytes come from it, while the values shown come
            // from the properties.
            byte[] buffer = ToBinary(dobj);

            List<BinaryDescriptor> bds = new List<BinaryDescriptor>();

            // Offsets count from the start of the element's own encoding because it has no header.
            // ReportId is at 0, StartTime at 4, EndTime at 12 and Mode at 20, and the last field,
            // AdcDecision, is at 58.
            int offset = 0;

            // Every descriptor gets Uid 0 because this element has no header to supply one, unlike
            // mappers that take it from the header's ElapsedTime.
            ulong Uid = 0;


            bds.Add(BinaryDescriptor.GetDescriptor(TdrTitleReportId, buffer, iPlusPlus(ref offset, 4), 4, dobj.ReportId, Uid));
            bds.Add(BinaryDescriptor.GetDescriptor(TdrTitleStartTime, buffer, iPlusPlus(ref offset, 8), 8, dobj.StartTime, Uid));
            bds.Add(BinaryDescriptor.GetDescriptor(TdrTitleEndTime, buffer, iPlusPlus(ref offset, 8), 8, dobj.EndTime, Uid)); 
            bds.Add(BinaryDescriptor.GetDescriptor(TdrTitleMode , buffer, iPlusPlus(ref offset, 2), 2, dobj.Mode, Uid)); 
            bds.Add(BinaryDescriptor.GetDescriptor(TdrTitleSegNum, buffer, iPlusPlus(ref offset, 2), 2, dobj.SegNum, Uid));
            bds.Add(BinaryDescriptor.GetDescriptor(TdrTitleShockResult, buffer, iPlusPlus(ref offset, 2), 2, dobj.ShockResult, Uid));
            bds.Add(BinaryDescriptor.GetDescriptor(TdrTitleShockCase, buffer, iPlusPlus(ref offset, 2), 2, dobj.ShockCase, Uid));
            bds.Add(BinaryDescriptor.GetDescriptor(TdrTitleNa, buffer, iPlusPlus(ref offset, 2), 2, dobj.Na, Uid));
            bds.Add(BinaryDescriptor.GetDescriptor(TdrTitleQrsr, buffer, iPlusPlus(ref offset, 2), 2, dobj.Qrsr, Uid));
            bds.Add(BinaryDescriptor.GetDescriptor(TdrTitleQrsv, buffer, iPlusPlus(ref offset, 2), 2, dobj.Qrsv, Uid));
            bds.Add(BinaryDescriptor.GetDescriptor(TdrTitlePmax, buffer, iPlusPlus(ref offset, 2), 2, dobj.Pmax, Uid)); 
            bds.Add(BinaryDescriptor.GetDescriptor(TdrTitlePavg, buffer, iPlusPlus(ref offset, 2), 2, dobj.Pavg, Uid)); 
            bds.Add(BinaryDescriptor.GetDescriptor(TdrTitlePercentWidth, buffer, iPlusPlus(ref offset, 2), 2, dobj.PercentWidth, Uid)); 
            bds.Add(BinaryDescriptor.GetDescriptor(TdrTitleNsr, buffer, iPlusPlus(ref offset, 2), 2, dobj.Nsr, Uid)); 
            bds.Add(BinaryDescriptor.GetDescriptor(TdrTitleAvar, buffer, iPlusPlus(ref offset, 2), 2, dobj.Avar, Uid));
            bds.Add(BinaryDescriptor.GetDescriptor(TdrTitleAveWidth, buffer, iPlusPlus(ref offset, 2), 2, dobj.AveWidth, Uid));
            bds.Add(BinaryDescriptor.GetDescriptor(TdrTitleNpks, buffer, iPlusPlus(ref offset, 2), 2, dobj.Npks, Uid)); 
            bds.Add(BinaryDescriptor.GetDescriptor(TdrTitleCprFlags, buffer, iPlusPlus(ref offset, 2), 2, dobj.CprFlags, Uid));
            bds.Add(BinaryDescriptor.GetDescriptor(TdrTitleAdcAmsa, buffer, iPlusPlus(ref offset, 2), 2, dobj.AdcAmsa, Uid));
            bds.Add(BinaryDescriptor.GetDescriptor(TdrTitleAdcEfv, buffer, iPlusPlus(ref offset, 2), 2, dobj.AdcEfv, Uid));
            bds.Add(BinaryDescriptor.GetDescriptor(TdrTitleAdcFlatness, buffer, iPlusPlus(ref offset, 2), 2, dobj.AdcFlatness, Uid)); 
            bds.Add(BinaryDescriptor.GetDescriptor(TdrTitleAdcNoiseCnt, buffer, iPlusPlus(ref offset, 2), 2, dobj.AdcNoiseCnt, Uid));
            bds.Add(BinaryDescriptor.GetDescriptor(TdrTitleAdcDecision, buffer, iPlusPlus(ref offset, 2), 2, dobj.AdcDecision, Uid));

            return bds;
        }

        /// <summary>
        /// Returns 60 for any argument, null included, since the parameter is never read.
        /// </summary>
        public static int ByteCount(DomainDataRecord dobj)
        {
            return ByteCount_v1;
        }

        /// <summary>
        /// Equal to ByteCount because no standard header precedes this element.
        /// </summary>
        public static int TotalByteCount(DomainDataRecord dobj)
        {
            return ByteCount_v1;
        }
        #endregion
    }
}
