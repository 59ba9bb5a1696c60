namespace TdrDomain
{
    using System;
    using System.Collections.Generic;
    using Domain;

    /// <summary>
    /// Maps a DataChannelConfiguration: a standard header, a 4-byte count and padding block, then
    /// one 8-byte DataChannel entry per unit.
    /// </summary>
    public class DataChannelConfigurationTdrMapper : TdrBase
    {
        #region Class Constants

        /// <summary>
        /// Covers only the count and padding, not the channel entries that follow them.
        /// </summary>
        public const int ByteCount = 4;

        public const string TdrTitleDataChannelUnitCount = "Data Channel Unit Count";
        public const string TdrTitlePadding = "Padding";

        #endregion

        #region Code

        public static byte[] ToBinary(DataChannelConfiguration dobj)
        {
            byte[] binary = new byte[TotalByteCount(dobj)];

            ToBinary(dobj, ref binary, 0);

            return binary;
        }

        /// <summary>
        /// Converts the object to binary and copies it into the provided array.
        /// </summary>
        public static void ToBinary(DataChannelConfiguration dobj, ref byte[] buf, int offset)
        {
            StandardHeaderTdrMapper.ToBinary(dobj.Header, ref buf, offset);
            // Overwrites the header's leading length field with the real total. For example, 3
            // channels give header size + 4 + 24.
            Buffer.BlockCopy(ConversionUtil.GetBytes(TotalByteCount(dobj)), 0, buf, offset, sizeof(Int32));

            int jdx = offset + StandardHeaderTdrMapper.TotalByteCount();

            if (dobj.OriginalBinary != null)
            {
                // The original bytes cover only the 4-byte block, because CopyBuffer stores
                // ByteCount bytes; the channels are always re-serialized afterwards.
                Buffer.BlockCopy(dobj.OriginalBinary, 0, buf, jdx, dobj.OriginalBinary.Length);
                jdx += dobj.OriginalBinary.Length;
            }
            else
            {
                Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.DataChannelUnitCount), 0, buf, jdx, 2);
                Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.Padding), 0, buf, jdx + 2, 2);
                jdx += 4;
            }

            // Channels are written in dictionary value order, not in the order they were read. The
            // loop assumes each channel entry is 8 bytes.
            foreach (DataChannel dc in dobj.DataChannels.Values)
            {
                DataChannelTdrMapper.ToBinary(dc, ref buf, jdx);
                jdx += 8;
            }
        }

        /// <summary>
        /// Reads the object from the provided array.
        /// 
        /// This FromBinary will not advance the start position by the TotalByteCount of either the standard header or the object. 
        /// 
        /// </summary>
        public static DataChannelConfiguration FromBinary(StandardHeader header, byte[] buf, int offset, MediaRecord mediaRecord)
        {
            DataChannelConfiguration dobj = new DataChannelConfiguration();

            try
            {
                dobj.Header = header;

                // The count is read before the length check because the expected length depends on
                // it.
                dobj.DataChannelUnitCount = ConversionUtil.GetUshort(buf, offset);
                dobj.Padding = ConversionUtil.GetUshort(buf, offset + 2);

                // If there is a mismatch between the specified length and the calculated length, add an exception to the 
                // parser. This will allow parsing of objects with valid identifiers and mismatched lengths but flag the
                // record as suspect in later processing.

                if (dobj.Header.Length != (uint)TotalByteCount(dobj))
                {
                    mediaRecord.AddException(new ApplicationException(string.Format("Specified record length ({0}) for {1}, does not match expected length ({2}).", dobj.Header.Length, dobj.DisplayName, TotalByteCount(dobj))));
                }

                // Entries are read at body + 4 + idx×8. With count 2, they sit at +4 and +12.
                for (ushort idx = 0; idx < dobj.DataChannelUnitCount; idx++)
                {
                    DataChannel dc = DataChannelTdrMapper.FromBinary(buf, offset + 4 + (idx * 8), dobj, mediaRecord);

                    // Channels are keyed by unit type. A duplicate type throws, which stops
                    // reading further channels and is recorded on the media record.
                    dobj.DataChannels.Add(dc.DataChannelUnitType, dc);
                }

            }
            catch (Exception ex)
            {
                mediaRecord.AddException(ex);
            }

            try
            {
                // Only the count and padding bytes are kept as the original binary.
                CopyBuffer(buf, offset, dobj, ByteCount);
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
        public static DataChannelConfiguration FromBinary(byte[] buf, int offset)
        {
            StandardHeader header = StandardHeaderTdrMapper.FromBinary(buf, offset);

            MediaRecord mediaRecord = new MediaRecord(buf, MediaStatus.None, offset);

            return FromBinary(header, buf, offset + StandardHeaderTdrMapper.TotalByteCount(), mediaRecord);
        }

        public static List<BinaryDescriptor> GetBinaryDescriptor(DataChannelConfiguration dobj)
        {
            byte[] buffer = ToBinary(dobj);
            uint uid = dobj.Header.ElapsedTime;

            List<BinaryDescriptor> bds = StandardHeaderTdrMapper.GetBinaryDescriptor(dobj.Header);

            // Channel descriptors come back relative to their own entry, so each is shifted by the
            // running offset.
            int offset = BinaryDescriptor.TotalByteCount(bds);

            bds.Add(BinaryDescriptor.GetDescriptor(TdrTitleDataChannelUnitCount, buffer, offset, 2, dobj.DataChannelUnitCount, uid));
            bds.Add(BinaryDescriptor.GetDescriptor(TdrTitlePadding, buffer, offset + 2, 2, dobj.Padding, uid));
            offset += 4;

            int occurrance = 1;

            // Add all data channels.
            foreach (DataChannel dc in dobj.DataChannels.Values)
            {
                foreach (BinaryDescriptor bd in DataChannelTdrMapper.GetBinaryDescriptor(dc))
                {
                    bd.StartByte += offset;
                    bd.Uid = uid;
                    // Occurrance numbers channels from 1 in the order they are written.
                    bd.Occurrance = occurrance;
                    bds.Add(bd);
                }

                offset += DataChannelTdrMapper.TotalByteCount();
                occurrance++;
            }

            return bds;
        }

        public static int TotalByteCount(DataChannelConfiguration dobj)
        {
            // The total grows with the declared count, so a wrong count makes the buffer size
            // disagree with the number of channels actually stored.
            return (StandardHeaderTdrMapper.TotalByteCount() + ByteCount + (dobj.DataChannelUnitCount * 8));
        }

        #endregion
    }
}
