/*
 * Converts an AEDAnalysisResultDataElement to and from a fixed 44-byte block. The element has no
 * header of its own and is held in a DomainDataRecord container. ToBinary writes the fields in a
 * set order, or writes the element's OriginalBinary as-is when it is present. FromBinary reads the
 * fields back in the same order and records failures on the MediaRecord instead of throwing.
 * GetBinaryDescriptor serializes the element and labels each field's byte range. All three must
 * keep the same field order and widths, and ByteCount_v1 must equal the sum of those widths.
 */
using System;
using System.Collections.Generic;
using Domain;

namespace TdrDomain
{
	public class AEDAnalysisResultDataElementTdrMapper: TdrBase
	{
		/// <summary>
		/// Sum of the field widths used below: 4 for ReportId, 8 and 8 for the two times, and
		/// twelve two-byte fields (24), giving 44. Adding or widening a field means changing this
		/// value too, because every buffer is sized from it.
		/// </summary>
		public const int  ByteCount_v1 = 44;
		/// <summary>
		/// Each TdrTitle constant labels the matching field's entry in GetBinaryDescriptor.
		/// </summary>
		public const string TdrTitleReportId = "Report ID";
		public const string TdrTitleStartTime = "Start Time";
		public const string TdrTitleEndTime = "End Time";
		public const string TdrTitleSegNum = "Segment Number";
		public const string TdrTitleIntervalCode = "Interval Code";
		public const string TdrTitleNoisyEcgCnt = "Noisy ECG Counter";
		public const string TdrTitleEcgPegCnt = "ECG Peg Counter";
		public const string TdrTitleShockResult = "Shock Result";
		public const string TdrTitleReadyFlag = "Ready Flag";
		public const string TdrTitleSamCnt = "SAM Counter";
		public const string TdrTitleSceThreshold = "SCE Threshold";
		public const string TdrTitleSpiVal = "SPI Value";
		public const string TdrTitleSceShockAnalysis = "SCE Shock Analysis";
		public const string TdrTitleSceDecisionFlag = "SCE Decision Flag";
		public const string TdrTitlePadding = "Padding";



		// To Binary

		public static byte[] ToBinary( AEDAnalysisResultDataElement dobj)
		{
			// The size is asked for with the container, but TotalByteCount ignores its argument
			// and always returns 44.
			byte[] buf = new byte[TotalByteCount(dobj.Container)];
			ToBinary( dobj, ref buf, 0);
			return buf;
		}

		public static void ToBinary( AEDAnalysisResultDataElement dobj, ref byte[] buf, int offset)
		{
			int i = offset;
			// When the element holds its raw bytes, they are copied at offset and no property is
			// encoded, so changes made to the properties do not appear in the output.
			if (dobj.OriginalBinary != null)
			{
				Buffer.BlockCopy(dobj.OriginalBinary, 0, buf, offset, dobj.OriginalBinary.Length);
			}
			else
			{
				// Fields are written back to back from offset: ReportId at +0, StartTime at +4,
				// EndTime at +12, then the two-byte fields from SegNum at +20 through Padding at
				// +42.
				Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.ReportId), 0, buf, iPlusPlus(ref i, 4), 4);
				Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.StartTime), 0, buf, iPlusPlus(ref i, 8), 8);
				Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.EndTime), 0, buf, iPlusPlus(ref i, 8), 8);
				Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.SegNum), 0, buf, iPlusPlus(ref i, 2), 2);
				Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.IntervalCode), 0, buf, iPlusPlus(ref i, 2), 2);
				Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.NoisyEcgCnt), 0, buf, iPlusPlus(ref i, 2), 2);
				Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.EcgPegCnt), 0, buf, iPlusPlus(ref i, 2), 2);
				Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.ShockResult), 0, buf, iPlusPlus(ref i, 2), 2);
				Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.ReadyFlag), 0, buf, iPlusPlus(ref i, 2), 2);
				Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.SamCnt), 0, buf, iPlusPlus(ref i, 2), 2);
				Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.SceThreshold), 0, buf, iPlusPlus(ref i, 2), 2);
				Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.SpiVal), 0, buf, iPlusPlus(ref i, 2), 2);
				Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.SceShockAnalysis), 0, buf, iPlusPlus(ref i, 2), 2);
				Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.SceDecisionFlag), 0, buf, iPlusPlus(ref i, 2), 2);
				Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.Padding), 0, buf, iPlusPlus(ref i, 2), 2);
			}
		}



		// From Binary

		public static Domain.AEDAnalysisResultDataElement FromBinary( byte[] buf, int offset, DomainDataRecord container, MediaRecord mediaRecord)
		{
			int i = offset;
			Domain.AEDAnalysisResultDataElement dobj = new AEDAnalysisResultDataElement(container);
			// Reads use ToBinary's order and widths. If any read throws, the exception is added to
			// mediaRecord, the remaining fields stay unset, and the partly filled element is still
			// returned.
			try
			{
				dobj.ReportId = ConversionUtil.GetUint(buf, iPlusPlus(ref i, 4));
				dobj.StartTime = ConversionUtil.GetUlong(buf, iPlusPlus(ref i, 8));
				dobj.EndTime = ConversionUtil.GetUlong(buf, iPlusPlus(ref i, 8));
				dobj.SegNum = ConversionUtil.GetShort(buf, iPlusPlus(ref i, 2));
				dobj.IntervalCode = ConversionUtil.GetShort(buf, iPlusPlus(ref i, 2));
				dobj.NoisyEcgCnt = ConversionUtil.GetShort(buf, iPlusPlus(ref i, 2));
				dobj.EcgPegCnt = ConversionUtil.GetShort(buf, iPlusPlus(ref i, 2));
				dobj.ShockResult = ConversionUtil.GetShort(buf, iPlusPlus(ref i, 2));
				dobj.ReadyFlag = ConversionUtil.GetShort(buf, iPlusPlus(ref i, 2));
				dobj.SamCnt = ConversionUtil.GetShort(buf, iPlusPlus(ref i, 2));
				dobj.SceThreshold = ConversionUtil.GetShort(buf, iPlusPlus(ref i, 2));
				dobj.SpiVal = ConversionUtil.GetShort(buf, iPlusPlus(ref i, 2));
				dobj.SceShockAnalysis = ConversionUtil.GetShort(buf, iPlusPlus(ref i, 2));
				dobj.SceDecisionFlag = ConversionUtil.GetShort(buf, iPlusPlus(ref i, 2));
				dobj.Padding = ConversionUtil.GetShort(buf, iPlusPlus(ref i, 2));
			}
			catch (Exception e)
			{
				mediaRecord.AddException(e);
			}
			try
			{
				// This step has its own try block, so a failed field parse does not stop the 44
				// bytes at offset from being passed to CopyBuffer with the element.
				CopyBuffer(buf, offset, dobj, ByteCount(dobj.Container));
			}
			catch (Exception e)
			{
				mediaRecord.AddException(e);
			}
			return dobj;
		}



		public static List<BinaryDescriptor> GetBinaryDescriptor( AEDAnalysisResultDataElement dobj)
		{
			// Descriptors point into a fresh buffer from ToBinary. When OriginalBinary is set, the
			// byte ranges therefore show those raw bytes, while the listed value comes from the
			// property.
			byte[] buf = ToBinary(dobj);
			List<BinaryDescriptor> list = new List<BinaryDescriptor>();
			int i = 0;
			// The element has no header to take an elapsed time from, so every descriptor gets 0.
			ulong elapsedTime = 0;
			// Offsets start at 0 within the element's own buffer, not at its position inside any
			// containing record.
			list.Add(BinaryDescriptor.GetDescriptor(TdrTitleReportId, buf, iPlusPlus(ref i, 4), 4, dobj.ReportId, elapsedTime));
			list.Add(BinaryDescriptor.GetDescriptor(TdrTitleStartTime, buf, iPlusPlus(ref i, 8), 8, dobj.StartTime, elapsedTime));
			list.Add(BinaryDescriptor.GetDescriptor(TdrTitleEndTime, buf, iPlusPlus(ref i, 8), 8, dobj.EndTime, elapsedTime));
			list.Add(BinaryDescriptor.GetDescriptor(TdrTitleSegNum, buf, iPlusPlus(ref i, 2), 2, dobj.SegNum, elapsedTime));
			list.Add(BinaryDescriptor.GetDescriptor(TdrTitleIntervalCode, buf, iPlusPlus(ref i, 2), 2, dobj.IntervalCode, elapsedTime));
			list.Add(BinaryDescriptor.GetDescriptor(TdrTitleNoisyEcgCnt, buf, iPlusPlus(ref i, 2), 2, dobj.NoisyEcgCnt, elapsedTime));
			list.Add(BinaryDescriptor.GetDescriptor(TdrTitleEcgPegCnt, buf, iPlusPlus(ref i, 2), 2, dobj.EcgPegCnt, elapsedTime));
			list.Add(BinaryDescriptor.GetDescriptor(TdrTitleShockResult, buf, iPlusPlus(ref i, 2), 2, dobj.ShockResult, elapsedTime));
			list.Add(BinaryDescriptor.GetDescriptor(TdrTitleReadyFlag, buf, iPlusPlus(ref i, 2), 2, dobj.ReadyFlag, elapsedTime));
			list.Add(BinaryDescriptor.GetDescriptor(TdrTitleSamCnt, buf, iPlusPlus(ref i, 2), 2, dobj.SamCnt, elapsedTime));
			list.Add(BinaryDescriptor.GetDescriptor(TdrTitleSceThreshold, buf, iPlusPlus(ref i, 2), 2, dobj.SceThreshold, elapsedTime));
			list.Add(BinaryDescriptor.GetDescriptor(TdrTitleSpiVal, buf, iPlusPlus(ref i, 2), 2, dobj.SpiVal, elapsedTime));
			list.Add(BinaryDescriptor.GetDescriptor(TdrTitleSceShockAnalysis, buf, iPlusPlus(ref i, 2), 2, dobj.SceShockAnalysis, elapsedTime));
			list.Add(BinaryDescriptor.GetDescriptor(TdrTitleSceDecisionFlag, buf, iPlusPlus(ref i, 2), 2, dobj.SceDecisionFlag, elapsedTime));
			list.Add(BinaryDescriptor.GetDescriptor(TdrTitlePadding, buf, iPlusPlus(ref i, 2), 2, dobj.Padding, elapsedTime));
			return list;
		}



		/// <summary>
		/// Both counts ignore their argument and return 44. With no header, the field block and the
		/// total are the same size.
		/// </summary>
		public static int ByteCount(DomainDataRecord dobj)
		{
			return ByteCount_v1;
		}
		public static int TotalByteCount(DomainDataRecord dobj)
		{
			return ByteCount_v1;
		}
	}
}
