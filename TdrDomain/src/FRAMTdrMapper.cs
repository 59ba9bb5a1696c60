using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Domain;

namespace TdrDomain
{
    /// <summary>
    /// TDR mapper for FRAM 
    /// </summary>
    public class FRAMTdrMapper : TdrBase
    {
        /// <summary>
        /// Bytes of version 1 of the record
        /// </summary>
        public const Int32 ByteCount_v1 = 21504;
        
        /// <summary>
        /// Maximum number of bytes supported by this implementation
        /// </summary>
        public const Int32 MaxByteCount = 21504;
                                
        /// <summary>
        /// Record version of fram, this really belongs there...
        /// </summary>
        public const String TdrTitleRecordVersion = "Record Version";
        /// <summary>
        /// Count of subrecords - must be the same at all times! 
        /// Otherwise updated on powerup
        /// </summary>
        public const String TdrTitleRecordCount = "Record Count";
        /// <summary>
        /// Offset "to first free byte"
        /// </summary>
        public const String TdrTitleStartOfOpenSpace = "Start Of Open Space";
        /// <summary>
        /// CRC for keeping track of contents
        /// </summary>
        public const String TdrTitleCRC = "CRC";
        
        /// <summary>
        /// Dobj ready to serialize into bytes in format according to spec
        /// </summary>
        /// <param name="dobj"></param>
        /// <returns></returns>
        public static Byte[] ToBinary(FRAM dobj)
        {
            // TotalByteCount includes the standard header, so the buffer holds header and body.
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
        public static void ToBinary(FRAM dobj, ref Byte[] buf, Int32 offset)
        {
            StandardHeaderTdrMapper.ToBinary(dobj.Header, ref buf, offset);

            // The first 4 bytes at offset, inside the header just written, are overwritten with
            // the total length.
            Buffer.BlockCopy(ConversionUtil.GetBytes(TotalByteCount(dobj)),
                0,
                buf,
                offset,
               4);
            

            // Body fields are placed after the standard header. Relative to the body, version is at 0,
            // count at 2, open space at 4 (within a 400-byte span), and CRC at 404.
            Int32 actualOffset = offset + StandardHeaderTdrMapper.TotalByteCount();

            if (dobj.OriginalBinary != null)
            {
                // When original bytes exist they are written back unchanged, and the fields below
                // are skipped.
                Buffer.BlockCopy(dobj.OriginalBinary, 0, buf, actualOffset++, dobj.OriginalBinary.Length);
                return;
            }

            Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.RecordVersion),
                0,
                buf,
                iPlusPlus(ref actualOffset, 2),
                2);

            Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.RecordCount),
                0,
                buf,
                iPlusPlus(ref actualOffset, 2),
                2);

            // the open space value is followed by a junk (auto-increment) "field", 400 bytes in all
            Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.StartOfOpenSpace),
               0,
               buf,
                iPlusPlus(ref actualOffset, 400),
               2);

            Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.CRC),
               0,
               buf,
                iPlusPlus(ref actualOffset, 2),
               2);
                
        }

        /// <summary>
        /// Cretes a dobj from binary
        /// </summary>
        /// <param name="standardHeader"></param>
        /// <param name="buf"></param>
        /// <param name="offset"></param>
        /// <returns></returns>
        public static FRAM FromBinary(StandardHeader standardHeader, Byte[] buf, Int32 offset, MediaRecord mediaRecord)
        {
            FRAM dobj = new FRAM();
            int actualOffset = offset;

            try
            {
                dobj.Header = standardHeader;

                // This uses the same layout ToBinary writes: version, count, the open space value
                // with 398 skipped bytes, and then the CRC.
                dobj.RecordVersion = ConversionUtil.GetUshort(buf, iPlusPlus(ref actualOffset, 2));
                dobj.RecordCount = ConversionUtil.GetUshort(buf, iPlusPlus(ref actualOffset, 2));
                dobj.StartOfOpenSpace = ConversionUtil.GetUshort(buf, iPlusPlus(ref actualOffset, 400));
                dobj.CRC = ConversionUtil.GetShort(buf, iPlusPlus(ref actualOffset, 2));

                // The offset table is read from index 6 of the body, inside the 400-byte span after
                // the open space value, with one ushort per record.
                actualOffset = offset + 6;
                
                // offset array
                for (int i = 0; i < dobj.RecordCount; i++)
                {
                   dobj.FRAMRecordOffset[i] = ConversionUtil.GetUshort(buf, iPlusPlus(ref actualOffset, 2));

                }

                // preambles array
                for (int i = 0; i < dobj.RecordCount; i++)
                {
            
                    // Each preamble sits 816 bytes plus its table offset into the body. It takes 8
                    // bytes: ID 2, parameter count 1, data set count 1, data set size 2, CRC 2.
                    actualOffset = offset + 816 + dobj.FRAMRecordOffset[i];


                    dobj.FRAMRecordPreambles[i].RecordID = ConversionUtil.GetUshort(buf, iPlusPlus(ref actualOffset, 2));
                    dobj.FRAMRecordPreambles[i].ParameterCount = buf[iPlusPlus(ref actualOffset, 1)];
                    dobj.FRAMRecordPreambles[i].DataSetCount = buf[iPlusPlus(ref actualOffset, 1)];
                    dobj.FRAMRecordPreambles[i].DataSetSize = ConversionUtil.GetUshort(buf, iPlusPlus(ref actualOffset, 2));
                    dobj.FRAMRecordPreambles[i].CRC = ConversionUtil.GetShort(buf, iPlusPlus(ref actualOffset, 2));

                }
            }
            catch (Exception ex)
            {
                mediaRecord.AddException(ex);
            }
            try
            {
                // The raw bytes are kept even if parsing above failed part way.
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
        public static FRAM FromBinary(Byte[] buf, Int32 offset)
        {
            StandardHeader standardHeader = StandardHeaderTdrMapper.FromBinary(buf, offset);
            MediaRecord mediaRecord = new MediaRecord(buf, MediaStatus.None, offset);
            return FromBinary(standardHeader, buf, offset + StandardHeaderTdrMapper.TotalByteCount(), mediaRecord);
        }

        /// <summary>
        /// Returns a collection of BinaryDescriptor objects
        /// </summary>
        /// <param name="dobj"></param>
        /// <returns></returns>
        public static List<BinaryDescriptor> GetBinaryDescriptor(FRAM dobj)
        {
            Byte[] buf = ToBinary(dobj);

            UInt32 firstOccurrenceOffset = dobj.Header.ElapsedTime;

            List<BinaryDescriptor> ret = StandardHeaderTdrMapper.GetBinaryDescriptor(dobj.Header);

            // Offsets continue from the end of the header descriptors, where ToBinary puts the body.
            Int32 offset = BinaryDescriptor.TotalByteCount(ret);
            ret.Add(BinaryDescriptor.GetDescriptor(
                TdrTitleRecordVersion,
                buf,
                iPlusPlus(ref offset, 2),
                2,
                dobj.RecordVersion,
                firstOccurrenceOffset));

            ret.Add(BinaryDescriptor.GetDescriptor(
                TdrTitleRecordCount,
                buf,
                iPlusPlus(ref offset, 2),
                2,
                dobj.RecordCount,
                firstOccurrenceOffset));

            ret.Add(BinaryDescriptor.GetDescriptor(
                TdrTitleStartOfOpenSpace,
                buf,
                iPlusPlus(ref offset, 400),
                2,
                dobj.StartOfOpenSpace,
                firstOccurrenceOffset));

            ret.Add(BinaryDescriptor.GetDescriptor(
                TdrTitleCRC,
                buf,
                iPlusPlus(ref offset, 2),
                2,
                dobj.CRC,
                firstOccurrenceOffset));

            return ret;
        }

        /// <summary>
        /// Providing a dobj will return the standard header byte count plus the ByteCount, this
        /// is always the number of bytes used to serialize a dobj
        /// </summary>
        /// <param name="dobj"></param>
        /// <returns></returns>
        public static int TotalByteCount(FRAM dobj)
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
        public static int ByteCount(FRAM dobj)
        {
            Int32 count = 0;

            UInt16 recordVersion;
            recordVersion = dobj.RecordVersion;

            // Every version, known or not, maps to 21504 bytes.
            switch (recordVersion)
            {
                case 1:
                    count = ByteCount_v1;
                    break;
                default:
                    count = MaxByteCount;
                    break;
            }
            
            return count;
        }

        #region Data Members

        /// <summary>
        /// Maximum number of bytes supported by this implementation
        /// </summary>
        public static int MaxBytes
        {
            get { return MaxByteCount; }
        }
                
        #endregion
    }
}
