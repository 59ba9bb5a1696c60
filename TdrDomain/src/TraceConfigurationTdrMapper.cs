/*
 * Converts a TraceConfiguration record to and from binary and lists a descriptor for each field.
 * The record is a 2-byte trace count followed by fixed-size entries.
 * TraceConfigurationDataTdrMapper handles the entries, and each one takes the same size,
 * TraceConfigurationDataTdrMapper.TotalByteCount(dobj). FromBinary reads the count first because
 * TotalByteCount depends on it, and it reports errors on the MediaRecord instead of throwing them.
 */
using System;
using System.Collections.Generic;
using System.Text;

using Domain;

namespace TdrDomain
{
    public class TraceConfigurationTdrMapper : TdrBase
    {
        /// <summary>
        /// Body size without entries: just the 2-byte trace count.
        /// </summary>
        public const int ByteCount_v1 = 2;

        public const string TdrTitleTraceCount = "Trace Count";
        public const string TdrTitlePadding = "Padding";

        public static byte[] ToBinary(TraceConfiguration dobj)
        {
            byte[] buf = new byte[TraceConfigurationTdrMapper.TotalByteCount(dobj)];
            TraceConfigurationTdrMapper.ToBinary(dobj, ref buf, 0);
            return buf;
        }

        /// <summary>
        /// Writes the header unchanged, then the count, then each entry from
        /// TraceConfigurationData.Values at consecutive entry-size steps. The buffer must hold
        /// TotalByteCount bytes from offset.
        /// </summary>
        public static void ToBinary(TraceConfiguration dobj, ref byte[] buf, int offset)
        {
            StandardHeaderTdrMapper.ToBinary(dobj.Header, ref buf, offset);

            int index = offset + StandardHeaderTdrMapper.TotalByteCount();

            // Preserved raw bytes replace only the 2-byte count; the entries are still encoded
            // from the objects.
            if (dobj.OriginalBinary != null)
            {
                // Preserved Original Binary
                Buffer.BlockCopy(dobj.OriginalBinary, 0, buf, iPlusPlus(ref index, TraceConfigurationTdrMapper.ByteCount(dobj)), TraceConfigurationTdrMapper.ByteCount(dobj));

                foreach (TraceConfigurationData dobjData in dobj.TraceConfigurationData.Values)
                {
                    TraceConfigurationDataTdrMapper.ToBinary(dobjData, ref buf, iPlusPlus(ref index, TraceConfigurationDataTdrMapper.TotalByteCount(dobj)));
                }
            }
            else
            {
                Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.TraceCount), 0, buf, iPlusPlus(ref index, TdrBase.ByteCountUint16), TdrBase.ByteCountUint16);

                foreach (TraceConfigurationData dobjData in dobj.TraceConfigurationData.Values)
                {
                    TraceConfigurationDataTdrMapper.ToBinary(dobjData, ref buf, iPlusPlus(ref index, TraceConfigurationDataTdrMapper.TotalByteCount(dobj)));
                }
            }
        }

        /// <summary>
        /// Reads the count, then checks the declared length against header + 2 + count × entry
        /// size. It then reads that many entries into TraceConfigurationData, keyed by
        /// DataChannelUnitType. For a count of 3 and an entry size of n, the expected length is
        /// header + 2 + 3n.
        /// </summary>
        public static TraceConfiguration FromBinary(StandardHeader header, byte[] buf, int offset, MediaRecord mediaRecord)
        {
            TraceConfiguration dobj = new TraceConfiguration();
            try
            {
                dobj.Header = header;
                ushort recordVersion = header.RecordVersion;

                int index = offset;
                dobj.TraceCount = ConversionUtil.GetUshort(buf, iPlusPlus(ref index, ByteCountUint16));

                // This check needs TraceCount, so it comes after that read; a mismatch is only
                // reported.
                if (dobj.Header.Length != TraceConfigurationTdrMapper.TotalByteCount(dobj))
                {
                    mediaRecord.AddException(new ApplicationException(string.Format("Specified record length ({0}) for {1}, does not match expected length ({2}).", dobj.Header.Length, dobj.DisplayName, TraceConfigurationTdrMapper.TotalByteCount(dobj))));
                }

                for (int i = 0; i < dobj.TraceCount; i++)
                {
                    TraceConfigurationData dobjData = TraceConfigurationDataTdrMapper.FromBinary(buf, iPlusPlus(ref index, TraceConfigurationDataTdrMapper.TotalByteCount(dobj)), dobj, mediaRecord);
                    dobj.TraceConfigurationData.Add(dobjData.DataChannelUnitType, dobjData);
                }

            }
            catch (Exception e)
            {
                // Entries read before a failure stay in dobj.
                mediaRecord.AddException(e);
            }
            try
            {
                // Guarded separately so it runs even after a parse failure. It covers only the
                // 2-byte count, not the entries.
                CopyBuffer(buf, offset, dobj, ByteCount(dobj));
            }
            catch (Exception e)
            {
                mediaRecord.AddException(e);
            }

            return dobj;
        }

        /// <summary>
        /// Parses the header at offset and the body right after it, with a new MediaRecord. Errors
        /// from the header parse are not caught here.
        /// </summary>
        public static TraceConfiguration FromBinary(byte[] buf, int offset)
        {
            StandardHeader header = StandardHeaderTdrMapper.FromBinary(buf, offset);
            MediaRecord mediaRecord = new MediaRecord(buf, MediaStatus.Ok, offset);
            return TraceConfigurationTdrMapper.FromBinary(header, buf, offset + StandardHeaderTdrMapper.TotalByteCount(), mediaRecord);
        }

        /// <summary>
        /// Descriptors index into a new buffer built from position 0, and each carries the header's
        /// ElapsedTime as its Uid.
        /// </summary>
        public static List<BinaryDescriptor> GetBinaryDescriptor(TraceConfiguration dobj)
        {
            byte[] buf = TraceConfigurationTdrMapper.ToBinary(dobj);
            uint uid = dobj.Header.ElapsedTime;
            List<BinaryDescriptor> lst = StandardHeaderTdrMapper.GetBinaryDescriptor(dobj.Header);
            int startByte = BinaryDescriptor.TotalByteCount(lst);

            lst.Add(BinaryDescriptor.GetDescriptor(TdrTitleTraceCount, buf, iPlusPlus(ref startByte, TdrBase.ByteCountUint16), TdrBase.ByteCountUint16, dobj.TraceCount, uid));

            foreach (TraceConfigurationData dobjData in dobj.TraceConfigurationData.Values)
            {
                foreach (BinaryDescriptor dobjDesc in TraceConfigurationDataTdrMapper.GetBinaryDescriptor(dobjData))
                {
                    // Entry descriptors are relative to their own entry, so the running position
                    // is added to each. The base position advances by one entry size after
                    // each entry.
                    dobjDesc.StartByte += startByte;
                    dobjDesc.Uid = uid;
                    lst.Add(dobjDesc);
                }
                startByte += TraceConfigurationDataTdrMapper.TotalByteCount(dobj);
            }

            return lst;
        }

        /// <summary>
        /// Header + 2 + TraceCount × entry size; for example, a TraceCount of 0 gives header + 2.
        /// </summary>
        public static int TotalByteCount(TraceConfiguration dobj)
        {
            int bc = StandardHeaderTdrMapper.TotalByteCount() + TraceConfigurationTdrMapper.ByteCount(dobj);

            for (int i = 0; i < dobj.TraceCount; i++)
            {
                bc += TraceConfigurationDataTdrMapper.TotalByteCount(dobj);
            }

            return bc;
        }

        /// <summary>
        /// Returns the same size for every record version.
        /// </summary>
        public static int ByteCount(TraceConfiguration dobj)
        {
            return TraceConfigurationTdrMapper.ByteCount_v1;
        }
    }
}
