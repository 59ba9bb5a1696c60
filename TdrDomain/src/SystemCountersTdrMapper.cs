/*
 * Converts a SystemCounters record between objects and bytes: a standard header followed by a run
 * of four-byte counters whose set depends on the header's record version. Versions above 1 carry
 * two defib error counters and three extra NIBP counters, giving 26 fields and 104 body bytes.
 * Versions 0 and 1 carry three defib counters plus an SPI error counter, giving 25 fields and 100
 * bytes. ToBinary, FromBinary and GetBinaryDescriptor walk the same field order through iPlusPlus,
 * so a field added or moved in one must be matched in the other two and in the byte counts.
 * FromBinary records errors on a MediaRecord rather than throwing.
 */
using System;
using System.Collections.Generic;
using Domain;

namespace TdrDomain {
	public class SystemCountersTdrMapper : TdrBase {
		/// <summary>
		/// Body size for versions 0 and 1: 25 counters of 4 bytes.
		/// </summary>
		public const int ByteCount_v1 = 100;
		/// <summary>
		/// Body size for versions above 1: 26 counters of 4 bytes.
		/// </summary>
		public const int ByteCount_v2 = 104;
		/// <summary>
		/// Equal to ByteCount_v2, the larger of the two body sizes; MaxBytes adds the header to it.
		/// </summary>
		public const int MaxByteCount = 104;		
		
        // Tdr descriptions
        public const string TdrTitlePowerCycleCount = "Power Cycle Count";
        public const string TdrTitleDeviceOnTimeCount = "Device On Time Count";
        public const string TdrTitleDeviceOverTempCount = "Device Over Temp Count";
        public const string TdrTitleChargeCycleLess100Count = "Charge Cycle Less 100 Count";
        public const string TdrTitleChargeCycle100Count = "Charge Cycle 100 Count";
        public const string TdrTitleChargeCycle120Count = "Charge Cycle 120 Count";
        public const string TdrTitleChargeCycle150Count = "Charge Cycle 150 Count";
        public const string TdrTitleChargeCycle200Count = "Charge Cycle 200 Count";
        public const string TdrTitleTotalShockCount = "Total Shock Count";
        public const string TdrTitleDefibComErrorCount = "Defib Com Error Count";
        public const string TdrTitleDefibOverloadOnDumpCount = "Defib Overload On Dump Count";
        public const string TdrTitleDefibLowPowerDischargeCount = "Defib Low Power Discharge Count";
        public const string TdrTitleDefibItripCount = "Defib ITRIP Count";
        public const string TdrTitleDefibNoEnergyDeliveredCount = "Defib No Energy Delivered Count";
        public const string TdrTitleSpo2CrcCount = "Spo2 Crc Count";
        public const string TdrTitleNibpCrcCount = "NIBP Crc Count";
        public const string TdrTitleCo2CrcCount = "Co2 Crc Count";
        public const string TdrTitleIbpTempCrcCount = "IBP Temp Crc Count";
        public const string TdrTitleEcgCrcCount = "Ecg Crc Count";
        public const string TdrTitleDefibSpiErrorCount = "Defib SPI Error Count";
        public const string TdrTitleNibpReadCycleCount = "NIBP Read Cycle Count";
        public const string TdrTitleNibpReadFailCount = "NIBP Read Fail Count";
        public const string TdrTitleNibpOverTempCount = "NIBP Over Temp Count";
        public const string TdrTitleNibpAirLeakCount = "NIBP Air Leak Count";
        public const string TdrTitleNibpCuffBlockCount = "NIBP Cuff Block Count";
        public const string TdrTitleNibpWeakPulseCount = "NIBP Weak Pulse Count";
        public const string TdrTitleNibpArtifactCount = "NIBP Artifact Count";
        public const string TdrTitleNibpMonitoringFailureCount = "NIBP Monitoring Failure Count";
        public const string TdrTitleNibpCommunicationFailureCount = "NIBP Communication Failure Count";
        public const string TdrTitleNibpEepromCorruptionCount = "NIBP EEPROM Corruption Count";

        /// <summary>
        /// The buffer size comes from the header's record version, so dobj.Header must be set
        /// before this call.
        /// </summary>
        public static byte[] ToBinary(SystemCounters dobj) {
			byte[] buf = new byte[TotalByteCount(dobj)];		
			ToBinary(dobj, ref buf, 0);
			return buf;
		}

		public static void ToBinary(SystemCounters dobj, ref byte[] buf, int offset) {
			// The header is written first. Its first four bytes are then overwritten with
			// TotalByteCount (header plus body), for example H + 104 for a version 2 record with
			// an H-byte header.
			StandardHeaderTdrMapper.ToBinary(dobj.Header, ref buf, offset);
			Buffer.BlockCopy(ConversionUtil.GetBytes(TotalByteCount(dobj)), 0, buf, offset, 4);
			int ofs = offset + StandardHeaderTdrMapper.TotalByteCount();
			// With OriginalBinary set, the body is copied verbatim after the freshly written
			// header and no counter field is written.
			if (dobj.OriginalBinary != null) {
				Buffer.BlockCopy(dobj.OriginalBinary, 0, buf, iPlusPlus(ref ofs, dobj.OriginalBinary.Length), dobj.OriginalBinary.Length);
				return;
			}

			// Counters follow back to back, four bytes each. With an H-byte header at offset 0,
			// PowerCycleCount lands at H and TotalShockCount at H + 32.
			Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.PowerCycleCount), 0, buf, iPlusPlus(ref ofs, 4), 4);
			Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.DeviceOnTimeCount), 0, buf, iPlusPlus(ref ofs, 4), 4);
			Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.DeviceOverTempCount), 0, buf, iPlusPlus(ref ofs, 4), 4);
			Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.ChargeCycleLess100Count), 0, buf, iPlusPlus(ref ofs, 4), 4);
			Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.ChargeCycle100Count), 0, buf, iPlusPlus(ref ofs, 4), 4);
			Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.ChargeCycle120Count), 0, buf, iPlusPlus(ref ofs, 4), 4);
			Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.ChargeCycle150Count), 0, buf, iPlusPlus(ref ofs, 4), 4);
			Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.ChargeCycle200Count), 0, buf, iPlusPlus(ref ofs, 4), 4);
			Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.TotalShockCount), 0, buf, iPlusPlus(ref ofs, 4), 4);
			// Versions above 1 write two defib counters here (at H + 36 and H + 40), while older
			// versions write three. Every later field therefore shifts by 4 between versions:
			// Spo2CrcCount lands at H + 44 or at H + 48.
			if (dobj.Header.RecordVersion > 1) {
				Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.DefibComErrorCount), 0, buf, iPlusPlus(ref ofs, 4), 4);
				Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.DefibOverloadOnDumpCount), 0, buf, iPlusPlus(ref ofs, 4), 4);
			} else {
				Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.DefibLowPowerDischargeCount), 0, buf, iPlusPlus(ref ofs, 4), 4);
				Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.DefibItripCount), 0, buf, iPlusPlus(ref ofs, 4), 4);
				Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.DefibNoEnergyDeliveredCount), 0, buf, iPlusPlus(ref ofs, 4), 4);
			}
			Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.Spo2CrcCount), 0, buf, iPlusPlus(ref ofs, 4), 4);
			Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.NibpCrcCount), 0, buf, iPlusPlus(ref ofs, 4), 4);
			Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.Co2CrcCount), 0, buf, iPlusPlus(ref ofs, 4), 4);
			Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.IbpTempCrcCount), 0, buf, iPlusPlus(ref ofs, 4), 4);
			Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.EcgCrcCount), 0, buf, iPlusPlus(ref ofs, 4), 4);
			
			// Only versions 0 and 1 hold the SPI error counter. For a UInt16, "< 2" selects
			// exactly the cases the "> 1" tests send to their else branch.
			if (dobj.Header.RecordVersion < 2) {
				Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.DefibSpiErrorCount), 0, buf, iPlusPlus(ref ofs, 4), 4);
			}

			Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.NibpReadCycleCount), 0, buf, iPlusPlus(ref ofs, 4), 4);
			Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.NibpReadFailCount), 0, buf, iPlusPlus(ref ofs, 4), 4);
			Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.NibpOverTempCount), 0, buf, iPlusPlus(ref ofs, 4), 4);
			Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.NibpAirLeakCount), 0, buf, iPlusPlus(ref ofs, 4), 4);
			Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.NibpCuffBlockCount), 0, buf, iPlusPlus(ref ofs, 4), 4);
			Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.NibpWeakPulseCount), 0, buf, iPlusPlus(ref ofs, 4), 4);
			Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.NibpArtifactCount), 0, buf, iPlusPlus(ref ofs, 4), 4);

			// Versions above 1 end with three NIBP failure counters, which brings the body to 104
			// bytes against 100 for versions 0 and 1.
			if (dobj.Header.RecordVersion > 1) {
				Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.NibpMonitoringFailureCount), 0, buf, iPlusPlus(ref ofs, 4), 4);
				Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.NibpCommunicationFailureCount), 0, buf, iPlusPlus(ref ofs, 4), 4); 
				Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.NibpEepromCorruptionCount), 0, buf, iPlusPlus(ref ofs, 4), 4);
			}
		}

		// PRE: header has been initialized
		public static SystemCounters FromBinary(StandardHeader header, byte[] buf, int offset, MediaRecord mediaRecord) {
			SystemCounters dobj = new SystemCounters();
			// offset points at the body just past the header, as the two-argument overload passes
			// it. ofs walks the fields while offset is kept for CopyBuffer.
			int ofs = offset;

			try {
				// The header is assigned first because TotalByteCount, DisplayName and every
				// version test below read from it.
				dobj.Header = header;
				// A length mismatch is only recorded and parsing carries on with the layout the
				// version selects. For example, a version 2 header stating H + 100 logs an error
				// and still reads 104 body bytes.
				if (dobj.Header.Length != TotalByteCount(dobj)) {
					mediaRecord.AddException(new ApplicationException(
						String.Format("Specified record length ({0}) for {1}, does not match expected length ({2}).",
						dobj.Header.Length, dobj.DisplayName, TotalByteCount(dobj))));
				}

				dobj.PowerCycleCount = ConversionUtil.GetUint(buf, iPlusPlus(ref ofs, 4));
				dobj.DeviceOnTimeCount = ConversionUtil.GetUint(buf, iPlusPlus(ref ofs, 4));
				dobj.DeviceOverTempCount = ConversionUtil.GetUint(buf, iPlusPlus(ref ofs, 4));
				dobj.ChargeCycleLess100Count = ConversionUtil.GetUint(buf, iPlusPlus(ref ofs, 4));
				dobj.ChargeCycle100Count = ConversionUtil.GetUint(buf, iPlusPlus(ref ofs, 4));
				dobj.ChargeCycle120Count = ConversionUtil.GetUint(buf, iPlusPlus(ref ofs, 4));
				dobj.ChargeCycle150Count = ConversionUtil.GetUint(buf, iPlusPlus(ref ofs, 4));
				dobj.ChargeCycle200Count = ConversionUtil.GetUint(buf, iPlusPlus(ref ofs, 4));
				dobj.TotalShockCount = ConversionUtil.GetUint(buf, iPlusPlus(ref ofs, 4));
				// This uses the same version split and field order as ToBinary; any difference
				// here would shift every later counter by 4 bytes.
				if (dobj.Header.RecordVersion > 1) {
					dobj.DefibComErrorCount = ConversionUtil.GetUint(buf, iPlusPlus(ref ofs, 4));
					dobj.DefibOverloadOnDumpCount = ConversionUtil.GetUint(buf, iPlusPlus(ref ofs, 4));
				} else {
					dobj.DefibLowPowerDischargeCount = ConversionUtil.GetUint(buf, iPlusPlus(ref ofs, 4));
					dobj.DefibItripCount = ConversionUtil.GetUint(buf, iPlusPlus(ref ofs, 4));
					dobj.DefibNoEnergyDeliveredCount = ConversionUtil.GetUint(buf, iPlusPlus(ref ofs, 4));
				}
				dobj.Spo2CrcCount = ConversionUtil.GetUint(buf, iPlusPlus(ref ofs, 4));
				dobj.NibpCrcCount = ConversionUtil.GetUint(buf, iPlusPlus(ref ofs, 4));
				dobj.Co2CrcCount = ConversionUtil.GetUint(buf, iPlusPlus(ref ofs, 4));
				dobj.IbpTempCrcCount = ConversionUtil.GetUint(buf, iPlusPlus(ref ofs, 4));
				dobj.EcgCrcCount = ConversionUtil.GetUint(buf, iPlusPlus(ref ofs, 4));
				
				if (dobj.Header.RecordVersion < 2) {
					dobj.DefibSpiErrorCount = ConversionUtil.GetUint(buf, iPlusPlus(ref ofs, 4));
				}

				dobj.NibpReadCycleCount = ConversionUtil.GetUint(buf, iPlusPlus(ref ofs, 4));
				dobj.NibpReadFailCount = ConversionUtil.GetUint(buf, iPlusPlus(ref ofs, 4));
				dobj.NibpOverTempCount = ConversionUtil.GetUint(buf, iPlusPlus(ref ofs, 4));
				dobj.NibpAirLeakCount = ConversionUtil.GetUint(buf, iPlusPlus(ref ofs, 4));
				dobj.NibpCuffBlockCount = ConversionUtil.GetUint(buf, iPlusPlus(ref ofs, 4));
				dobj.NibpWeakPulseCount = ConversionUtil.GetUint(buf, iPlusPlus(ref ofs, 4));
				dobj.NibpArtifactCount = ConversionUtil.GetUint(buf, iPlusPlus(ref ofs, 4));

				if (dobj.Header.RecordVersion > 1) {
					dobj.NibpMonitoringFailureCount = ConversionUtil.GetUint(buf, iPlusPlus(ref ofs, 4));
					dobj.NibpCommunicationFailureCount = ConversionUtil.GetUint(buf, iPlusPlus(ref ofs, 4));
					dobj.NibpEepromCorruptionCount = ConversionUtil.GetUint(buf, iPlusPlus(ref ofs, 4));
				}
			} catch (Exception e) {
				// An exception, such as reading past the end of buf, stops parsing at the failing
				// field. Counters after it keep their defaults and the object is still returned.
				mediaRecord.AddException(e);
			} // end - catch

			try {
				// This runs even after a parse failure, with the body offset and the version's
				// body size of 100 or 104.
				CopyBuffer(buf, offset, dobj, ByteCount(dobj));
			} catch (Exception e) {
				mediaRecord.AddException(e);
			} // end - catch

			return dobj;
		} // end - FromBinary		

		/// <summary>
		/// Parses the header at offset, then the body immediately after it. Errors go to a
		/// MediaRecord created here with a default status.
		/// </summary>
		public static SystemCounters FromBinary(byte[] buf, int offset) {
			StandardHeader header = StandardHeaderTdrMapper.FromBinary(buf, offset);
			MediaRecord mediaRecord = new MediaRecord(buf, default(MediaStatus), offset);
			return FromBinary(header, buf, offset + StandardHeaderTdrMapper.TotalByteCount(), mediaRecord);
		}

		public static List<BinaryDescriptor> GetBinaryDescriptor(SystemCounters dobj) {
			// buf comes from ToBinary, so when OriginalBinary is set the byte ranges in the
			// entries point into those original bytes.
			byte[] buf = ToBinary(dobj);
			// Every counter entry shares the header's elapsed time.
			UInt32 elapsedTime = dobj.Header.ElapsedTime;

			List<BinaryDescriptor> bdesc = StandardHeaderTdrMapper.GetBinaryDescriptor(dobj.Header);

			// Counter entries begin after the bytes the header entries cover, so their offsets
			// line up with the layout ToBinary wrote.
			int startByteOfs = BinaryDescriptor.TotalByteCount(bdesc);

			// Descriptives
			bdesc.Add(BinaryDescriptor.GetDescriptor(TdrTitlePowerCycleCount, buf, iPlusPlus(ref startByteOfs, 4), 
				4, dobj.PowerCycleCount, elapsedTime));
			bdesc.Add(BinaryDescriptor.GetDescriptor(TdrTitleDeviceOnTimeCount, buf, iPlusPlus(ref startByteOfs, 4), 
				4, dobj.DeviceOnTimeCount, elapsedTime));
			bdesc.Add(BinaryDescriptor.GetDescriptor(TdrTitleDeviceOverTempCount, buf, iPlusPlus(ref startByteOfs, 4), 
				4, dobj.DeviceOverTempCount, elapsedTime));
			bdesc.Add(BinaryDescriptor.GetDescriptor(TdrTitleChargeCycleLess100Count, buf, iPlusPlus(ref startByteOfs, 4), 
				4, dobj.ChargeCycleLess100Count, elapsedTime));
			bdesc.Add(BinaryDescriptor.GetDescriptor(TdrTitleChargeCycle100Count, buf, iPlusPlus(ref startByteOfs, 4), 
				4, dobj.ChargeCycle100Count, elapsedTime));
			bdesc.Add(BinaryDescriptor.GetDescriptor(TdrTitleChargeCycle120Count, buf, iPlusPlus(ref startByteOfs, 4), 
				4, dobj.ChargeCycle120Count, elapsedTime));
			bdesc.Add(BinaryDescriptor.GetDescriptor(TdrTitleChargeCycle150Count, buf, iPlusPlus(ref startByteOfs, 4), 
				4, dobj.ChargeCycle150Count, elapsedTime));
			bdesc.Add(BinaryDescriptor.GetDescriptor(TdrTitleChargeCycle200Count, buf, iPlusPlus(ref startByteOfs, 4), 
				4, dobj.ChargeCycle200Count, elapsedTime));
			bdesc.Add(BinaryDescriptor.GetDescriptor(TdrTitleTotalShockCount, buf, iPlusPlus(ref startByteOfs, 4), 
				4, dobj.TotalShockCount, elapsedTime));

			// Entries follow the same version branches as ToBinary so that each one names its own
			// four bytes.
			if (dobj.Header.RecordVersion > 1) {
				bdesc.Add(BinaryDescriptor.GetDescriptor(TdrTitleDefibComErrorCount, buf, iPlusPlus(ref startByteOfs, 4), 
					4, dobj.DefibComErrorCount, elapsedTime));
				bdesc.Add(BinaryDescriptor.GetDescriptor(TdrTitleDefibOverloadOnDumpCount, buf, iPlusPlus(ref startByteOfs, 4), 
					4, dobj.DefibOverloadOnDumpCount, elapsedTime));
			} else {
				bdesc.Add(BinaryDescriptor.GetDescriptor(TdrTitleDefibLowPowerDischargeCount, buf, iPlusPlus(ref startByteOfs, 4), 
					4, dobj.DefibLowPowerDischargeCount, elapsedTime));
				bdesc.Add(BinaryDescriptor.GetDescriptor(TdrTitleDefibItripCount, buf, iPlusPlus(ref startByteOfs, 4), 
					4, dobj.DefibItripCount, elapsedTime));
				bdesc.Add(BinaryDescriptor.GetDescriptor(TdrTitleDefibNoEnergyDeliveredCount, buf, iPlusPlus(ref startByteOfs, 4), 
					4, dobj.DefibNoEnergyDeliveredCount, elapsedTime));
			}

			bdesc.Add(BinaryDescriptor.GetDescriptor(TdrTitleSpo2CrcCount, buf, iPlusPlus(ref startByteOfs, 4), 
				4, dobj.Spo2CrcCount, elapsedTime));
			bdesc.Add(BinaryDescriptor.GetDescriptor(TdrTitleNibpCrcCount, buf, iPlusPlus(ref startByteOfs, 4), 
				4, dobj.NibpCrcCount, elapsedTime));
			bdesc.Add(BinaryDescriptor.GetDescriptor(TdrTitleCo2CrcCount, buf, iPlusPlus(ref startByteOfs, 4), 
				4, dobj.Co2CrcCount, elapsedTime));
			bdesc.Add(BinaryDescriptor.GetDescriptor(TdrTitleIbpTempCrcCount, buf, iPlusPlus(ref startByteOfs, 4), 
				4, dobj.IbpTempCrcCount, elapsedTime));
			bdesc.Add(BinaryDescriptor.GetDescriptor(TdrTitleEcgCrcCount, buf, iPlusPlus(ref startByteOfs, 4), 
				4, dobj.EcgCrcCount, elapsedTime));

			// This matches the SPI counter that ToBinary writes only for versions 0 and 1.
			if (dobj.Header.RecordVersion < 2) {
				bdesc.Add(BinaryDescriptor.GetDescriptor(TdrTitleDefibSpiErrorCount, buf, iPlusPlus(ref startByteOfs, 4), 
					4, dobj.DefibSpiErrorCount, elapsedTime));
			}

			bdesc.Add(BinaryDescriptor.GetDescriptor(TdrTitleNibpReadCycleCount, buf, iPlusPlus(ref startByteOfs, 4), 
				4, dobj.NibpReadCycleCount, elapsedTime));
			bdesc.Add(BinaryDescriptor.GetDescriptor(TdrTitleNibpReadFailCount, buf, iPlusPlus(ref startByteOfs, 4), 
				4, dobj.NibpReadFailCount, elapsedTime));
			bdesc.Add(BinaryDescriptor.GetDescriptor(TdrTitleNibpOverTempCount, buf, iPlusPlus(ref startByteOfs, 4), 
				4, dobj.NibpOverTempCount, elapsedTime));
			bdesc.Add(BinaryDescriptor.GetDescriptor(TdrTitleNibpAirLeakCount, buf, iPlusPlus(ref startByteOfs, 4), 
				4, dobj.NibpAirLeakCount, elapsedTime));
			bdesc.Add(BinaryDescriptor.GetDescriptor(TdrTitleNibpCuffBlockCount, buf, iPlusPlus(ref startByteOfs, 4), 
				4, dobj.NibpCuffBlockCount, elapsedTime));
			bdesc.Add(BinaryDescriptor.GetDescriptor(TdrTitleNibpWeakPulseCount, buf, iPlusPlus(ref startByteOfs, 4), 
				4, dobj.NibpWeakPulseCount, elapsedTime));
			bdesc.Add(BinaryDescriptor.GetDescriptor(TdrTitleNibpArtifactCount, buf, iPlusPlus(ref startByteOfs, 4), 
				4, dobj.NibpArtifactCount, elapsedTime));

			// The three trailing NIBP entries appear only for versions above 1, as in ToBinary and
			// FromBinary.
			if (dobj.Header.RecordVersion > 1) {
				bdesc.Add(BinaryDescriptor.GetDescriptor(TdrTitleNibpMonitoringFailureCount, buf, iPlusPlus(ref startByteOfs, 4), 
					4, dobj.NibpMonitoringFailureCount, elapsedTime));
				bdesc.Add(BinaryDescriptor.GetDescriptor(TdrTitleNibpCommunicationFailureCount, buf, iPlusPlus(ref startByteOfs, 4), 
					4, dobj.NibpCommunicationFailureCount, elapsedTime));
				bdesc.Add(BinaryDescriptor.GetDescriptor(TdrTitleNibpEepromCorruptionCount, buf, iPlusPlus(ref startByteOfs, 4), 
					4, dobj.NibpEepromCorruptionCount, elapsedTime));
				
			}
			return bdesc;
		} // end - GetBinaryDescriptor

		public static int TotalByteCount(SystemCounters dobj) {
			// Header plus body, for example H + 100 for version 1 and H + 104 for version 2; this
			// depends on dobj.Header being set.
			return StandardHeaderTdrMapper.TotalByteCount() + ByteCount(dobj);
		}

		/// <summary>
		/// Any version above 1 gets the larger size, matching the field layout, which treats any
		/// version above 1 as the newer form; versions 0 and 1 use the version 1 size.
		/// </summary>
		public static int ByteCount(SystemCounters dobj) {
			int retVal = 0;
			// Only Header.RecordVersion is read, so a null Header throws here.
			UInt16 recordVersion = dobj.Header.RecordVersion;

			if (recordVersion > 1) {
				retVal = ByteCount_v2;
			} else {
				retVal = ByteCount_v1;
			}

			return retVal;
		}

		public static int MaxBytes {
			get {
				// The largest record size any version can produce, header plus 104 bytes,
				// independent of any particular record.
				return StandardHeaderTdrMapper.TotalByteCount() + MaxByteCount;
			}
		}

	}
} // end - namespace TdrDomain
