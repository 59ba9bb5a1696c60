using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Domain;

namespace TdrDomain
{
    /// <summary>
    /// TDR mapper for Trace Configuration data block objects
    /// </summary>
    public class TraceConfigurationDataTdrMapper : TdrBase
    {
        /// <summary>
        /// Bytes of this version of the record
        /// </summary>
        public const Int32 ByteCount_v1 = 6;

        #region Derived from Accessing Data, abbreviated TDR titles:
        /// <summary>
        /// Maps the trace to the rescaling factors (uV/Bit) and (degrees C/Bit) for ECG and Temp respectively
        /// </summary>
        public const String TdrTitleDataChannelUnitType = "Data Channel Unit Type";

        /// <summary>
        /// Lowest value of trace extent
        /// </summary>
        public const String TdrTitleDisplayScaleLow = "Display Scale Low";

        /// <summary>
        /// Highest end of display
        /// </summary>
        public const String TdrTitleDisplayScaleHigh = "Display Scale High";

        /// <summary>
        /// Size of cumulative pad fields in record to make a certain modulo
        /// </summary>
        public const String TdrTitlePadding = "Padding";
        #endregion

        #region IBinaryMapper<TraceConfigurationData> Members

        /// <summary>
        /// Dobj ready to serialize into bytes in format according to spec
        /// </summary>
        /// <param name="dobj"></param>
        /// <returns></returns>
        public static Byte[] ToBinary(TraceConfigurationData dobj)
        {
            // This record has no standard header, and its size is the fixed 6 bytes whatever the
            // container.
            var buf = new Byte[TotalByteCount(dobj.Container)];
            ToBinary(dobj, ref buf, 0);
            return buf;
        }

        /// <summary>
        /// Converts binary data into dobj
        /// </summary>
        /// <param name="dobj"></param>
        /// <param name="buf"></param>
        /// <param name="offset"></param>
        public static void ToBinary(TraceConfigurationData dobj, ref Byte[] buf, Int32 offset)
        {
            int actualOffset = offset;

            if (dobj.OriginalBinary != null)
            {
                // Original bytes are written at offset without any fields being serialized.
                Buffer.BlockCopy(dobj.OriginalBinary, 0, buf, offset, dobj.OriginalBinary.Length);
                return;
            }

            // The layout is the unit type as a ushort, then the display scale low and high as
            // signed shorts, 2 bytes each.
            Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.DataChannelUnitType),
                0,
                buf,
                iPlusPlus(ref actualOffset, 2),
                2);

            Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.DisplayScaleLow),
                0,
                buf,
                iPlusPlus(ref actualOffset, 2),
                2);

            Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.DisplayScaleHigh),
                0,
                buf,
                iPlusPlus(ref actualOffset, 2),
                2);
        }

        /// <summary>
        /// Cretes a dobj from binary
        /// </summary>
        /// <param name="buf"></param>
        /// <param name="offset"></param>
        /// <returns></returns>
        public static TraceConfigurationData FromBinary(Byte[] buf, Int32 offset, DomainDataRecord container, MediaRecord mediaRecord)
        {
            int actualOffset = offset;

            // The container is kept on the object because the size methods take it in place of the
            // record.
            TraceConfigurationData dobj = new TraceConfigurationData(container);

            try
            {
                dobj.DataChannelUnitType = ConversionUtil.GetUshort(buf, iPlusPlus(ref actualOffset, 2));
                dobj.DisplayScaleLow = ConversionUtil.GetShort(buf, iPlusPlus(ref actualOffset, 2));
                dobj.DisplayScaleHigh = ConversionUtil.GetShort(buf, iPlusPlus(ref actualOffset, 2));
            }
            catch (Exception ex)
            {
                mediaRecord.AddException(ex);
            }

            try
            {
                // This always copies 6 bytes, even if the reads above failed.
                CopyBuffer(buf, offset, dobj, ByteCount(dobj.Container));
            }
            catch (Exception e)
            {
                mediaRecord.AddException(e);
            }

            return dobj;
        }

        /// <summary>
        /// Returns a collection of BinaryDescriptor objects
        /// </summary>
        /// <param name="dobj"></param>
        /// <returns></returns>
        public static List<BinaryDescriptor> GetBinaryDescriptor(TraceConfigurationData dobj)
        {
            Byte[] buf = ToBinary(dobj);

            List<BinaryDescriptor> ret = new List<BinaryDescriptor>();

            int offset = 0;
            // With no header, offsets start at 0 and no elapsed time is attached.
            UInt64 firstOccurrenceOffset = 0L;
            ret.Add(BinaryDescriptor.GetDescriptor(
                TdrTitleDataChannelUnitType,
                buf,
                iPlusPlus(ref offset,2),
                2,
                dobj.DataChannelUnitType,
                firstOccurrenceOffset));

            ret.Add(BinaryDescriptor.GetDescriptor(
                TdrTitleDisplayScaleLow,
                buf,
                iPlusPlus(ref offset, 2),
                2,
                dobj.DisplayScaleLow,
                firstOccurrenceOffset));

            ret.Add(BinaryDescriptor.GetDescriptor(
                TdrTitleDisplayScaleHigh,
                buf,
                iPlusPlus(ref offset, 2),
                2,
                dobj.DisplayScaleHigh,
                firstOccurrenceOffset));

            return ret;
        }

        /// <summary>
        /// Providing a dobj will return the number of bytes required to serialize
        /// the current version of the record. Obviously this only makes sense for 
        /// tdr's which have a fixed byte count (i.e. pad appropriately even byte count
        /// for arrays if necessary)
        /// </summary>
        /// <param name="dobj"></param>
        /// <returns></returns>
        public static int ByteCount(DomainDataRecord dobj)
        {
            // The size is fixed for all records, and the argument is not read.
            return ByteCount_v1;
        }

        /// <summary>
        /// Providing a dobj will return the standard header byte count plus the ByteCount, this
        /// is always the number of bytes used to serialize a dobj
        /// </summary>
        /// <param name="dobj"></param>
        /// <returns></returns>
        public static int TotalByteCount(DomainDataRecord dobj)
        {
            return ByteCount_v1;
        }

        #endregion
    }
}
