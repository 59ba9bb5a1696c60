/*
 * Converts a self-test data element, a fixed 36-byte block with no header of its own, to and from
 * binary and lists its fields. The block is two single bytes, one ushort and eight uints.
 * ToBinary, FromBinary and GetBinaryDescriptor each spell out that same order separately, so a
 * field change must be made in all three and in ByteCount_v1. The element is read and written at
 * an offset inside its container's buffer, and its size does not depend on the container passed to
 * the size methods.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Domain;

namespace TdrDomain
{
    public class SelfTestDataElementTdrMapper : TdrBase
    {
        #region Constants
        /// <summary>
        /// Eight 4-byte uints, one 2-byte ushort and two 1-byte fields: 32 + 2 + 2 = 36.
        /// </summary>
        public const int ByteCount_v1 = 8 * ConversionUtil.SIZEOF_UINT + ConversionUtil.SIZEOF_USHORT + 2;

        #region Derived Table Titles
        public const string TdrTitleTestId = "Test ID";
        public const string TdrTitleTestStatus = "Test Status";
        public const string TdrTitleDeviceStatusCode = "Device Status Code";
        public const string TdrTitleXidCode = "XID Code";
        public const string TdrTitleTestSet = "Test Set";
        public const string TdrTitleTestsPassed = "TestsPassed";
        public const string TdrTitleTestsFailed = "TestsFailed";
        public const string TdrTitleTestData1 = "Test Data 1";
        public const string TdrTitleTestData2 = "Test Data 2";
        public const string TdrTitleTestData3 = "Test Data 3";
        public const string TdrTitleTestData4 = "Test Data 4";
        #endregion

        #endregion

        #region Instance

        /// <summary>
        /// Standalone encoding: the buffer holds only this element, since TotalByteCount returns
        /// the element size whatever container is passed.
        /// </summary>
        public static byte[] ToBinary(SelfTestDataElement dobj)
        {
            var buf = new byte[TotalByteCount(dobj.Container)];
            ToBinary(dobj, ref buf, 0);

            return buf;
        }

        /// <summary>
        /// With OriginalBinary present, its bytes are copied as they are at offset and the fields
        /// are ignored. Otherwise each field is written at the running offset, so TestId lands at
        /// offset, DeviceStatusCode at offset+2, XidCode at offset+4 and TestData4 at offset+32.
        /// </summary>
        public static void ToBinary(SelfTestDataElement dobj, ref byte[] buf, int offset)
        {
            var offsetLocal = offset;

            if (dobj.OriginalBinary != null)
            {
                Buffer.BlockCopy(dobj.OriginalBinary, 0, buf, offset, dobj.OriginalBinary.Length);
                return;
            }

            buf[iPlusPlus(ref offsetLocal, 1)] = dobj.TestId;
            buf[iPlusPlus(ref offsetLocal, 1)] = dobj.TestStatus;
            Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.DeviceStatusCode), 0, buf,
                            iPlusPlus(ref offsetLocal, ConversionUtil.SIZEOF_USHORT), ConversionUtil.SIZEOF_USHORT);
            Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.XidCode), 0, buf,
                            iPlusPlus(ref offsetLocal, ConversionUtil.SIZEOF_UINT), ConversionUtil.SIZEOF_UINT);


            Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.TestSet), 0, buf,
                            iPlusPlus(ref offsetLocal, ConversionUtil.SIZEOF_UINT), ConversionUtil.SIZEOF_UINT);
            Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.TestsPassed), 0, buf,
                            iPlusPlus(ref offsetLocal, ConversionUtil.SIZEOF_UINT), ConversionUtil.SIZEOF_UINT);

            Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.TestsFailed), 0, buf,
                            iPlusPlus(ref offsetLocal, ConversionUtil.SIZEOF_UINT), ConversionUtil.SIZEOF_UINT);
            Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.TestData1), 0, buf,
                            iPlusPlus(ref offsetLocal, ConversionUtil.SIZEOF_UINT), ConversionUtil.SIZEOF_UINT);

            Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.TestData2), 0, buf,
                            iPlusPlus(ref offsetLocal, ConversionUtil.SIZEOF_UINT), ConversionUtil.SIZEOF_UINT);
            Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.TestData3), 0, buf,
                            iPlusPlus(ref offsetLocal, ConversionUtil.SIZEOF_UINT), ConversionUtil.SIZEOF_UINT);

            Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.TestData4), 0, buf,
                            iPlusPlus(ref offsetLocal, ConversionUtil.SIZEOF_UINT), ConversionUtil.SIZEOF_UINT);
        }

        /// <summary>
        /// Reads the same layout starting at offset; the container is only handed to the element's
        /// constructor. A read that runs past the buffer end is recorded on mediaRecord and leaves
        /// the remaining fields as the constructor set them.
        /// </summary>
        public static SelfTestDataElement FromBinary(byte[] buf, int offset, DomainDataRecord container, MediaRecord mediaRecord)
        {
            var offsetLocal = offset;

            var dobj = new SelfTestDataElement(container);
            try
            {
                dobj.TestId = buf[iPlusPlus(ref offsetLocal, 1)];
                dobj.TestStatus = buf[iPlusPlus(ref offsetLocal, 1)];
                dobj.DeviceStatusCode = ConversionUtil.GetUshort(buf, iPlusPlus(ref offsetLocal, ConversionUtil.SIZEOF_USHORT));
                dobj.XidCode = ConversionUtil.GetUint(buf, iPlusPlus(ref offsetLocal, ConversionUtil.SIZEOF_UINT));
                dobj.TestSet = ConversionUtil.GetUint(buf, iPlusPlus(ref offsetLocal, ConversionUtil.SIZEOF_UINT));
                dobj.TestsPassed = ConversionUtil.GetUint(buf, iPlusPlus(ref offsetLocal, ConversionUtil.SIZEOF_UINT));
                dobj.TestsFailed = ConversionUtil.GetUint(buf, iPlusPlus(ref offsetLocal, ConversionUtil.SIZEOF_UINT));
                dobj.TestData1 = ConversionUtil.GetUint(buf, iPlusPlus(ref offsetLocal, ConversionUtil.SIZEOF_UINT));
                dobj.TestData2 = ConversionUtil.GetUint(buf, iPlusPlus(ref offsetLocal, ConversionUtil.SIZEOF_UINT));
                dobj.TestData3 = ConversionUtil.GetUint(buf, iPlusPlus(ref offsetLocal, ConversionUtil.SIZEOF_UINT));
                dobj.TestData4 = ConversionUtil.GetUint(buf, iPlusPlus(ref offsetLocal, ConversionUtil.SIZEOF_UINT));
            }
            catch (Exception exc)
            {
                mediaRecord.AddException(exc);
            }

            // Separate try so the raw 36 bytes at offset are still handed to CopyBuffer after a
            // field read has failed.
            try
            {
                CopyBuffer(buf, offset, dobj, ByteCount(dobj.Container));
            }
            catch (Exception copyExc)
            {
                mediaRecord.AddException(copyExc);
            }

            return dobj;
        }

        /// <summary>
        /// Offsets start at 0 because the buffer is the element alone, and Uid is 0. A container
        /// mapper places these descriptors, as the AEDContinuousAnalysis mapper does for its
        /// elements, by adding its running offset to StartByte and setting Uid to the header's
        /// elapsed time.
        /// </summary>
        public static List<BinaryDescriptor> GetBinaryDescriptor(SelfTestDataElement dobj)
        {
            var buf = ToBinary(dobj);

            var bdList = new List<BinaryDescriptor>();

            var offset = 0;
            var uid = (ulong) 0;

            // Each width here must match the field sizes written by ToBinary, or later StartByte
            // values drift.
            bdList.Add(BinaryDescriptor.GetDescriptor(TdrTitleTestId, buf, iPlusPlus(ref offset, 1), 1, dobj.TestId, uid));
            bdList.Add(BinaryDescriptor.GetDescriptor(TdrTitleTestStatus, buf, iPlusPlus(ref offset, 1), 1, dobj.TestStatus, uid));
            bdList.Add(BinaryDescriptor.GetDescriptor(TdrTitleDeviceStatusCode, buf, iPlusPlus(ref offset, 2), 2,
                            dobj.DeviceStatusCode, uid));
            bdList.Add(BinaryDescriptor.GetDescriptor(TdrTitleXidCode, buf, iPlusPlus(ref offset, 4), 4, dobj.XidCode, uid));
            bdList.Add(BinaryDescriptor.GetDescriptor(TdrTitleTestSet, buf, iPlusPlus(ref offset, 4), 4, dobj.TestSet, uid));

            bdList.Add(BinaryDescriptor.GetDescriptor(TdrTitleTestsPassed, buf, iPlusPlus(ref offset, 4), 4,
                            dobj.TestsPassed, uid));
            bdList.Add(BinaryDescriptor.GetDescriptor(TdrTitleTestsFailed, buf, iPlusPlus(ref offset, 4), 4, dobj.TestsFailed,
                            uid));

            bdList.Add(BinaryDescriptor.GetDescriptor(TdrTitleTestData1, buf, iPlusPlus(ref offset, 4), 4, dobj.TestData1,
                            uid));
            bdList.Add(BinaryDescriptor.GetDescriptor(TdrTitleTestData2, buf, iPlusPlus(ref offset, 4), 4, dobj.TestData2,
                            uid));

            bdList.Add(BinaryDescriptor.GetDescriptor(TdrTitleTestData3, buf, iPlusPlus(ref offset, 4), 4, dobj.TestData3,
                            uid));
            bdList.Add(BinaryDescriptor.GetDescriptor(TdrTitleTestData4, buf, iPlusPlus(ref offset, 4), 4, dobj.TestData4,
                            uid));

            return bdList;
        }

        /// <summary>
        /// Fixed size that ignores the argument and any record version; ByteCount and
        /// TotalByteCount agree because the element has no header.
        /// </summary>
        public static int ByteCount(DomainDataRecord dobj)
        {
            return ByteCount_v1;
        }

        public static int TotalByteCount(DomainDataRecord dobj)
        {
            return ByteCount_v1;
        }

        #endregion
    }
}
