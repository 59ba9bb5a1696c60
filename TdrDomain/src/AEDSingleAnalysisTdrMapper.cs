/*
 * Converts an AEDSingleAnalysis record to and from bytes laid out as a standard header, a run of
 * segment elements and one analysis-result element, with each part handed to its own mapper.
 * ToBinary sizes the buffer with TotalByteCount and writes the parts in that order. FromBinary
 * reads them back in the same order, starting at the byte after the header. Length mismatches and
 * parse failures go to the MediaRecord instead of being thrown.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Domain;

namespace TdrDomain
{
    public class AEDSingleAnalysisTdrMapper : TdrBase
    {  
        /// <summary>
        /// Bytes this record keeps between the header and the first segment. Both ToBinary and
        /// FromBinary add it to the running offset, so at zero the segments start right after the
        /// header.
        /// </summary>
        public const int ByteCount = 0;

        public static byte[] ToBinary(AEDSingleAnalysis dobj)
        {
            byte[] buf = new byte[TotalByteCount(dobj)];
            ToBinary(dobj, ref buf, 0);
            return buf;
        }

        public static void ToBinary(AEDSingleAnalysis dobj, ref byte[] buf, int offset)
        {
            StandardHeaderTdrMapper.ToBinary(dobj.Header, ref buf, offset);
            // Replaces the first four bytes the header just wrote with the total record length,
            // header included. With 3 segments this is header size + 3 × segment size + result
            // size.
            Buffer.BlockCopy(ConversionUtil.GetBytes(TotalByteCount(dobj)), 0, buf, offset, 4);
            int iOffset = offset + StandardHeaderTdrMapper.TotalByteCount();

            if (dobj.OriginalBinary != null)
            {
                // The saved bytes go to the start of the body. iOffset then advances only by
                // ByteCount, so the segment and result writes below begin at that same position.
                Buffer.BlockCopy(dobj.OriginalBinary, 0, buf, iOffset, dobj.OriginalBinary.Length);
                
                iOffset += ByteCount;

                // Every segment advances by the one width TotalByteCount derives from the whole
                // analysis, and the result element follows the last segment.
                for (int ii = 0; ii < dobj.Segments.Length; ii++)
                {
                    AEDSegmentDataElementTdrMapper.ToBinary(dobj.Segments[ii], ref buf, iOffset);
                    iOffset += AEDSegmentDataElementTdrMapper.TotalByteCount(dobj);
                }

                AEDAnalysisResultDataElementTdrMapper.ToBinary(dobj.AnalysisResult, ref buf, iOffset);
                iOffset += AEDAnalysisResultDataElementTdrMapper.TotalByteCount(dobj);
            }
            else
            {
                for (int ii = 0; ii < dobj.Segments.Length; ii++)
                {
                    AEDSegmentDataElementTdrMapper.ToBinary(dobj.Segments[ii], ref buf, iOffset);
                    iOffset += AEDSegmentDataElementTdrMapper.TotalByteCount(dobj);
                }

                AEDAnalysisResultDataElementTdrMapper.ToBinary(dobj.AnalysisResult, ref buf, iOffset);
                iOffset += AEDAnalysisResultDataElementTdrMapper.TotalByteCount(dobj);
            }
        }

        /// <summary>
        /// offset points at the first body byte, because the caller has already decoded the header.
        /// Errors are added to mediaRecord, and the partly filled record is still returned.
        /// </summary>
        public static AEDSingleAnalysis FromBinary(StandardHeader header, byte[] buf, int offset, MediaRecord mediaRecord)
        {
            AEDSingleAnalysis result = new AEDSingleAnalysis();

            try
            {
                int iOffset = offset;

                result.Header = header;

                // A length mismatch is only logged; parsing continues with the expected layout.
                if (result.Header.Length != TotalByteCount(result))
                {
                    mediaRecord.AddException(new ApplicationException(String.Format("Specified record length ({0}) for {1}, does not match expected length ({2}).", result.Header.Length, result.DisplayName, TotalByteCount(result))));
                }

                iOffset += ByteCount;

                // The segment count is the length of the Segments array that a new
                // AEDSingleAnalysis already holds, and each slot is filled in turn.
                for (int ii = 0; ii < result.Segments.Length; ii++)
                {
                    result.Segments[ii] = AEDSegmentDataElementTdrMapper.FromBinary(buf, iOffset, result, mediaRecord);
                    iOffset += AEDSegmentDataElementTdrMapper.TotalByteCount(result);
                }

                result.AnalysisResult = AEDAnalysisResultDataElementTdrMapper.FromBinary(buf, iOffset, result, mediaRecord);
                iOffset += AEDAnalysisResultDataElementTdrMapper.TotalByteCount(result);

                // OriginalBinary ends as a non-null empty array, so a later ToBinary takes the
                // first branch, copies nothing and then writes the elements.
                result.OriginalBinary = new byte[0];
                Buffer.BlockCopy(buf, offset, result.OriginalBinary, 0, 0);
            }
            catch (Exception e)
            {
                // Puts an empty element in any slot the failed parse left null, and does the same
                // for AnalysisResult, so callers get non-null elements even after an exception.
                for (int ii = 0; ii < result.Segments.Length; ii++)
                {
                    if (result.Segments[ii] == null)
                    {
                        result.Segments[ii] = new AEDSegmentDataElement(result);
                    }
                }

                if (result.AnalysisResult == null)
                {
                    result.AnalysisResult = new AEDAnalysisResultDataElement(result);
                }

                mediaRecord.AddException(e);
            }

            return result;
        }

        /// <summary>
        /// Entry point for a buffer that starts with the header. It decodes the header, creates a
        /// MediaRecord with status NotSet to collect errors, and parses the body after the header.
        /// </summary>
        public static AEDSingleAnalysis FromBinary(byte[] buf, int offset)
        {
            StandardHeader header = StandardHeaderTdrMapper.FromBinary(buf, offset);
            MediaRecord mediaRecord = new MediaRecord(buf, MediaStatus.NotSet, offset);

            return FromBinary(header, buf, offset + StandardHeaderTdrMapper.TotalByteCount(), mediaRecord);
        }

        public static List<BinaryDescriptor> GetBinaryDescriptor(AEDSingleAnalysis dobj)
        {
            byte[] buf = ToBinary(dobj);
            uint elapsedTime = dobj.Header.ElapsedTime;
            List<BinaryDescriptor> table = StandardHeaderTdrMapper.GetBinaryDescriptor(dobj.Header);
            int offset = BinaryDescriptor.TotalByteCount(table);

            // Each segment's descriptors are relative to that segment. Adding offset makes them
            // absolute, Uid tags them with the record's elapsed time, and Occurrance numbers the
            // segments from 1.
            for (int ii = 0; ii < dobj.Segments.Length; ii++)
            {
                foreach (BinaryDescriptor d in AEDSegmentDataElementTdrMapper.GetBinaryDescriptor(dobj.Segments[ii]))
                {
                    d.StartByte += offset;
                    d.Uid = elapsedTime;
                    d.Occurrance = ii + 1;
                    table.Add(d);
                }

                offset += AEDSegmentDataElementTdrMapper.ByteCount(dobj);
            }

            foreach (BinaryDescriptor d in AEDAnalysisResultDataElementTdrMapper.GetBinaryDescriptor(dobj.AnalysisResult))
            {
                d.StartByte += offset;
                d.Uid = elapsedTime;
                table.Add(d);
            }

            offset += AEDAnalysisResultDataElementTdrMapper.ByteCount(dobj);

            return table;
        }

        public static int TotalByteCount(AEDSingleAnalysis dobj)
        {
            // Example: a header of H bytes, 4 segments of S bytes and a result of R bytes give H +
            // 4S + R.
            return StandardHeaderTdrMapper.TotalByteCount() + (dobj.Segments.Length * AEDSegmentDataElementTdrMapper.TotalByteCount(dobj)) + AEDAnalysisResultDataElementTdrMapper.TotalByteCount(dobj);
        }
    }
}
