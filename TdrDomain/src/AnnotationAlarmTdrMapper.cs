/*
 * Maps AnnotationAlarm domain objects to and from a binary record made of the standard header
 * followed by a fixed-width body. ByteCount sizes the body at 24 bytes, or 28 for record version
 * 2, which adds SourceLabel and Padding. ToBinary writes the header, stamps the total record
 * length over its first four bytes, and then either replays the captured original body or writes
 * each field in order. FromBinary reads the fields back in the same order and keeps the raw body
 * on the object. GetBinaryDescriptor re-serializes the object and walks the same layout to label
 * each byte range. Every sizing call reads Header.RecordVersion, so the header must be set first.
 */
using System;
using System.Collections.Generic;
using Domain;

namespace TdrDomain
{
    /// <summary>
    /// Annotation Alarm TDR Mapper.
    /// </summary>
    public class AnnotationAlarmTdrMapper : TdrBase
    {
        /// <summary>
        /// Total Byte count for v1.
        /// </summary>
        public const int ByteCount_v1 = 24;

        /// <summary>
        /// Total Byte count for v2.
        /// </summary>
        public const int ByteCount_v2 = 28;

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
        /// Value string.
        /// </summary>
        public const string TdrTitleValue = "Value";

        /// <summary>
        /// Upper Alarm Limit string.
        /// </summary>
        public const string TdrTitleUpperAlarmLimit = "Upper Alarm Limit";

        /// <summary>
        /// Lower Alarm Limit string.
        /// </summary>
        public const string TdrTitleLowerAlarmLimit = "Lower Alarm Limit";

        /// <summary>
        /// Scale Factor string.
        /// </summary>
        public const string TdrTitleScaleFactor = "Scale Factor";

        /// <summary>
        /// Units string.
        /// </summary>
        public const string TdrTitleUnits = "Units";

        /// <summary>
        /// Source Label string.
        /// </summary>
        public const string TdrTitleSourceLabel = "Source Label";

        /// <summary>
        /// Padding String.
        /// </summary>
        public const string TdrTitlePadding = "Padding";

        /// <summary>
        /// To binary.
        /// </summary>
        /// <param name="dobj">domain record.</param>
        /// <returns>byte array.</returns>
        public static byte[] ToBinary(AnnotationAlarm dobj)
        {
            // The buffer is sized from the header's RecordVersion, so dobj.Header must already
            // carry the version; for version 1 this is the header size plus 24 bytes.
            byte[] buf = new byte[TotalByteCount(dobj)];
            // Writing at offset 0 puts the header at the start of the returned array, which
            // GetBinaryDescriptor relies on when it measures body offsets from the header
            // descriptors.
            ToBinary(dobj, ref buf, 0);
            return buf;
        }

        /// <summary>
        /// To binary.
        /// </summary>
        /// <param name="dobj">domain record.</param>
        /// <param name="buf">buffer.</param>
        /// <param name="offset">offset.</param>
        public static void ToBinary(AnnotationAlarm dobj, ref byte[] buf, int offset)
        {
            // The header must be written before the next line, because that line overwrites the
            // header's first four bytes.
            StandardHeaderTdrMapper.ToBinary(dobj.Header, ref buf, offset);
            // The stored length is the whole record, header included, computed from the version;
            // FromBinary compares Header.Length against this same total.
            Buffer.BlockCopy(ConversionUtil.GetBytes(TotalByteCount(dobj)), 0, buf, offset, 4);
            // Body fields start right after the fixed-size header, relative to the caller's
            // offset.
            int buffCnt = offset + StandardHeaderTdrMapper.TotalByteCount();

            // An object parsed from binary writes its captured body bytes back verbatim instead of
            // re-encoding the fields, so edits to field properties after parsing do not reach the
            // output while OriginalBinary is set.
            if (dobj.OriginalBinary != null)
            {
                Buffer.BlockCopy(dobj.OriginalBinary, 0, buf, iPlusPlus(ref buffCnt, dobj.OriginalBinary.Length), dobj.OriginalBinary.Length);
            }
            else
            {
                // Field order and widths must match FromBinary and GetBinaryDescriptor exactly:
                // 4+4+2+2+2+2+2+2+4 = 24 bytes, the version 1 body size; iPlusPlus is given each
                // width so buffCnt moves through the layout in this order.
                Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.DeviceEventCode), 0, buf, iPlusPlus(ref buffCnt, 4), 4);
                Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.XidCode), 0, buf, iPlusPlus(ref buffCnt, 4), 4);
                Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.AccessLevel), 0, buf, iPlusPlus(ref buffCnt, 2), 2);
                Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.TreatmentSummary), 0, buf, iPlusPlus(ref buffCnt, 2), 2);
                Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.Value), 0, buf, iPlusPlus(ref buffCnt, 2), 2);
                Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.UpperAlarmLimit), 0, buf, iPlusPlus(ref buffCnt, 2), 2);
                Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.LowerAlarmLimit), 0, buf, iPlusPlus(ref buffCnt, 2), 2);
                Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.ScaleFactor), 0, buf, iPlusPlus(ref buffCnt, 2), 2);
                Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.Units), 0, buf, iPlusPlus(ref buffCnt, 4), 4);

                // SourceLabel and Padding are written only for versions above 1, bringing the body
                // to 28 bytes for version 2.
                if (dobj.Header.RecordVersion > 1)
                {
                    Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.SourceLabel), 0, buf, iPlusPlus(ref buffCnt, 2), 2);
                    Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.Padding), 0, buf, iPlusPlus(ref buffCnt, 2), 2);
                }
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
        public static AnnotationAlarm FromBinary(StandardHeader header, byte[] buf, int offset, MediaRecord mediaRecord)
        {
            // The object is created outside the try blocks so a partly filled record can still be
            // returned when parsing fails.
            AnnotationAlarm dobj = new AnnotationAlarm();

            try
            {
                // Here offset points at the start of the body, just past the header; the
                // two-argument overload adds the header size before calling in.
                int buffCnt = offset;
                // Header has to be assigned before TotalByteCount(dobj), which reads its
                // RecordVersion to choose between 24 and 28 body bytes.
                dobj.Header = header;

                // Header.Length counts the whole record including the header, so it is compared
                // with TotalByteCount rather than ByteCount.
                if (dobj.Header.Length != TotalByteCount(dobj))
                {
                    // A length mismatch is only recorded on mediaRecord; the fields are still read
                    // at the expected layout.
                    mediaRecord.AddException(
                        new ApplicationException(
                            string.Format("Specified record length ({0}) for {1}, does not match expected length ({2}).", dobj.Header.Length, dobj.DisplayName, TotalByteCount(dobj))));
                }

                // Reads mirror ToBinary's write order; a buffer too short for a field throws, the
                // catch below records it, and the remaining fields stay unset.
                dobj.DeviceEventCode = ConversionUtil.GetUint(buf, iPlusPlus(ref buffCnt, 4));
                dobj.XidCode = ConversionUtil.GetUint(buf, iPlusPlus(ref buffCnt, 4));
                dobj.AccessLevel = ConversionUtil.GetUshort(buf, iPlusPlus(ref buffCnt, 2));
                dobj.TreatmentSummary = ConversionUtil.GetUshort(buf, iPlusPlus(ref buffCnt, 2));
                // Value and both alarm limits are read as signed shorts, unlike the unsigned
                // two-byte fields around them.
                dobj.Value = ConversionUtil.GetShort(buf, iPlusPlus(ref buffCnt, 2));
                dobj.UpperAlarmLimit = ConversionUtil.GetShort(buf, iPlusPlus(ref buffCnt, 2));
                dobj.LowerAlarmLimit = ConversionUtil.GetShort(buf, iPlusPlus(ref buffCnt, 2));
                dobj.ScaleFactor = ConversionUtil.GetUshort(buf, iPlusPlus(ref buffCnt, 2));
                dobj.Units = ConversionUtil.GetUint(buf, iPlusPlus(ref buffCnt, 4));

                // This version-dependent tail is read for any version above 1, matching ToBinary's
                // test.
                if (dobj.Header.RecordVersion > 1)
                {
                    dobj.SourceLabel = ConversionUtil.GetShort(buf, iPlusPlus(ref buffCnt, 2));
                    dobj.Padding = ConversionUtil.GetUshort(buf, iPlusPlus(ref buffCnt, 2));
                }
            }
            catch (Exception exc)
            {
                // Exceptions are collected rather than rethrown, so field parsing never makes this
                // method throw.
                mediaRecord.AddException(exc);
            }

            // Capture the original record data.
            try
            {
                // This runs in its own try so the raw body is still captured when field parsing
                // above failed; it passes the body offset and ByteCount(dobj) as the length.
                CopyBuffer(buf, offset, dobj, ByteCount(dobj));
            }
            catch (Exception exc)
            {
                mediaRecord.AddException(exc);
            }

            // The object is returned even when exceptions were recorded, so callers must check
            // mediaRecord to know whether the values are complete.
            return dobj;
        }

        /// <summary>
        /// From binary.
        /// </summary>
        /// <param name="buf">buffer.</param>
        /// <param name="offset">offset.</param>
        /// <returns>domain object.</returns>
        public static AnnotationAlarm FromBinary(byte[] buf, int offset)
        {
            // In this overload offset points at the start of the header, unlike the four-argument
            // overload.
            var header = StandardHeaderTdrMapper.FromBinary(buf, offset);

            // Don't use media record from here. Just throwing away exceptions here.
            var mediaRecord = new MediaRecord(buf, MediaStatus.AOK, offset);

            // The body is parsed from one header size past offset.
            AnnotationAlarm dobj = AnnotationAlarmTdrMapper.FromBinary(header, buf, offset + StandardHeaderTdrMapper.TotalByteCount(), mediaRecord);
            return dobj;
        }

        /// <summary>
        /// Get BinaryDescriptor.
        /// </summary>
        /// <param name="dobj">domain object.</param>
        /// <returns>List.</returns>
        public static List<BinaryDescriptor> GetBinaryDescriptor(AnnotationAlarm dobj)
        {
            // Serializing first gives the exact bytes each descriptor points into; when
            // OriginalBinary is set these are the captured bytes, while the displayed values still
            // come from the object's properties.
            var buf = ToBinary(dobj);
            var elapsedTime = dobj.Header.ElapsedTime;
            var binaryDescriptors = StandardHeaderTdrMapper.GetBinaryDescriptor(dobj.Header);
            // Body offsets continue from the combined width of the header descriptors, which is
            // where ToBinary placed the body in buf.
            int offset = BinaryDescriptor.TotalByteCount(binaryDescriptors);

            // Each descriptor takes the running offset and field width in the same order as
            // ToBinary, so any change to the layout must be made in ToBinary, FromBinary and here
            // together.
            binaryDescriptors.Add(BinaryDescriptor.GetDescriptor(TdrTitleDeviceEventCode, buf, iPlusPlus(ref offset, 4), 4, dobj.DeviceEventCode, elapsedTime));
            binaryDescriptors.Add(BinaryDescriptor.GetDescriptor(TdrTitleXidCode, buf, iPlusPlus(ref offset, 4), 4, dobj.XidCode, elapsedTime));
            binaryDescriptors.Add(BinaryDescriptor.GetDescriptor(TdrTitleAccessLevel, buf, iPlusPlus(ref offset, 2), 2, dobj.AccessLevel, elapsedTime));
            binaryDescriptors.Add(BinaryDescriptor.GetDescriptor(TdrTitleTreatmentSummary, buf, iPlusPlus(ref offset, 2), 2, dobj.TreatmentSummary, elapsedTime));
            binaryDescriptors.Add(BinaryDescriptor.GetDescriptor(TdrTitleValue, buf, iPlusPlus(ref offset, 2), 2, dobj.Value, elapsedTime));
            binaryDescriptors.Add(BinaryDescriptor.GetDescriptor(TdrTitleUpperAlarmLimit, buf, iPlusPlus(ref offset, 2), 2, dobj.UpperAlarmLimit, elapsedTime));
            binaryDescriptors.Add(BinaryDescriptor.GetDescriptor(TdrTitleLowerAlarmLimit, buf, iPlusPlus(ref offset, 2), 2, dobj.LowerAlarmLimit, elapsedTime));

            // The scale factor descriptor is built apart from the list so its text can be
            // annotated before it is added.
            BinaryDescriptor scaleFactor = BinaryDescriptor.GetDescriptor(TdrTitleScaleFactor, buf, iPlusPlus(ref offset, 2), 2, dobj.ScaleFactor, elapsedTime);
            // When ScaleFactorDefaulted is true the displayed text gets a defaulted suffix; the
            // bytes and value are unchanged.
            if (dobj.ScaleFactorDefaulted == true)
            {
                scaleFactor.TextData += " (defaulted)";
            }


            binaryDescriptors.Add(scaleFactor);
            binaryDescriptors.Add(BinaryDescriptor.GetDescriptor(TdrTitleUnits, buf, iPlusPlus(ref offset, 4), 4, dobj.Units, elapsedTime));

            // Version 2 or greater.
            if (dobj.Header.RecordVersion > 1)
            {
                // This uses the same version test as ToBinary, so the descriptors cover exactly
                // the bytes that were written.
                binaryDescriptors.Add(BinaryDescriptor.GetDescriptor(TdrTitleSourceLabel, buf, iPlusPlus(ref offset, 2), 2, dobj.SourceLabel, elapsedTime));
                binaryDescriptors.Add(BinaryDescriptor.GetDescriptor(TdrTitlePadding, buf, iPlusPlus(ref offset, 2), 2, dobj.Padding, elapsedTime));
            }

            return binaryDescriptors;
        }

        /// <summary>
        /// Total bytes defined for teh entire record.
        /// </summary>
        /// <param name="dobj">Domain Object.</param>
        /// <returns>byte count.</returns>
        public static int TotalByteCount(AnnotationAlarm dobj)
        {
            // The whole record size is the header size plus 24, or plus 28 for version 2; this is
            // the value written into, and checked against, the header's length field.
            return (StandardHeaderTdrMapper.TotalByteCount() + ByteCount(dobj));
        }

        /// <summary>
        /// Byte count for this Annotation Alarm revision.
        /// </summary>
        /// <param name="dobj">Domain Object.</param>
        /// <returns>byte count.</returns>
        public static int ByteCount(AnnotationAlarm dobj)
        {
            int byteCount = 0;

            // Only version 2 is matched; versions 0, 1 and any other value fall to the 24-byte
            // default.
            switch (dobj.Header.RecordVersion)
            {
                case 2:
                    byteCount = ByteCount_v2;
                    break;
                default:
                    byteCount = ByteCount_v1;
                    break;
            }

            return byteCount;
        }
    }
}
