using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Domain;

namespace TdrDomain
{
    /// <summary>
    /// TDR mapper for Ecg12LeadDisclosure record
    /// This record is sent to the Gateway when the device
    /// transmits a 12 lead report. The Gateway associates
    /// the 12 Lead exam with a patient.
    /// </summary>
    public class Ecg12LeadDisclosureTdrMapper : TdrBase
    {
        /// <summary>
        /// Bytes of version 1 of the record
        /// This version contained 36 bytes of Twelve Lead Id (unicode)
        /// </summary>
        public const Int32 ByteCount_v1 = 36 * 2;

        /// <summary>
        /// Bytes of version 2 of the record
        /// this version contains a 24 byte (ascii) label
        /// </summary>
        public const Int32 ByteCount_v2 = 24;

        /// <summary>
        /// Bytes of version 3 of the record
        /// this version contains a 36 byte (ascii) label
        /// </summary>
        public const Int32 ByteCount_v3 = 36;

        #region Derived from Accessing Data, abbreviated TDR titles:

        /// <summary>
        /// Numeric identifier, matched to Twelve Lead returned by up link message StartTwelveLeadReport
        /// </summary>
        public const String TdrTitleTwelveLeadId = "12-Lead Id";

        /// <summary>
        /// Size of cumulative pad fields in record to make a certain modulo
        /// </summary>
        public const String TdrTitlePadding = "Padding";
        #endregion

        #region IBinaryMapper<Ecg12LeadDisclosure> Members

        /// <summary>
        /// Dobj ready to serialize into bytes in format according to spec
        /// </summary>
        /// <param name="dobj"></param>
        /// <returns></returns>
        public static Byte[] ToBinary(Ecg12LeadDisclosure dobj)
        {
            // This is the header plus a body of 72, 24 or 36 bytes, depending on the version.
            var buf = new Byte[TotalByteCount(dobj)];
            ToBinary(dobj, ref buf, 0);
            return buf;
        }

        /// <summary>
        /// Converts binary data into dobj
        /// </summary>
        /// <param name="dobj"></param>
        /// <param name="buf"></param>
        /// <param name="offset"></param>
        public static void ToBinary(Ecg12LeadDisclosure dobj, ref Byte[] buf, Int32 offset)
        {
            StandardHeaderTdrMapper.ToBinary(dobj.Header, ref buf, offset);

            // The header's first 4 bytes are replaced with the total length for the current
            // version.
            Buffer.BlockCopy(ConversionUtil.GetBytes(TotalByteCount(dobj)),
                0,
                buf,
                offset,
                4);
            int actualOffset = offset + StandardHeaderTdrMapper.TotalByteCount();

            if (dobj.OriginalBinary != null)
            {
                // The original body bytes are written back as they were, and field values are
                // ignored.
                Buffer.BlockCopy(dobj.OriginalBinary, 0, buf, actualOffset, dobj.OriginalBinary.Length);
                return;
            }

            // Version 3 and later use 36 ascii bytes, version 2 uses 24 ascii bytes, and version 1
            // uses 36 Unicode characters (72 bytes). Being the last field, version 1 does not
            // advance the offset.
            if (dobj.Header.RecordVersion > 2)          // 36 bytes
                Buffer.BlockCopy(ConversionUtil.GetAsciiBytes(dobj.TwelveLeadId, ByteCount_v3),
                    0,
                    buf,
                    iPlusPlus(ref actualOffset, ByteCount_v3),
                    ByteCount_v3);
            else if (dobj.Header.RecordVersion > 1)      // 24 bytes
                Buffer.BlockCopy(ConversionUtil.GetAsciiBytes(dobj.TwelveLeadId, ByteCount_v2),
                    0,
                    buf,
                    iPlusPlus(ref actualOffset, ByteCount_v2),
                    ByteCount_v2);
            else
                Buffer.BlockCopy(ConversionUtil.GetUnicodeBytes(dobj.TwelveLeadId, ByteCount_v3),
                    0,
                    buf,
                    actualOffset,
                    ByteCount_v1);
        }

        /// <summary>
        /// Cretes a dobj from binary
        /// </summary>
        /// <param name="header"></param>
        /// <param name="buf"></param>
        /// <param name="offset"></param>
        /// <returns></returns>
        public static Ecg12LeadDisclosure FromBinary(StandardHeader header, Byte[] buf, Int32 offset, MediaRecord mediaRecord)
        {
            Ecg12LeadDisclosure dobj = new Ecg12LeadDisclosure();

            int actualOffset = offset;

            try
            {
                dobj.Header = header;

                // The layout below is chosen from this version. Unknown versions above 2 take the
                // 36-byte ascii branch.
                UInt16 recordVersion = header.RecordVersion;

                // A length mismatch is recorded but not fatal, and parsing continues.
                if (dobj.Header.Length != TotalByteCount(dobj))
                    mediaRecord.AddException(new ApplicationException(String.Format("Specified record length ({0}) for {1}, does not match expected length ({2}).",
                        dobj.Header.Length, dobj.DisplayName, TotalByteCount(dobj))));

                if (recordVersion > 2)
                    dobj.TwelveLeadId = ConversionUtil.GetAsciiString(buf, iPlusPlus(ref actualOffset, ByteCount_v3), ByteCount_v3);
                else if (recordVersion > 1)
                    dobj.TwelveLeadId = ConversionUtil.GetAsciiString(buf, iPlusPlus(ref actualOffset, ByteCount_v2), ByteCount_v2);
                else
                    dobj.TwelveLeadId = ConversionUtil.GetUnicodeString(buf, actualOffset, ByteCount_v3);
            }
            catch (Exception ex)
            {
                mediaRecord.AddException(ex);
            }

            try
            {
                // This is the body size alone, equal to ByteCount(dobj), because the header is
                // subtracted out.
                CopyBuffer(buf, offset, dobj, TotalByteCount(dobj) - StandardHeaderTdrMapper.TotalByteCount());
            }
            catch (Exception e)
            {
                mediaRecord.AddException(e);
            }

            return dobj;
        }

        /// <summary>
        /// Cretes a dobj from binary
        /// </summary>
        /// <param name="buf"></param>
        /// <param name="offset"></param>
        /// <returns></returns>
        public static Ecg12LeadDisclosure FromBinary(Byte[] buf, Int32 offset)
        {
            StandardHeader standardHeader = StandardHeaderTdrMapper.FromBinary(buf, offset);
            MediaRecord mediaRecord = new MediaRecord(buf, MediaStatus.None, offset);
            // The body parse starts after the header, and its errors go into a MediaRecord the
            // caller never receives.
            return FromBinary(standardHeader, buf, offset + StandardHeaderTdrMapper.TotalByteCount(), mediaRecord);
        }

        /// <summary>
        /// Returns a collection of BinaryDescriptor objects
        /// </summary>
        /// <param name="dobj"></param>
        /// <returns></returns>
        public static List<BinaryDescriptor> GetBinaryDescriptor(Ecg12LeadDisclosure dobj)
        {
            Byte[] buf = ToBinary(dobj);

            UInt32 firstOccurrenceOffset = dobj.Header.ElapsedTime;

            List<BinaryDescriptor> ret = StandardHeaderTdrMapper.GetBinaryDescriptor(dobj.Header);

            // Body descriptors start after the bytes covered by the header descriptors.
            int offset = BinaryDescriptor.TotalByteCount(ret);

            if (dobj.Header.RecordVersion > 2)       // 36 bytes
                ret.Add(BinaryDescriptor.GetDescriptorAscii(
                    TdrTitleTwelveLeadId,
                    buf,
                    iPlusPlus(ref offset, ByteCount_v3),
                    ByteCount_v3,
                    dobj.TwelveLeadId,
                    firstOccurrenceOffset));
            else if (dobj.Header.RecordVersion > 1) // 24 bytes
                ret.Add(BinaryDescriptor.GetDescriptorAscii(
                    TdrTitleTwelveLeadId,
                    buf,
                    iPlusPlus(ref offset, ByteCount_v2),
                    ByteCount_v2,
                    dobj.TwelveLeadId,
                    firstOccurrenceOffset));
            else
                ret.Add(BinaryDescriptor.GetDescriptor(
                    TdrTitleTwelveLeadId,
                    buf,
                    offset,
                    ByteCount_v1,
                    dobj.TwelveLeadId,
                    firstOccurrenceOffset));

            return ret;
        }

        /// <summary>
        /// Providing a dobj will return the standard header byte count plus the ByteCount, this
        /// is always the number of bytes used to serialize a dobj
        /// </summary>
        /// <param name="dobj"></param>
        /// <returns></returns>
        public static int TotalByteCount(Ecg12LeadDisclosure dobj)
        {
            return StandardHeaderTdrMapper.TotalByteCount() + ByteCount(dobj);
        }

        /// <summary>
        /// Providing a dobj will return the number of bytes required to serialize
        /// the current version of the record. Obviously this only makes sense for 
        /// tdr's which have a fixed byte count (i.e. pad appropriately even byte count
        /// for arrays if necessary)
        /// </summary>
        /// <param name="dobj"></param>
        /// <returns></returns>
        public static int ByteCount(Ecg12LeadDisclosure dobj)
        {
            Int32 count = 0;

            // Versions above 3 are sized as version 3 (36 bytes), and version 0 as version 2 (24 bytes).
            switch (dobj.Header.RecordVersion)
            {
                case 3:
                    count = ByteCount_v3;
                    break;
                case 2:
                    count = ByteCount_v2;
                    break;
                case 1:
                    count = ByteCount_v1;
                    break;
                default:
                    count = dobj.Header.RecordVersion > 3 ? ByteCount_v3 : ByteCount_v2;
                    break;
            }

            return count;
        }
        #endregion
    }
}
