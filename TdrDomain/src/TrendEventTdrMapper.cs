/*
 * Converts a TrendEvent to and from a versioned body after the standard header, followed by a
 * trend data element that TrendDataElementTdrMapper handles. The header's RecordVersion decides
 * which fields exist. Version 3 and up add TrendCountId, versions 2 to 5 hold a padding ushort,
 * and version 6 and up hold TrendBitStatus in that slot instead. ToBinary, FromBinary and
 * GetBinaryDescriptor apply the same version tests in the same order, and ByteCount turns a
 * version into the body size those tests produce.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Domain;

namespace TdrDomain
{
    public class TrendEventTdrMapper : TdrBase
    {
        /// <summary>
        /// Body sizes per version, before the trend element. Version 1 is 4 + 2 = 6 (XidCode,
        /// DeviceEventCode), and version 2 adds 2 padding bytes for 8. Version 3 and later add the
        /// 4-byte TrendCountId for 12, whether the last ushort is Padding or TrendBitStatus.
        /// </summary>
        public const int ByteCount_v1 = 6;
        public const int ByteCount_v2 = 8;
        public const int ByteCount_v3 = 12;
        public const int ByteCount_v4 = 12;
        public const int ByteCount_v5 = 12;
        public const int ByteCount_v6 = 12;
        public const int ByteCount_v7 = 12;

        // header record fields
        public const string TdrTitleDeviceEventCode = "Device Event Code";
        public const string TdrTitleTrendBitStatus = "Trend Bit Status";
        public const string TdrTitlePadding = "Padding";
        public const string TdrTitleTrendCountId = "Trend Count ID";

        public static byte[] ToBinary(TrendEvent dobj)
        {
            // The size depends on the header's RecordVersion, so the Header must be set before
            // this call.
            byte[] buf = new byte[TotalByteCount(dobj)];
            ToBinary(dobj, ref buf, 0);
            return buf;
        }

        public static void ToBinary(TrendEvent dobj, ref byte[] buf, int offset)
        {
            StandardHeaderTdrMapper.ToBinary(dobj.Header, ref buf, offset);
            // Replaces the first four header bytes with the total length: header + versioned body
            // + trend element.
            Buffer.BlockCopy(ConversionUtil.GetBytes(TotalByteCount(dobj)), 0, buf, offset, 4);
            int iOffset = offset + StandardHeaderTdrMapper.TotalByteCount();

            if (dobj.OriginalBinary != null)
            {
                // The saved bytes replace the versioned fields, and the trend element is still
                // written after them.
                Buffer.BlockCopy(dobj.OriginalBinary, 0, buf, iPlusPlus(ref iOffset, dobj.OriginalBinary.Length), dobj.OriginalBinary.Length);
                TrendDataElementTdrMapper.ToBinary(dobj.Trend, ref buf, iPlusPlus(ref iOffset, TrendDataElementTdrMapper.TotalByteCount(dobj)));
            }
            else
            {
                Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.XidCode), 0, buf, iPlusPlus(ref iOffset, 4), 4);
                // The version tests must match FromBinary exactly, or the bytes written will not
                // parse back into the same fields.
                if (dobj.Header.RecordVersion > 2)
                {
                    Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.TrendCountId), 0, buf, iPlusPlus(ref iOffset, 4), 4);
                }
                Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.DeviceEventCode), 0, buf, iPlusPlus(ref iOffset, 2), 2);

                // Version 6 and later write TrendBitStatus, versions 2 to 5 write Padding into the
                // same 2-byte slot, and version 1 writes neither.
                if (dobj.Header.RecordVersion > 5)
                {
                    Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.TrendBitStatus), 0, buf, iPlusPlus(ref iOffset, 2), 2);
                }
                else if (dobj.Header.RecordVersion > 1)
                {
                    Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.Padding), 0, buf, iPlusPlus(ref iOffset, 2), 2);
                }

                TrendDataElementTdrMapper.ToBinary(dobj.Trend, ref buf, iPlusPlus(ref iOffset, TrendDataElementTdrMapper.TotalByteCount(dobj)));
            }
        }

        public static TrendEvent FromBinary(StandardHeader header, byte[] buf, int offset, MediaRecord mediaRecord)
        {
            TrendEvent result = new TrendEvent();

            try
            {
                result.Header = header;
                // Only this local copy is downgraded below; Header.RecordVersion keeps the stored
                // value.
                ushort version = header.RecordVersion;

                // Versions above 8 are read as version 1, which is a 6-byte body. ByteCount's
                // default case also gives 6 for them, so the sizes stay consistent.
                if (version > 8)
                {
                    mediaRecord.AddException(new ApplicationException(string.Format("Record version ({0}) greater than current record version. Record version 1 assumed.", version)));
                    version = 1;
                }

                // A length mismatch is logged, and parsing continues using the version's layout.
                if (result.Header.Length != TotalByteCount(result))
                {
                    mediaRecord.AddException(new ApplicationException(String.Format("Specified record length ({0}) for {1}, does not match expected length ({2}).", result.Header.Length, result.DisplayName, TotalByteCount(result))));
                }

                int iOffset = offset;

                // Example: version 4 reads XidCode (4), TrendCountId (4), DeviceEventCode (2) and
                // Padding (2), 12 bytes in all, which matches ByteCount_v4.
                result.XidCode = ConversionUtil.GetUint(buf, iPlusPlus(ref iOffset, 4));
                if (version > 2)
                {
                    result.TrendCountId = ConversionUtil.GetUint(buf, iPlusPlus(ref iOffset, 4));
                }

                result.DeviceEventCode = ConversionUtil.GetUshort(buf, iPlusPlus(ref iOffset, 2));

                if (version > 5)
                {
                    result.TrendBitStatus = ConversionUtil.GetUshort(buf, iPlusPlus(ref iOffset, 2));
                }
                else if (version > 1)
                {
                    result.Padding = ConversionUtil.GetUshort(buf, iPlusPlus(ref iOffset, 2));
                }

                // The trend element is parsed after the versioned fields, and it receives result
                // so it can size itself from the record.
                result.Trend = TrendDataElementTdrMapper.FromBinary(buf, iPlusPlus(ref iOffset, TrendDataElementTdrMapper.TotalByteCount(result)), result, mediaRecord);
            }
            catch (Exception e)
            {
                mediaRecord.AddException(e);
            }

            // must do this after record is filled out properly since we need the correct record length.
            try
            {
                // ByteCount(result) gives the number of bytes the reads above used for every
                // version: 6 for 0, 1 and above 8, 8 for version 2, and 12 for versions 3 to 8.
                CopyBuffer(buf, offset, result, ByteCount(result));
            }
            catch (Exception e)
            {
                mediaRecord.AddException(e);
            }

            return result;
        }

        /// <summary>
        /// Entry point for a buffer that starts with the header. It decodes the header, creates a
        /// NotSet MediaRecord to collect errors, and parses the body after the header.
        /// </summary>
        public static TrendEvent FromBinary(byte[] buf, int offset)
        {
            StandardHeader header = StandardHeaderTdrMapper.FromBinary(buf, offset);
            MediaRecord mediaRecord = new MediaRecord(buf, MediaStatus.NotSet, offset);

            return FromBinary(header, buf, offset + StandardHeaderTdrMapper.TotalByteCount(), mediaRecord);
        }

        public static List<BinaryDescriptor> GetBinaryDescriptor(TrendEvent dobj)
        {
            byte[] buf = ToBinary(dobj);
            uint elapsedTime = dobj.Header.ElapsedTime;
            List<BinaryDescriptor> table = StandardHeaderTdrMapper.GetBinaryDescriptor(dobj.Header);
            // Field rows start after the header's bytes and follow the same version tests as
            // ToBinary, so each row's start matches its position in buf.
            int offset = BinaryDescriptor.TotalByteCount(table);

            // header record fields
            table.Add(BinaryDescriptor.GetDescriptor(TdrTitleXidCode, buf, iPlusPlus(ref offset, 4), 4, dobj.XidCode, elapsedTime));
            if (dobj.Header.RecordVersion > 2)
            {
                table.Add(BinaryDescriptor.GetDescriptor(TdrTitleTrendCountId, buf, iPlusPlus(ref offset, 4), 4, dobj.TrendCountId, elapsedTime));
            }
            table.Add(BinaryDescriptor.GetDescriptor(TdrTitleDeviceEventCode, buf, iPlusPlus(ref offset, 2), 2, dobj.DeviceEventCode, elapsedTime));

            if (dobj.Header.RecordVersion > 5)
            {
                table.Add(BinaryDescriptor.GetDescriptor(TdrTitleTrendBitStatus, buf, iPlusPlus(ref offset, 2), 2, dobj.TrendBitStatus, elapsedTime));
            }
            else if (dobj.Header.RecordVersion > 1)
            {
                table.Add(BinaryDescriptor.GetDescriptor(TdrTitlePadding, buf, iPlusPlus(ref offset, 2), 2, dobj.Padding, elapsedTime));
            }

            // Trend Data Element
            foreach (BinaryDescriptor d in TrendDataElementTdrMapper.GetBinaryDescriptor(dobj.Trend))
            {
                // The trend descriptors are relative to the element. Adding offset places them
                // after the versioned fields, and Uid ties them to the record's elapsed time.
                d.StartByte += offset;
                d.Uid = elapsedTime;
                table.Add(d);
            }

            return table;
        }

        public static int TotalByteCount(TrendEvent dobj)
        {
            // Example: version 2 with a header of H bytes and a trend element of T bytes gives H +
            // 8 + T.
            return StandardHeaderTdrMapper.TotalByteCount() + ByteCount(dobj) + TrendDataElementTdrMapper.TotalByteCount(dobj);
        }

        /// <summary>
        /// Maps RecordVersion to the body size. Versions 7 and 8 share ByteCount_v7, and version 1
        /// and any version not listed, such as 0 or anything above 8, fall to ByteCount_v1.
        /// </summary>
        public static int ByteCount(TrendEvent dobj)
        {
            int count = 0;

            switch ( dobj.Header.RecordVersion )
            {
                case 8:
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
                     count = ByteCount_v1;
                     break;
            }

            return count;
        }
    }
}
