using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Domain;

namespace TdrDomain
{
    /// <summary>
    /// TDR mapper for New Case record
    /// </summary>
    public class NewCaseTdrMapper : TdrBase
    {
        /// <summary>
        /// Bytes of version 1 of the record
        /// This version contained 72 bytes of Unique Case ID (unicode)
        /// and 72 bytes of Case Label (unicode)
        /// </summary>
        public const Int32 ByteCount_v1 = 72 * 2 + 4 + 16;

        /// <summary>
        /// Bytes of version 2 of the record
        /// this version contains a 20 character label
        /// </summary>
        public const Int32 ByteCount_v2 = 72 + 40 + 20;

        /// <summary>
        /// Bytes of version 3 of the record
        /// this version contains the encryption type instead of the key fields
        /// </summary>
        public const Int32 ByteCount_v3 = 72 + 40 + 4;

        /// <summary>
        /// Bytes of version 4 of the record
        /// this version contains UniqueCaseId as a 24 byte ascii id
        /// </summary>
        public const Int32 ByteCount_v4 = 68;

        /// <summary>
        /// Bytes of version 5 of the record
        /// this version contains UniqueCaseId as a 36 byte ascii id
        /// </summary>
        public const Int32 ByteCount_v5 = ByteCount_v4 + 12;

        #region Derived from Accessing Data, abbreviated TDR titles:
        /// <summary>
        /// Unique identifier of the case
        /// </summary>
        public const String TdrTitleUniqueCaseId = "Unique Case ID";

        /// <summary>
        /// Doctor definable case ID (20 characters)
        /// </summary>
        public const String TdrTitleCaseIdLabel = "Case ID Label";

        /// <summary>
        /// Describes the encryption technique used for possible patient information contained in Prog and/or Exam Block
        /// </summary>
        public const String TdrTitleEncryptionType = "Encryption Type";

        /// <summary>
        /// Length of blowfish key
        /// </summary>
        public const String TdrTitleEncryptionKeyLength = "Encryption Key Length";

        /// <summary>
        /// Bit length of blowfish key
        /// </summary>
        public const String TdrTitleEncryptionBitLength = "Encryption Bit Length";

        /// <summary>
        /// Blowfish key, (16 Bytes)
        /// </summary>
        public const String TdrTitleEncryptionKey = "Encryption Key";

        /// <summary>
        /// Size of cumulative pad fields in record to make a certain modulo
        /// </summary>
        public const String TdrTitlePadding = "Padding";
        #endregion

        #region IBinaryMapper<NewCase> Members

        /// <summary>
        /// Dobj ready to serialize into bytes in format according to spec
        /// </summary>
        /// <param name="dobj"></param>
        /// <returns></returns>
        public static Byte[] ToBinary(NewCase dobj)
        {
            // Sized from the header version, so it always matches the layout ToBinary writes. For
            // example, a version 5 body is 68 + 12 = 80 bytes plus the standard header.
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
        public static void ToBinary(NewCase dobj, ref Byte[] buf, Int32 offset)
        {
            // The header is written first, and then its first 4 bytes are overwritten with the
            // total record length.
            StandardHeaderTdrMapper.ToBinary(dobj.Header, ref buf, offset);

            // The length field holds header plus body for the current version, so a version change
            // also changes the stored length.
            Buffer.BlockCopy(ConversionUtil.GetBytes(TotalByteCount(dobj)),
                0,
                buf,
                offset,
                4);

            // Body fields start immediately after the fixed-size standard header.
            int actualOffset = offset + StandardHeaderTdrMapper.TotalByteCount();

            // A record read from a file keeps its original body bytes and writes them back as they
            // were, so edits to individual fields are not serialized.
            if (dobj.OriginalBinary != null)
            {
                Buffer.BlockCopy(dobj.OriginalBinary, 0, buf, actualOffset++, dobj.OriginalBinary.Length);
                return;
            }

            // Unique Case ID layout: version 5 and later use 36 ascii bytes, version 4 uses 24
            // ascii bytes, and versions 1 to 3 use 36 Unicode characters (72 bytes).
            if (dobj.Header.RecordVersion > 4)
                Buffer.BlockCopy(ConversionUtil.GetAsciiBytes(dobj.UniqueCaseId, 36), 0, buf, iPlusPlus(ref actualOffset, 36), 36);
            else if (dobj.Header.RecordVersion > 3)
                Buffer.BlockCopy(ConversionUtil.GetAsciiBytes(dobj.UniqueCaseId, 24), 0, buf, iPlusPlus(ref actualOffset, 24), 24);
            else
                Buffer.BlockCopy(ConversionUtil.GetUnicodeBytes(dobj.UniqueCaseId, 36), 0, buf, iPlusPlus(ref actualOffset, 72), 72);


            // From version 2 the label is 20 Unicode characters (40 bytes). Version 1 uses 36
            // characters (72 bytes).
            if (dobj.Header.RecordVersion > 1)          // 40 bytes (20 Unicode)
                Buffer.BlockCopy(ConversionUtil.GetUnicodeBytes(dobj.CaseLabel, 20),
                    0,
                    buf,
                    iPlusPlus(ref actualOffset, 40),
                    40);
            else
                // version 1 uses a 36 Unicode character label
                Buffer.BlockCopy(ConversionUtil.GetUnicodeBytes(dobj.CaseLabel, 36),
                    0,
                    buf,
                    iPlusPlus(ref actualOffset, 72),
                    72);

            // From version 3, a single 4-byte encryption type replaces the 20 bytes of key fields
            // (2 + 2 + 16).
            if (dobj.Header.RecordVersion > 2)
            {
                Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.EncryptionType),
                    0,
                    buf,
                    iPlusPlus(ref actualOffset, 4),
                    4);
            }
            else
            {
                // versions 2 or earlier copy encryption details
                Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.EncryptionKeyLength),
                    0,
                    buf,
                    iPlusPlus(ref actualOffset, 2),
                    2);

                Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.EncryptionBitLength),
                    0,
                    buf,
                    iPlusPlus(ref actualOffset, 2),
                    2);

                // EncryptionKey must hold at least 16 bytes, or BlockCopy throws.
                Buffer.BlockCopy(dobj.EncryptionKey,
                    0,
                    buf,
                    iPlusPlus(ref actualOffset, 16),
                    16);
            }
        }

        /// <summary>
        /// Cretes a dobj from binary
        /// </summary>
        /// <param name="header"></param>
        /// <param name="buf"></param>
        /// <param name="offset"></param>
        /// <returns></returns>
        public static NewCase FromBinary(StandardHeader header, Byte[] buf, Int32 offset, MediaRecord mediaRecord)
        {
            // Offset points at the body because the header was parsed by the caller. Failures are
            // added to mediaRecord instead of being thrown, so a partly filled object can be
            // returned.
            NewCase dobj = new NewCase();

            try
            {
                dobj.Header = header;

                UInt16 count = dobj.Header.RecordVersion;
                // A version above 6 is reported and the whole body is read with the version 1
                // layout.
                if (count > 6)
                {
                    mediaRecord.AddException(new ApplicationException(
                        String.Format("Record version ({0}) greater than current record version. Record version 1 assumed.",
                        count)));

                    count = 1;      // revert to version 1
                }

                // A length mismatch is only recorded, and parsing continues with the layout chosen
                // by version.
                if (dobj.Header.Length != TotalByteCount(dobj))
                    mediaRecord.AddException(new ApplicationException(String.Format("Specified record length ({0}) for {1}, does not match expected length ({2}).",
                        dobj.Header.Length, dobj.DisplayName, TotalByteCount(dobj))));

                int actualOffset = offset;

                if (count > 4)
                    dobj.UniqueCaseId = ConversionUtil.GetAsciiString(buf, iPlusPlus(ref actualOffset, 36), 36);
                else if (count > 3)
                    dobj.UniqueCaseId = ConversionUtil.GetAsciiString(buf, iPlusPlus(ref actualOffset, 24), 24);
                else
                    dobj.UniqueCaseId = ConversionUtil.GetUnicodeString(buf, iPlusPlus(ref actualOffset, 72), 36);

                if (count > 1)          // 20 character label
                    dobj.CaseLabel = ConversionUtil.GetUnicodeString(buf, iPlusPlus(ref actualOffset, 40), 20);
                else    // 36 character label
                    dobj.CaseLabel = ConversionUtil.GetUnicodeString(buf, iPlusPlus(ref actualOffset, 72), 36);

                // The version 3 and later branch reads 4 bytes and earlier versions read 20,
                // matching the ToBinary branches.
                if (count > 2)
                {
                    dobj.EncryptionType = ConversionUtil.GetUint(buf, iPlusPlus(ref actualOffset, 4));
                }
                else
                {
                    // versions 2 or earlier copy encryption details
                    dobj.EncryptionKeyLength = ConversionUtil.GetUshort(buf, iPlusPlus(ref actualOffset, 2));
                    dobj.EncryptionBitLength = ConversionUtil.GetUshort(buf, iPlusPlus(ref actualOffset, 2));

                    // A fresh 16-byte array is used so the key does not share storage with buf.
                    dobj.EncryptionKey = new byte[16];
                    Buffer.BlockCopy(buf,
                        iPlusPlus(ref actualOffset, 16),
                        dobj.EncryptionKey,
                        0, 16);
                }
            }
            catch (Exception ex)
            {
                mediaRecord.AddException(ex);
            }

            try
            {
                // The raw body bytes are kept so that ToBinary can reproduce them. This step runs
                // even when field parsing failed.
                CopyBuffer(buf, offset, dobj, ByteCount(dobj));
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
        public static NewCase FromBinary(Byte[] buf, Int32 offset)
        {
            StandardHeader standardHeader = StandardHeaderTdrMapper.FromBinary(buf, offset);
            MediaRecord mediaRecord = new MediaRecord(buf, MediaStatus.None, offset);
            // The body parse starts after the header. Both parses use the same buf, and errors go
            // into a new MediaRecord that the caller cannot see.
            return FromBinary(standardHeader, buf, offset + StandardHeaderTdrMapper.TotalByteCount(), mediaRecord);
        }

        /// <summary>
        /// Returns a collection of BinaryDescriptor objects
        /// </summary>
        /// <param name="dobj"></param>
        /// <returns></returns>
        public static List<BinaryDescriptor> GetBinaryDescriptor(NewCase dobj)
        {
            // Descriptors come from the re-serialized bytes, so when OriginalBinary is set they
            // show those bytes.
            Byte[] buf = ToBinary(dobj);

            UInt32 firstOccurrenceOffset = dobj.Header.ElapsedTime;

            List<BinaryDescriptor> ret = StandardHeaderTdrMapper.GetBinaryDescriptor(dobj.Header);

            // Body descriptor offsets continue after the bytes already covered by the header
            // descriptors.
            int offset = BinaryDescriptor.TotalByteCount(ret);

            if (dobj.Header.RecordVersion > 4)
                ret.Add(BinaryDescriptor.GetDescriptorAscii(
                     TdrTitleUniqueCaseId,
                     buf,
                     iPlusPlus(ref offset, 36),
                     36,
                     dobj.UniqueCaseId,
                     firstOccurrenceOffset));
            else if (dobj.Header.RecordVersion > 3)
                ret.Add(BinaryDescriptor.GetDescriptorAscii(
                     TdrTitleUniqueCaseId,
                     buf,
                     iPlusPlus(ref offset, 24),
                     24,
                     dobj.UniqueCaseId,
                     firstOccurrenceOffset));
            else
                ret.Add(BinaryDescriptor.GetDescriptor(
                    TdrTitleUniqueCaseId,
                    buf,
                    iPlusPlus(ref offset, 72),
                    72,
                    dobj.UniqueCaseId,
                    firstOccurrenceOffset));


            if (dobj.Header.RecordVersion > 1)          // 40 bytes (20 Unicode)
                ret.Add(BinaryDescriptor.GetDescriptor(
                    TdrTitleCaseIdLabel,
                    buf,
                    iPlusPlus(ref offset, 40),
                    40,
                    dobj.CaseLabel,
                    firstOccurrenceOffset));
            else
                ret.Add(BinaryDescriptor.GetDescriptor(
                    TdrTitleCaseIdLabel,
                    buf,
                    iPlusPlus(ref offset, 72),
                    72,
                    dobj.CaseLabel,
                    firstOccurrenceOffset));

            if (dobj.Header.RecordVersion > 2)
                ret.Add(BinaryDescriptor.GetDescriptor(
                    TdrTitleEncryptionType,
                    buf,
                    iPlusPlus(ref offset, 4),
                    4,
                    dobj.EncryptionType,
                    firstOccurrenceOffset))
                ;
            else
            {
                ret.Add(BinaryDescriptor.GetDescriptor(
                    TdrTitleEncryptionKeyLength,
                    buf,
                    iPlusPlus(ref offset, 2),
                    2,
                    dobj.EncryptionKeyLength,
                    firstOccurrenceOffset));

                ret.Add(BinaryDescriptor.GetDescriptor(
                    TdrTitleEncryptionBitLength,
                    buf,
                    iPlusPlus(ref offset, 2),
                    2,
                    dobj.EncryptionBitLength,
                    firstOccurrenceOffset));

                ret.Add(BinaryDescriptor.GetDescriptor(
                    TdrTitleEncryptionKey,
                    buf,
                    iPlusPlus(ref offset, 16),
                    16,
                    dobj.EncryptionKey,
                    firstOccurrenceOffset));
            }

            return ret;
        }

        /// <summary>
        /// Providing a dobj will return the standard header byte count plus the ByteCount, this
        /// is always the number of bytes used to serialize a dobj
        /// </summary>
        /// <param name="dobj"></param>
        /// <returns></returns>
        public static int TotalByteCount(NewCase dobj)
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
        public static int ByteCount(NewCase dobj)
        {
            Int32 count = 0;

            // Versions 0 and 7 and above fall back to the version 1 size, 72 * 2 + 4 + 16 = 164.
            // Version 6 uses the version 5 layout and size.
            // Version 2 is 132 bytes and version 3 is 116.
            switch (dobj.Header.RecordVersion)
            {
                case 6:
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
        #endregion
    }
}
