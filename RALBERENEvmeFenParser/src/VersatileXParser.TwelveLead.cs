/*
 * Reads one twelve-lead record from a ReaderObject into ParseResults. It collects the header time,
 * patient identity, analysis measurements, heart-rate trend, device identity and ECG sample
 * arrays, then builds a VitalTwl and a start/end event pair. A second method reads per-channel
 * scale factors into the same InternalData entry, and a third writes an xid code with its enum
 * name to diagnostics. Both parse methods take InternalData from results.InternalData under
 * MyKeys.kvo, so that entry must already exist. Output goes into results and internalData, not
 * return values.
 */
namespace RALBEREN.EvmeFen.Parser {
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Linq;
	using System.Text;

	using RALBEREN.EvmeFen.Utils;

#pragma warning disable 649

	#region definitions

	public partial class VersatileXParser : ParserExtended {
		/// <summary>
		/// Order matters here. DeviceDateTime is set before ElapsedTime is derived from it.
		/// patientData is first built from the analysis block, then given heart-rate data from the
		/// trend and the later block. Only then is it attached to the vital. Every diagnostic line
		/// is gathered in log and written once at the end.
		/// </summary>
		private void ParseTwelveLeadRecord(ReaderObject reader, ParseResults results) {
			// The cast uses as, so the entry must be an InternalData for the property writes below
			// to work.
			InternalData internalData = results.InternalData[MyKeys.kvo] as InternalData;

			StringBuilder log = new StringBuilder();

			var header = reader.ValueObject(MyKeys.kvx);

			// A record without this header object returns at once. No time, patient data, events
			// or vital are set, and nothing is logged.
			if (header == null) {
				return;
			}

			// The next line reads DeviceDateTime through .Value, so this parse has to yield a
			// value for that step to work.
			internalData.DeviceDateTime = ParseDateTime(header.Value<string>(MyKeys.kvw, false));

			// save the calculated elapsed time for use when processing calculation results
			results.ElapsedTime = internalData.DeviceDateTime.Value - results.DefibConfig.Recorded;

			string headerText = reader.Value<string>(MyKeys.kvv, false);
			int headerValue1 = reader.Value<int>(MyKeys.kvu, false);
			int headerValue2 = reader.Value<int>(MyKeys.kvt, false);
			ReaderObject ecgScaling = reader.ValueObject(MyKeys.kvs);
			// When the scaling object is absent, both the scalar and its type default to 0. The
			// scalar later sets the ECG conversion factor inScale.
			int ecgScalar = ecgScaling != null ? ecgScaling.Value<int>(MyKeys.kvr, false) : 0;
			int ecgScalarType = ecgScaling != null ? ecgScaling.Value<int>(MyKeys.kvq, false) : 0;
			int headerValue3 = reader.Value<int>(MyKeys.kvp, false);
			int headerValue4 = reader.Value<int>(MyKeys.kvn, false);
			int headerValue5 = reader.Value<int>(MyKeys.kvm, false);
			int headerValue6 = reader.Value<int>(MyKeys.kvl, false);

			log.AppendFormat(MyKeys.kvk, headerText);
			log.AppendFormat(MyKeys.kvj, headerValue1);
			log.AppendFormat(MyKeys.kvi, headerValue2);
			log.AppendFormat(MyKeys.kvh, ecgScalar);
			log.AppendFormat(MyKeys.kvg, ecgScalarType);
			log.AppendFormat(MyKeys.kvf, headerValue3);
			log.AppendFormat(MyKeys.kve, headerValue4);
			log.AppendFormat(MyKeys.kvd, headerValue5);
			log.AppendFormat(MyKeys.kvc, headerValue6);

			// These defaults stay when there is no patient object. Gender also stays Unknown for
			// any code other than 1 or 2.
			internalData.TwelveLeadPatientAge = -1;
			internalData.TwelveLeadPatientGender = TwelveLeadGender.Unknown;

			ReaderObject patient = reader.ValueObject(MyKeys.kvb);
			if (patient != null) {
				string patientId = patient.Value<string>(MyKeys.kva, false);
				string lastName = patient.Value<string>(MyKeys.kuz, false);
				string firstName = patient.Value<string>(MyKeys.kuy, false);
				string middleName = patient.Value<string>(MyKeys.kux, false);
				int age = patient.Value<int>(MyKeys.kuw, false);
				int gender = patient.Value<int>(MyKeys.kuv, false);

				log.AppendFormat(MyKeys.kuu, patientId);
				log.AppendFormat(MyKeys.kut, lastName);
				log.AppendFormat(MyKeys.kus, firstName);
				log.AppendFormat(MyKeys.kur, middleName);
				log.AppendFormat(MyKeys.kuq, age);
				log.AppendFormat(MyKeys.kup, gender);

				internalData.TwelveLeadPatientIdentifier = patientId;
				// The run number is given the same value as the patient id.
				internalData.TwelveLeadRunNumber = patientId;
				internalData.TwelveLeadPatientFirstName = firstName;
				internalData.TwelveLeadPatientLastName = lastName;
				internalData.TwelveLeadPatientMiddleName = middleName;
				internalData.TwelveLeadPatientAge = age;

				switch (gender) {
					case 1:
					internalData.TwelveLeadPatientGender = TwelveLeadGender.Male;
					break;
					case 2:
					internalData.TwelveLeadPatientGender = TwelveLeadGender.Female;
					break;
				}
			}

			/*RAW CAL*/
			int rawCalibration = reader.Value<int>(MyKeys.kuo, false);

			// A raw calibration of zero marks the record as acquisition only. This picks
			// acquisition events rather than analysis events and is passed to the VitalTwl
			// constructor.
			bool acquisitionOnly = rawCalibration == 0;

			/*ANALYSIS*/
			ReaderObject analysis = reader.ValueObject(MyKeys.kun);
			// Both stay null when the analysis object is missing. Later steps check for null
			// before using them.
			IVitalTwlPatientData patientData = null;
			IList<int> measurementValues = null;
			if (analysis != null) {
				int analysisValue1 = analysis.Value<int>(MyKeys.kum, false);
				int ventRate = analysis.Value<int>(MyKeys.kul, false);
				int analysisValue3 = analysis.Value<int>(MyKeys.kuk, false);
				int prInterval = analysis.Value<int>(MyKeys.kuj, false);
				int analysisValue5 = analysis.Value<int>(MyKeys.kui, false);
				int qtDuration = analysis.Value<int>(MyKeys.kuh, false);
				int qtcDuration = analysis.Value<int>(MyKeys.kug, false);
				int qrsDuration = analysis.Value<int>(MyKeys.kuf, false);
				int pDuration = analysis.Value<int>(MyKeys.kue, false);
				int pAxis = analysis.Value<int>(MyKeys.kud, false);
				int rAxis = analysis.Value<int>(MyKeys.kuc, false);
				int tAxis = analysis.Value<int>(MyKeys.kub, false);

				// These per-lead values are used further down only when at least 12 are present.
				measurementValues = analysis.ValueArray<int>(MyKeys.kua);

				var statements = analysis.ValueObject(MyKeys.jzz);
				// A missing statements object gives an empty list, so analysisStrings is never
				// null below.
				var analysisStrings = statements != null ? statements.ValueArray<string>(MyKeys.jzy).ToList() : new List<string>();

				log.AppendFormat(MyKeys.jzx, rawCalibration);
				log.AppendFormat(MyKeys.jzw, analysisValue1);
				log.AppendFormat(MyKeys.jzv, ventRate);
				log.AppendFormat(MyKeys.jzu, analysisValue3);
				log.AppendFormat(MyKeys.jzt, prInterval);
				log.AppendFormat(MyKeys.jzs, analysisValue5);
				log.AppendFormat(MyKeys.jzr, qtDuration);
				log.AppendFormat(MyKeys.jzq, qtcDuration);
				log.AppendFormat(MyKeys.jzp, qrsDuration);
				log.AppendFormat(MyKeys.jzo, pDuration);
				log.AppendFormat(MyKeys.jzn, pAxis);
				log.AppendFormat(MyKeys.jzm, rAxis);
				log.AppendFormat(MyKeys.jzl, tAxis);

				var temp = string.Join(MyKeys.jzk, analysisStrings);
				// Each flag is true when any target string appears as a substring of the joined
				// statement text. string.Contains compares ordinally, so case must match.
				var analyzeAcuteStemi = AcuteStemiTargetStrings.Any(x => temp.Contains(x));
				var analyzeStemi = StemiTargetStrings.Any(x => temp.Contains(x));

				log.AppendFormat(MyKeys.jzj, temp);
				log.AppendFormat(MyKeys.jzi, analyzeAcuteStemi);
				log.AppendFormat(MyKeys.jzh, analyzeStemi);

				// An axis of exactly 999, or of -999 or lower, becomes long.MinValue. Durations
				// and rate are floored at -1. For example, pAxis -1200 gives long.MinValue, pAxis
				// 60 stays 60, and pDuration -5 gives -1.
				patientData = new VitalTwlPatientData {
					PAxis = pAxis == 999 || pAxis <= -999 ? long.MinValue : pAxis,
					PDuration = Math.Max(-1, pDuration),
					PrInterval = Math.Max(-1, prInterval),
					QrsDuration = Math.Max(-1, qrsDuration),
					QtcDuration = Math.Max(-1, qtcDuration),
					QtDuration = Math.Max(-1, qtDuration),
					RAxis = rAxis == 999 || rAxis <= -999 ? long.MinValue : rAxis,
					TAxis = tAxis == 999 || tAxis <= -999 ? long.MinValue : tAxis,
					VentRate = Math.Max(-1, ventRate),
					AnalysisStrings = analysisStrings.ToArray(),
					AcuteStemi = analyzeAcuteStemi,
					Stemi = analyzeStemi
				};
			}

			// The trend is processed whether or not analysis exists. Its heart rate reaches
			// patientData only when both the trend and the analysis-built patientData are present.
			Trend inHrTrend = ProcessTrend(reader.ValueObject(MyKeys.jzg), results, TrendOrigin.TwelveLead, (Guid?)null);
			if (patientData != null && inHrTrend != null) {
				patientData.VitalHeartRate = inHrTrend.HeartRate;
			}

			ReaderObject device = reader.ValueObject(MyKeys.jzf);
			if (device != null) {
				// Serial number, full serial number and model are taken from the device block only
				// when no serial is set yet, so an earlier value wins. Software, department and
				// unit id are overwritten on every record that has a device block.
				if (String.IsNullOrEmpty(results.DefibConfig.SerialNumber)) {
					results.DefibConfig.SerialNumber = device.Value<string>(MyKeys.jze, false);
					results.DefibConfig.FullSerialNumber = results.DefibConfig.SerialNumber;
					results.DefibConfig.Model = CalculateModelFromSerialNumber(results.DefibConfig.SerialNumber);

					Model = results.DefibConfig.Model;
				}

				results.DefibConfig.Software = device.Value<string>(MyKeys.jzd, false);
				results.DefibConfig.Department = device.Value<string>(MyKeys.jzb, false);
				results.DefibConfig.UnitId = device.Value<string>(MyKeys.jyu, false);

				log.AppendFormat(MyKeys.jyt, results.DefibConfig.SerialNumber);
				log.AppendFormat(MyKeys.jys, results.DefibConfig.Software);
				log.AppendFormat(MyKeys.jyr, results.DefibConfig.Department);
				log.AppendFormat(MyKeys.jyq, results.DefibConfig.UnitId);
			}

			// If there was no analysis block, a bare VitalTwlPatientData is created. A record with
			// only this block therefore still carries heart-rate fields.
			ReaderObject inPdata = reader.ValueObject(MyKeys.kul);

			if (inPdata != null) {
				if (patientData == null) {
					patientData = new VitalTwlPatientData();
				}

				patientData.InitialHeartRate = inPdata.Value<int>(MyKeys.jyp, false);
				// Codes 1 to 6 map to named sources. Any other code, including 0, becomes
				// Unspecified.
				switch (inPdata.Value<int>(MyKeys.jyo, false)) {
					case 6:
					patientData.HeartRateSource = HeartRateSource.Nibp;
					break;
					case 5:
					patientData.HeartRateSource = HeartRateSource.Ibp3;
					break;
					case 4:
					patientData.HeartRateSource = HeartRateSource.Ibp2;
					break;
					case 3:
					patientData.HeartRateSource = HeartRateSource.Spo2;
					break;
					case 2:
					patientData.HeartRateSource = HeartRateSource.Ibp1;
					break;
					case 1:
					patientData.HeartRateSource = HeartRateSource.Ecg;
					break;
					default:
					patientData.HeartRateSource = HeartRateSource.Unspecified;
					break;
				}

				switch (inPdata.Value<int>(MyKeys.jyn, false)) {
					case 3:
					patientData.HeartRateStatus = HeartRateStatus.OverRange;
					break;
					case 2:
					patientData.HeartRateStatus = HeartRateStatus.UnderRange;
					break;
					case 1:
					patientData.HeartRateStatus = HeartRateStatus.Invalid;
					break;
					case 0:
					patientData.HeartRateStatus = HeartRateStatus.Valid;
					break;
					default:
					patientData.HeartRateStatus = HeartRateStatus.Unknown;
					break;
				}

				// Any status but Valid, including Unknown, replaces the initial rate with -1. For
				// example, status 2 with a stored rate of 25 leaves -1 in patientData and in the
				// log.
				if (patientData.HeartRateStatus != HeartRateStatus.Valid) {
					patientData.InitialHeartRate = -1;
				}

				log.AppendFormat(MyKeys.jym, patientData.InitialHeartRate);
				log.AppendFormat(MyKeys.jyl, patientData.HeartRateStatus);
				log.AppendFormat(MyKeys.jyk, patientData.HeartRateSource);
			}		

			// The vital and both events are created only inside this block. When results.Vitals is
			// null, the record adds neither, though the log is still written.
			if (results.Vitals != null) {
				IVitalTwl inT12V = new VitalTwl(results.Second, results.Millisecond, acquisitionOnly, TwelveLeadPrintFormat.Standard, true, true);

				// The name is built as last name, then first name via the jyj format, then middle
				// name. The middle name gets a leading space only when something comes before it.
				StringBuilder inPNameBuilder = new StringBuilder();

				if (!String.IsNullOrEmpty(internalData.TwelveLeadPatientLastName)) {
					inPNameBuilder.Append(internalData.TwelveLeadPatientLastName);
				}

				if (!String.IsNullOrEmpty(internalData.TwelveLeadPatientFirstName)) {
					inPNameBuilder.AppendFormat(MyKeys.jyj, internalData.TwelveLeadPatientFirstName);
				}

				if (!String.IsNullOrEmpty(internalData.TwelveLeadPatientMiddleName)) {
					if (inPNameBuilder.Length > 0) { inPNameBuilder.Append(' '); }

					inPNameBuilder.Append(internalData.TwelveLeadPatientMiddleName);
				}

				// For example, Recorded 10:00:00 with Second 75 and Millisecond 250 gives a record
				// date of 10:01:15.250.
				DateTime recordDate = results.DefibConfig.Recorded + TimeSpan.FromSeconds(inT12V.Second) + TimeSpan.FromMilliseconds(inT12V.Millisecond);

				if (patientData != null) {
					inT12V.PatientData = patientData;
				}

				// Both filter limits stay 0 when the filter object or its inner object is missing.
				double inLp = 0.000000;
				double inHp = 0.000000;
				ReaderObject inFilterRange = reader.ValueObject(MyKeys.jyi);
				if (inFilterRange != null) {
					if (inFilterRange.ValueObject(MyKeys.jyh) != null) {
						inLp = inFilterRange.ValueObject(MyKeys.jyh).Value<double>(MyKeys.jyg, false);
						inHp = inFilterRange.ValueObject(MyKeys.jyh).Value<double>(MyKeys.jyf, false);
					}
					/*EXTENDED RAW*/
					int inEcgArraySize = inFilterRange.Value<int>(MyKeys.jye, false);
					// Any of these arrays may be null. The minimum below counts a null array as
					// length 0.
					IList<int> inEcgFlagArray = inFilterRange.ValueArray<int>(MyKeys.jyd);
					IList<int> inEcgArray1 = inFilterRange.ValueArray<int>(MyKeys.jyc);
					IList<int> inEcgArray2 = inFilterRange.ValueArray<int>(MyKeys.jyb);
					IList<int> inEcgV1Array = inFilterRange.ValueArray<int>(MyKeys.jya);
					IList<int> inEcgV2Array = inFilterRange.ValueArray<int>(MyKeys.jxz);
					IList<int> inEcgV3Array = inFilterRange.ValueArray<int>(MyKeys.jxy);
					IList<int> inEcgV4Array = inFilterRange.ValueArray<int>(MyKeys.jxx);
					IList<int> inEcgV5Array = inFilterRange.ValueArray<int>(MyKeys.jxw);
					IList<int> inEcgV6Array = inFilterRange.ValueArray<int>(MyKeys.jxv);
					/*EXTENDED RAW*/

					int inEcgAvailable = new[] { inEcgFlagArray, inEcgArray1, inEcgArray2, inEcgV1Array, inEcgV2Array, inEcgV3Array, inEcgV4Array, inEcgV5Array, inEcgV6Array }
						.Min(a => a != null ? a.Count : 0);
					// The declared size is clamped to the shortest array and to no less than 0.
					// For example, a declared 5000 with a shortest array of 4800 gives 4800. A
					// single null array gives 0, so both sample loops do nothing.
					inEcgArraySize = Math.Max(0, Math.Min(inEcgArraySize, inEcgAvailable));

					// The compatible ECG has one sample set for every four samples. Integer
					// division drops the remainder: 4803 samples give 1200 sets.
					int inEcgArraySizeCompat = inEcgArraySize / 4;

					inT12V.Ecg = new VitalTwlEcgData {
						SampleSets = new IVitalTwlEcgDataSampleSet[inEcgArraySizeCompat]
					};

					// The extended ECG keeps one sample set per stored sample.
					inT12V.ExtendedEcg = new VitalTwlEcgData {
						SampleSets = new IVitalTwlEcgDataSampleSet[inEcgArraySize]
					};

					// Dividing by inScale is the same as multiplying by ecgScalar / 1e6. For
					// example, ecgScalar 5000 gives inScale 200, so a stored 400 is passed to
					// MillivoltsToSample as 2.0.
					double inScale = 1e6 / ecgScalar;

					// The results of converting -1 and 1 over the range -128..127 are passed as
					// the range arguments for every sample conversion below.
					SByte inMvToSample = VitalTwlEcgDataSample.MillivoltsToSample(-1, -128, 127);
					SByte inMvToSample2 = VitalTwlEcgDataSample.MillivoltsToSample(1, -128, 127);

					// Slots follow the names used here: 0 to 5 hold V1 to V6, 6 I, 7 aVL, 8 II, 9
					// aVF, 10 III and 11 aVR. Only the two limb arrays are read for slots 6 to 11.
					for (int inEcgI = 0; inEcgI < inEcgArraySizeCompat; inEcgI++) {
						// Define the 12-lead ECG array
						inT12V.Ecg.SampleSets[inEcgI] = new VitalTwlEcgDataSampleSet {
							Leads = new IVitalTwlEcgDataSample[12]
						};

						// Each compatible set reads four segments, each a quarter of the arrays
						// long. With 1200 sets, set 5 reads indices 5, 1205, 2405 and 3605.
						int inIndex1 = inEcgI;
						int inIndex2 = inEcgI + inEcgArraySizeCompat;
						int inIndex3 = inEcgI + (2 * inEcgArraySizeCompat);
						int inIndex4 = inEcgI + (3 * inEcgArraySizeCompat);

						// Limb validity comes from the first segment's flags and augmented-lead
						// validity from the second. V1 to V3 use the third segment and V4 to V6
						// the fourth.
						int inFlags1 = inEcgFlagArray[inIndex1];
						int inFlags2 = inEcgFlagArray[inIndex2];
						int inFlags3 = inEcgFlagArray[inIndex3];
						int inFlags4 = inEcgFlagArray[inIndex4];

						bool leadIInvalid = (inFlags1 & 1) == 1;
						bool leadIIInvalid = (inFlags1 & 2) == 2;
						// III is derived from both limb arrays, so it is invalid when either
						// source is invalid.
						bool leadIIIInvalid = leadIInvalid | leadIIInvalid;
						bool v1Invalid = (inFlags3 & 4) == 4;
						bool v2Invalid = (inFlags3 & 8) == 8;
						bool v3Invalid = (inFlags3 & 16) == 16;
						bool v4Invalid = (inFlags4 & 32) == 32;
						bool v5Invalid = (inFlags4 & 64) == 64;
						bool v6Invalid = (inFlags4 & 128) == 128;
						// The augmented leads are also computed from both limb arrays, so bit 1 or
						// bit 2 of the second segment's flags marks all three invalid.
						bool aVRInvalid = (inFlags2 & 1) == 1 || (inFlags2 & 2) == 2;
						bool aVLInvalid = (inFlags2 & 1) == 1 || (inFlags2 & 2) == 2;
						bool aVFInvalid = (inFlags2 & 1) == 1 || (inFlags2 & 2) == 2;

						inT12V.Ecg.SampleSets[inEcgI].Leads[6] = new VitalTwlEcgDataSample {
							EcgSample = VitalTwlEcgDataSample.MillivoltsToSample(inEcgArray1[inIndex1] / inScale, inMvToSample, inMvToSample2),
							Invalid = leadIInvalid
						};

						inT12V.Ecg.SampleSets[inEcgI].Leads[8] = new VitalTwlEcgDataSample {
							EcgSample = VitalTwlEcgDataSample.MillivoltsToSample(inEcgArray2[inIndex1] / inScale, inMvToSample, inMvToSample2),
							Invalid = leadIIInvalid
						};

						// III is array2 minus array1. For example, 300 - 100 gives 200 stored
						// units before scaling.
						inT12V.Ecg.SampleSets[inEcgI].Leads[10] = new VitalTwlEcgDataSample {
							EcgSample = VitalTwlEcgDataSample.MillivoltsToSample((inEcgArray2[inIndex1] - inEcgArray1[inIndex1]) / inScale, inMvToSample, inMvToSample2),
							Invalid = leadIIIInvalid
						};

						// Integer arithmetic runs before the double division by inScale. For
						// example, (100 + 300) / -2 gives -200, and (101 + 300) / -2 truncates to
						// -200.
						inT12V.Ecg.SampleSets[inEcgI].Leads[11] = new VitalTwlEcgDataSample {
							EcgSample = VitalTwlEcgDataSample.MillivoltsToSample((inEcgArray1[inIndex2] + inEcgArray2[inIndex2]) / -2 / inScale, inMvToSample, inMvToSample2),
							Invalid = aVRInvalid
						};

						// Operator precedence halves array2 first, in integers. For example, 100 -
						// 300 / 2 gives -50.
						inT12V.Ecg.SampleSets[inEcgI].Leads[7] = new VitalTwlEcgDataSample {
							EcgSample = VitalTwlEcgDataSample.MillivoltsToSample((inEcgArray1[inIndex2] - inEcgArray2[inIndex2] / 2) / inScale, inMvToSample, inMvToSample2),
							Invalid = aVLInvalid
						};

						// Likewise array1 is halved first. For example, 300 - 100 / 2 gives 250.
						inT12V.Ecg.SampleSets[inEcgI].Leads[9] = new VitalTwlEcgDataSample {
							EcgSample = VitalTwlEcgDataSample.MillivoltsToSample((inEcgArray2[inIndex2] - inEcgArray1[inIndex2] / 2) / inScale, inMvToSample, inMvToSample2),
							Invalid = aVFInvalid
						};

						// V1 to V3 read the third segment, at inIndex3.
						inT12V.Ecg.SampleSets[inEcgI].Leads[0] = new VitalTwlEcgDataSample {
							EcgSample = VitalTwlEcgDataSample.MillivoltsToSample(inEcgV1Array[inIndex3] / inScale, inMvToSample, inMvToSample2),
							Invalid = v1Invalid
						};

						inT12V.Ecg.SampleSets[inEcgI].Leads[1] = new VitalTwlEcgDataSample {
							EcgSample = VitalTwlEcgDataSample.MillivoltsToSample(inEcgV2Array[inIndex3] / inScale, inMvToSample, inMvToSample2),
							Invalid = v2Invalid
						};

						inT12V.Ecg.SampleSets[inEcgI].Leads[2] = new VitalTwlEcgDataSample {
							EcgSample = VitalTwlEcgDataSample.MillivoltsToSample(inEcgV3Array[inIndex3] / inScale, inMvToSample, inMvToSample2),
							Invalid = v3Invalid
						};

						// V4 to V6 read the fourth segment, at inIndex4.
						inT12V.Ecg.SampleSets[inEcgI].Leads[3] = new VitalTwlEcgDataSample {
							EcgSample = VitalTwlEcgDataSample.MillivoltsToSample(inEcgV4Array[inIndex4] / inScale, inMvToSample, inMvToSample2),
							Invalid = v4Invalid
						};

						inT12V.Ecg.SampleSets[inEcgI].Leads[4] = new VitalTwlEcgDataSample {
							EcgSample = VitalTwlEcgDataSample.MillivoltsToSample(inEcgV5Array[inIndex4] / inScale, inMvToSample, inMvToSample2),
							Invalid = v5Invalid
						};

						inT12V.Ecg.SampleSets[inEcgI].Leads[5] = new VitalTwlEcgDataSample {
							EcgSample = VitalTwlEcgDataSample.MillivoltsToSample(inEcgV6Array[inIndex4] / inScale, inMvToSample, inMvToSample2),
							Invalid = v6Invalid
						};
					}

					// Each extended set uses the sample index directly on every array, together
					// with its own flag word.
					for (int inSampleIndex = 0; inSampleIndex < inEcgArraySize; inSampleIndex++) {
						// Define the extended 12-lead ECG array
						inT12V.ExtendedEcg.SampleSets[inSampleIndex] = new VitalTwlEcgDataSampleSet {
							Leads = new IVitalTwlEcgDataSample[12]
						};

						int inFlags = inEcgFlagArray[inSampleIndex];

						bool leadIInvalid = (inFlags & 1) == 1;
						bool leadIIInvalid = (inFlags & 2) == 2;
						bool leadIIIInvalid = leadIInvalid | leadIIInvalid;
						bool v1Invalid = (inFlags & 4) == 4;
						bool v2Invalid = (inFlags & 8) == 8;
						bool v3Invalid = (inFlags & 16) == 16;
						bool v4Invalid = (inFlags & 32) == 32;
						bool v5Invalid = (inFlags & 64) == 64;
						bool v6Invalid = (inFlags & 128) == 128;
						bool aVRInvalid = leadIInvalid | leadIIInvalid;
						bool aVLInvalid = leadIInvalid | leadIIInvalid;
						bool aVFInvalid = leadIInvalid | leadIIInvalid;

						inT12V.ExtendedEcg.SampleSets[inSampleIndex].Leads[6] = new VitalTwlEcgDataSample {
							EcgSample = VitalTwlEcgDataSample.MillivoltsToSample(inEcgArray1[inSampleIndex] / inScale, inMvToSample, inMvToSample2),
							Invalid = leadIInvalid
						};

						inT12V.ExtendedEcg.SampleSets[inSampleIndex].Leads[8] = new VitalTwlEcgDataSample {
							EcgSample = VitalTwlEcgDataSample.MillivoltsToSample(inEcgArray2[inSampleIndex] / inScale, inMvToSample, inMvToSample2),
							Invalid = leadIIInvalid
						};

						inT12V.ExtendedEcg.SampleSets[inSampleIndex].Leads[10] = new VitalTwlEcgDataSample {
							EcgSample = VitalTwlEcgDataSample.MillivoltsToSample((inEcgArray2[inSampleIndex] - inEcgArray1[inSampleIndex]) / inScale, inMvToSample, inMvToSample2),
							Invalid = leadIIIInvalid
						};

						inT12V.ExtendedEcg.SampleSets[inSampleIndex].Leads[11] = new VitalTwlEcgDataSample {
							EcgSample = VitalTwlEcgDataSample.MillivoltsToSample((inEcgArray1[inSampleIndex] + inEcgArray2[inSampleIndex]) / -2 / inScale, inMvToSample, inMvToSample2),
							Invalid = aVRInvalid
						};

						inT12V.ExtendedEcg.SampleSets[inSampleIndex].Leads[7] = new VitalTwlEcgDataSample {
							EcgSample = VitalTwlEcgDataSample.MillivoltsToSample((inEcgArray1[inSampleIndex] - inEcgArray2[inSampleIndex] / 2) / inScale, inMvToSample, inMvToSample2),
							Invalid = aVLInvalid
						};

						inT12V.ExtendedEcg.SampleSets[inSampleIndex].Leads[9] = new VitalTwlEcgDataSample {
							EcgSample = VitalTwlEcgDataSample.MillivoltsToSample((inEcgArray2[inSampleIndex] - inEcgArray1[inSampleIndex] / 2) / inScale, inMvToSample, inMvToSample2),
							Invalid = aVFInvalid
						};

						inT12V.ExtendedEcg.SampleSets[inSampleIndex].Leads[0] = new VitalTwlEcgDataSample {
							EcgSample = VitalTwlEcgDataSample.MillivoltsToSample(inEcgV1Array[inSampleIndex] / inScale, inMvToSample, inMvToSample2),
							Invalid = v1Invalid
						};

						inT12V.ExtendedEcg.SampleSets[inSampleIndex].Leads[1] = new VitalTwlEcgDataSample {
							EcgSample = VitalTwlEcgDataSample.MillivoltsToSample(inEcgV2Array[inSampleIndex] / inScale, inMvToSample, inMvToSample2),
							Invalid = v2Invalid
						};

						inT12V.ExtendedEcg.SampleSets[inSampleIndex].Leads[2] = new VitalTwlEcgDataSample {
							EcgSample = VitalTwlEcgDataSample.MillivoltsToSample(inEcgV3Array[inSampleIndex] / inScale, inMvToSample, inMvToSample2),
							Invalid = v3Invalid
						};

						inT12V.ExtendedEcg.SampleSets[inSampleIndex].Leads[3] = new VitalTwlEcgDataSample {
							EcgSample = VitalTwlEcgDataSample.MillivoltsToSample(inEcgV4Array[inSampleIndex] / inScale, inMvToSample, inMvToSample2),
							Invalid = v4Invalid
						};

						inT12V.ExtendedEcg.SampleSets[inSampleIndex].Leads[4] = new VitalTwlEcgDataSample {
							EcgSample = VitalTwlEcgDataSample.MillivoltsToSample(inEcgV5Array[inSampleIndex] / inScale, inMvToSample, inMvToSample2),
							Invalid = v5Invalid
						};

						inT12V.ExtendedEcg.SampleSets[inSampleIndex].Leads[5] = new VitalTwlEcgDataSample {
							EcgSample = VitalTwlEcgDataSample.MillivoltsToSample(inEcgV6Array[inSampleIndex] / inScale, inMvToSample, inMvToSample2),
							Invalid = v6Invalid
						};
					}
				}

				// Every lead gets 16 readings set to zero. Only reading 11 is filled below.
				inT12V.Measurements = new VitalTwlMeasurementData {
					Leads = new IVitalTwlReadings[12]
				};

				for (int inLeadIndex = 0; inLeadIndex < 12; inLeadIndex++) {
					inT12V.Measurements.Leads[inLeadIndex] = new VitalTwlReadings { Readings = Enumerable.Repeat<long>(0, 16).ToArray() };
				}
				// The incoming order is I, II, III, aVR, aVL, aVF, then V1 to V6, mapped to the
				// slot layout above. With fewer than 12 values all readings stay zero, and values
				// past the twelfth are ignored.
				if (measurementValues != null && measurementValues.Count >= 12) {
					inT12V.Measurements.Leads[6].Readings[11] = measurementValues[0];
					inT12V.Measurements.Leads[8].Readings[11] = measurementValues[1];
					inT12V.Measurements.Leads[10].Readings[11] = measurementValues[2];
					inT12V.Measurements.Leads[11].Readings[11] = measurementValues[3];
					inT12V.Measurements.Leads[7].Readings[11] = measurementValues[4];
					inT12V.Measurements.Leads[9].Readings[11] = measurementValues[5];
					inT12V.Measurements.Leads[0].Readings[11] = measurementValues[6];
					inT12V.Measurements.Leads[1].Readings[11] = measurementValues[7];
					inT12V.Measurements.Leads[2].Readings[11] = measurementValues[8];
					inT12V.Measurements.Leads[3].Readings[11] = measurementValues[9];
					inT12V.Measurements.Leads[4].Readings[11] = measurementValues[10];
					inT12V.Measurements.Leads[5].Readings[11] = measurementValues[11];
				}

				// Both events of a pair carry the vital's own second and millisecond, so start and
				// end share one timestamp.
				if (acquisitionOnly) {
					AddEvent(results, new EventTwelveLeadAcquisition(inT12V.Second, inT12V.Millisecond, TwelveLeadAction.Started));
					AddEvent(results, new EventTwelveLeadAcquisition(inT12V.Second, inT12V.Millisecond, TwelveLeadAction.Ended));
				}
				else {
					AddEvent(results, new EventTwelveLeadAnalysis(inT12V.Second, inT12V.Millisecond, TwelveLeadAction.Started));
					AddEvent(results, new EventTwelveLeadAnalysis(inT12V.Second, inT12V.Millisecond, TwelveLeadAction.Ended));
				}

				// Name is null when no name part was present. Age and gender keep the defaults of
				// -1 and Unknown when there was no patient block.
				inT12V.PatientInfo = new VitalTwlPatientInfo {
					Age = internalData.TwelveLeadPatientAge,
					DeviceId = results.DefibConfig.UnitId,
					Gender = internalData.TwelveLeadPatientGender,
					Name = inPNameBuilder.Length > 0 ? inPNameBuilder.ToString() : null,
					FirstName = internalData.TwelveLeadPatientFirstName,
					MiddleName = internalData.TwelveLeadPatientMiddleName,
					LastName = internalData.TwelveLeadPatientLastName,
					RecordDate = recordDate.ToString(RALBEREN.EvmeFen.Resource.Resources.DateTimeFormat),
					PatientId = internalData.TwelveLeadPatientIdentifier,
					ResponseFilterRangeLowHz = inLp,
					ResponseFilterRangeHighHz = inHp
				};

				AddVital(results, inT12V);
			}

			#region debug
			// This runs for every record that got past the header check, whether or not a vital
			// was added.
			DiagnosticsWriteLine(log.ToString());
			#endregion
		}

		/// <summary>
		/// Each channel entry stores its scalar, scalar type and multiplier in internalData, keyed
		/// by channel id.
		/// </summary>
		private void ParseChannelScalars(ReaderObject reader, ParseResults results) {
			InternalData internalData = results.InternalData[MyKeys.kvo] as InternalData;

			foreach (var channel in reader.ValueArray<ReaderObject>(MyKeys.jzc)) {
				short channelId = channel.Value<short>(MyKeys.jza, false);

				Int32 scalar = channel.Value<Int32>(MyKeys.jyz, false);
				// Channel 46 is forced to a scalar of 10, whatever value is stored.
				if (channelId == 46)
					scalar = 10;

				// A stored 0 is recorded as 1 in ChannelScalars. The multiplier below still uses
				// the local scalar.
				internalData.ChannelScalars[channelId] = scalar == 0 ? 1 : scalar;

				int scalarType = channel.Value<int>(MyKeys.jyx, false);

				// Types 1 and 3 store 1E6 / scalar: a scalar of 2000 gives a multiplier of 500.
				// Type 2 and any unknown type store the scalar itself.
				switch (scalarType) {
					case 1:
					internalData.ChannelScalarTypes[channelId] = ScalarType.NanovoltsPerStoredUnit;
					internalData.SetChannelMultiplier(channelId, 1E6 / scalar);
					break;
					case 2:
					internalData.ChannelScalarTypes[channelId] = ScalarType.SimpleMultiplier;
					internalData.SetChannelMultiplier(channelId, scalar);
					break;
					case 3:
					internalData.ChannelScalarTypes[channelId] = ScalarType.MicroOhmsPerStoredUnit;
					internalData.SetChannelMultiplier(channelId, 1E6 / scalar);
					break;
					default:
					internalData.ChannelScalarTypes[channelId] = ScalarType.Unknown;
					internalData.SetChannelMultiplier(channelId, scalar);
					break;
				}

				int channelSetting = channel.Value<int>(MyKeys.jyy, false);

				#region debug
				// The multiplier is logged with a fallback of 1, passed to GetChannelMultiplier.
				DiagnosticsWriteLine(MyKeys.jyw, (ChannelType)channelId, channelId, channelSetting, internalData.GetChannelMultiplier(channelId, 1), internalData.ChannelScalars[channelId], internalData.ChannelScalarTypes[channelId]);
				#endregion
			}
		}

		/// <summary>
		/// Enum ToString gives the member name for a defined code and the plain number for an
		/// undefined one, so any int can be logged.
		/// </summary>
		private void LogXidCode(int xidCode) {
			#region debug
			DiagnosticsWriteLine(MyKeys.jyv, xidCode, ((XidCode)(xidCode)).ToString());
			#endregion
		}
	}
	#endregion
}
