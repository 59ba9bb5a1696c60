/*
 * Converts an AED record, a standard header followed by a 20-byte body, to and from bytes.
 * ToBinary writes the header through StandardHeaderTdrMapper, stamps the total record length over
 * the header's first four bytes, and then writes either the body fields or the stored
 * OriginalBinary after the header. The two-argument FromBinary parses the header itself and hands
 * off to the four-argument overload, which expects offset to point at the body. That overload
 * checks the header length against TotalByteCount and reads the fields in ToBinary's order,
 * recording problems on the MediaRecord. GetBinaryDescriptor lists the header's descriptors
 * followed by one entry per body field.
 */
using System;
using System.Collections.Generic;
using Domain;

namespace TdrDomain
{
	public class AEDTdrMapper: TdrBase
	{
		/// <summary>
		/// Body size only: three four-byte values (12), six one-byte values (6) and two bytes of
		/// padding (2) make 20. The header size is added separately in TotalByteCount.
		/// </summary>
		public const int    ByteCount_v1 = 20;
		/// <summary>
		/// Each TdrTitle constant labels the matching field's entry in GetBinaryDescriptor.
		/// </summary>
		public const string TdrTitleMode = "Mode";
		public const string ModeNone = "No Mode";
		public const string ModeBLSMonitor = "BLS Monitor Mode";
		public const string ModeBLSDefib = "BLS Defib Mode";
		public const string ModeALSMonitor = "ALS Monitor Mode";
		public const string ModeALSDefib = "ALS Defib Mode";
		public const string ModeBLSPausedDefib = "BLS Paused Defib Mode";
		public const string ModeBLSPausedMontor = "BLS Paused Montor Mode";
		public const string TdrTitleProtocol = "Protocol";
		public const string ProtocolNone = "No Protocol";
		public const string ProtocolCa = "CA";
		public const string ProtocolSA = "SA";
		public const string ProtocolLTA = "LTA";
		public const string ProtocolRP = "RP";
		public const string ProtocolRPCPR = "RP CPR";
		public const string TdrTitleState = "State";
		public const string StateNoState = "No State";
		public const string StateInitCPR = "Init CPR";
		public const string StateAnalyze = "Analyze";
		public const string StateCharging = "Charging";
		public const string StateWaitForShock = "Wait for Shock";
		public const string StateCPRPeriod = "CPR Period";
		public const string StateCheckPatient = "Check Patient";
		public const string StateError = "Error";
		public const string TdrTitleModeEvents = "Mode Events";
		public const string ModeEventsCableFault = "Cable Fault";
		public const string ModeEventsUsePads = "Use Pads";
		public const string ModeEventsCheckPads = "Check Pads";
		public const string ModeEventsATTPads = "ATT Pads";
		public const string ModeEventsSettling = "Settling";
		public const string TdrTitleCPREvents = "CPR Events";
		public const string CPREventsBeginCPR = "Begin CPR";
		public const string CPREventsEndCPR = "End CPR";
		public const string TdrTitleDefibEvents = "Defib Events";
		public const string DefibEventsStart = "Start";
		public const string DefibEventsCharge = "Charge";
		public const string DefibEventsDumpSilent = "Dump Silent";
		public const string DefibEventsEESequenceNumber = "EE Sequence Number";
		public const string TdrTitleDefibEnergy = "Defib Energy";
		public const string TdrTitleAnalysisEvents = "Analysis Events";
		public const string AnalysisEventsStartSingleAnalysis = "Start Single Analysis";
		public const string AnalysisEventsStartContAnalysis = "Start Cont Analysis";
		public const string AnalysisEventsHaltAnalysis = "Halt Analysis";
		public const string TdrTitleAnalysisResults = "Analysis Results";
		public const string AnalysisResultsCheckPatient = "Check Patient";
		public const string AnalysisResultsShockAdvised = "Shock Advised";
		public const string AnalysisResultsNoShockAdvised = "No Shock Advised";
		public const string AnalysisResultsAnalysisFaulty = "Analysis Faulty";
		public const string AnalysisResultsAnalysisTimeout = "Analysis Timeout";
		public const string AnalysisResultsAnalysisMaxSegments = "Analysis Max Segments";
		public const string AnalysisResultsSCEOverride = "SCE Override";
		public const string TdrTitlePadding = "Padding";






		// To Binary

		public static byte[] ToBinary( Domain.AED dobj)
		{
			byte[] buf = new byte[TotalByteCount(dobj)];
			ToBinary( dobj, ref buf, 0);
			return buf;
		}

		public static void ToBinary( Domain.AED dobj, ref byte[] buf, int offset)
		{
			StandardHeaderTdrMapper.ToBinary(dobj.Header, ref buf, offset);
			// This overwrites the first four bytes the header just wrote with header size plus 20.
			// The stored length therefore matches this body even if Header.Length held another
			// value, and FromBinary compares Header.Length against the same total.
			Buffer.BlockCopy(ConversionUtil.GetBytes(TotalByteCount(dobj)), 0, buf, offset, 4);
			int i = offset + StandardHeaderTdrMapper.TotalByteCount();
			if (dobj.OriginalBinary != null)
			{
				// The raw body goes after the header, not over it. Its length advances i, but
				// nothing is written after it.
				Buffer.BlockCopy(dobj.OriginalBinary, 0, buf, iPlusPlus(ref i, dobj.OriginalBinary.Length), dobj.OriginalBinary.Length);
			}
			else
			{
				// Body offsets from the end of the header: Mode +0, Protocol +4, State +8, the six
				// one-byte event and result fields +12 to +17, and Padding +18.
				Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.Mode), 0, buf, iPlusPlus(ref i, 4), 4);
				Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.Protocol), 0, buf, iPlusPlus(ref i, 4), 4);
				Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.State), 0, buf, iPlusPlus(ref i, 4), 4);
				// Only one byte of each of these six values is copied into the buffer.
				Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.ModeEvents), 0, buf, iPlusPlus(ref i, 1), 1);
				Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.CprEvents), 0, buf, iPlusPlus(ref i, 1), 1);
				Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.DefibEvents), 0, buf, iPlusPlus(ref i, 1), 1);
				Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.DefibEnergy), 0, buf, iPlusPlus(ref i, 1), 1);
				Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.AnalysisEvents), 0, buf, iPlusPlus(ref i, 1), 1);
				Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.AnalysisResults), 0, buf, iPlusPlus(ref i, 1), 1);
				Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.Padding), 0, buf, iPlusPlus(ref i, 2), 2);
			}
		}



		// From Binary

		public static Domain.AED FromBinary( StandardHeader header, byte[] buf, int offset, MediaRecord mediaRecord)
		{
			Domain.AED dobj = new AED();
			int i = offset;
			try
			{
				dobj.Header = header;
				// A length mismatch is only recorded and parsing continues with the fixed layout.
				// A header that claims header size plus 24, for example, is still read as header
				// plus 20.
				if (dobj.Header.Length != TotalByteCount(dobj))
				{
					mediaRecord.AddException(new ApplicationException(string.Format("Specified record length ({0}) for {1}, does not match expected length ({2}).", dobj.Header.Length, dobj.DisplayName, TotalByteCount(dobj))));
				}
				dobj.Mode = ConversionUtil.GetUint(buf, iPlusPlus(ref i, 4));
				dobj.Protocol = ConversionUtil.GetUint(buf, iPlusPlus(ref i, 4));
				dobj.State = ConversionUtil.GetUint(buf, iPlusPlus(ref i, 4));
				// These six fields are single raw bytes, read straight from the buffer without
				// ConversionUtil.
				dobj.ModeEvents = buf[iPlusPlus(ref i, 1)];
				dobj.CprEvents = buf[iPlusPlus(ref i, 1)];
				dobj.DefibEvents = buf[iPlusPlus(ref i, 1)];
				dobj.DefibEnergy = buf[iPlusPlus(ref i, 1)];
				dobj.AnalysisEvents = buf[iPlusPlus(ref i, 1)];
				dobj.AnalysisResults = buf[iPlusPlus(ref i, 1)];
				dobj.Padding = ConversionUtil.GetUshort(buf, iPlusPlus(ref i, 2));
			}
			catch (Exception e)
			{
				mediaRecord.AddException(e);
			}
			try
			{
				// Only the 20 body bytes from offset go to CopyBuffer, not the header. This
				// matches ToBinary, which places OriginalBinary after the header.
				CopyBuffer(buf, offset, dobj, ByteCount(dobj));
			}
			catch (Exception e)
			{
				mediaRecord.AddException(e);
			}
			return dobj;
		}

		public static Domain.AED FromBinary(byte[] buf, int offset)
		{
			// Here offset points at the header, and the body parse starts after it. The
			// MediaRecord starts with status Ok and collects any exceptions from the parse.
			StandardHeader sh = StandardHeaderTdrMapper.FromBinary(buf, offset);
			MediaRecord mediaRecord = new MediaRecord(buf, MediaStatus.Ok, offset);
			return FromBinary(sh, buf, offset + StandardHeaderTdrMapper.TotalByteCount(), mediaRecord);
		}



		public static List<BinaryDescriptor> GetBinaryDescriptor( Domain.AED dobj)
		{
			byte[] buf = ToBinary(dobj);
			// Every body descriptor carries the header's elapsed time.
			uint elapsedTime = dobj.Header.ElapsedTime;
			List<BinaryDescriptor> list = StandardHeaderTdrMapper.GetBinaryDescriptor(dobj.Header);
			// Body descriptors continue at the byte count covered by the header's descriptors.
			// They line up with the ToBinary buffer only while that count equals
			// StandardHeaderTdrMapper.TotalByteCount().
			int i = BinaryDescriptor.TotalByteCount(list);
			list.Add(BinaryDescriptor.GetDescriptor(TdrTitleMode, buf, iPlusPlus(ref i, 4), 4, dobj.Mode, elapsedTime));
			list.Add(BinaryDescriptor.GetDescriptor(TdrTitleProtocol, buf, iPlusPlus(ref i, 4), 4, dobj.Protocol, elapsedTime));
			list.Add(BinaryDescriptor.GetDescriptor(TdrTitleState, buf, iPlusPlus(ref i, 4), 4, dobj.State, elapsedTime));
			list.Add(BinaryDescriptor.GetDescriptor(TdrTitleModeEvents, buf, iPlusPlus(ref i, 1), 1, dobj.ModeEvents, elapsedTime));
			list.Add(BinaryDescriptor.GetDescriptor(TdrTitleCPREvents, buf, iPlusPlus(ref i, 1), 1, dobj.CprEvents, elapsedTime));
			list.Add(BinaryDescriptor.GetDescriptor(TdrTitleDefibEvents, buf, iPlusPlus(ref i, 1), 1, dobj.DefibEvents, elapsedTime));
			list.Add(BinaryDescriptor.GetDescriptor(TdrTitleDefibEnergy, buf, iPlusPlus(ref i, 1), 1, dobj.DefibEnergy, elapsedTime));
			list.Add(BinaryDescriptor.GetDescriptor(TdrTitleAnalysisEvents, buf, iPlusPlus(ref i, 1), 1, dobj.AnalysisEvents, elapsedTime));
			list.Add(BinaryDescriptor.GetDescriptor(TdrTitleAnalysisResults, buf, iPlusPlus(ref i, 1), 1, dobj.AnalysisResults, elapsedTime));
			list.Add(BinaryDescriptor.GetDescriptor(TdrTitlePadding, buf, iPlusPlus(ref i, 2), 2, dobj.Padding, elapsedTime));
			return list;
		}



		/// <summary>
		/// Header size plus 20. This value both sizes the buffer and serves as the length stamped
		/// into, and checked against, the header.
		/// </summary>
		public static int TotalByteCount(Domain.AED dobj)
		{
			return StandardHeaderTdrMapper.TotalByteCount() + ByteCount(dobj);
		}

		public static int ByteCount(Domain.AED dobj)
		{
			int byteCount = 0;
			ushort version = dobj.Header.RecordVersion;
			// Version 2 and every other version both get ByteCount_v1, so the body is 20 bytes for
			// all record versions. A new layout needs its own branch here, plus matching changes
			// in ToBinary, FromBinary and GetBinaryDescriptor.
			if (version == 2)
			{
				byteCount = ByteCount_v1;
			}
			else
			{
				byteCount = ByteCount_v1;
			}
			return byteCount;
		}
	}
}
