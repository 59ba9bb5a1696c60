/*
 * Converts a DefibEvent to and from a fixed body that follows the standard header and holds state,
 * codes, energies, mode flags, paddle type, pacer values and impedance. ToBinary and FromBinary
 * walk the fields in the same order and widths. GetBinaryDescriptor repeats that order to label
 * each byte range with its title constant. Parse problems, including a header length that differs
 * from TotalByteCount, are added to the MediaRecord rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Domain;

namespace TdrDomain
{
    public class DefibEventTdrMapper : TdrBase
    {
        /// <summary>
        /// Body size after the header: 4 (State) + 6 × 2 (the ushort fields) + 1 + 1 (pacer bytes)
        /// + 2 (Impedance) = 20. If any field width below changes, this value must change with it.
        /// </summary>
        public const int ByteCount = 20;

        // header record fields
        public const string TdrTitleState = "State";
        /// <summary>
        /// These titles label the descriptor rows that GetBinaryDescriptor builds, one per field.
        /// </summary>
        public const string TdrTitleNotificationCode = "Notification Code";
        public const string TdrTitleStatusCode = "Status Code";
        public const string TdrTitleCurrentEnergy = "Current Energy";
        public const string TdrTitleSelectedEnergy = "Selected Energy";
        public const string TdrTitleModeFlags = "Mode Flags";
        public const string TdrTitlePaddleType = "Paddle Type";
        public const string TdrTitlePacerRate = "Pacer Rate";
        public const string TdrTitlePacerCurrent = "Pacer Current";
        public const string TdrTitleImpedance = "Impedance";

        public static byte[] ToBinary(DefibEvent dobj)
        {
            // The buffer is sized for header plus body, and the record is written at position 0.
            byte[] buf = new byte[TotalByteCount()];
            ToBinary(dobj, ref buf, 0);
            return buf;
        }

        public static void ToBinary(DefibEvent dobj, ref byte[] buf, int offset)
        {
            StandardHeaderTdrMapper.ToBinary(dobj.Header, ref buf, offset);
            // Replaces the first four header bytes with the full record length, header size + 20.
            Buffer.BlockCopy(ConversionUtil.GetBytes(TotalByteCount()), 0, buf, offset, 4);
            int iOffset = offset + StandardHeaderTdrMapper.TotalByteCount();

            if (dobj.OriginalBinary != null)
            {
                // A non-null OriginalBinary is written verbatim in place of the fields. It has to
                // fit in the space left in buf after the header, or Buffer.BlockCopy throws.
                Buffer.BlockCopy(dobj.OriginalBinary, 0, buf, iPlusPlus(ref iOffset, dobj.OriginalBinary.Length), dobj.OriginalBinary.Length);
            }
            else
            {
                // The field order and widths here must match FromBinary and GetBinaryDescriptor,
                // because all three step through the body the same way.
                Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.State), 0, buf, iPlusPlus(ref iOffset, 4), 4);
                Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.NotificationCode), 0, buf, iPlusPlus(ref iOffset, 2), 2);
                Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.StatusCode), 0, buf, iPlusPlus(ref iOffset, 2), 2);
                Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.CurrentEnergy), 0, buf, iPlusPlus(ref iOffset, 2), 2);
                Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.SelectedEnergy), 0, buf, iPlusPlus(ref iOffset, 2), 2);
                Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.ModeFlags), 0, buf, iPlusPlus(ref iOffset, 2), 2);
                Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.PaddleType), 0, buf, iPlusPlus(ref iOffset, 2), 2);
                // The two pacer values are single bytes and are stored as they are, with no
                // conversion.
                buf[iPlusPlus(ref iOffset, 1)] = dobj.PacerRate;
                buf[iPlusPlus(ref iOffset, 1)] = dobj.PacerCurrent;
                Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.Impedance), 0, buf, iPlusPlus(ref iOffset, 2), 2);
            }
        }
        
        /// <summary>
        /// offset points at the first body byte, past the header, and the header object is supplied
        /// already decoded.
        /// </summary>
        public static DefibEvent FromBinary(StandardHeader header, byte[] buf, int offset, MediaRecord mediaRecord)
        {
            DefibEvent result = new DefibEvent();

            int iOffset = offset;

            try
            {
                result.Header = header;
                // A length mismatch is logged, and the fields are still read with the fixed
                // 20-byte layout.
                if (result.Header.Length != TotalByteCount())
                {
                    mediaRecord.AddException(new ApplicationException(String.Format("Specified record length ({0}) for {1}, does not match expected length ({2}).", result.Header.Length, result.DisplayName, TotalByteCount())));
                }

                // If buf is too short, the exception is caught below and logged, and the fields
                // already read stay set on the result.
                result.State = ConversionUtil.GetUint(buf, iPlusPlus(ref iOffset, 4));
                result.NotificationCode = ConversionUtil.GetUshort(buf, iPlusPlus(ref iOffset, 2));
                result.StatusCode = ConversionUtil.GetUshort(buf, iPlusPlus(ref iOffset, 2));
                result.CurrentEnergy = ConversionUtil.GetUshort(buf, iPlusPlus(ref iOffset, 2));
                result.SelectedEnergy = ConversionUtil.GetUshort(buf, iPlusPlus(ref iOffset, 2));
                result.ModeFlags = ConversionUtil.GetUshort(buf, iPlusPlus(ref iOffset, 2));
                result.PaddleType = ConversionUtil.GetUshort(buf, iPlusPlus(ref iOffset, 2));
                result.PacerRate = buf[iPlusPlus(ref iOffset, 1)];
                result.PacerCurrent = buf[iPlusPlus(ref iOffset, 1)];
                result.Impedance = ConversionUtil.GetUshort(buf, iPlusPlus(ref iOffset, 2));
            }
            catch (Exception e)
            {
                mediaRecord.AddException(e);
            }

            // must do this after record is filled out properly since we need the correct record length.
            try
            {
                // This runs in its own try, so a failure here is logged separately and leaves the
                // parsed fields in place.
                CopyBuffer(buf, offset, result, ByteCount);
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
        public static DefibEvent FromBinary(byte[] buf, int offset)
        {
            StandardHeader header = StandardHeaderTdrMapper.FromBinary(buf, offset);
            MediaRecord mediaRecord = new MediaRecord(buf, MediaStatus.NotSet, offset);
            
            return FromBinary(header, buf, offset + StandardHeaderTdrMapper.TotalByteCount(), mediaRecord);
        }

        public static List<BinaryDescriptor> GetBinaryDescriptor(DefibEvent dobj)
        {
            byte[] buf = ToBinary(dobj);
            uint elapsedTime = dobj.Header.ElapsedTime;
            List<BinaryDescriptor> table = StandardHeaderTdrMapper.GetBinaryDescriptor(dobj.Header);
            // Field rows continue after the bytes the header rows cover. Each row gets a title,
            // start, width, value and the elapsed time as its Uid, and the widths match ToBinary
            // so that the positions line up with buf.
            int offset = BinaryDescriptor.TotalByteCount(table);

            // header record fields
            table.Add(BinaryDescriptor.GetDescriptor(TdrTitleState, buf, iPlusPlus(ref offset, 4), 4, dobj.State, elapsedTime));
            table.Add(BinaryDescriptor.GetDescriptor(TdrTitleNotificationCode, buf, iPlusPlus(ref offset, 2), 2, dobj.NotificationCode, elapsedTime));
            table.Add(BinaryDescriptor.GetDescriptor(TdrTitleStatusCode, buf, iPlusPlus(ref offset, 2), 2, dobj.StatusCode, elapsedTime));
            table.Add(BinaryDescriptor.GetDescriptor(TdrTitleCurrentEnergy, buf, iPlusPlus(ref offset, 2), 2, dobj.CurrentEnergy, elapsedTime));
            table.Add(BinaryDescriptor.GetDescriptor(TdrTitleSelectedEnergy, buf, iPlusPlus(ref offset, 2), 2, dobj.SelectedEnergy, elapsedTime));
            table.Add(BinaryDescriptor.GetDescriptor(TdrTitleModeFlags, buf, iPlusPlus(ref offset, 2), 2, dobj.ModeFlags, elapsedTime));
            table.Add(BinaryDescriptor.GetDescriptor(TdrTitlePaddleType, buf, iPlusPlus(ref offset, 2), 2, dobj.PaddleType, elapsedTime));
            table.Add(BinaryDescriptor.GetDescriptor(TdrTitlePacerRate, buf, iPlusPlus(ref offset, 1), 1, dobj.PacerRate, elapsedTime));
            table.Add(BinaryDescriptor.GetDescriptor(TdrTitlePacerCurrent, buf, iPlusPlus(ref offset, 1), 1, dobj.PacerCurrent, elapsedTime));
            table.Add(BinaryDescriptor.GetDescriptor(TdrTitleImpedance, buf, iPlusPlus(ref offset, 2), 2, dobj.Impedance, elapsedTime));

            return table;
        }

        public static int TotalByteCount()
        {
            // Example: a header of H bytes gives H + 20.
            return StandardHeaderTdrMapper.TotalByteCount() + ByteCount;
        }
    }
}
