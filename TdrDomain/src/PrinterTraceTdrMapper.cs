/*
 * Converts a PrinterTrace record to and from bytes and lists its fields as BinaryDescriptor
 * entries. The record is a 28-byte standard header followed by a fixed 68-byte body. ToBinary
 * writes the header through StandardHeaderTdrMapper and then the body. FromBinary expects the
 * header already parsed and an offset that points past it; the two-argument overload does both
 * steps. Read errors are collected on a MediaRecord rather than thrown, and GetBinaryDescriptor
 * appends body descriptors after the header's.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Domain;

namespace TdrDomain
{
    // The Printer Trace record is the output of the printer trace function. 
    //• Each time the function occurs (e.g. due to the front of the stomach moving backwards) another 
    // 1 second's worth of data is output as a Printer Trace record.  The recorded data includes the first, second, 
    // and third readings. 
    // • The record contains four timing marks which are recorded at the start of the one second period stored within  
    // the packed data element.  The printer function (beginning/end), the unpacked front and back reading timed 
    // marks, and a spare timed mark. 
    // All readings include the associated timing. 
    public class PrinterTraceTdrMapper : TdrBase
    {
        /// <summary>
        /// Body size for every header version. After the four 4-byte fields, 52 bytes remain, which
        /// is room for 13 four-byte Data values.
        /// </summary>
        public const int ByteCount_v1 = 68;

        public const string TdrTitlePrinterFunction = "Printer Function";
        public const string TdrTitleFront = "Front";
        public const string TdrTitleBack = "Back";
        public const string TdrTitleSpare1 = "Spare1";
        public const string TdrTitleData = "Data";

        #region Byte Array Handling
        /// <summary>
        /// Create a standalone byte array containing the binary encoded Tdr Record
        /// </summary>
        /// <returns></returns>
        public static byte[] ToBinary(Domain.PrinterTrace dobj)
        {
            // Sized for header plus body, 28 + 68 = 96 bytes, and filled from offset 0.
            byte[] binaryArray = new byte[TotalByteCount(dobj)];
            ToBinary(dobj, ref binaryArray, 0);
            return binaryArray;
        }

        /// <summary>
        /// Copy the binary encoded Tdr Record into the provided byte array at the specified offset
        /// </summary>
        public static void ToBinary(Domain.PrinterTrace dobj, ref byte[] buf, int offset)
        {
            // The header is written first, then its first four bytes, the Length field, are
            // overwritten with the computed total of 96. The written length is therefore always
            // the computed size, even if the header held another value or came from
            // OriginalBinary.
            StandardHeaderTdrMapper.ToBinary(dobj.Header, ref buf, offset);

            // Copy the record length to the header
            Buffer.BlockCopy(ConversionUtil.GetBytes(TotalByteCount(dobj)), 0, buf, offset + 0, 4);

            // Body fields start right after the 28-byte header.
            int iLocal = offset + StandardHeaderTdrMapper.TotalByteCount();

            // raw binary copy if available
            if (dobj.OriginalBinary != null)
            {
                // A stored OriginalBinary holds the body only and is written verbatim after the
                // header. The field values are then not encoded.
                Buffer.BlockCopy(dobj.OriginalBinary, 0, buf, iPlusPlus(ref iLocal, dobj.OriginalBinary.Length), dobj.OriginalBinary.Length);
                return;
            }

            Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.PrinterFunction), 0, buf, iPlusPlus(ref iLocal, 4), 4);
            Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.Front), 0, buf, iPlusPlus(ref iLocal, 4), 4);
            Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.Back), 0, buf, iPlusPlus(ref iLocal, 4), 4);
            Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.Spare1), 0, buf, iPlusPlus(ref iLocal, 4), 4);
            // Data values follow as consecutive 4-byte entries. How many are written depends on
            // Data.Length, not on ByteCount.
            for (int ii = 0; ii < dobj.Data.Length; ii++)
                Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.Data[ii]), 0, buf, iPlusPlus(ref iLocal, 4), 4);
        }

        /// <summary>
        /// Return an object reference to a new object of type 'Record' initialized from the provided byte[] at the specified offset
        /// </summary>
        public static Domain.PrinterTrace FromBinary(Domain.StandardHeader header, byte[] buf, int offset, Domain.MediaRecord mediaRecord)
        {
            Domain.PrinterTrace dobj = new Domain.PrinterTrace();

            try
            {
                // Here offset already points at the body, past the header, and header is the
                // already parsed header object.
                int iLocal = offset;

                dobj.Header = header;

                // A Length other than the expected 96 is recorded, but parsing continues with the
                // fixed layout.
                if (dobj.Header.Length != TotalByteCount(dobj))
                {
                    mediaRecord.AddException(new ApplicationException(String.Format("Specified record length ({0}) for {1}, does not match expected length ({2}).", dobj.Header.Length, dobj.DisplayName, TotalByteCount(dobj))));
                }

                dobj.PrinterFunction = ConversionUtil.GetUint(buf, iPlusPlus(ref iLocal, 4));
                dobj.Front = ConversionUtil.GetUint(buf, iPlusPlus(ref iLocal, 4));
                dobj.Back = ConversionUtil.GetUint(buf, iPlusPlus(ref iLocal, 4));
                dobj.Spare1 = ConversionUtil.GetUint(buf, iPlusPlus(ref iLocal, 4));
                // Fills the Data array the new PrinterTrace already has, so that array's length
                // sets how many values are read.
                for (int ii = 0; ii < dobj.Data.Length; ii++)
                {
                    dobj.Data[ii] = ConversionUtil.GetUint(buf, iPlusPlus(ref iLocal, 4));
                }
            }
            catch (Exception ex)
            {
                mediaRecord.AddException(ex);
            }

            try
            {
                // Hands the 68 body bytes, starting at the body offset and excluding the header,
                // to CopyBuffer. This runs even if parsing failed.
                CopyBuffer(buf, offset, dobj, ByteCount(dobj));
            }
            catch (Exception ex)
            {
                mediaRecord.AddException(ex);
            }

            return dobj;
        }

        /// <summary>
        /// Return an object reference to a new object of type 'Record' initialized from the provided byte[] at the specified offset
        /// </summary>
        public static Domain.PrinterTrace FromBinary(byte[] buf, int offset)
        {
            // If the header can't be read this is null. The later accesses to dobj.Header then
            // throw, and those exceptions are recorded on mediaRecord rather than escaping.
            Domain.StandardHeader header = StandardHeaderTdrMapper.FromBinary(buf, offset);

            Domain.MediaRecord mediaRecord = new Domain.MediaRecord(buf, Domain.MediaStatus.NULL, offset);

            // The body parse starts 28 bytes after offset, while mediaRecord was created with the
            // record's own start offset.
            return FromBinary(header, buf, offset + StandardHeaderTdrMapper.TotalByteCount(), mediaRecord);
        }
        #endregion

        #region Binary Descriptor handling

        public static List<Domain.BinaryDescriptor> GetBinaryDescriptor(Domain.PrinterTrace dobj)
        {
            byte[] buf = ToBinary(dobj);
            // Every descriptor carries the header's ElapsedTime as its time value.
            uint dt = dobj.Header.ElapsedTime;

            List<Domain.BinaryDescriptor> returnList = StandardHeaderTdrMapper.GetBinaryDescriptor(dobj.Header);

            // Body descriptors continue where the header descriptors' bytes end, so their offsets
            // index the full header-plus-body image.
            int iLocal = Domain.BinaryDescriptor.TotalByteCount(returnList);
            returnList.Add(Domain.BinaryDescriptor.GetDescriptor(TdrTitlePrinterFunction, buf, iPlusPlus(ref iLocal, 4), 4, dobj.PrinterFunction, dt));
            returnList.Add(Domain.BinaryDescriptor.GetDescriptor(TdrTitleFront, buf, iPlusPlus(ref iLocal, 4), 4, dobj.Front, dt));
            returnList.Add(Domain.BinaryDescriptor.GetDescriptor(TdrTitleBack, buf, iPlusPlus(ref iLocal, 4), 4, dobj.Back, dt));
            returnList.Add(Domain.BinaryDescriptor.GetDescriptor(TdrTitleSpare1, buf, iPlusPlus(ref iLocal, 4), 4, dobj.Spare1, dt));
            // All Data values share one descriptor spanning 4 × Data.Length bytes, with an empty
            // value; the numbers go into TextData instead.
            Domain.BinaryDescriptor bdData = Domain.BinaryDescriptor.GetDescriptor(String.Format("{0}", TdrTitleData), buf, iPlusPlus(ref iLocal, 4 * dobj.Data.Length), 4 * dobj.Data.Length, "", dt);
            StringBuilder sb = new StringBuilder();
            for (int ii = 0; ii < dobj.Data.Length; ii++)
            {
                sb.Append(dobj.Data[ii].ToString());
                // Puts four values on each line. With values 1 to 6 the text is "1 2 3 4", a line
                // break, then "5 6". Trim removes the trailing space or line break.
                if(ii % 4 == 3)
                {
                    sb.Append(Environment.NewLine);
                }else
                {
                    sb.Append(" ");
                }
            }
            bdData.TextData = sb.ToString().Trim();
            returnList.Add(bdData);

            return returnList;
        }
        #endregion

        #region  Type Specific Methods

        public static int TotalByteCount(Domain.PrinterTrace dobj)
        {
            return StandardHeaderTdrMapper.TotalByteCount() + ByteCount(dobj);
        }

        public static int ByteCount(Domain.PrinterTrace dobj)
        {
            int byteCount = 0;

            // The switch has only a default case, so every RecordVersion gives 68. Header must be
            // non-null here.
            switch (dobj.Header.RecordVersion)
            {
                default:
                    byteCount = ByteCount_v1;
                    break;
            }

            return byteCount;
        }
        #endregion
    }
}
