/*
 * Converts ContinuousWaveform records to and from XML in two layouts chosen by
 * TdrProperties.AlternateContinWaveXml. The standard layout nests numbered Waveform elements under
 * one container that holds the patient mode, header data, lead labels and notch setting. The
 * alternate layout writes one element per waveform, named by its channel unit type, and each
 * element repeats the standard header. Reading dispatches on XmlFileVersion; for v4 and later, the
 * container's element name decides which layout is parsed. Exceptions are collected on IMediaInfo
 * rather than thrown, so callers may get a partly filled object.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using Domain;

namespace XmlDomain
{
	public class ContinuousWaveformXmlMapper : XmlBase
	{
		// v4 and after names:
		public const string XNameContinuousWaveform_v4 = "ContinWaveRec";
		public const string XNameContinuousWaveformAlt_v4 = "ContinuousWave";
		public const string XNameEcgWaveRec = "EcgWaveRec";
		public const string XNameEtco2WaveRec = "Etco2WaveRec";
		public const string XNameIbpWaveRec = "IbpWaveRec";
		public const string XNameRespWaveRec = "RespWaveRec";
		public const string XNameSpo2WaveRec = "Spo2WaveRec";
		public const string XNameUnknownWaveRec = "UnknownWaveRec";
		public const string XNameHasSetting = "HasSetting";
		public const string XNameSetId = "SetId";
		public const string XNameStatus = "Status";
		public const string XNameOffset = "Offset";

		public const string XNamePatientMode = "PatMode";
		public const string XNameHeaderData = "HeaderData";
		public const string XNameSeq = "Seq";
		public const string XNameEcgLeadLabels = "EcgLeadLabels";
		public const string XNameNotchSetting = "NotchSetting";
		public const string XNameWaveform = "Waveform";
		public const string XNameWaveNum = "WaveNum";
		
		// v3 and prior names:
		public const string XNameContinuousWaveform_v3 = "ContWave";
		public const string XNamePatientMode_v3 = "PatientMode";
		public const string XNameHeaderData1_v3 = "HeaderData1";
		public const string XNameHeaderData2_v3 = "HeaderData2";
		public const string XNameHeaderData3_v3 = "HeaderData3";
		public const string XNameEcgLeadLabels_v3 = "EcgLeadLabels";
		public const string XNameNotchSetting_v3 = "NotchSetting";
		public const string XNameWaveformCount_v3 = "WaveformCount";
		public const string XNameWaveform1Offset_v3 = "Waveform1Offset";
		public const string XNameWaveform2Offset_v3 = "Waveform2Offset";
		public const string XNameWaveform3Offset_v3 = "Waveform3Offset";
		public const string XNameWaveform4Offset_v3 = "Waveform4Offset";
		/// <summary>
		/// Formatted with a one-based index, so i = 0 produces "Waveform1Offset".
		/// </summary>
		public const string XNameWaveformOffset_v3 = "Waveform{0}Offset"; // level 1 offset name used in XML with string formatting from v3

		public static string XNameContinuousWaveform
		{
			get
			{
				// Files of v3 and earlier always use "ContWave". For v4 and later, the same flag
				// that picks ToXml's layout also picks this name, which keeps the name and the
				// layout in step.
				if (TdrProperties.XmlFileVersion <= 3) return XNameContinuousWaveform_v3;
				return TdrProperties.AlternateContinWaveXml ? XNameContinuousWaveformAlt_v4 : XNameContinuousWaveform_v4;
			}
		}
		public static XElement ToXml(ContinuousWaveform dobj, IMediaInfo mediaInfo)
		{
			var xml = new XElement(XNameContinuousWaveform);
			try
			{
				// TdrRecVer is written only when OptionalXml is set; the v4 reader then falls back
				// to 1.
				if (TdrProperties.OptionalXml)
					xml.Add((new XAttribute("TdrRecVer", dobj.Header.RecordVersion)));
				// StandardHeader
				xml.Add(StandardHeaderXmlMapper.ToXml(dobj.Header, dobj.Case, mediaInfo));
				if (!TdrProperties.AlternateContinWaveXml)
				{
					xml.Add(new XElement(XNamePatientMode, dobj.PatientMode));
					// The three header values are joined by single spaces, so 5, 0, 12 becomes "5
					// 0 12". FromXmlV4Plus splits on spaces to reverse this.
					xml.Add(new XElement(XNameHeaderData, string.Format("{0} {1} {2}", dobj.HeaderData1, dobj.HeaderData2, dobj.HeaderData3)));
					xml.Add(new XElement("EcgLeadLabels", Ecg12Lead.EcgLeadLabelsValue(dobj.EcgLeadLabels)));
					xml.Add(new XElement("NotchSetting", Ecg12LeadXmlMapper.NotchSettingToXml(dobj.NotchSetting)));
					// Assumes Waveforms and WaveformOffset each hold at least WaveformCount
					// entries.
					for (int idx = 0; idx < dobj.WaveformCount; idx++)
					{
						XElement e = new XElement(XNameWaveform);
						// WaveNum is one-based. The reader uses it to put each element back at
						// index WaveNum - 1, so the document order of the Waveform elements does
						// not matter.
						e.Add(new XAttribute(XNameWaveNum, idx + 1));
						if (TdrProperties.OptionalXml)
						{
							e.Add(new XElement(XNameOffset, dobj.WaveformOffset[idx]));
							e.Add(new XElement(XNameStatus, dobj.Waveforms[idx].Status));
						}
						e.Add(WaveSettingXmlMapper.ToXml(dobj.Waveforms[idx]));
						e.Add(WaveRecXmlMapper.ToXml(dobj.Waveforms[idx]));
						xml.Add(e);
					}
				}
				else
				{
					for (int idx = 0; idx < dobj.WaveformCount; idx++)
					{
						xml.Add(ToWaveformXml(dobj, mediaInfo, idx));
					}
				}
			}
			catch (Exception ex)
			{
				mediaInfo.AddException(ex);
			}
			return xml;
		}

		/// <summary>
		/// The waveNumber argument is a zero-based index into Waveforms. When OptionalXml is set,
		/// the container fields are written into each element, and the ECG-only fields only into
		/// EcgWaveRec elements. FromWaveformXml copies them back into the shared container.
		/// </summary>
		private static XElement ToWaveformXml(ContinuousWaveform dobj, IMediaInfo mediaInfo, int waveNumber)
		{
			var element = dobj.Waveforms[waveNumber];
			var xmlElementName = GetWaveName(element);
			var xml = new XElement(xmlElementName);
			// Always true here, because a WaveSetting child is always added below.
			xml.Add(new XAttribute(XNameHasSetting, true));
			xml.Add(StandardHeaderXmlMapper.ToXml(dobj.Header, dobj.Case, mediaInfo));
			xml.Add(WaveSettingXmlMapper.ToXml(element));
			if (TdrProperties.OptionalXml)
			{
				xml.Add(new XElement(XNamePatientMode, dobj.PatientMode));
				if (xmlElementName == XNameEcgWaveRec)
				{
					xml.Add(new XElement(XNameHeaderData, string.Format("{0} {1} {2}", dobj.HeaderData1, dobj.HeaderData2, dobj.HeaderData3)));
					xml.Add(new XElement("EcgLeadLabels", Ecg12Lead.EcgLeadLabelsValue(dobj.EcgLeadLabels)));
					xml.Add(new XElement("NotchSetting", Ecg12LeadXmlMapper.NotchSettingToXml(dobj.NotchSetting)));
				}
			}

			xml.Add(WaveRecXmlMapper.ToXml(dobj.Waveforms[waveNumber]));
			return xml;
		}

		/// <summary>
		/// Unit types 1–14 and 22 give EcgWaveRec, 18–20 give IbpWaveRec, and 15, 16 and 17 each
		/// give one name. Any other value, including 0, keeps UnknownWaveRec, and the alternate
		/// reader does not collect that element name.
		/// </summary>
		private static string GetWaveName(WaveformDataElement dobj)
		{
			var xmlElementName = XNameUnknownWaveRec;
			switch (dobj.DataChannelUnitType)
			{
				case 1:
				case 2:
				case 3:
				case 4:
				case 5:
				case 6:
				case 7:
				case 8:
				case 9:
				case 10:
				case 11:
				case 12:
				case 13:
				case 14:
				case 22:
					xmlElementName = XNameEcgWaveRec;
					break;
				case 18: 
				case 19: 
				case 20: 
					xmlElementName = XNameIbpWaveRec;
					break;
				case 15: 
					xmlElementName = XNameEtco2WaveRec;
					break;
				case 16: 
					xmlElementName = XNameSpo2WaveRec;
					break;
				case 17: 
					xmlElementName = XNameRespWaveRec;
					break;
			}
			return xmlElementName;
		}

		public static ContinuousWaveform FromXml(XElement xml, IMediaInfo mediaInfo)
		{
			var dobj = new ContinuousWaveform();
			try
			{
				if (TdrProperties.XmlFileVersion > 3)
				{
					FromXmlV4Plus(xml, mediaInfo, dobj);
				}
				else
				{
					FromXmlV3Minus(xml, mediaInfo, dobj);
				}
			}
			catch (Exception ex)
			{
				mediaInfo.AddException(ex);
			}
			return dobj;
		}

		private static void FromXmlV4Plus(XElement xml, IMediaInfo mediaInfo, ContinuousWaveform dobj)
		{
			string[] lead;
			var recordVersion = (ushort)1;
			dobj.Header = StandardHeaderXmlMapper.FromXml(xml.Element(StandardHeaderXmlMapper.XNameStandardHeader), mediaInfo);
			dobj.Header.RecordId = (ushort)RecordId.ContinuousWaveform;
			dobj.Header.RecordVersion = (ushort)byte.Parse(GetAttr(xml, "TdrRecVer", recordVersion.ToString()));

			// Sets a default partition name only when none is set yet; this changes the shared
			// mediaInfo.
			if (mediaInfo.Partition.PartitionName == null)
			{
				mediaInfo.Partition.PartitionName = "DisclosureLog";
			}

			var loopWaveFormList = new System.Collections.Generic.List<WaveformDataElement>();
			// Only the exact name "ContinWaveRec" takes the numbered layout. "ContinuousWave" or
			// any other name is parsed as the alternate layout.
			if (xml.Name == XNameContinuousWaveform_v4)
			{
				// Level 1 consists of ContinuousWaveform (the dobj), 
				dobj.PatientMode = byte.Parse(GetValue(xml, XNamePatientMode, "0"));
				// RemoveEmptyEntries makes "5  0 12" yield three tokens. With fewer tokens, the
				// remaining HeaderData fields keep their defaults. A non-numeric token throws,
				// which skips the rest of the parse.
				lead = GetValue(xml, XNameHeaderData, "0 0 0").Split(new[] { " " }, StringSplitOptions.RemoveEmptyEntries);
				if (lead.Length > 0)
					dobj.HeaderData1 = ushort.Parse(lead[0]);
				if (lead.Length > 1)
					dobj.HeaderData2 = ushort.Parse(lead[1]);
				if (lead.Length > 2)
					dobj.HeaderData3 = ushort.Parse(lead[2]);
				dobj.EcgLeadLabels = Ecg12Lead.EcgLeadLabelsValueUnsigned(GetValue(xml, "EcgLeadLabels", "0"));
				dobj.NotchSetting = Ecg12LeadXmlMapper.NotchSettingFromXml(GetValue(xml, "NotchSetting", "0"));
				var e = xml.Elements(XNameWaveform);
				// This lets any missing <Waveform> fields be filled in later.
				dobj.WaveformCount = (ushort)e.Count();
				dobj.WaveformOffset = new uint[dobj.WaveformCount];
				dobj.Waveforms = new WaveformDataElement[dobj.WaveformCount];
				foreach (var w in e)
				{
					int waveNum = GetIntAttr(w, XNameWaveNum, 0, mediaInfo);
					// With three elements, a WaveNum of 0, a missing one, or 4 is logged and
					// skipped. A duplicate WaveNum replaces the earlier slot.
					if (waveNum > 0 && waveNum <= dobj.WaveformCount)
					{
						dobj.Waveforms[waveNum - 1] = new WaveformDataElement(dobj);
						dobj.WaveformOffset[waveNum - 1] = GetUintValue(w, XNameOffset, 0, mediaInfo);
						dobj.Waveforms[waveNum - 1].Status = GetUintValue(w, XNameStatus, 0, mediaInfo);

						var setting = w.Element("WaveSetting");
						WaveSettingXmlMapper.FromXml(setting, dobj, dobj.Waveforms[waveNum - 1], mediaInfo);

						var wave = w.Element("WaveRec");
						WaveRecXmlMapper.FromXmlToWaveformDataElement(wave, dobj, dobj.Waveforms[waveNum - 1], mediaInfo);
					}
					else
					{
						mediaInfo.AddException(new ApplicationException(string.Format("{0} attribute {1} ({2}) is less than 1 or greater than the wave count ({3})", XNameWaveform, XNameWaveNum, waveNum, dobj.WaveformCount)));
					}
				}
			}
			else
			{							// using alternate
				// Only the five named wave kinds are collected, in document order; StandardHeader,
				// UnknownWaveRec and any other child are skipped.
				foreach (var loopWaveFormItem in xml.Elements())
				{
					if (loopWaveFormItem.Name == XNameEcgWaveRec || loopWaveFormItem.Name == XNameIbpWaveRec || loopWaveFormItem.Name == XNameEtco2WaveRec || loopWaveFormItem.Name == XNameSpo2WaveRec || loopWaveFormItem.Name == XNameRespWaveRec)
					{
						loopWaveFormList.Add(FromWaveformXml(loopWaveFormItem, dobj, mediaInfo));
					}
				}
				dobj.Waveforms = loopWaveFormList.ToArray();
				dobj.WaveformCount = (ushort)dobj.Waveforms.Count();
				// This layout carries no offsets, so a zero-filled array of matching length keeps
				// WaveformOffset aligned with Waveforms.
				dobj.WaveformOffset = new uint[dobj.WaveformCount];
			}
		}

		private static WaveformDataElement FromWaveformXml(XElement xml, ContinuousWaveform container, IMediaInfo mediaInfo)
		{
			var waveSettingXml = xml.Element("WaveSetting");			
			// Passing null lets WaveSettingXmlMapper create the element that this method returns.
			var waveformDataElement = WaveSettingXmlMapper.FromXml(waveSettingXml, container, null, mediaInfo);
			// Each wave element overwrites the container's shared fields, so the last element read
			// wins, and a missing value resets a field to its default.
			container.PatientMode = byte.Parse(GetValue(xml, XNamePatientMode, "0"));
			string[] lead = GetValue(xml, XNameHeaderData, "0 0 0").Split(new[] { " " }, StringSplitOptions.RemoveEmptyEntries);
			if (lead.Length > 0)
				container.HeaderData1 = ushort.Parse(lead[0]);
			if (lead.Length > 1)
				container.HeaderData2 = ushort.Parse(lead[1]);
			if (lead.Length > 2)
				container.HeaderData3 = ushort.Parse(lead[2]);
			container.EcgLeadLabels = Ecg12Lead.EcgLeadLabelsValueUnsigned(GetValue(xml, "EcgLeadLabels", "0"));
			container.NotchSetting = Ecg12LeadXmlMapper.NotchSettingFromXml(GetValue(xml, "NotchSetting", "0"));
			var waveXml = xml.Element("WaveRec");
			WaveRecXmlMapper.FromXmlToWaveformDataElement(waveXml, container, waveformDataElement, mediaInfo);
			return waveformDataElement;
		}

		private static void FromXmlV3Minus(XElement xml, IMediaInfo mediaInfo, ContinuousWaveform dobj)
		{
			dobj.Header = StandardHeaderXmlMapper.FromXml(xml.Element(StandardHeaderXmlMapper.XNameStandardHeader), mediaInfo);
			// The v3 layout needs both the RecordId and TdrRecVer attributes; a missing one
			// throws, and FromXml catches it.
			dobj.Header.RecordId = (ushort)byte.Parse(xml.Attribute("RecordId").Value);
			dobj.Header.RecordVersion = (ushort)byte.Parse(xml.Attribute("TdrRecVer").Value);

			// Level 1 consists of ContinuousWaveform (the dobj),  
			dobj.PatientMode = byte.Parse(GetValue(xml, XNamePatientMode_v3, "0"));
			// In v3, the three header values are separate elements rather than one space-joined
			// string.
			dobj.HeaderData1 = ushort.Parse(GetValue(xml, XNameHeaderData1_v3, "0"));
			dobj.HeaderData2 = ushort.Parse(GetValue(xml, XNameHeaderData2_v3, "0"));
			dobj.HeaderData3 = ushort.Parse(GetValue(xml, XNameHeaderData3_v3, "0"));

			dobj.EcgLeadLabels = byte.Parse(GetValue(xml, "EcgLeadLabels", "0"));
			dobj.NotchSetting = byte.Parse(GetValue(xml, "NotchSetting", "0"));

			// The count is read from an explicit WaveformCount element, and the offsets are read
			// from Waveform1Offset, Waveform2Offset and so on.
			dobj.WaveformCount = ushort.Parse(GetValue(xml, XNameWaveformCount_v3, "0"));
			for (int i = 0; i < dobj.WaveformCount; i++)
			{
				var waveformOffsetX = string.Format(XNameWaveformOffset_v3, i + 1);
				dobj.WaveformOffset[i] = uint.Parse(GetValue(xml, waveformOffsetX, "0"));
			}
			var e = xml.Elements(XNameWaveform);  // This lets any missing <Waveform> fields be filled in later.
			if (dobj.WaveformCount > 0)
				dobj.Waveforms = new WaveformDataElement[e.Count()];
			for (int i = 0; i < dobj.WaveformCount; i++)
			{
				// Waveform elements are mapped by position through WaveformDataElementXmlMapper,
				// not by any number they carry.
				dobj.Waveforms[i] = WaveformDataElementXmlMapper.FromXml(e.ElementAt(i), dobj);
			}
		}
	}
}
