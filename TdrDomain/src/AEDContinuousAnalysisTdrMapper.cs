/*
 * Converts an AEDContinuousAnalysis record to and from its binary form and lists descriptors for
 * its fields. The record is a standard header, then one fixed-size block for each entry in
 * Segments, then one analysis-result block. The segment and result mappers encode and decode each
 * element, while this class moves the running offset between them. TotalByteCount defines that
 * layout: it sizes output buffers, supplies the length stamped on write, and is checked against
 * the header on read. Parsing failures are collected on the MediaRecord rather than propagated.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Domain;

namespace TdrDomain
{
    public class AEDContinuousAnalysisTdrMapper : TdrBase
    {
        #region Constants
        public const int ByteCount = 0;
        #endregion

        #region Instance

        public static byte[] ToBinary(AEDContinuousAnalysis dobj)
        {
            var buf = new byte[TotalByteCount(dobj)];
            ToBinary(dobj, ref buf, 0);

            return buf;
        }

        /// <summary>
        /// Writes the header, then replaces the first SIZEOF_UINT bytes it wrote with this record's
        /// total size, so the stored length follows TotalByteCount.
        /// </summary>
        public static void ToBinary(AEDContinuousAnalysis dobj, ref byte[] buf, int offset)
        {
            StandardHeaderTdrMapper.ToBinary(dobj.Header, ref buf, offset);

            var offsetLocal = offset;
            var bordBytes = ConversionUtil.GetBytes(TotalByteCount(dobj));

            Buffer.BlockCopy(bordBytes, 0, buf, offsetLocal, ConversionUtil.SIZEOF_UINT);

            // Element data begins right after the header; the length written above sits inside the
            // header bytes.
            offsetLocal = offset + StandardHeaderTdrMapper.TotalByteCount();

            if (dobj.OriginalBinary != null)
            {
                Buffer.BlockCopy(dobj.OriginalBinary, 0, buf, offsetLocal, dobj.OriginalBinary.Length);

                for (var i = 0; i < dobj.Segments.Length; i++)
                {
                    AEDSegmentDataElementTdrMapper.ToBinary(dobj.Segments[i], ref buf, offsetLocal);
                    offsetLocal += AEDSegmentDataElementTdrMapper.TotalByteCount(dobj);
                }

                AEDAnalysisResultDataElementTdrMapper.ToBinary(dobj.AnalysisResult, ref buf, offsetLocal);
                offsetLocal += AEDAnalysisResultDataElementTdrMapper.TotalByteCount(dobj);
                return;

            }

            // Segments are written in array order, each taking
            // AEDSegmentDataElementTdrMapper.TotalByteCount(dobj) bytes, so with a 20-byte segment
            // size the third segment starts 40 bytes past the header.
            for (var i = 0; i < dobj.Segments.Length; i++)
            {
                AEDSegmentDataElementTdrMapper.ToBinary(dobj.Segments[i], ref buf, offsetLocal);
                offsetLocal += AEDSegmentDataElementTdrMapper.TotalByteCount(dobj);
            }

            // The analysis result follows directly after the last segment.
            AEDAnalysisResultDataElementTdrMapper.ToBinary(dobj.AnalysisResult, ref buf, offsetLocal);
            offsetLocal += AEDAnalysisResultDataElementTdrMapper.TotalByteCount(dobj);
        }

        /// <summary>
        /// offset must point past the header, which the caller has already parsed and passes in;
        /// the overload below adds the header size for this reason. A length mismatch is recorded
        /// but does not stop parsing, which keeps using the expected layout.
        /// </summary>
        public static AEDContinuousAnalysis FromBinary(StandardHeader header, byte[] buf, int offset, MediaRecord mediaRecord)
        {
            var dobj = new AEDContinuousAnalysis();
            try
            {
                var offsetLocal = offset;
                dobj.Header = header;

                if (dobj.Header.Length != TotalByteCount(dobj))
                {
                    mediaRecord.AddException(new ApplicationException(
                        string.Format("Specified record length ({0}) for {1}, does not match expected length ({2}).",
                            dobj.Header.Length, dobj.DisplayName, TotalByteCount(dobj))));
                }

                // Segments.Length comes from the newly constructed record, so the record type
                // fixes how many segments are read, not the header's length field.
                for (var i = 0; i < dobj.Segments.Length; i++)
                {
                    dobj.Segments[i] = AEDSegmentDataElementTdrMapper.FromBinary(buf, offsetLocal, dobj, mediaRecord);
                    offsetLocal += AEDSegmentDataElementTdrMapper.TotalByteCount(dobj);
                }

                dobj.AnalysisResult = AEDAnalysisResultDataElementTdrMapper.FromBinary(
                        buf, offsetLocal, dobj, mediaRecord);
                offsetLocal += AEDAnalysisResultDataElementTdrMapper.TotalByteCount(dobj);

                dobj.OriginalBinary = new byte[0];
                Buffer.BlockCopy(buf, offset, dobj.OriginalBinary, 0, 0);
            }
            catch (Exception exc)
            {
                // Any segment or result left unparsed is replaced with a default element, so
                // ToBinary and GetBinaryDescriptor, which do no null checks, can walk every slot.
                for (var i = 0; i < dobj.Segments.Length; i++)
                {
                    if (dobj.Segments[i] == null)
                    {
                        dobj.Segments[i] = new AEDSegmentDataElement(dobj);
                    }
                }

                if (dobj.AnalysisResult == null)
                {
                    dobj.AnalysisResult = new AEDAnalysisResultDataElement(dobj);
                }

                mediaRecord.AddException(exc);
            }

            return dobj;
        }

        /// <summary>
        /// Parses the header at offset, starts a MediaRecord with OK status, and passes the body
        /// start to the full overload.
        /// </summary>
        public static AEDContinuousAnalysis FromBinary(byte[] buf, int offset)
        {
            var header = StandardHeaderTdrMapper.FromBinary(buf, offset);
            var mediaRecord = new MediaRecord(buf, MediaStatus.OK, offset);
            return FromBinary(header, buf, offset + StandardHeaderTdrMapper.TotalByteCount(), mediaRecord);
        }

        /// <summary>
        /// StartByte values are relative to the record start. Header descriptors come first, then
        /// each segment's descriptors shifted by the running offset, with the header's elapsed time
        /// as Uid and a 1-based Occurrance, then the result's descriptors. Example: with header
        /// descriptors totalling 16 bytes and a 20-byte segment, a field at local byte 2 of the
        /// second segment gets StartByte 16 + 20 + 2 = 38.
        /// </summary>
        public static List<BinaryDescriptor> GetBinaryDescriptor(AEDContinuousAnalysis dobj)
        {
            ToBinary(dobj);
            var elapsedTime = dobj.Header.ElapsedTime;

            var bdList = StandardHeaderTdrMapper.GetBinaryDescriptor(dobj.Header);

            var occOffset = BinaryDescriptor.TotalByteCount(bdList);

            for (var i = 0; i < dobj.Segments.Length; i++)
            {
                var subBdList = AEDSegmentDataElementTdrMapper.GetBinaryDescriptor(dobj.Segments[i]);

                foreach (var bd in subBdList)
                {
                    bd.StartByte += occOffset;
                    bd.Uid = elapsedTime;
                    bd.Occurrance = i + 1;

                    bdList.Add(bd);
                }

                occOffset += AEDSegmentDataElementTdrMapper.ByteCount(dobj);
            }

            {
                var subBdList = AEDAnalysisResultDataElementTdrMapper.GetBinaryDescriptor(dobj.AnalysisResult);

                foreach (var bd in subBdList)
                {
                    bd.StartByte += occOffset;
                    bd.Uid = elapsedTime;

                    bdList.Add(bd);
                }

                occOffset += AEDAnalysisResultDataElementTdrMapper.ByteCount(dobj);
            }

            return bdList;
        }

        /// <summary>
        /// Header size plus segment count times segment size plus result size; for example, a
        /// 16-byte header, 3 segments of 20 bytes and a 10-byte result give 86.
        /// </summary>
        public static int TotalByteCount(AEDContinuousAnalysis dobj)
        {
            return StandardHeaderTdrMapper.TotalByteCount() +
                dobj.Segments.Length * AEDSegmentDataElementTdrMapper.TotalByteCount(dobj) +
                AEDAnalysisResultDataElementTdrMapper.TotalByteCount(dobj);
        }
        #endregion
    }
}
