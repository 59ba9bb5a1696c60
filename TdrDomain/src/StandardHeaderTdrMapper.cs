/*
 * Reads and writes the 28-byte standard header that starts each record, lists its fields as
 * BinaryDescriptor entries, and derives a 16-byte encryption key from it. Fields sit at fixed
 * offsets: Length at 0, and HeaderVersion, CaseListId, RecordId and RecordVersion as 2-byte values
 * from 4 to 11. DateTime is at 12, ElapsedTime at 16, and an 8-byte MillisecondMarker at 20.
 * FromBinary keeps the raw bytes in OriginalBinary, which ToBinary then writes back verbatim.
 * Record mappers build their own layouts on top of these methods.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Domain;

namespace TdrDomain
{
    /// <summary>
    /// TDR Mapper for StandardHeader
    /// </summary>
    public class StandardHeaderTdrMapper 
    {
        public const int ByteCount = 28;

        public const string TdrTitleLength = "Length";
        public const string TdrTitleHeaderVersion = "Header Version";
        public const string TdrTitleCaseListId = "Case List ID";
        public const string TdrTitleRecordId = "Record ID";
        public const string TdrTitleRecordVersion = "Record Version";
        public const string TdrTitleDateTime = "Date/Time";
        public const string TdrTitleElapsedTime = "Elapsed Time (s)";
        public const string TdrTitleElapsedTimeMs = "Elapsed Time (ms)";
        public const string TdrTitleMillisecondMarker = "Millisecond Marker";

        #region Byte Array Handling

        /// <summary>
        /// Create a standalone byte array containing the binary encoded Tdr WithHeader
        /// </summary>
        /// <returns></returns>
        public static byte[] ToBinary(StandardHeader dobj)
        {
            // Always 28 bytes, filled from offset 0.
            byte[] binaryArray = new byte[TotalByteCount()];
            ToBinary(dobj, ref binaryArray, 0);
            return binaryArray;
        }

        /// <summary>
        /// Copy the binary encoded Tdr WithHeader into the provided byte array at the specified offset
        /// </summary>
        public static void ToBinary(StandardHeader dobj, ref byte[] buf, int offset)
        {
            // OriginalBinary, set by FromBinary, is written verbatim. Field changes made after
            // parsing are therefore not written unless it is cleared.
            if (dobj.OriginalBinary != null)
            {
                Buffer.BlockCopy(dobj.OriginalBinary, 0, buf, offset, dobj.OriginalBinary.Length);
            }
            else
            {
                Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.Length), 0, buf, offset + 0, 4);
                Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.HeaderVersion), 0, buf, offset + 4, 2);
                Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.CaseListId), 0, buf, offset + 6, 2);
                Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.RecordId), 0, buf, offset + 8, 2);
                Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.RecordVersion), 0, buf, offset + 10, 2);
                Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.DateTime), 0, buf, offset + 12, 4);
                Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.ElapsedTime), 0, buf, offset + 16, 4);
                Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.MillisecondMarker), 0, buf, offset + 20, 8);
            }
        }

        /// <summary>
        /// Packs DateTime, ElapsedTime and MillisecondMarker in the same order and widths they have
        /// at header offsets 12 to 27, giving 16 bytes. Two headers with equal values in these
        /// three fields yield the same key.
        /// </summary>
        public static byte[] EncryptionKey(StandardHeader dobj)
        {
            byte[] binaryArray = new byte[16];
            Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.DateTime), 0, binaryArray, 0, 4);
            Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.ElapsedTime), 0, binaryArray, 4, 4);
            Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.MillisecondMarker), 0, binaryArray, 8, 8);

            return binaryArray;
        }

        /// <summary>
        /// Return an object reference to a new object of type 'StandardHeader' initialized from the provided byte[] at the specified offset
        /// </summary>
        public static StandardHeader FromBinary(byte[] buf, int offset)
        {
            StandardHeader dobj = new StandardHeader();
            try
            {                
                // The raw 28 bytes are saved before decoding, so a later ToBinary reproduces them
                // exactly.
                dobj.OriginalBinary = new byte[ByteCount];
                Buffer.BlockCopy(buf, offset, dobj.OriginalBinary, 0, ByteCount);

                dobj.Length = ConversionUtil.GetUint(buf, offset + 0);
                dobj.HeaderVersion = ConversionUtil.GetUshort(buf, offset + 4);
                dobj.CaseListId = ConversionUtil.GetUshort(buf, offset + 6);
                dobj.RecordId = ConversionUtil.GetUshort(buf, offset + 8);
                dobj.RecordVersion = ConversionUtil.GetUshort(buf, offset + 10);
                dobj.DateTime = ConversionUtil.GetUint(buf, offset + 12);
                dobj.ElapsedTime = ConversionUtil.GetUint(buf, offset + 16);
                dobj.MillisecondMarker = ConversionUtil.GetUlong(buf, offset + 20);
                return dobj;
            }
            catch (Exception)
            {
                // Any failure, such as fewer than 28 bytes after offset, gives null instead of an
                // exception, so callers must check the result.
                return null;
            }
        }
        #endregion

        #region Binary Descriptor handling

        public static List<BinaryDescriptor> GetBinaryDescriptor(StandardHeader dobj)
        {
            List<BinaryDescriptor> returnList = new List<BinaryDescriptor>();

            byte[] buf = ToBinary(dobj);

            // Every header descriptor carries the header's own ElapsedTime.
            uint dt = dobj.ElapsedTime;

            // These offsets and widths repeat those in ToBinary and must be kept in step with
            // them.
            returnList.Add(BinaryDescriptor.GetDescriptor(TdrTitleLength, buf, 0, 4, dobj.Length, dt));
            returnList.Add(BinaryDescriptor.GetDescriptor(TdrTitleHeaderVersion, buf, 4, 2, dobj.HeaderVersion, dt));
            returnList.Add(BinaryDescriptor.GetDescriptor(TdrTitleCaseListId, buf, 6, 2, dobj.CaseListId, dt));
            returnList.Add(BinaryDescriptor.GetDescriptor(TdrTitleRecordId, buf, 8, 2, dobj.RecordId, dt));
            returnList.Add(BinaryDescriptor.GetDescriptor(TdrTitleRecordVersion, buf, 10, 2, dobj.RecordVersion, dt));
            returnList.Add(BinaryDescriptor.GetDescriptor(TdrTitleDateTime, buf, 12, 4, dobj.DateTime, dt));
            returnList.Add(BinaryDescriptor.GetDescriptor(TdrTitleElapsedTime, buf, 16, 4, dobj.ElapsedTime, dt));
            returnList.Add(BinaryDescriptor.GetDescriptor(TdrTitleMillisecondMarker, buf, 20, 8, dobj.MillisecondMarker, dt));

            return returnList;
        }
        #endregion

        #region  Type Specific Methods

        /// <summary>
        /// Same value as the ByteCount constant, 28, since the header has one fixed size.
        /// </summary>
        public static int TotalByteCount()
        {
            return ByteCount;
        }

        #endregion
    }
}
