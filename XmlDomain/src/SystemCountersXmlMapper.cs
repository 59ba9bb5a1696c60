/*
 * Maps a SystemCounters record to and from XML, using either the abbreviated version 4 element
 * names or the full version 3 names according to TdrProperties.XmlFileVersion. ToXml builds an
 * element only when TdrProperties.OptionalXml is set and returns null otherwise. FromXml passes
 * the element to the reader for the current file version. Both directions catch any exception,
 * hand it to IMediaInfo.AddException and return what was built so far, so a failure partway leaves
 * the later counters unset instead of reaching the caller. In the version 3 reader, the record
 * version decides which defibrillator and NIBP counters exist, so it must be parsed before those
 * fields.
 */
using System;
using System.Xml.Linq;
using Domain;

namespace XmlDomain
{
	// Defines XML element names and methods to convert a tdr header domain object
	// into an XML element, or a tdr header XML element into a domain object.

	public class SystemCountersXmlMapper : XmlBase
	{
		/* Version 4 and above */

		// Root XML element.
		public const string XNameSystemCounters_v4 = "SysCnt"; // "SystemCounters"
		// Child elements
		public const string XNamePowerCycleCount = "PowerCycleCnt"; // "PowerCycleCount"
		/// <summary>
		/// Each abbreviated name has a trailing comment giving its full version 3 spelling; ToXml
		/// writes every counter child under these names.
		/// </summary>
		public const string XNameDeviceOnTimeCount = "DevOnTimeCnt"; // "DeviceOnTimeCount"
		public const string XNameDeviceOverTempCount = "DevOverTempCnt"; // "DeviceOverTempCount"
		public const string XNameChargeCycleLess100Count = "ChargeCycleLess100Cnt"; // "ChargeCycleLess100Count"
		public const string XNameChargeCycle100Count = "ChargeCycle100Cnt"; // "ChargeCycle100Count"
		public const string XNameChargeCycle120Count = "ChargeCycle120Cnt"; // "ChargeCycle120Count"
		public const string XNameChargeCycle150Count = "ChargeCycle150Cnt"; // "ChargeCycle150Count"
		public const string XNameChargeCycle200Count = "ChargeCycle200Cnt"; // "ChargeCycle200Count"
		public const string XNameTotalShockCount = "TotalShockCnt"; // "TotalShockCount"
		public const string XNameDefibComErrorCount = "DefibComCnt"; // "DefibComErrorCount"
		public const string XNameDefibOverloadOnDumpCount = "DefibOvdDumpCnt"; // "DefibOverloadOnDumpCount"
		public const string XNameSpo2CrcCount = "Spo2ComCnt"; // "Spo2CrcCount"
		public const string XNameNibpCrcCount = "NibpComCnt"; // "NibpCrcCount"
		public const string XNameCo2CrcCount = "Co2ComCnt"; // "Co2CrcCount"
		public const string XNameIbpTempCrcCount = "IbpTempComCnt"; // "IbpTempCrcCount"
		public const string XNameEcgCrcCount = "EcgComCnt"; // "EcgCrcCount"
		public const string XNameNibpReadCycleCount = "NibpReadCycleCnt"; // "NibpReadCycleCount"
		public const string XNameNibpReadFailCount = "NibpReadFlCnt"; // "NibpReadFailCount"
		public const string XNameNibpOverTempCount = "NibpOverTempCnt"; // "NibpOverTempCount"
		public const string XNameNibpAirLeakCount = "NibpAirLeakCnt"; // "NibpAirLeakCount"
		public const string XNameNibpCuffBlockCount = "NibpCuffBlockCnt"; // "NibpCuffBlockCount"
		public const string XNameNibpWeakPulseCount = "NibpWeakPulseCnt"; // "NibpWeakPulseCount"
		public const string XNameNibpArtifactCount = "NibpArtifactCnt"; // "NibpArtifactCount"
		public const string XNameNibpMonitoringFailureCount = "NibpMonFlCnt"; // "NibpMonitoringFailureCount"
		public const string XNameNibpCommunicationFailureCount = "NibpCommFlCnt"; // "NibpCommunicationFailureCount"
		public const string XNameNibpEepromCorruptionCount = "NibpEepromCorCnt"; // "NibpEepromCorruptionCount"


		/* Deprecated in version 4. */

		// Root XML elements.
		public const string XNameSystemCounters_v3 = "SystemCounters"; // SysCnt
		/// <summary>
		/// These full-length names are read only by FromXmlV3Minus, and each trailing comment gives
		/// the abbreviated counterpart.
		/// </summary>
		public const string XNamePowerCycleCount_v3 = "PowerCycleCount"; // PowerCycleCnt
		public const string XNameDeviceOnTimeCount_v3 = "DeviceOnTimeCount"; // DevOnTimeCnt
		public const string XNameDeviceOverTempCount_v3 = "DeviceOverTempCount"; // DevOverTempCnt
		public const string XNameChargeCycleLess100Count_v3 = "ChargeCycleLess100Count"; // ChargeCycleLess100Cnt
		public const string XNameChargeCycle100Count_v3 = "ChargeCycle100Count"; // ChargeCycle100Cnt
		public const string XNameChargeCycle120Count_v3 = "ChargeCycle120Count"; // ChargeCycle120Cnt
		public const string XNameChargeCycle150Count_v3 = "ChargeCycle150Count"; // ChargeCycle150Cnt
		public const string XNameChargeCycle200Count_v3 = "ChargeCycle200Count"; // ChargeCycle200Cnt
		public const string XNameTotalShockCount_v3 = "TotalShockCount"; // TotalShockCnt
		public const string XNameDefibComErrorCount_v3 = "DefibComErrorCount"; // DefibComCnt
		public const string XNameDefibOverloadOnDumpCount_v3 = "DefibOverloadOnDumpCount"; // DefibOvdDumpCnt
		public const string XNameSpo2CrcCount_v3 = "Spo2CrcCount"; // Spo2ComCnt
		public const string XNameNibpCrcCount_v3 = "NibpCrcCount"; // NibpComCnt
		public const string XNameCo2CrcCount_v3 = "Co2CrcCount"; // Co2ComCnt
		public const string XNameIbpTempCrcCount_v3 = "IbpTempCrcCount"; // IbpTempComCnt
		public const string XNameEcgCrcCount_v3 = "EcgCrcCount"; // EcgComCnt
		/// <summary>
		/// These four defibrillator counters have no abbreviated counterpart: ToXml never writes
		/// them and FromXmlV4Plus never reads them, so on the version 4 path they keep whatever
		/// value a new SystemCounters starts with.
		/// </summary>
		public const string XNameDefibLowPowerDischargeCount_v3 = "DefibLowPowerDischargeCount";
		public const string XNameDefibItripCount_v3 = "DefibItripCount";
		public const string XNameDefibNoEnergyDeliveredCount_v3 = "DefibNoEnergyDeliveredCount";
		public const string XNameDefibSpiErrorCount_v3 = "DefibSpiErrorCount";
		public const string XNameNibpReadCycleCount_v3 = "NibpReadCycleCount"; // NibpReadCycleCnt
		public const string XNameNibpReadFailCount_v3 = "NibpReadFailCount"; // NibpReadFlCnt
		public const string XNameNibpOverTempCount_v3 = "NibpOverTempCount"; // NibpOverTempCnt
		public const string XNameNibpAirLeakCount_v3 = "NibpAirLeakCount"; // NibpAirLeakCnt
		public const string XNameNibpCuffBlockCount_v3 = "NibpCuffBlockCount"; // NibpCuffBlockCnt
		public const string XNameNibpWeakPulseCount_v3 = "NibpWeakPulseCount"; // NibpWeakPulseCnt
		public const string XNameNibpArtifactCount_v3 = "NibpArtifactCount"; // NibpArtifactCnt
		public const string XNameNibpMonitoringFailureCount_v3 = "NibpMonitoringFailureCount"; // NibpMonFlCnt
		public const string XNameNibpCommunicationFailureCount_v3 = "NibpCommunicationFailureCount"; // NibpCommFlCnt
		public const string XNameNibpEepromCorruptionCount_v3 = "NibpEepromCorruptionCount"; // NibpEepromCorCnt

		public static string XNameSystemCounters
		{
			// Evaluated on each access, so changing XmlFileVersion between calls changes the root
			// name: versions 3 and below get SystemCounters, and any higher version gets SysCnt.
			get { return (TdrProperties.XmlFileVersion <= 3) ? XNameSystemCounters_v3 : XNameSystemCounters_v4; }
		}

		public static XElement ToXml(SystemCounters dobj, IMediaInfo mediaInfo)
		{
			// Stays null when OptionalXml is off, so callers receive null instead of an empty
			// element.
			XElement xml = null;
			if (TdrProperties.OptionalXml)
			{
				// The root name comes from XNameSystemCounters, so it follows the current file
				// version.
				xml = new XElement(XNameSystemCounters);
				try
				{
					if (TdrProperties.OptionalXml)
					{
						// The record version is stored in the TdrRecVer attribute, and
						// FromXmlV4Plus reads it back with 2 as its fallback.
						xml.Add(new XAttribute("TdrRecVer", dobj.Header.RecordVersion));
					}

					// The header is written from dobj.Header together with the record's own Case
					// value.
					xml.Add(StandardHeaderXmlMapper.ToXml(dobj.Header, dobj.Case, mediaInfo));
					// Counters are written as decimal text; an exception on any line stops the
					// remaining children from being added but keeps those already attached.
					xml.Add(new XElement(XNamePowerCycleCount, dobj.PowerCycleCount.ToString()));
					xml.Add(new XElement(XNameDeviceOnTimeCount, dobj.DeviceOnTimeCount.ToString()));
					xml.Add(new XElement(XNameDeviceOverTempCount, dobj.DeviceOverTempCount.ToString()));
					xml.Add(new XElement(XNameChargeCycleLess100Count, dobj.ChargeCycleLess100Count.ToString()));
					xml.Add(new XElement(XNameChargeCycle100Count, dobj.ChargeCycle100Count.ToString()));
					xml.Add(new XElement(XNameChargeCycle120Count, dobj.ChargeCycle120Count.ToString()));
					xml.Add(new XElement(XNameChargeCycle150Count, dobj.ChargeCycle150Count.ToString()));
					xml.Add(new XElement(XNameChargeCycle200Count, dobj.ChargeCycle200Count.ToString()));
					xml.Add(new XElement(XNameTotalShockCount, dobj.TotalShockCount.ToString()));
					xml.Add(new XElement(XNameDefibComErrorCount, dobj.DefibComErrorCount.ToString()));
					xml.Add(new XElement(XNameDefibOverloadOnDumpCount, dobj.DefibOverloadOnDumpCount.ToString()));
					xml.Add(new XElement(XNameSpo2CrcCount, dobj.Spo2CrcCount.ToString()));
					xml.Add(new XElement(XNameNibpCrcCount, dobj.NibpCrcCount.ToString()));
					xml.Add(new XElement(XNameCo2CrcCount, dobj.Co2CrcCount.ToString()));
					xml.Add(new XElement(XNameIbpTempCrcCount, dobj.IbpTempCrcCount.ToString()));
					xml.Add(new XElement(XNameEcgCrcCount, dobj.EcgCrcCount.ToString()));
					xml.Add(new XElement(XNameNibpReadCycleCount, dobj.NibpReadCycleCount.ToString()));
					xml.Add(new XElement(XNameNibpReadFailCount, dobj.NibpReadFailCount.ToString()));
					xml.Add(new XElement(XNameNibpOverTempCount, dobj.NibpOverTempCount.ToString()));
					xml.Add(new XElement(XNameNibpAirLeakCount, dobj.NibpAirLeakCount.ToString()));
					xml.Add(new XElement(XNameNibpCuffBlockCount, dobj.NibpCuffBlockCount.ToString()));
					xml.Add(new XElement(XNameNibpWeakPulseCount, dobj.NibpWeakPulseCount.ToString()));
					xml.Add(new XElement(XNameNibpArtifactCount, dobj.NibpArtifactCount.ToString()));
					xml.Add(new XElement(XNameNibpMonitoringFailureCount, dobj.NibpMonitoringFailureCount.ToString()));
					xml.Add(new XElement(XNameNibpCommunicationFailureCount, dobj.NibpCommunicationFailureCount.ToString()));
					xml.Add(new XElement(XNameNibpEepromCorruptionCount, dobj.NibpEepromCorruptionCount.ToString()));
				}
				catch (Exception e)
				{
					// The exception is recorded on mediaInfo, and the partly filled element is
					// still returned.
					mediaInfo.AddException(e);
				}
			}
			return xml;
		}

		/// <summary>
		/// Returns a SystemCounters even when reading fails; only the exceptions recorded on
		/// mediaInfo show whether every field was read.
		/// </summary>
		public static SystemCounters FromXml(XElement xml, IMediaInfo mediaInfo)
		{
			// Created before the try block so that a non-null object is returned even when parsing
			// fails partway.
			SystemCounters dobj = new SystemCounters();
			try
			{
				// Only the global file version chooses the reader; nothing in the element itself
				// is checked.
				if (TdrProperties.XmlFileVersion > 3)
				{
					FromXmlV4Plus(xml, mediaInfo, dobj);
				}
				else
				{
					FromXmlV3Minus(xml, mediaInfo, dobj);
				}
			}
			catch (Exception e)
			{
				// A failure in either reader ends up here; the version 3 reader can also fail on
				// missing attributes, which the version 4 reader never requires.
				mediaInfo.AddException(e);
			}
			return dobj;
		}

		/// <summary>
		/// Reads the abbreviated names and takes the header from the StandardHeader child through
		/// StandardHeaderXmlMapper.
		/// </summary>
		private static void FromXmlV4Plus(XElement xml, IMediaInfo mediaInfo, SystemCounters dobj)
		{
			// WARNING: Don't use "dobj.Header.Case" as we already have our own Case property.
			dobj.Header = StandardHeaderXmlMapper.FromXml(xml.Element(StandardHeaderXmlMapper.XNameStandardHeader), mediaInfo);
			// The id is set to a fixed value because the version 4 writer emits no RecordId, while
			// the version 3 layout stores it as an attribute.
			dobj.Header.RecordId = RecordId.SystemCounters;

			// byte.Parse accepts at most 255 before the value is widened to ushort; a larger or
			// non-numeric TdrRecVer throws and leaves every counter below at its initial value.
			dobj.Header.RecordVersion = (ushort)byte.Parse(GetAttr(xml, "TdrRecVer", "2"));
			// Each counter passes "0" as its fallback and is parsed as uint, so negative text or a
			// value above 4294967295 throws and skips every counter after it.
			dobj.PowerCycleCount = uint.Parse(GetValue(xml, XNamePowerCycleCount, "0"));
			dobj.DeviceOnTimeCount = uint.Parse(GetValue(xml, XNameDeviceOnTimeCount, "0"));
			dobj.DeviceOverTempCount = uint.Parse(GetValue(xml, XNameDeviceOverTempCount, "0"));
			dobj.ChargeCycleLess100Count = uint.Parse(GetValue(xml, XNameChargeCycleLess100Count, "0"));
			dobj.ChargeCycle100Count = uint.Parse(GetValue(xml, XNameChargeCycle100Count, "0"));
			dobj.ChargeCycle120Count = uint.Parse(GetValue(xml, XNameChargeCycle120Count, "0"));
			dobj.ChargeCycle150Count = uint.Parse(GetValue(xml, XNameChargeCycle150Count, "0"));
			dobj.ChargeCycle200Count = uint.Parse(GetValue(xml, XNameChargeCycle200Count, "0"));
			dobj.TotalShockCount = uint.Parse(GetValue(xml, XNameTotalShockCount, "0"));
			dobj.DefibComErrorCount = uint.Parse(GetValue(xml, XNameDefibComErrorCount, "0"));
			dobj.DefibOverloadOnDumpCount = uint.Parse(GetValue(xml, XNameDefibOverloadOnDumpCount, "0"));
			dobj.Spo2CrcCount = uint.Parse(GetValue(xml, XNameSpo2CrcCount, "0"));
			dobj.NibpCrcCount = uint.Parse(GetValue(xml, XNameNibpCrcCount, "0"));
			dobj.Co2CrcCount = uint.Parse(GetValue(xml, XNameCo2CrcCount, "0"));
			dobj.IbpTempCrcCount = uint.Parse(GetValue(xml, XNameIbpTempCrcCount, "0"));
			dobj.EcgCrcCount = uint.Parse(GetValue(xml, XNameEcgCrcCount, "0"));
			dobj.NibpReadCycleCount = uint.Parse(GetValue(xml, XNameNibpReadCycleCount, "0"));
			dobj.NibpReadFailCount = uint.Parse(GetValue(xml, XNameNibpReadFailCount, "0"));
			dobj.NibpOverTempCount = uint.Parse(GetValue(xml, XNameNibpOverTempCount, "0"));
			dobj.NibpAirLeakCount = uint.Parse(GetValue(xml, XNameNibpAirLeakCount, "0"));
			dobj.NibpCuffBlockCount = uint.Parse(GetValue(xml, XNameNibpCuffBlockCount, "0"));
			dobj.NibpWeakPulseCount = uint.Parse(GetValue(xml, XNameNibpWeakPulseCount, "0"));
			dobj.NibpArtifactCount = uint.Parse(GetValue(xml, XNameNibpArtifactCount, "0"));
			dobj.NibpMonitoringFailureCount = uint.Parse(GetValue(xml, XNameNibpMonitoringFailureCount, "0"));
			dobj.NibpCommunicationFailureCount = uint.Parse(GetValue(xml, XNameNibpCommunicationFailureCount, "0"));
			dobj.NibpEepromCorruptionCount = uint.Parse(GetValue(xml, XNameNibpEepromCorruptionCount, "0"));
		}

		/// <summary>
		/// Reads the full-length names and, unlike the version 4 reader, takes the record id and
		/// version from required attributes on the root element.
		/// </summary>
		private static void FromXmlV3Minus(XElement xml, IMediaInfo mediaInfo, SystemCounters dobj)
		{
			// WARNING: Don't use "dobj.Header.Case" as we already have our own Case property.
			dobj.Header = StandardHeaderXmlMapper.FromXml(xml.Element("StandardHeader"), mediaInfo);
			// A missing RecordId or RecordVersion attribute makes .Value throw a
			// NullReferenceException, which FromXml catches after the header has already been
			// assigned.
			dobj.Header.RecordId = (ushort)byte.Parse(xml.Attribute("RecordId").Value);
			// Must be parsed before the counters, because the checks below branch on it.
			dobj.Header.RecordVersion = (ushort)byte.Parse(xml.Attribute("RecordVersion").Value);
			// Counters common to every record version are read unconditionally, with "0" as the
			// fallback.
			dobj.PowerCycleCount = uint.Parse(GetValue(xml, XNamePowerCycleCount_v3, "0"));
			dobj.DeviceOnTimeCount = uint.Parse(GetValue(xml, XNameDeviceOnTimeCount_v3, "0"));
			dobj.DeviceOverTempCount = uint.Parse(GetValue(xml, XNameDeviceOverTempCount_v3, "0"));
			dobj.ChargeCycleLess100Count = uint.Parse(GetValue(xml, XNameChargeCycleLess100Count_v3, "0"));
			dobj.ChargeCycle100Count = uint.Parse(GetValue(xml, XNameChargeCycle100Count_v3, "0"));
			dobj.ChargeCycle120Count = uint.Parse(GetValue(xml, XNameChargeCycle120Count_v3, "0"));
			dobj.ChargeCycle150Count = uint.Parse(GetValue(xml, XNameChargeCycle150Count_v3, "0"));
			dobj.ChargeCycle200Count = uint.Parse(GetValue(xml, XNameChargeCycle200Count_v3, "0"));
			dobj.TotalShockCount = uint.Parse(GetValue(xml, XNameTotalShockCount_v3, "0"));
			// Record version 2 and above stores the communication-error and overload counters,
			// while versions 0 and 1 store three older defibrillator counters instead. For
			// example, RecordVersion 1 reads DefibLowPowerDischargeCount, DefibItripCount and
			// DefibNoEnergyDeliveredCount here, then DefibSpiErrorCount further down, and never
			// reads the three NIBP failure counters.
			if (dobj.Header.RecordVersion > 1)
			{ 
				dobj.DefibComErrorCount = uint.Parse(GetValue(xml, XNameDefibComErrorCount_v3, "0"));
				dobj.DefibOverloadOnDumpCount = uint.Parse(GetValue(xml, XNameDefibOverloadOnDumpCount_v3, "0"));
			}
			else
			{
				// Only reached for record versions 0 and 1; for later versions these three
				// counters keep their initial values.
				dobj.DefibLowPowerDischargeCount = uint.Parse(GetValue(xml, XNameDefibLowPowerDischargeCount_v3, "0"));
				dobj.DefibItripCount = uint.Parse(GetValue(xml, XNameDefibItripCount_v3, "0"));
				dobj.DefibNoEnergyDeliveredCount = uint.Parse(GetValue(xml, XNameDefibNoEnergyDeliveredCount_v3, "0"));
			}
			// These are read for every record version, between the two version-dependent
			// defibrillator groups.
			dobj.Spo2CrcCount = uint.Parse(GetValue(xml, XNameSpo2CrcCount_v3, "0"));
			dobj.NibpCrcCount = uint.Parse(GetValue(xml, XNameNibpCrcCount_v3, "0"));
			dobj.Co2CrcCount = uint.Parse(GetValue(xml, XNameCo2CrcCount_v3, "0"));
			dobj.IbpTempCrcCount = uint.Parse(GetValue(xml, XNameIbpTempCrcCount_v3, "0"));
			dobj.EcgCrcCount = uint.Parse(GetValue(xml, XNameEcgCrcCount_v3, "0"));
			// Matches the version checks around it: SPI errors exist only before record version 2.
			if (dobj.Header.RecordVersion < 2)
			{
				dobj.DefibSpiErrorCount = uint.Parse(GetValue(xml, XNameDefibSpiErrorCount_v3, "0"));
			}
			dobj.NibpReadCycleCount = uint.Parse(GetValue(xml, XNameNibpReadCycleCount_v3, "0"));
			dobj.NibpReadFailCount = uint.Parse(GetValue(xml, XNameNibpReadFailCount_v3, "0"));
			dobj.NibpOverTempCount = uint.Parse(GetValue(xml, XNameNibpOverTempCount_v3, "0"));
			dobj.NibpAirLeakCount = uint.Parse(GetValue(xml, XNameNibpAirLeakCount_v3, "0"));
			dobj.NibpCuffBlockCount = uint.Parse(GetValue(xml, XNameNibpCuffBlockCount_v3, "0"));
			dobj.NibpWeakPulseCount = uint.Parse(GetValue(xml, XNameNibpWeakPulseCount_v3, "0"));
			dobj.NibpArtifactCount = uint.Parse(GetValue(xml, XNameNibpArtifactCount_v3, "0"));
			// Version 2 and above add the three NIBP failure counters; for RecordVersion 2, the
			// branch above read DefibComErrorCount and DefibOverloadOnDumpCount, and
			// DefibSpiErrorCount was skipped.
			if (dobj.Header.RecordVersion > 1)
			{
				dobj.NibpMonitoringFailureCount = uint.Parse(GetValue(xml, XNameNibpMonitoringFailureCount_v3, "0"));
				dobj.NibpCommunicationFailureCount = uint.Parse(GetValue(xml, XNameNibpCommunicationFailureCount_v3, "0"));
				dobj.NibpEepromCorruptionCount = uint.Parse(GetValue(xml, XNameNibpEepromCorruptionCount_v3, "0"));
			}
		}
	}
}
