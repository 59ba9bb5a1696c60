/*
 * Converts a SelfTestFailure record to and from binary: a standard header, a 4-byte body holding a
 * 2-byte DeviceCount and 2-byte Padding, then DeviceCount self-test elements handled by
 * SelfTestDataElementTdrMapper. TotalByteCount depends on DeviceCount, so the count has to be
 * known before any size is computed. FromBinary reads count and padding, checks the header length,
 * then reads each element and adds it to the object; exceptions go into the MediaRecord and the
 * object is still returned. GetBinaryDescriptor lists the header, count and padding, then each
 * element's descriptors moved to that element's position and numbered by occurrence.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Domain;

// Custom namespace manually set
namespace TdrDomain
{
    public class SelfTestFailureTdrMapper : TdrBase
    {
        #region Publics

        //----------------------------------------------------------------------------
        // Constants
        //----------------------------------------------------------------------------

        public const int ByteCount_v1 =  4;

        //----------------------------------------------------------------------------
        // Public Data Item Titles
        //----------------------------------------------------------------------------

        public const string TdrTitleDeviceCount       = "Device Count";
        /// <summary>
        /// Titles for the two 2-byte fixed body fields, used in GetBinaryDescriptor.
        /// </summary>
        public const string TdrTitlePadding           = "Padding";


        //---------------------------------------------------------------------------
        // SelfTestFailure
        //---------------------------------------------------------------------------

        public static byte[] ToBinary(SelfTestFailure dobj)
        {
            // The buffer is sized from DeviceCount, with one element slot per device.
            byte[] buf = new byte[TotalByteCount(dobj)];
            ToBinary(dobj, ref buf, 0);
            return buf;
        }

        /// <summary>
        /// Writes header, fixed body and elements from offset, so buf must have
        /// TotalByteCount(dobj) bytes available there.
        /// </summary>
        public static void ToBinary(SelfTestFailure dobj, ref byte[] buf, int offset)
        {
            int passingOffset = offset;

            // Standard Header
            StandardHeaderTdrMapper.ToBinary(dobj.Header, ref buf, passingOffset);
            passingOffset += StandardHeaderTdrMapper.TotalByteCount();

            if (dobj.OriginalBinary != null)
            {
                // With original bytes present, only their first ByteCount (4) bytes are reused for
                // count and padding; elements are still serialized from SelfTestList, one per
                // DeviceCount, and ElementAt throws if the list holds fewer than DeviceCount
                // entries.
                Buffer.BlockCopy(dobj.OriginalBinary, 0, buf, iPlusPlus(ref passingOffset, ByteCount(dobj)), ByteCount(dobj));

                for (int i = 0; i < dobj.DeviceCount; i++)
                {
                    // Each element slot is SelfTestDataElementTdrMapper.TotalByteCount(dobj)
                    // bytes, a size computed from the parent record rather than the element.
                    SelfTestDataElementTdrMapper.ToBinary(dobj.SelfTestList.ElementAt(i), ref buf, iPlusPlus(ref passingOffset, SelfTestDataElementTdrMapper.TotalByteCount(dobj)));
                }
                return;
            }

            Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.DeviceCount),                       0, buf, iPlusPlus(ref passingOffset, 2), 2);
            Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.Padding),         0, buf, iPlusPlus(ref passingOffset, 2), 2);

            // The whole list is written while the buffer was sized from DeviceCount, so the writes
            // fit only if the list holds no more than DeviceCount elements.
            foreach (SelfTestDataElement element in dobj.SelfTestList)
            {
                SelfTestDataElementTdrMapper.ToBinary(element, ref buf, iPlusPlus(ref passingOffset, SelfTestDataElementTdrMapper.TotalByteCount(dobj)));
            }
        }

        public static SelfTestFailure FromBinary(StandardHeader header, byte[] buf, int offset, MediaRecord mediaRecord)
        {
            SelfTestFailure dobj = new SelfTestFailure();
            try
            {
                dobj.Header = header;

                System.UInt16 version = dobj.Header.RecordVersion;

                int passingOffset = offset;

                // Count and padding are read before the length check because TotalByteCount needs
                // DeviceCount; for example, a count of 3 expects header size + 4 + 3 element
                // sizes.
                dobj.DeviceCount = ConversionUtil.GetUshort(buf, iPlusPlus(ref passingOffset, 2));
                dobj.Padding    = ConversionUtil.GetUshort(buf, iPlusPlus(ref passingOffset, 2));

                if (dobj.Header.Length != TotalByteCount(dobj))
                {
                    mediaRecord.AddException(new ApplicationException(
                        String.Format("Specified record length ({0}) for {1}, does not match expected length ({2}).", 
                        dobj.Header.Length, dobj.DisplayName, TotalByteCount(dobj))));
                }

                // Elements follow the 4-byte body back to back; a DeviceCount of 0 reads no
                // elements.
                for (int i = 0; i < dobj.DeviceCount; i++)
                {
                    SelfTestDataElement element = SelfTestDataElementTdrMapper.FromBinary(buf, iPlusPlus(ref passingOffset, SelfTestDataElementTdrMapper.TotalByteCount(dobj)), dobj, mediaRecord);
                    dobj.AddSelfTest(element);
                }
            }
            catch (Exception ex)
            {
                mediaRecord.AddException(ex);
            }

            // Catch copy buffer exceptions in case of incomplete data in DOBJ
            // Exception does not bubble down or match standard methodology
            // of catching exceptions in this try-catch block
            try
            {
                // Kept in a separate try so it runs after a read failure; it covers only the
                // 4-byte fixed body from the body start, not the elements.
                TdrBase.CopyBuffer(buf, offset, dobj, ByteCount(dobj));
            }
            catch (Exception ex)
            {
                mediaRecord.AddException(ex);
            }

            return dobj;
        }

        /// <summary>
        /// Parses a full record: the header is read at offset, the body at offset plus the header
        /// size, and errors go into a new MediaRecord with status Unknown.
        /// </summary>
        public static SelfTestFailure FromBinary(byte[] buf, int offset)
        {
            StandardHeader header = StandardHeaderTdrMapper.FromBinary(buf, offset);
            MediaRecord    mr     = new MediaRecord(buf, MediaStatus.Unknown, offset);

            int passingOffset = offset + StandardHeaderTdrMapper.TotalByteCount();
            return FromBinary(header, buf, passingOffset, mr);
        }

        public static List<BinaryDescriptor> GetBinaryDescriptor(SelfTestFailure dobj)
        {
            byte[] buf      = ToBinary(dobj);
            uint   duid     = dobj.Header.ElapsedTime;

            List<BinaryDescriptor> list        = StandardHeaderTdrMapper.GetBinaryDescriptor(dobj.Header);
            int                    startAt     = BinaryDescriptor.TotalByteCount(list);

            // Add data items to the list
            list.Add(BinaryDescriptor.GetDescriptor(SelfTestFailureTdrMapper.TdrTitleDeviceCount,         buf, iPlusPlus(ref startAt,  2), 2, dobj.DeviceCount, duid));
            list.Add(BinaryDescriptor.GetDescriptor(SelfTestFailureTdrMapper.TdrTitlePadding,             buf, iPlusPlus(ref startAt,  2), 2, dobj.Padding, duid));

            // Elements are numbered from 1 in list order.
            int occurance = 1;
            foreach (SelfTestDataElement element in dobj.SelfTestList)
            {
                foreach (BinaryDescriptor bd in SelfTestDataElementTdrMapper.GetBinaryDescriptor(element))
                {
                    // Element descriptors are shifted by startAt so their start bytes refer to
                    // this record's buffer, and they take the parent's uid.
                    bd.StartByte += startAt;
                    bd.Uid = duid;
                    bd.Occurrance = occurance;
                    list.Add(bd);
                }
                // Moves to the next element by SelfTestDataElementTdrMapper.ByteCount(dobj).
                startAt += SelfTestDataElementTdrMapper.ByteCount(dobj);
                occurance++;
            }

            return list;
        }

        public static int TotalByteCount(SelfTestFailure dobj)
        {
            int byteCount = StandardHeaderTdrMapper.TotalByteCount() + SelfTestFailureTdrMapper.ByteCount(dobj);

            // Adds one element size per DeviceCount; for example, a count of 2 with element size E
            // gives header + 4 + 2E, and a count of 0 gives header + 4.
            for (int i = 0; i < dobj.DeviceCount; i++)
            {
                byteCount += SelfTestDataElementTdrMapper.TotalByteCount(dobj);
            }

            return byteCount;
        }

        public static int ByteCount(SelfTestFailure dobj)
        {
            // The fixed body is 4 bytes for every version; element bytes are added separately in
            // TotalByteCount.
            return ByteCount_v1;
        }
        #endregion
    }
}
