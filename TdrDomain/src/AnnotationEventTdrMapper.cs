/*
 * Converts an annotation event to and from a fixed binary record: a standard header followed by a
 * 28-byte body of two uints, two ushorts and four uint payloads. ToBinary has the header mapper
 * write the header, then either copies the object's OriginalBinary or writes each field in order.
 * FromBinary reads the fields back in the same order and records any problem on a MediaRecord
 * instead of throwing. GetBinaryDescriptor re-serializes the object and labels each field's byte
 * span for display. The field order must match across all three paths.
 */
using System;
using System.Collections.Generic;
using Domain;

namespace TdrDomain
{
    public class AnnotationEventTdrMapper : TdrBase
    {
        /// <summary>
        /// Body size only, excluding the header: 4 + 4 (event and Xid codes) + 2 + 2 (access level,
        /// treatment summary) + 4 × 4 (payloads) = 28.
        /// </summary>
        public const int ByteCount = 28;

        /// <summary>
        /// Display labels that GetBinaryDescriptor gives to each body field.
        /// </summary>
        public const string TdrTitleDeviceEventCode = "Device Event Code";
        public const string TdrTitleAccessLevel = "Access Level";
        public const string TdrTitleTreatmentSummary = "Treatment Summary";
        public const string TdrTitlePayload1 = "Payload 1";
        public const string TdrTitlePayload2 = "Payload 2";
        public const string TdrTitlePayload3 = "Payload 3";
        public const string TdrTitlePayload4 = "Payload 4";

        /// <summary>
        /// Allocates exactly header plus body, then fills it from offset 0.
        /// </summary>
        public static byte[] ToBinary(AnnotationEvent dobj)
        {
            var buf = new byte[TotalByteCount()];
            ToBinary(dobj, ref buf, 0);
            return buf;
        }

        public static void ToBinary(AnnotationEvent dobj, ref byte[] buf, int offset)
        {
            StandardHeaderTdrMapper.ToBinary(dobj.Header, ref buf, offset);
            // Overwrites the first uint that the header mapper just wrote with this record's full
            // size, so the stored length always equals TotalByteCount().
            Buffer.BlockCopy(ConversionUtil.GetBytes(TotalByteCount()), 0, buf, offset, FieldByteCountUint);
            var loc = offset + StandardHeaderTdrMapper.TotalByteCount();
            //original binary
            if (dobj.OriginalBinary != null)
            {
                // The raw bytes go in byte for byte in place of the fields below, so property
                // values are ignored whenever OriginalBinary is set. Their length is taken as
                // given.
                Buffer.BlockCopy(dobj.OriginalBinary, 0, buf, iPlusPlus(ref loc, dobj.OriginalBinary.Length), dobj.OriginalBinary.Length);
            }
            else
            {
                // Each iPlusPlus call supplies this field's position and moves loc past it. The
                // line order is therefore the byte order, and FromBinary and GetBinaryDescriptor
                // must follow the same sequence.
                Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.DeviceEventCode), 0, buf, iPlusPlus(ref loc, FieldByteCountUint), FieldByteCountUint);
                Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.XidCode), 0, buf, iPlusPlus(ref loc, FieldByteCountUint), FieldByteCountUint);
                Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.AccessLevel), 0, buf, iPlusPlus(ref loc, FieldByteCountUshort), FieldByteCountUshort);
                Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.TreatmentSummary), 0, buf, iPlusPlus(ref loc, FieldByteCountUshort), FieldByteCountUshort);
                Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.Payload1), 0, buf, iPlusPlus(ref loc, FieldByteCountUint), FieldByteCountUint);
                Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.Payload2), 0, buf, iPlusPlus(ref loc, FieldByteCountUint), FieldByteCountUint);
                Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.Payload3), 0, buf, iPlusPlus(ref loc, FieldByteCountUint), FieldByteCountUint);
                Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.Payload4), 0, buf, iPlusPlus(ref loc, FieldByteCountUint), FieldByteCountUint);
            }
        }


        /// <summary>
        /// Here offset points at the body, just past the header. The header is parsed by the caller
        /// and passed in. The object is filled in place and returned even when parsing fails
        /// partway.
        /// </summary>
        public static AnnotationEvent FromBinary(StandardHeader header, AnnotationEvent dobj, byte[] buf, int offset, MediaRecord mediaRecord)
        {
            try
            {
                var loc = offset;
                dobj.Header = header;
                // A length mismatch is only recorded, and parsing continues with the fixed 28-byte
                // layout.
                if (dobj.Header.Length != TotalByteCount())
                {
                    mediaRecord.AddException(new ApplicationException(string.Format("Specified record length ({0}) for {1}, does not match expected length ({2}).",
                        dobj.Header.Length, dobj.DisplayName, TotalByteCount())));
                }

                // Reads in the same order and widths that ToBinary writes, starting at the body
                // offset.
                dobj.DeviceEventCode = ConversionUtil.GetUint(buf, iPlusPlus(ref loc, FieldByteCountUint));
                dobj.XidCode = ConversionUtil.GetUint(buf, iPlusPlus(ref loc, FieldByteCountUint));
                dobj.AccessLevel = ConversionUtil.GetUshort(buf, iPlusPlus(ref loc, FieldByteCountUshort));
                dobj.TreatmentSummary = ConversionUtil.GetUshort(buf, iPlusPlus(ref loc, FieldByteCountUshort));
                dobj.Payload1 = ConversionUtil.GetUint(buf, iPlusPlus(ref loc, FieldByteCountUint));
                dobj.Payload2 = ConversionUtil.GetUint(buf, iPlusPlus(ref loc, FieldByteCountUint));
                dobj.Payload3 = ConversionUtil.GetUint(buf, iPlusPlus(ref loc, FieldByteCountUint));
                dobj.Payload4 = ConversionUtil.GetUint(buf, iPlusPlus(ref loc, FieldByteCountUint));
            }
            catch (Exception ex)
            {
                // An exception, such as a short buffer, leaves later fields at whatever they held
                // before and is attached to mediaRecord instead of escaping.
                mediaRecord.AddException(ex);
            }

            try
            {
                // Runs in its own try so it is attempted even after a parse failure. Its exception
                // is recorded separately. It receives the body offset and the body size only.
                CopyBuffer(buf, offset, dobj, ByteCount);
            }
            catch (Exception ex)
            {
                mediaRecord.AddException(ex);
            }

            return dobj;
        }

        public static AnnotationEvent FromBinary(StandardHeader header, byte[] buf, int offset, MediaRecord mediaRecord)
        {
            var dobj = new AnnotationEvent();
            return FromBinary(header, dobj, buf, offset, mediaRecord);
        }

        /// <summary>
        /// Entry point for a buffer positioned at a record's header. It parses the header, creates
        /// a passing MediaRecord, and hands the body offset, which is offset plus the header size,
        /// to the overload above.
        /// </summary>
        public static AnnotationEvent FromBinary(byte[] buf, int offset)
        {
            var header = StandardHeaderTdrMapper.FromBinary(buf, offset);
            var mediaRecord = new MediaRecord(buf, MediaStatus.Pass, offset);
            return FromBinary(header, buf, offset + StandardHeaderTdrMapper.TotalByteCount(), mediaRecord);
        }

        /// <summary>
        /// Builds descriptors from freshly serialized bytes, so each span matches what ToBinary
        /// would produce for this object.
        /// </summary>
        public static List<BinaryDescriptor> GetBinaryDescriptor(AnnotationEvent dobj)
        {
            var buf = ToBinary(dobj);
            var elapsedTime = dobj.Header.ElapsedTime;

            var list = StandardHeaderTdrMapper.GetBinaryDescriptor(dobj.Header);
            // The body fields start after all the header descriptors. With a header of H bytes,
            // the spans fall at H, H+4, H+8, H+10, H+12, H+16, H+20 and H+24, ending at H+28.
            var offset = BinaryDescriptor.TotalByteCount(list);

            list.Add(BinaryDescriptor.GetDescriptor(TdrTitleDeviceEventCode, buf, iPlusPlus(ref offset, FieldByteCountUint), FieldByteCountUint, dobj.DeviceEventCode, elapsedTime));
            list.Add(BinaryDescriptor.GetDescriptor(TdrTitleXidCode, buf, iPlusPlus(ref offset, FieldByteCountUint), FieldByteCountUint, dobj.XidCode, elapsedTime));
            list.Add(BinaryDescriptor.GetDescriptor(TdrTitleAccessLevel, buf, iPlusPlus(ref offset, FieldByteCountUshort), FieldByteCountUshort, dobj.AccessLevel, elapsedTime));
            list.Add(BinaryDescriptor.GetDescriptor(TdrTitleTreatmentSummary, buf, iPlusPlus(ref offset, FieldByteCountUshort), FieldByteCountUshort, dobj.TreatmentSummary, elapsedTime));
            list.Add(BinaryDescriptor.GetDescriptor(TdrTitlePayload1, buf, iPlusPlus(ref offset, FieldByteCountUint), FieldByteCountUint, dobj.Payload1, elapsedTime));
            list.Add(BinaryDescriptor.GetDescriptor(TdrTitlePayload2, buf, iPlusPlus(ref offset, FieldByteCountUint), FieldByteCountUint, dobj.Payload2, elapsedTime));
            list.Add(BinaryDescriptor.GetDescriptor(TdrTitlePayload3, buf, iPlusPlus(ref offset, FieldByteCountUint), FieldByteCountUint, dobj.Payload3, elapsedTime));
            list.Add(BinaryDescriptor.GetDescriptor(TdrTitlePayload4, buf, iPlusPlus(ref offset, FieldByteCountUint), FieldByteCountUint, dobj.Payload4, elapsedTime));
            return list;
        }

        /// <summary>
        /// Full record size, header plus the fixed 28-byte body.
        /// </summary>
        public static int TotalByteCount()
        {
            return StandardHeaderTdrMapper.TotalByteCount() + ByteCount;
        }
    }
}
