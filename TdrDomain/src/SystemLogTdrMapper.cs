/*
 * Converts a SystemLog record between its object form and a fixed binary layout that follows a
 * standard header: a 64-byte ASCII task name, three 4-byte values, a 64-byte ASCII file name, a
 * 2-byte line, two single debug bytes and, for record versions above 1, a 4-byte software version
 * number. ToBinary sizes the buffer with TotalByteCount, writes the header, stamps the total
 * length over the header's first four bytes, then writes the body. FromBinary reads the body from
 * an offset already past the header and reports problems to a MediaRecord instead of throwing.
 * GetBinaryDescriptor serializes the object again and labels each field's byte range with the same
 * offsets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Domain;

namespace TdrDomain
{
    /// <summary>
    /// This mapper converts the System Log Domain object to and from the binary TDR format.
    /// </summary>
    public class SystemLogTdrMapper : TdrBase
    {
        /// <summary>
        /// Body sizes only, header excluded: 64+4+4+4+64+2+1+1 = 144, and version 2 adds the 4-byte
        /// software version number for 148.
        /// </summary>
        public const int ByteCount_v1 = 144;
        public const int ByteCount_v2 = 148;

        public const string TdrTitleTaskOfExecution         = "Task Of Execution";
        public const string TdrTitleErrorCode               = "Error Code";
        public const string TdrTitleErrorData1              = "Error Data 1";
        public const string TdrTitleErrorData2              = "Error Data 2";
        public const string TdrTitleFile                    = "File";
        public const string TdrTitleLine                    = "Line";
        public const string TdrTitleDebug1                  = "Debug 1";
        public const string TdrTitleDebug2                  = "Debug 2";
        public const string TdrTitleSoftwareVersionNumber   = "Software Version Number";



        public static byte[] ToBinary(SystemLog dobj)
        {
            // Sized for header plus the body length of this record's version, so the version check
            // in the overload below never writes past the end.
            byte[] buf = new byte[TotalByteCount(dobj)];

            ToBinary(dobj, ref buf, 0);

            return buf;
        }

        public static void ToBinary(SystemLog dobj, ref byte[] buf, int offset)
        {
            // The header goes first because the next copy overwrites its first four bytes with the
            // computed total, so the stored length matches this record's layout whatever
            // Header.Length held.
            StandardHeaderTdrMapper.ToBinary(dobj.Header, ref buf, offset);

            // Update the record length
            Buffer.BlockCopy(ConversionUtil.GetBytes(TotalByteCount(dobj)), 0, buf, offset, 4);

            int packetOffset = offset + StandardHeaderTdrMapper.TotalByteCount();

            // A stored original body is copied back verbatim and the field values are not written
            // at all; its length must fit between packetOffset and the end of buf, or BlockCopy
            // throws.
            if (null != dobj.OriginalBinary)
            {
                Buffer.BlockCopy(dobj.OriginalBinary, 0, buf, packetOffset, dobj.OriginalBinary.Length);
            }
            else
            {
                Buffer.BlockCopy(ConversionUtil.GetAsciiBytes(dobj.TaskOfExecution, 64), 0, buf, packetOffset, 64);
                Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.ErrorCode), 0, buf, packetOffset + 64, 4);
                Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.ErrorData1), 0, buf, packetOffset + 68, 4);
                Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.ErrorData2), 0, buf, packetOffset + 72, 4);
                Buffer.BlockCopy(ConversionUtil.GetAsciiBytes(dobj.File, 64), 0, buf, packetOffset + 76, 64);
                Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.Line), 0, buf, packetOffset + 140, 2);

                buf[packetOffset + 142] = dobj.Debug1;
                buf[packetOffset + 143] = dobj.Debug2;

                // Same version test as ByteCount, so the extra four bytes at 144 are only written
                // when the buffer was sized to 148.
                if (dobj.Header.RecordVersion > 1)
                {
                    Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.SoftwareVersionNumber), 0, buf, packetOffset + 144, 4);
                }
            }
        }

        /// <summary>
        /// The offset points at the body, not the record start; the overload taking only a buffer
        /// adds the header size before calling here.
        /// </summary>
        public static SystemLog FromBinary(StandardHeader header, byte[] buf, int offset, MediaRecord mediaRecord)
        {
            SystemLog dobj = new SystemLog();

            // Some exceptions could prevent us from accessing data elements
            try
            {
                dobj.Header = header;
                ushort version = dobj.Header.RecordVersion;

                // Only the local copy is lowered, so fields are read as version 1; TotalByteCount
                // still uses the header's value, so version 5 expects a 148-byte body while the
                // software version number is not read.
                if (version > 3)
                {
                    mediaRecord.AddException(new ApplicationException(string.Format(
                        "Record version ({0}) greater than current record version. Record version 1 assumed.",
                        version)));
                    version = 1;
                }

                // A mismatch is only reported; reading continues with the fixed offsets
                // regardless.
                if (dobj.Header.Length != TotalByteCount(dobj))
                {
                    mediaRecord.AddException(new ApplicationException(string.Format(
                        "Specified record length ({0}) for {1}, does not match expected length ({2}).",
                        dobj.Header.Length, dobj.DisplayName, TotalByteCount(dobj)
                    )));
                }

                // A read past the end of buf throws and is caught below; fields assigned before
                // the failure keep their values.
                dobj.TaskOfExecution        = ConversionUtil.GetAsciiString(buf, offset, 64);
                dobj.ErrorCode              = ConversionUtil.GetUint(buf, offset + 64);
                dobj.ErrorData1             = ConversionUtil.GetUint(buf, offset + 68);
                dobj.ErrorData2             = ConversionUtil.GetUint(buf, offset + 72);
                dobj.File                   = ConversionUtil.GetAsciiString(buf, offset + 76, 64);
                dobj.Line                   = ConversionUtil.GetUshort(buf, offset + 140);
                dobj.Debug1                 = buf[offset + 142];
                dobj.Debug2                 = buf[offset + 143];
                if (version > 1)
                {
                    dobj.SoftwareVersionNumber = ConversionUtil.GetUint(buf, offset + 144);
                }
            }
            catch (Exception e)
            {
                mediaRecord.AddException(e);
            }

            // Store the original binary incase we couldn't interpret all data elements
            // Subtract off the standard header BC because we don't include it in the buffer
            try
            {
                // Body length only, for example 148 for version 2, because offset already skips
                // the header.
                CopyBuffer(buf, offset, dobj, TotalByteCount(dobj) - StandardHeaderTdrMapper.TotalByteCount());
            }
            catch (Exception e)
            {
                mediaRecord.AddException(e);
            }

            return dobj;
        }

        /// <summary>
        /// Parses the header at the record start and collects problems in a new MediaRecord with
        /// NORMAL status; that record is not returned, so callers here never see the reported
        /// exceptions.
        /// </summary>
        public static SystemLog FromBinary(byte[] buf, int offset)
        {
            StandardHeader header = StandardHeaderTdrMapper.FromBinary(buf, offset);
            MediaRecord mediaRecord = new MediaRecord(buf, MediaStatus.NORMAL, offset);
            return FromBinary(header, buf, offset + StandardHeaderTdrMapper.TotalByteCount(), mediaRecord);
        }
        /// <summary>
        /// Must match insertion order of ToBinary
        /// </summary>
        public static List<BinaryDescriptor> GetBinaryDescriptor(SystemLog dobj)
        {
            // Serializing again means each descriptor slices the bytes ToBinary actually produces,
            // including a verbatim OriginalBinary.
            byte[] buf = ToBinary(dobj);
            uint timeStampMs = dobj.Header.ElapsedTime;

            List<BinaryDescriptor> bds = StandardHeaderTdrMapper.GetBinaryDescriptor(dobj.Header);
            // Body fields start right after the bytes the header descriptors cover.
            int offset = BinaryDescriptor.TotalByteCount(bds);

            bds.Add(BinaryDescriptor.GetDescriptor(TdrTitleTaskOfExecution,     buf, offset, 64, dobj.TaskOfExecution, timeStampMs));
            bds.Add(BinaryDescriptor.GetDescriptor(TdrTitleErrorCode,           buf, offset + 64, 4, dobj.ErrorCode, timeStampMs));
            bds.Add(BinaryDescriptor.GetDescriptor(TdrTitleErrorData1,          buf, offset + 68, 4, dobj.ErrorData1, timeStampMs));
            bds.Add(BinaryDescriptor.GetDescriptor(TdrTitleErrorData2,          buf, offset + 72, 4, dobj.ErrorData2, timeStampMs));
            bds.Add(BinaryDescriptor.GetDescriptor(TdrTitleFile,                buf, offset + 76, 64, dobj.File, timeStampMs));
            bds.Add(BinaryDescriptor.GetDescriptor(TdrTitleLine,                buf, offset + 140, 2, dobj.Line, timeStampMs));
            bds.Add(BinaryDescriptor.GetDescriptor(TdrTitleDebug1,              buf, offset + 142, 1, dobj.Debug1, timeStampMs));
            bds.Add(BinaryDescriptor.GetDescriptor(TdrTitleDebug2,              buf, offset + 143, 1, dobj.Debug2, timeStampMs));

            if (dobj.Header.RecordVersion > 1)
            {
                bds.Add(BinaryDescriptor.GetDescriptor(TdrTitleSoftwareVersionNumber, buf, offset + 144, 4, dobj.SoftwareVersionNumber, timeStampMs));
            }

            return bds;
        }
        /// <summary>
        /// Header size plus the version-dependent body, for example header plus 148 for version 2.
        /// </summary>
        public static int TotalByteCount(SystemLog dobj)
        {
            return StandardHeaderTdrMapper.TotalByteCount() + ByteCount(dobj);
        }
        public static int ByteCount(SystemLog dobj)
        {
            int byteCount = 0;
            ushort recordVersion = dobj.Header.RecordVersion;
            // Versions 2 and above count 148 bytes; versions 0 and 1 count 144, so the software
            // version number written for any version above 1 falls inside the counted length.
            if (recordVersion > 1)
            {
                byteCount = ByteCount_v2;
            }
            else
            {
                byteCount = ByteCount_v1;
            }
            return byteCount;
        }
    }
}
