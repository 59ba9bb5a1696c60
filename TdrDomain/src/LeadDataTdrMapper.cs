/*
 * Converts a LeadData record between its object form and a fixed 18-byte block of nine two-byte
 * values: the lead status, then leads I, II and V1 to V6. ToBinary writes the block, FromBinary
 * reads it back and records read errors on the MediaRecord instead of throwing, and
 * GetBinaryDescriptor shows the whole block as a single display entry. The block carries no header
 * of its own, so every offset is counted from the start of the block.
 */
using System;
using System.Collections.Generic;
using Domain;

namespace TdrDomain {
	public class LeadDataTdrMapper : TdrBase {	
		/// <summary>
		/// Nine fields of two bytes each: LeadStatus at 0, LeadI at 2, and so on, with LeadV6 at 16
		/// ending at byte 18.
		/// </summary>
		public const int ByteCount = 18;

		// Tdr descriptions
		public const string TdrTitleLeadData = "Lead Data";
		public const string TdrTitleLeadStatus = "Lead Status";
		public const string TdrTitleLeadI = "Lead I";
		public const string TdrTitleLeadII = "Lead II";
		public const string TdrTitleLeadV1 = "Lead V1";
		public const string TdrTitleLeadV2 = "Lead V2";
		public const string TdrTitleLeadV3 = "Lead V3";
		public const string TdrTitleLeadV4 = "Lead V4";
		public const string TdrTitleLeadV5 = "Lead V5";
		public const string TdrTitleLeadV6 = "Lead V6";

		public static byte[] ToBinary(LeadData dobj) {
			byte[] buf = new byte[TotalByteCount()]; 
			ToBinary(dobj, ref buf, 0);
			return buf;
		}


		/// <summary>
		/// When OriginalBinary is set it is copied verbatim using its own length and no field is
		/// written. Otherwise the caller's buffer must hold offset plus 18 bytes, or
		/// Buffer.BlockCopy throws.
		/// </summary>
		public static void ToBinary(LeadData dobj, ref byte[] buf, int offset) {
			if (dobj.OriginalBinary != null) {
				Buffer.BlockCopy(dobj.OriginalBinary, 0, buf, offset, dobj.OriginalBinary.Length);
				return;
			}
		
			Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.LeadStatus), 0, buf, offset, 2);
			Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.LeadI), 0, buf, offset + 2, 2);
			Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.LeadII), 0, buf, offset + 4, 2);
			Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.LeadV1), 0, buf, offset + 6, 2);
			Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.LeadV2), 0, buf, offset + 8, 2);
			Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.LeadV3), 0, buf, offset + 10, 2);
			Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.LeadV4), 0, buf, offset + 12, 2);
			Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.LeadV5), 0, buf, offset + 14, 2);
			Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.LeadV6), 0, buf, offset + 16, 2);
		}
		
		// PRE:  container has been initialized
		public static LeadData FromBinary(byte[] buf, int offset, DomainDataRecord container, MediaRecord mediaRecord) {
			// Errors in either step go to mediaRecord and the object is still returned. A short
			// buffer therefore yields a LeadData holding only the fields read before the failure.
			LeadData dd = new LeadData(container);

			try {
				// LeadStatus is read unsigned and the eight lead values signed, matching the types
				// ToBinary writes.
				dd.LeadStatus = ConversionUtil.GetUshort(buf, 0 + offset);
				dd.LeadI = ConversionUtil.GetShort(buf, 2 + offset);
				dd.LeadII = ConversionUtil.GetShort(buf, 4 + offset);
				dd.LeadV1 = ConversionUtil.GetShort(buf, 6 + offset);
				dd.LeadV2 = ConversionUtil.GetShort(buf, 8 + offset);
				dd.LeadV3 = ConversionUtil.GetShort(buf, 10 + offset);
				dd.LeadV4 = ConversionUtil.GetShort(buf, 12 + offset);
				dd.LeadV5 = ConversionUtil.GetShort(buf, 14 + offset);
				dd.LeadV6 = ConversionUtil.GetShort(buf, 16 + offset);
			} catch (Exception e) {
				mediaRecord.AddException(e);
			}

			try {
				// This runs even when field parsing failed, with the same offset and the full
				// 18-byte length.
				CopyBuffer(buf, offset, dd, ByteCount);
			} catch(Exception e) {
				mediaRecord.AddException(e);
			}	
			return dd;
		}	

		public static List<BinaryDescriptor> GetBinaryDescriptor(LeadData dobj) {
			byte[] buf = ToBinary(dobj);
			List<BinaryDescriptor> bdesc = new List<BinaryDescriptor>();
			int ofs = 0;
			ulong elapsedTime = 0;

			// The status is shown as four hex digits, so a status of 26 becomes "0x001A". The lead
			// values get no entry of their own.
			String bytes = String.Format("0x{0}", dobj.LeadStatus.ToString("X4"));
			// One entry spans all 18 bytes from offset 0 of the freshly built buffer, with an
			// elapsed time of zero because there is no header to take it from.
			BinaryDescriptor bd = BinaryDescriptor.GetDescriptor(TdrTitleLeadData, buf, ofs, ByteCount, bytes, elapsedTime);
			bd.DetailView = true;
			bdesc.Add(bd);

			return bdesc;
		}

		public static int TotalByteCount() {
			return ByteCount;
		}

	}  // end - class LeadDataTdrMapper
}
