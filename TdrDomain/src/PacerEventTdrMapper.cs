/*
 * Maps PacerEvent domain objects to and from a binary record made of the standard header and a
 * fixed 20-byte body with no version variants. ToBinary writes the header, overwrites its first
 * four bytes with the total record length, and then either copies the captured original body or
 * writes the eight fields in order. FromBinary reads the same fields back, records length
 * mismatches and read failures on the supplied MediaRecord, and keeps the raw body bytes.
 * GetBinaryDescriptor re-serializes the object and labels each body field's byte range after the
 * header's descriptors.
 */
using System;
using System.Collections.Generic;
using Domain;

namespace TdrDomain
{
    /// <summary>
    /// Pacer Event Tdr Mapper.
    /// </summary>
    public class PacerEventTdrMapper : TdrBase
    {
        /// <summary>
        /// Total bytes of Data.
        /// </summary>
        public const int ByteCount = 20;

        /// <summary>
        /// Device event code text.
        /// </summary>
        public const string TdrTitleDeviceEventCode = "Device Event Code";

        /// <summary>
        /// Access level title.
        /// </summary>
        public const string TdrTitleAccessLevel = "Access Level";

        /// <summary>
        /// Treatment Summary String.
        /// </summary>
        public const string TdrTitleTreatmentSummary = "Treatment Summary";

        /// <summary>
        /// Current Value string.
        /// </summary>
        public const string TdrTitleCurrentValue = "Current Value";

        /// <summary>
        /// Rate Value string.
        /// </summary>
        public const string TdrTitleRateValue = "Rate Value";

        /// <summary>
        /// Pacer Mode string.
        /// </summary>
        public const string TdrTitlePacerMode = "Pacer Mode";

        /// <summary>
        /// Padding String.
        /// </summary>
        public const string TdrTitlePadding = "Padding";

        /// <summary>
        /// To binary.
        /// </summary>
        /// <param name="dobj">domain record.</param>
        /// <returns>byte array.</returns>
        public static byte[] ToBinary(PacerEvent dobj)
        {
            // The record size is the same for every PacerEvent, so the buffer is sized without
            // looking at the object.
            byte[] buf = new byte[TotalByteCount()];
            ToBinary(dobj, ref buf, 0);
            return buf;
        }

        /// <summary>
        /// To binary.
        /// </summary>
        /// <param name="dobj">domain record.</param>
        /// <param name="buf">buffer.</param>
        /// <param name="offset">offset.</param>
        public static void ToBinary(PacerEvent dobj, ref byte[] buf, int offset)
        {
            // The header goes in first because the next line overwrites its first four bytes.
            StandardHeaderTdrMapper.ToBinary(dobj.Header, ref buf, offset);
            // The stored length covers the whole record, header included, and is the value
            // FromBinary checks against Header.Length.
            Buffer.BlockCopy(ConversionUtil.GetBytes(TotalByteCount()), 0, buf, offset, 4);
            // The body begins one header size past offset.
            int buffCnt = offset + StandardHeaderTdrMapper.TotalByteCount();

            // A previously parsed object writes back its captured body bytes unchanged, so later
            // edits to field properties are not reflected while OriginalBinary is set.
            if (dobj.OriginalBinary != null)
            {
                Buffer.BlockCopy(dobj.OriginalBinary, 0, buf, iPlusPlus(ref buffCnt, dobj.OriginalBinary.Length), dobj.OriginalBinary.Length);
            }
            else
            {
                // FromBinary and GetBinaryDescriptor must repeat this layout in the same order:
                // two 4-byte values then six 2-byte values, 4+4+6×2 = 20 bytes.
                Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.DeviceEventCode), 0, buf, iPlusPlus(ref buffCnt, 4), 4);
                Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.XidCode), 0, buf, iPlusPlus(ref buffCnt, 4), 4);
                Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.AccessLevel), 0, buf, iPlusPlus(ref buffCnt, 2), 2);
                Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.TreatmentSummary), 0, buf, iPlusPlus(ref buffCnt, 2), 2);
                Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.CurrentValue), 0, buf, iPlusPlus(ref buffCnt, 2), 2);
                Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.RateValue), 0, buf, iPlusPlus(ref buffCnt, 2), 2);
                Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.PacerMode), 0, buf, iPlusPlus(ref buffCnt, 2), 2);
                Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.Padding), 0, buf, iPlusPlus(ref buffCnt, 2), 2);
            }
        }

        /// <summary>
        /// From binary.
        /// </summary>
        /// <param name="header">standard header record.</param>
        /// <param name="buf">buffer.</param>
        /// <param name="offset">offset.</param>
        /// <param name="mediaRecord">media record.</param>
        /// <returns>domain record.</returns>
        public static PacerEvent FromBinary(StandardHeader header, byte[] buf, int offset, MediaRecord mediaRecord)
        {
            // The object is created before the try blocks so a partly parsed object can still be
            // returned.
            PacerEvent dobj = new PacerEvent();

            try
            {
                // Here offset is the body start; the two-argument overload passes offset plus the
                // header size.
                int buffCnt = offset;
                dobj.Header = header;

                // Header.Length covers the whole record, so it is compared with TotalByteCount; a
                // mismatch is recorded but reading continues at the fixed layout.
                if (dobj.Header.Length != TotalByteCount())
                {
                    mediaRecord.AddException(
                        new ApplicationException(
                            string.Format("Specified record length ({0}) for {1}, does not match expected length ({2}).", dobj.Header.Length, dobj.DisplayName, TotalByteCount())));
                }

                // Every field after the first two is read as an unsigned short; a read past the
                // end of buf throws, the catch records it, and the remaining fields stay unset.
                dobj.DeviceEventCode = ConversionUtil.GetUint(buf, iPlusPlus(ref buffCnt, 4));
                dobj.XidCode = ConversionUtil.GetUint(buf, iPlusPlus(ref buffCnt, 4));
                dobj.AccessLevel = ConversionUtil.GetUshort(buf, iPlusPlus(ref buffCnt, 2));
                dobj.TreatmentSummary = ConversionUtil.GetUshort(buf, iPlusPlus(ref buffCnt, 2));
                dobj.CurrentValue = ConversionUtil.GetUshort(buf, iPlusPlus(ref buffCnt, 2));
                dobj.RateValue = ConversionUtil.GetUshort(buf, iPlusPlus(ref buffCnt, 2));
                dobj.PacerMode = ConversionUtil.GetUshort(buf, iPlusPlus(ref buffCnt, 2));
                dobj.Padding = ConversionUtil.GetUshort(buf, iPlusPlus(ref buffCnt, 2));
            }
            catch (Exception exc)
            {
                // Failures are collected on mediaRecord instead of propagating to the caller.
                mediaRecord.AddException(exc);
            }

            // Capture the original record data.
            try
            {
                // A separate try captures the raw 20-byte body even after a field read failed.
                CopyBuffer(buf, offset, dobj, ByteCount);
            }
            catch (Exception exc)
            {
                mediaRecord.AddException(exc);
            }

            // The object is returned even with recorded errors; callers inspect mediaRecord to
            // know whether the values are complete.
            return dobj;
        }

        /// <summary>
        /// From binary.
        /// </summary>
        /// <param name="buf">buffer.</param>
        /// <param name="offset">offset.</param>
        /// <returns>domain object.</returns>
        public static PacerEvent FromBinary(byte[] buf, int offset)
        {
            // In this overload offset marks the header start.
            var header = StandardHeaderTdrMapper.FromBinary(buf, offset);

            // Don't use media record from here. Just throwing away exceptions here.
            var mediaRecord = new MediaRecord(buf, MediaStatus.AOK, offset);

            // The body is read from one header size past offset.
            PacerEvent dobj = PacerEventTdrMapper.FromBinary(header, buf, offset + StandardHeaderTdrMapper.TotalByteCount(), mediaRecord);
            return dobj;
        }

        /// <summary>
        /// Get BinaryDescriptor.
        /// </summary>
        /// <param name="dobj">domain object.</param>
        /// <returns>List.</returns>
        public static List<BinaryDescriptor> GetBinaryDescriptor(PacerEvent dobj)
        {
            // Descriptors point into freshly serialized bytes; with OriginalBinary set these are
            // the captured bytes, while the values shown come from the properties.
            var buf = ToBinary(dobj);
            var elapsedTime = dobj.Header.ElapsedTime;
            var binaryDescriptors = StandardHeaderTdrMapper.GetBinaryDescriptor(dobj.Header);
            // Starting at the header descriptors' combined width lines the offsets up with the
            // body in buf.
            int offset = BinaryDescriptor.TotalByteCount(binaryDescriptors);

            // The order and widths match ToBinary, and the offset advances by each width, so the
            // last field ends 20 bytes past the header.
            binaryDescriptors.Add(BinaryDescriptor.GetDescriptor(TdrTitleDeviceEventCode, buf, iPlusPlus(ref offset, 4), 4, dobj.DeviceEventCode, elapsedTime));
            binaryDescriptors.Add(BinaryDescriptor.GetDescriptor(TdrTitleXidCode, buf, iPlusPlus(ref offset, 4), 4, dobj.XidCode, elapsedTime));
            binaryDescriptors.Add(BinaryDescriptor.GetDescriptor(TdrTitleAccessLevel, buf, iPlusPlus(ref offset, 2), 2, dobj.AccessLevel, elapsedTime));
            binaryDescriptors.Add(BinaryDescriptor.GetDescriptor(TdrTitleTreatmentSummary, buf, iPlusPlus(ref offset, 2), 2, dobj.TreatmentSummary, elapsedTime));
            binaryDescriptors.Add(BinaryDescriptor.GetDescriptor(TdrTitleCurrentValue, buf, iPlusPlus(ref offset, 2), 2, dobj.CurrentValue, elapsedTime));
            binaryDescriptors.Add(BinaryDescriptor.GetDescriptor(TdrTitleRateValue, buf, iPlusPlus(ref offset, 2), 2, dobj.RateValue, elapsedTime));
            binaryDescriptors.Add(BinaryDescriptor.GetDescriptor(TdrTitlePacerMode, buf, iPlusPlus(ref offset, 2), 2, dobj.PacerMode, elapsedTime));
            binaryDescriptors.Add(BinaryDescriptor.GetDescriptor(TdrTitlePadding, buf, iPlusPlus(ref offset, 2), 2, dobj.Padding, elapsedTime));
            return binaryDescriptors;
        }

        /// <summary>
        /// Total bytes defined for teh entire record.
        /// </summary>
        /// <returns>byte count.</returns>
        public static int TotalByteCount()
        {
            // The total is the header size plus the fixed 20-byte body; it is written into the
            // header's length field and checked on read.
            return (StandardHeaderTdrMapper.TotalByteCount() + ByteCount);
        }
    }
}
