/*
 * Converts a treatment snapshot event record between its domain object and a fixed 48-byte body
 * that follows the standard header, and lists each field as a descriptor. Fields are written, read
 * and described in one order: event code, XID code, access level, treatment summary, four payloads
 * and a 10-character label, advanced with iPlusPlus. A layout change must therefore be made in all
 * three methods. Reading reports length mismatches and parse errors to the MediaRecord and still
 * keeps the raw body through CopyBuffer.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Domain;

namespace TdrDomain
{
    public class TreatmentSnapshotEventTdrMapper : TdrBase
    {
        #region Record Constants
        /// <summary>
        /// 4 + 4 + 4 + 16 + 20 = 48 bytes; access level and summary are two 2-byte fields counted
        /// together.
        /// </summary>
        public const int ByteCount = 4 /*Device Event Code*/ +
            4 /*Xid*/ + 
            4 /*Access Level + Treatment Summary*/ +
            16 /*4 payloads*/ +
            20; /*Treatment Label*/
        public const string TdrTitleDeviceEventCode = "Device Event Code";
        public const string TdrTitleAccessLevel = "Access Level";
        public const string TdrTitleTreatmentSummary = "Treatment Summary";
        public const string TdrTitlePayload1 = "Payload 1";
        public const string TdrTitlePayload2 = "Payload 2";
        public const string TdrTitlePayload3 = "Payload 3";
        public const string TdrTitlePayload4 = "Payload 4";
        public const string TdrTitleSnapshotString = "Snapshot String";
        #endregion

        #region Conversion Routines

        /// <summary>
        /// Convert a Domain TreatmentSnapshotEvent object to it's binary TDR format.
        /// </summary>
        /// <param name="dobj">TreatmentSnapshotEvent object to convert</param>
        /// <returns>Binary array representing a TDR file</returns>
        public static Byte[] ToBinary(TreatmentSnapshotEvent dobj)
        {
            // Sized for the header plus the 48-byte body.
            byte[] buf = new byte[TotalByteCount()];
            ToBinary(dobj, ref buf, 0);
            return buf;
        }

        /// <summary>
        ///  Convert a Domain TreatmentSnapshotEvent object to it's TDR binary format
        /// </summary>
        /// <param name="dobj">TreatmentSnapshotEvent Object to convert</param>
        /// <param name="buf">Output buffer</param>
        public static void ToBinary(TreatmentSnapshotEvent dobj, ref Byte[] buf, int offset)
        {
            // Standard Data Header
            StandardHeaderTdrMapper.ToBinary(dobj.Header, ref buf, offset);

            // Record length
            System.Buffer.BlockCopy(ConversionUtil.GetBytes(TotalByteCount()), 0, buf, offset, 4);

            // Main data structure
            int ofst = offset + StandardHeaderTdrMapper.TotalByteCount();

            // The header's first four bytes were just overwritten with the total record size. A
            // stored raw body, when present, is then copied back unchanged and the field
            // properties are not written.
            if (dobj.OriginalBinary != null)
            {
                System.Buffer.BlockCopy(dobj.OriginalBinary, 0, buf, iPlusPlus(ref ofst, dobj.OriginalBinary.Length), dobj.OriginalBinary.Length);
                return;
            }

            // Device Event Code
            System.Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.DeviceEventCode), 0, buf, iPlusPlus(ref ofst, 4), 4);

            // XID Code
            System.Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.XidCode), 0, buf, iPlusPlus(ref ofst, 4), 4);

            // Access Level
            System.Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.AccessLevel), 0, buf, iPlusPlus(ref ofst, 2), 2);

            // Treatment Record Summary
            System.Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.TreatmentSummary), 0, buf, iPlusPlus(ref ofst, 2), 2);

            // Payload 1
            System.Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.Payload1), 0, buf, iPlusPlus(ref ofst, 4), 4);

            // Payload 2
            System.Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.Payload2), 0, buf, iPlusPlus(ref ofst, 4), 4);

            // Payload 3
            System.Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.Payload3), 0, buf, iPlusPlus(ref ofst, 4), 4);

            // Payload 4
            System.Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.Payload4), 0, buf, iPlusPlus(ref ofst, 4), 4);

            // Treatment Label
            System.Buffer.BlockCopy(ConversionUtil.GetUnicodeBytes(dobj.TreatmentLabel, 10), 0, buf, iPlusPlus(ref ofst, 20), 20);
        }

        /// <summary>
        /// Read the Treatise TDR header.
        /// </summary>
        /// <param name="buf">Input buffer</param>
        /// <param name="offset">Read offset (in bytes)</param>
        /// <returns>TreatmentSnapshotEvent object</returns>
        public static TreatmentSnapshotEvent FromBinary(StandardHeader header, TreatmentSnapshotEvent dobj, Byte[] buf, int offset, MediaRecord mediaRecord)
        {
            // Fills the object the caller passes in. A failure stops reading at that field and
            // goes to the MediaRecord.
            try
            {
                int ofst = offset;

                // Standard Data Header
                dobj.Header = header;

                // A length mismatch is only reported; the fields are still read at their fixed
                // positions.
                if ((long)dobj.Header.Length != TotalByteCount())
                {
                    mediaRecord.AddException(new ApplicationException(String.Format(
                        "Specified record length ({0}) for {1}, does not match expected length ({2}).",
                        dobj.Header.Length, dobj.DisplayName, TotalByteCount())));
                }

                // Device Event Code
                dobj.DeviceEventCode = ConversionUtil.GetUint(buf, iPlusPlus(ref ofst, 4));

                // XID Code
                dobj.XidCode = ConversionUtil.GetUint(buf, iPlusPlus(ref ofst, 4));

                // Access Level
                dobj.AccessLevel = ConversionUtil.GetUshort(buf, iPlusPlus(ref ofst, 2));

                // Treatment Record Summary
                dobj.TreatmentSummary = ConversionUtil.GetUshort(buf, iPlusPlus(ref ofst, 2));

                // Payload1
                dobj.Payload1 = ConversionUtil.GetUint(buf, iPlusPlus(ref ofst, 4));

                // Payload2
                dobj.Payload2 = ConversionUtil.GetUint(buf, iPlusPlus(ref ofst, 4));

                // Payload3
                dobj.Payload3 = ConversionUtil.GetUint(buf, iPlusPlus(ref ofst, 4));

                // Payload4
                dobj.Payload4 = ConversionUtil.GetUint(buf, iPlusPlus(ref ofst, 4));

                // Treatment Label
                dobj.TreatmentLabel = ConversionUtil.GetUnicodeString(buf, iPlusPlus(ref ofst, 20), 10);

            }
            catch (Exception ex)
            {
                mediaRecord.AddException(ex);
            }

            // This runs in its own try so the 48-byte body is captured even when reading failed;
            // CopyBuffer throws, and this reports, when fewer than 48 bytes remain after offset.
            try
            {
                CopyBuffer(buf, offset, dobj, ByteCount);
            }
            catch (Exception ex)
            {
                mediaRecord.AddException(ex);
            }

            return dobj;
        }

        public static TreatmentSnapshotEvent FromBinary(StandardHeader header, Byte[] buf, int offset, MediaRecord mediaRecord)
        {
            // Makes a fresh object for the overload that fills a given instance.
            TreatmentSnapshotEvent dobj = new TreatmentSnapshotEvent();
            return FromBinary(header, dobj, buf, offset, mediaRecord);
        }

        public static TreatmentSnapshotEvent FromBinary(Byte[] buf, int offset)
        {
            // Parses the header at offset, and the body starts right after the header's size.
            StandardHeader header = StandardHeaderTdrMapper.FromBinary(buf, offset);
            MediaRecord mediaRecord = new MediaRecord(buf, MediaStatus.OK, (long)offset);
            return FromBinary(header, buf, (offset + StandardHeaderTdrMapper.TotalByteCount()), mediaRecord);
        }

        public static List<BinaryDescriptor> GetBinaryDescriptor(TreatmentSnapshotEvent dobj)
        {
            // Serializes first so each descriptor can take its bytes from the record; order and
            // widths mirror ToBinary.
            Byte[] data = ToBinary(dobj);
            // Every descriptor gets the header's ElapsedTime as its Uid.
            uint xid = dobj.Header.ElapsedTime;

            List<BinaryDescriptor> desc = StandardHeaderTdrMapper.GetBinaryDescriptor(dobj.Header);
            int ofst = BinaryDescriptor.TotalByteCount(desc);
            desc.Add(BinaryDescriptor.GetDescriptor(TdrTitleDeviceEventCode, data, iPlusPlus(ref ofst, 4), 4, dobj.DeviceEventCode, xid));
            // The XID title is inherited from TdrBase.
            desc.Add(BinaryDescriptor.GetDescriptor(TdrTitleXidCode, data, iPlusPlus(ref ofst, 4), 4, dobj.XidCode, xid));
            desc.Add(BinaryDescriptor.GetDescriptor(TdrTitleAccessLevel, data, iPlusPlus(ref ofst, 2), 2, dobj.AccessLevel, xid));
            desc.Add(BinaryDescriptor.GetDescriptor(TdrTitleTreatmentSummary, data, iPlusPlus(ref ofst, 2), 2, dobj.TreatmentSummary, xid));
            desc.Add(BinaryDescriptor.GetDescriptor(TdrTitlePayload1, data, iPlusPlus(ref ofst, 4), 4, dobj.Payload1, xid));
            desc.Add(BinaryDescriptor.GetDescriptor(TdrTitlePayload2, data, iPlusPlus(ref ofst, 4), 4, dobj.Payload2, xid));
            desc.Add(BinaryDescriptor.GetDescriptor(TdrTitlePayload3, data, iPlusPlus(ref ofst, 4), 4, dobj.Payload3, xid));
            desc.Add(BinaryDescriptor.GetDescriptor(TdrTitlePayload4, data, iPlusPlus(ref ofst, 4), 4, dobj.Payload4, xid));
            // The label is described as one 20-byte field under the "Snapshot String" title.
            desc.Add(BinaryDescriptor.GetDescriptor(TdrTitleSnapshotString, data, iPlusPlus(ref ofst, 20), 20, dobj.TreatmentLabel, xid));

            return desc;
        }
        
        #endregion

        #region "Size" Properties

        /// <summary>
        /// Header size plus 48. FromBinary compares this with Header.Length, and ToBinary writes it
        /// as the record length.
        /// </summary>
        public static int TotalByteCount()
        {
            return StandardHeaderTdrMapper.TotalByteCount() + ByteCount;
        }

        #endregion
    }
}
