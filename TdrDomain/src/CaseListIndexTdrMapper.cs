/*
 * Converts a Case List Index record, a standard header followed by a unique case ID and a 4-byte
 * Location, to and from bytes, with the ID's width and encoding chosen by the header's
 * RecordVersion. ToBinary writes the header, stamps the total record length into its first four
 * bytes, then writes either the saved OriginalBinary or the fields. FromBinary receives an already
 * parsed header and an offset just past it, reads the fields, then keeps a raw copy through
 * CopyBuffer. Parse problems are added to the MediaRecord rather than thrown, so a partly filled
 * object is still returned. GetBinaryDescriptor re-serializes and walks the same offsets, and
 * ByteCount keeps all three paths agreeing on sizes.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Domain;

namespace TdrDomain
{
    /// <summary>
    /// This class includes methods for converting to/from binary data as defined in
    /// Case List Index.  This class implements version 1.0 of the specification.
    /// </summary>
    public class CaseListIndexTdrMapper : TdrBase
    {
        #region Byte Counts

        /// <summary>
        /// @$MDIS=Byte(0,0)
        /// The total byte size of this data item.
        /// </summary>
        public const int ByteCount_v1 = 72 + 4; // UniqueCaseId + Location
        /// <summary>
        /// The version 2 body is a 24-byte ASCII case ID plus the 4-byte Location, 28 bytes.
        /// Version 1 needs 72 bytes for the ID because its 36 characters are stored as 2-byte
        /// Unicode.
        /// </summary>
        public const int ByteCount_v2 = 24 + 4; // UniqueCaseId + Location
        /// <summary>
        /// The version 3 body is a 36-byte ASCII case ID plus Location, 40 bytes.
        /// </summary>
        public const int ByteCount_v3 = 36 + 4; // UniqueCaseId + Location
        
        #endregion Byte Counts

        #region Tdr titles for current version data element

        /// <summary>
        /// The title to use when referencing the UniqueCaseId data item.
        /// </summary>
        public const string TdrTitleUniqueCaseId = "Unique Case ID";

        /// <summary>
        /// The title to use when referencing the Location data item.
        /// </summary>
        public const string TdrTitleLocation = "Location";

        public const string TdrTitlePadding = "Padding";

        #endregion Tdr titles for current version data element

        #region Methods to Convert To/From Binary

        /// <summary>
        /// This function returns the binary description of this Case List Index object.
        /// </summary>
        /// <param name="dobj">The data object to convert.</param>
        /// <returns>The binary equivalent of the given object.</returns>
        public static byte[] ToBinary(CaseListIndex dobj)
        {
            // Sized as header plus versioned body, so for RecordVersion 2 it holds the header
            // bytes plus 28.
            byte[] buf = new byte[TotalByteCount(dobj)];

            ToBinary(dobj, ref buf, 0);

            return buf;
        } // ToBinary

        /// <summary>
        /// This function fills the given buffer at the specified offset
        /// with the binary equivalent of this Case List Index object.
        /// </summary>
        /// <param name="dobj">The data object to convert.</param>
        /// <param name="buf">The output binary buffer to fill.</param>
        /// <param name="offset">An argument to accept the zero based buffer offset.</param>
        public static void ToBinary(
            CaseListIndex dobj,
            ref byte[] buf, 
            int offset)
        {
            // StandardHeader
            StandardHeaderTdrMapper.ToBinary(dobj.Header, ref buf, offset);

            // Scratch copy of uint return
            byte[] b;

            // Max byte count
            b = ConversionUtil.GetBytes(TotalByteCount(dobj));
            // The length stamped here counts header and body together, the same value FromBinary
            // later compares with Header.Length. It is written after the header mapper has run so
            // that this value is what remains in those four bytes at offset.
            Buffer.BlockCopy(b, 0, buf, offset, 4);

            // Update next offset past StandardHeader
            int start = offset + StandardHeaderTdrMapper.TotalByteCount();

            // Restore original if set
            if (dobj.OriginalBinary != null)
            {
                // With OriginalBinary set, those bytes go out unchanged right after the header and
                // the field values below are never serialized. The copy writes
                // OriginalBinary.Length bytes, so the buffer needs that much room past the header.
                Buffer.BlockCopy(dobj.OriginalBinary, 0, buf, iPlusPlus(ref start, dobj.OriginalBinary.Length), dobj.OriginalBinary.Length);
                return;
            }

            //UniqueCaseId

            // The string with terminating NULL
            if (dobj.Header.RecordVersion > 2)
            {
                // RecordVersion 3 and higher store the case ID in a fixed 36-byte ASCII field.
                b = ConversionUtil.GetAsciiBytes(dobj.UniqueCaseId, 36);
                Buffer.BlockCopy(b, 0, buf, iPlusPlus(ref start, 36), 36);
            }
            else if (dobj.Header.RecordVersion > 1)
            {
                // RecordVersion 2 uses a fixed 24-byte ASCII field.
                b = ConversionUtil.GetAsciiBytes(dobj.UniqueCaseId, 24);
                Buffer.BlockCopy(b, 0, buf, iPlusPlus(ref start, 24), 24);
            }else
            {
                // RecordVersion 1 or 0 stores 36 characters in 2-byte Unicode, so 36 × 2 = 72
                // bytes are copied.
                b = ConversionUtil.GetUnicodeBytes(dobj.UniqueCaseId, 36);
                Buffer.BlockCopy(b, 0, buf, iPlusPlus(ref start, 72), 72);
            }

            // Location
            b = ConversionUtil.GetBytes(dobj.Location);
            // Location always follows the ID as 4 bytes, so the body ends 76, 28 or 40 bytes past
            // the header for versions 1, 2 and 3, matching the ByteCount constants.
            Buffer.BlockCopy(b, 0, buf, iPlusPlus(ref start, 4), 4);

        } // ToBinary

        /// <summary>
        /// This function creates and returns a Case List Index object as defined by the
        /// given binary data starting at the specified offset. 
        /// </summary>
        /// <param name="header">The byte buffer to convert.</param>
        /// <param name="buf">The buffer to convert.</param>
        /// <param name="offset">The zero based offset to begin parsing.</param>
        /// <param name="mediaRecord">The mediaRecord providing the source.</param>
        /// <returns>An Case List Index object.</returns>
        public static CaseListIndex FromBinary(
            StandardHeader header, byte[] buf, int offset, MediaRecord mediaRecord)
        {
            CaseListIndex dobj = new CaseListIndex();
            // Here offset already points past the header. start keeps the body's origin for the
            // raw copy below while offset is advanced field by field.
            int start = offset; //save origin offset

            try{
                // StandardHeader
                dobj.Header = header;
                // The same version rule as ToBinary applies. Above 2 reads 36 ASCII bytes, 2 reads
                // 24 ASCII bytes, and anything lower reads 72 bytes as 36 Unicode characters.
                ushort mapperVersion = header.RecordVersion;

                // Header.Length must equal header plus body, for example the header size plus 40
                // for version 3. A mismatch is only recorded, and parsing still goes on with the
                // version's layout.
                if (dobj.Header.Length != TotalByteCount(dobj))
                {
                    mediaRecord.AddException(new ApplicationException(
                        string.Format("Specified record length ({0}) for {1}, does not match expected length ({2}).",
                        dobj.Header.Length, dobj.DisplayName, TotalByteCount(dobj))));
                }
                if (mapperVersion > 2)
                {
                    dobj.UniqueCaseId = ConversionUtil.GetAsciiString(buf, iPlusPlus(ref offset, 36), 36);
                }
                else if (mapperVersion > 1)
                {
                    dobj.UniqueCaseId = ConversionUtil.GetAsciiString(buf, iPlusPlus(ref offset, 24), 24);
                }else
                {
                    dobj.UniqueCaseId = ConversionUtil.GetUnicodeString(buf, iPlusPlus(ref offset, 72), 36);
                }
                dobj.Location = ConversionUtil.GetUint(buf, iPlusPlus(ref offset, 4));
                

            } catch (Exception ex)
            {
                // A short buffer or a failed conversion ends parsing here. Fields not yet reached
                // keep their defaults, and the object is still returned.
                mediaRecord.AddException(ex);
            }

            try
            {
                // This sits in its own try so the raw body copy is attempted even when field
                // parsing failed. It copies ByteCount bytes from the body origin, a length chosen
                // by RecordVersion rather than the header's stated length.
                CopyBuffer(buf, start, dobj, ByteCount(dobj));
            } catch (Exception ex)
            {
                mediaRecord.AddException(ex);
            }

            return dobj;
        } // FromBinary

        /// <summary>
        /// This function creates and returns a Case List Index object as defined by the
        /// given binary data starting at the specified offset. 
        /// </summary>
        /// <param name="buf">The input bytes.</param>
        /// <param name="offset">The zero based offset to begin parsing.</param>
        /// <returns>An Case List Index object.</returns>
        public static CaseListIndex FromBinary(byte[] buf, int offset)
        {
            StandardHeader header = StandardHeaderTdrMapper.FromBinary(buf, offset);
            // This MediaRecord exists only inside this call, so exceptions recorded while parsing
            // are not handed back to the caller.
            MediaRecord mediaRecord = new MediaRecord(buf, MediaStatus.FileFound, offset);

            // The worker overload expects the offset of the body, so the header's byte count is
            // added to the record's start.
            return FromBinary(header, buf, offset + StandardHeaderTdrMapper.TotalByteCount(), mediaRecord);
        } // FromBinary

        /// <summary>
        /// Create a collection of descriptors that document the binary representation
        /// of the given object.
        /// </summary>
        /// <param name="dobj">The CaseListIndex object.</param>
        /// <returns>The collection of descriptors.</returns>
        public static List<BinaryDescriptor> GetBinaryDescriptor(CaseListIndex dobj)
        {
            // The descriptors point into freshly serialized bytes, so their offsets and values
            // reflect what ToBinary writes, including OriginalBinary when it is set.
            byte[] buf = CaseListIndexTdrMapper.ToBinary(dobj);
            // The header's ElapsedTime is attached to every body descriptor.
            uint deviceTimestamp = dobj.Header.ElapsedTime;
            List<BinaryDescriptor> list = StandardHeaderTdrMapper.GetBinaryDescriptor(dobj.Header);
            // Body descriptors start where the header's descriptors end, which lines their offsets
            // up with the body inside buf.
            int offset = BinaryDescriptor.TotalByteCount(list);

            // The branches mirror ToBinary's ID widths of 36, 24 or 72 bytes, so each descriptor
            // covers the bytes actually written.
            if (dobj.Header.RecordVersion > 2)
            {
                // UniqueCaseId string
                list.Add(BinaryDescriptor.GetDescriptorAscii(TdrTitleUniqueCaseId, buf, iPlusPlus(ref offset, 36), 36, dobj.UniqueCaseId, (ulong)deviceTimestamp));
            }
            else if (dobj.Header.RecordVersion > 1)
            {
                // UniqueCaseId string
                list.Add(BinaryDescriptor.GetDescriptorAscii(TdrTitleUniqueCaseId, buf, iPlusPlus(ref offset, 24), 24, dobj.UniqueCaseId, (ulong)deviceTimestamp));
            }
            else
            {
                // UniqueCaseId string
                list.Add(BinaryDescriptor.GetDescriptor(TdrTitleUniqueCaseId, buf, iPlusPlus(ref offset, 72), 72, dobj.UniqueCaseId, (ulong)deviceTimestamp));
            }
            // Location uint
            list.Add(BinaryDescriptor.GetDescriptorHex(TdrTitleLocation, buf, iPlusPlus(ref offset, 4), 4, dobj.Location, deviceTimestamp));
            
            return list;
        } // GetBinaryDescriptor

        #endregion Methods to Convert To/From Binary

        #region Methods to Retrieve Versioned Byte Count and Link to Domain Object

        /// <summary>
        /// This function returns the total byte count of the indicated object.
        /// </summary>
        /// <param name="dobj">The standard TDR data object.</param>
        /// <returns>The total byte count.</returns>
        public static int TotalByteCount(CaseListIndex dobj)
        {
         
            // For example, a version 1 record totals the header size plus 76.
            return StandardHeaderTdrMapper.TotalByteCount() + CaseListIndexTdrMapper.ByteCount(dobj);
        } // TotalByteCount

        /// <summary>
        /// This function returns the total byte count of the version specific domain object.
        /// It depends on the embedded version for offset.
        /// </summary>
        /// <param name="dobj">The standard TDR data object.</param>
        /// <returns>The total byte count.</returns>
        public static int ByteCount(CaseListIndex dobj)
        {
            int byteCount = 0;

            // Picks the body size for RecordVersion 1, 2 or 3.
            switch (dobj.Header.RecordVersion)
            {
                case 3:
                    byteCount = CaseListIndexTdrMapper.ByteCount_v3;
                    break;
                case 2:
                    byteCount = CaseListIndexTdrMapper.ByteCount_v2;
                    break;
                case 1:
                    byteCount = CaseListIndexTdrMapper.ByteCount_v1;
                    break;
                // Any other RecordVersion, 0 included, is sized as version 2 (28 bytes).
                default:
                    byteCount = ByteCount_v2;
                    break;
            } // end switch

            return byteCount;
        } // ByteCount

        #endregion Methods to Retrieve Versioned Byte Count and Link to Domain Object
    } // class CaseListIndex
} // namespace
