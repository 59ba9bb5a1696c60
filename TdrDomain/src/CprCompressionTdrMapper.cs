/*
 * Converts a CPR compression record between its object form and a binary made of a standard header
 * followed by a fixed 20-byte body. The body holds an 8-byte timestamp, two 2-byte values, six
 * single bytes and a 2-byte detection flag. ToBinary writes the header, stamps the total size over
 * its first four bytes, then writes the body. FromBinary takes an already parsed header and a body
 * offset, checks the version and length, and reports problems to a MediaRecord instead of
 * throwing. The two-argument overload parses the header itself, and GetBinaryDescriptor labels the
 * header and body bytes of a fresh encoding.
 */
namespace TdrDomain
{
    using System;
    using System.Collections.Generic;
    using Domain;

    public class CprCompressionTdrMapper : TdrBase
    {
        #region Class Constants

        /// <summary>
        /// Body size only: 8 + 2 + 2 + 6 × 1 + 2 = 20. TotalByteCount adds the header size on top.
        /// </summary>
        public const int ByteCount_v1 = 20;

        public const string TdrTitleTimeStamp = "TimeStamp";
        public const string TdrTitleCompressionRate = "Compression Rate";
        public const string TdrTitleCompressionDisplacement = "Compression Displacement";
        public const string TdrTitleReleaseVelocity = "Release Velocity";
        public const string TdrTitleHiRateFlag = "High Rate Flag";
        public const string TdrTitleLoRateFlag = "Low Rate Flag";
        public const string TdrTitleHiDepthFlag = "High Depth Flag";
        public const string TdrTitleLoDepthFlag = "Low Depth Flag";
        public const string TdrTitleDetectionFlag = "Detection Flag";
        public const string TdrTitlePadding = "Padding";

        #endregion

        #region Code

        public static byte[] ToBinary(CprCompression dobj)
        {
            // TotalByteCount includes the standard header, so the array holds the header plus the
            // 20 body bytes.
            byte[] binary = new byte[TotalByteCount(dobj)];

            ToBinary(dobj, ref binary, 0);

            return binary;
        }

        /// <summary>
        /// Converts the object to binary and copies it into the provided array.
        /// </summary>
        public static void ToBinary(CprCompression dobj, ref byte[] buf, int offset)
        {
            // The header is written first because the next copy overwrites its first four bytes;
            // reversing the two steps would lose the stamped size.
            StandardHeaderTdrMapper.ToBinary(dobj.Header, ref buf, offset);
            // Writes TotalByteCount as an Int32 at the start of the header, so the emitted size
            // comes from this mapper and not from Header.Length.
            Buffer.BlockCopy(ConversionUtil.GetBytes(TotalByteCount(dobj)), 0, buf, offset, sizeof(Int32));

            int jdx = offset + StandardHeaderTdrMapper.TotalByteCount();

            if (dobj.OriginalBinary != null)
            {
                // Copies OriginalBinary whole in place of the fields and advances the cursor by
                // its length rather than by 20.
                Buffer.BlockCopy(dobj.OriginalBinary, 0, buf, iPlusPlus(  ref jdx, dobj.OriginalBinary.Length), dobj.OriginalBinary.Length);
            }
            else
            {
                Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.Timestamp), 0, buf, iPlusPlus(ref jdx, 8), 8);
                Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.CompressionRate), 0, buf, iPlusPlus(ref jdx, 2), 2);
                Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.CompressionDisplacement), 0, buf, iPlusPlus(ref jdx, 2), 2);               
                // Single-byte fields are stored without conversion. The layout puts Padding before
                // DetectionFlag, unlike the order of the title constants, so the flag occupies
                // body bytes 18 and 19.
                buf[iPlusPlus(ref jdx, 1)] = dobj.ReleaseVelocity;
                buf[iPlusPlus(ref jdx, 1)] = dobj.HiRateFlag;
                buf[iPlusPlus(ref jdx, 1)] = dobj.LoRateFlag;
                buf[iPlusPlus(ref jdx, 1)] = dobj.HiDepthFlag;
                buf[iPlusPlus(ref jdx, 1)] = dobj.LoDepthFlag;
                buf[iPlusPlus(ref jdx, 1)] = dobj.Padding;
                Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.DetectionFlag), 0, buf, iPlusPlus(ref jdx, 2), 2);
            }
        }

        /// <summary>
        /// Reads the object from the provided array.
        /// 
        /// This FromBinary will not advance the start position by the TotalByteCount of either the standard header or the object. 
        /// 
        /// </summary>
        public static CprCompression FromBinary(StandardHeader header, byte[] buf, int offset, MediaRecord mediaRecord)
        {
            CprCompression dobj = new CprCompression();

            try
            {
                dobj.Header = header;

                ushort version = header.RecordVersion;
                
                // Versions up to 2 are kept as given; any higher version is reported and treated
                // as 1. ByteCount yields 20 for every version, so the body layout is the same
                // either way.
                if (version > 2)
                {
                    mediaRecord.AddException(new ApplicationException(string.Format("Record version ({0}) greater than current record version. Record version 1 assumed.", version)));

                    version = 1;
                }

                // If there is a mismatch between the specified length and the calculated length, add an exception to the 
                // parser. This will allow parsing of objects with valid identifiers and mismatched lengths but flag the
                // record as suspect in later processing.

                if (dobj.Header.Length != (uint)TotalByteCount(dobj))
                {
                    mediaRecord.AddException(new ApplicationException(string.Format("Specified record length ({0}) for {1}, does not match expected length ({2}).", dobj.Header.Length, dobj.DisplayName, TotalByteCount(dobj))));
                }

                // offset points at the first body byte, past the header, which is how the
                // two-argument overload calls this method.
                int jdx = offset;

                // If the buffer is too short, a read throws partway through; the catch records the
                // exception and leaves the remaining fields at their defaults.
                dobj.Timestamp = ConversionUtil.GetUlong(buf, iPlusPlus(ref jdx, 8));
                dobj.CompressionRate = ConversionUtil.GetUshort(buf, iPlusPlus(ref jdx, 2));
                dobj.CompressionDisplacement = ConversionUtil.GetUshort(buf, iPlusPlus(ref jdx, 2));
                dobj.ReleaseVelocity = buf[iPlusPlus(ref jdx, 1)];
                dobj.HiRateFlag = buf[iPlusPlus(ref jdx, 1)];
                dobj.LoRateFlag = buf[iPlusPlus(ref jdx, 1)];
                dobj.HiDepthFlag = buf[iPlusPlus(ref jdx, 1)];
                dobj.LoDepthFlag = buf[iPlusPlus(ref jdx, 1)];
                dobj.Padding = buf[iPlusPlus(ref jdx, 1)];
                dobj.DetectionFlag = ConversionUtil.GetUshort(buf, iPlusPlus(ref jdx, 2));
            }
            catch (Exception ex)
            {
                mediaRecord.AddException(ex);
            }

            // This step has its own try, so CopyBuffer still runs after a failed read. It is given
            // only the 20 body bytes from offset, not the header.
            try
            {
                CopyBuffer(buf, offset, dobj, ByteCount(dobj));
            }
            catch (Exception ex)
            {
                mediaRecord.AddException(ex);
            }

            return dobj;
        }

        /// <summary>
        /// Reads the object from the provided array.
        /// 
        /// This definition is different because the caller is not expecting the end of the standardheader to 
        /// be returned as the end of the parsed block.
        /// </summary>
        public static CprCompression FromBinary(byte[] buf, int offset)
        {
            // Here offset points at the header; the parsed header drives the version and length
            // checks in the main overload.
            StandardHeader header = StandardHeaderTdrMapper.FromBinary(buf, offset);

            // A new MediaRecord with MediaStatus.None collects the exceptions from this parse.
            MediaRecord mediaRecord = new MediaRecord(buf, MediaStatus.None, offset);

            // The body offset is the header offset plus the header size.
            return FromBinary(header, buf, offset + StandardHeaderTdrMapper.TotalByteCount(), mediaRecord);
        }

        public static List<BinaryDescriptor> GetBinaryDescriptor(CprCompression dobj)
        {
            // The record is encoded with its header at byte 0, so descriptor offsets count from
            // the start of the header.
            byte[] buffer = ToBinary(dobj);
            // The header's ElapsedTime becomes the Uid of every body descriptor.
            uint uid = dobj.Header.ElapsedTime;

            List<BinaryDescriptor> bds = StandardHeaderTdrMapper.GetBinaryDescriptor(dobj.Header);

            // Body descriptors begin where the header descriptors end. Relative to that point,
            // Timestamp is at +0, the rate at +8, the displacement at +10, the single bytes at +12
            // to +17 and DetectionFlag at +18.
            int offset = BinaryDescriptor.TotalByteCount(bds);

            bds.Add(BinaryDescriptor.GetDescriptor(TdrTitleTimeStamp, buffer, iPlusPlus(ref offset, 8), 8, dobj.Timestamp, uid));
            bds.Add(BinaryDescriptor.GetDescriptor(TdrTitleCompressionRate, buffer, iPlusPlus(ref offset, 2),2, dobj.CompressionRate, uid));
            bds.Add(BinaryDescriptor.GetDescriptor(TdrTitleCompressionDisplacement, buffer, iPlusPlus(ref offset, 2), 2, dobj.CompressionDisplacement, uid));
            bds.Add(BinaryDescriptor.GetDescriptor(TdrTitleReleaseVelocity, buffer, iPlusPlus(ref offset, 1), 1, dobj.ReleaseVelocity, uid));
            bds.Add(BinaryDescriptor.GetDescriptor(TdrTitleHiRateFlag , buffer, iPlusPlus(ref offset, 1), 1, dobj.HiRateFlag, uid));
            bds.Add(BinaryDescriptor.GetDescriptor(TdrTitleLoRateFlag, buffer, iPlusPlus(ref offset, 1), 1, dobj.LoRateFlag, uid));
            bds.Add(BinaryDescriptor.GetDescriptor(TdrTitleHiDepthFlag, buffer, iPlusPlus(ref offset, 1), 1, dobj.HiDepthFlag, uid));
            bds.Add(BinaryDescriptor.GetDescriptor(TdrTitleLoDepthFlag, buffer, iPlusPlus(ref offset, 1), 1, dobj.LoDepthFlag, uid));
            bds.Add(BinaryDescriptor.GetDescriptor(TdrTitlePadding, buffer, iPlusPlus(ref offset, 1), 1, dobj.Padding, uid));
            bds.Add(BinaryDescriptor.GetDescriptor(TdrTitleDetectionFlag, buffer, iPlusPlus(ref offset, 2), 2, dobj.DetectionFlag, uid));

            return bds;
        }

        public static int TotalByteCount(CprCompression dobj)
        {
            // Header size plus the 20-byte body; FromBinary compares this total with
            // Header.Length.
            return (StandardHeaderTdrMapper.TotalByteCount() + ByteCount(dobj));
        }

        public static int ByteCount(CprCompression dobj)
        {
            int total = 0;

            // Both branches give 20, so version 2 and any unknown version are sized the same as
            // version 1.
            ushort version = dobj.Header.RecordVersion;

            if (version == 1)
            {
                total = ByteCount_v1;
            }
            else
            {
                total = ByteCount_v1;
            }

            return total;
        }

        #endregion
    }
}
