/*
 * Turns parsed waveform, code-marker, pacing and audio elements of a device record into the sample
 * lists, ventilation lists, events and files held by ParseResults.
 * ProcessSnapshotTransmitWaveformElement reads one waveform block and picks its target list: a
 * live ECG, CO2, SpO2, impedance or pressure list on ParseResults, or a new per-type entry on a
 * snapshot when a snapshot id is given. It then hands the arrays to one of the Parse*EvtElement
 * helpers, which decode per-sample state bit flags and step a timestamp forward by the sample
 * interval. The InternalData object stored under DictionaryKey.InternalData is shared state: it
 * carries the timing-validity flag, sync state, channel multipliers, lead changes, raw impedance
 * samples and the last pace current and rate, so pace events are added only when a value changes.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using RALBEREN.EvmeFen.Utilities.PostProcessing;
using RALBEREN.EvmeFen.Utils;

namespace RALBEREN.EvmeFen.Parser
{
    public partial class VersatileXParser : ParserExtended, IAnonymize, IDefibParser, IDefibParserExtended
    {
        #region [--Event Processing--]

		/// <summary>
		/// Decodes one waveform block and routes its samples by the CHANNEL code. Without a
		/// snapshot id the samples are appended to the live lists on parseResults, starting at
		/// parseResults.ElapsedTime. With a snapshot id they go into a new list on that snapshot,
		/// timed from the snapshot start. A diagnostics line built up in strBuilder is written at
		/// the end, or earlier when WAVEFORM_DATA is missing.
		/// </summary>
		private void ProcessSnapshotTransmitWaveformElement(ReaderObject xpath, ParseResults parseResults, Guid? snapshotId)
		{
			if (xpath == null)
				return;

            // Assumes the parse setup has already stored an InternalData under this key; the cast
            // throws if the entry holds another type.
            var internalData = ((InternalData)parseResults.InternalData[DictionaryKey.InternalData]);

			// Samples are placed by elapsed time, so nothing is parsed once the timing reference
			// is marked invalid.
			if (internalData.MsecInvalid) //MSEC_TS missing or bad, can't do anything further
				return;

			var displayOrder = xpath.Value<int>("DISPLAY_ORDER");
            var strBuilder = new StringBuilder();
			strBuilder.AppendFormat("Snapshot waveform with order #{0}; ", displayOrder);

			//PHYSIO_INFO Extraction
			//////////////////////
            var channelId = -1;
			var physioInformationObject = xpath.ValueObject("PHYSIO_INFO");
			if (physioInformationObject != null)
			{
				var physioChannelValue = physioInformationObject.Value<int>("Channel");
				var physioChannel = (ChannelType)physioChannelValue;
				strBuilder.AppendFormat("PhysioChannel: {0} ({1}); ", physioChannel, physioChannelValue);

				var physioChannelIdValue = physioInformationObject.ValueObject("ChannelID");
				if (physioChannelIdValue != null)
				{
					channelId = physioChannelIdValue.Value<int>("Value");
					strBuilder.AppendFormat("PhyioChannelId: {0}; ", channelId);
				}

                var functionalUnitObj = physioInformationObject.ValueObject("FunctionalUnit");
                if (functionalUnitObj != null)
                {
                    var offsetVal = functionalUnitObj.Value<double>("Offset");
                    var unitVal = functionalUnitObj.Value<double>("Unit");

                    // Defaults to 1 when Modifier or its nested Value is absent. The offset, unit
                    // and modifier read here only feed the diagnostics text.
                    var valueMod = 1d;
                    var functionalUnitModifierObjVal = functionalUnitObj.ValueObject("Modifier");
                    if (functionalUnitModifierObjVal != null)
                    {
                        var functionalUnitModifierValueObjVal = functionalUnitModifierObjVal.ValueObject("Value");
                        if (functionalUnitModifierValueObjVal != null)
                        {
                            valueMod = functionalUnitModifierValueObjVal.Value<double>("Value");
                        }
                    }
                    strBuilder.AppendFormat("FunctionalUnit: Offset:{0} Unit:{1} Modifier:{2}; ", offsetVal, unitVal, valueMod);
                }

                if (physioInformationObject.ValueObject("VoltageSpan") != null)
                {
                    physioInformationObject.Value<int>("VoltageSpan");
                }
			}

			short codedBaseECGLead;

			var waveformDataObject = xpath.ValueObject("WAVEFORM_DATA");
			if (waveformDataObject == null)
			{
				DiagnosticsWriteLine(strBuilder.ToString());
				return;
			}

			int sampleCount, sampleTimeMsec;
			TimeSpan elapsedTimeSpan, sampleTime;

			sampleCount = waveformDataObject.Value<int>("SAMPLES_PER_WAVEFORM");
			codedBaseECGLead = waveformDataObject.Value<short>("CHANNEL");
			sampleTimeMsec = waveformDataObject.Value<int>("SAMPLE_TIME");
			var milliVoltsPerSampleUnit = waveformDataObject.Value<int>("UNIT_PER_SAMPLE_MV");
			elapsedTimeSpan = parseResults.ElapsedTime;
			// The read value is scaled by 0.001 and truncated to a short before use as
			// milliseconds, so for example 4000 becomes a 4 ms step between samples.
			sampleTime = TimeSpan.FromMilliseconds((short) (sampleTimeMsec * 0.001));
			
			strBuilder.AppendFormat("Sample Count: {0}; ", sampleCount);
			strBuilder.AppendFormat("Base ECG Lead: {0} ({1}); ", (ChannelType) codedBaseECGLead, codedBaseECGLead);
			strBuilder.AppendFormat("Sample Time: {0}; ", sampleTimeMsec);
			strBuilder.AppendFormat("Units Per Sample mV: {0}; ", milliVoltsPerSampleUnit);
            
            List<IDataSample> dataSamples = null;
			List<IVentilation> ventilations = null;

			// Accepts 1 to 32767 only. Zero or negative values would stop timestamps from
			// advancing, and larger values would not fit the short cast above.
			if (sampleTimeMsec <= 0 || sampleTimeMsec > short.MaxValue)
			{
				RaiseLogInfoEvent($"{nameof(ProcessSnapshotTransmitWaveformElement)}::Invalid sample time, unable to process waveform sample.", LogLevel.Info);
				return;
			}

            // The snapshot path fails quietly when there are no snapshots at all, but logs an
            // error for an unknown channel type, an unknown snapshot id or a repeated waveform
            // type.
            if (snapshotId.HasValue) //We are processing snapshot data
			{
				if (parseResults.Snapshots == null)
				{
					return;
				}

				var waveformType = GetWaveFormType(codedBaseECGLead);
				if (waveformType.Equals(WaveformType.Unknown))
				{
					RaiseLogInfoEvent($"{nameof(ProcessSnapshotTransmitWaveformElement)}::Unkown channel with ID {codedBaseECGLead}. Unable to process waveform sample.", LogLevel.Error);
					return;
				}

				//Get the snapshot with id
				var snapshot = FindSnapshotByGuid(snapshotId.Value, parseResults);
				if (snapshot == null)
				{
					RaiseLogInfoEvent($"{nameof(ProcessSnapshotTransmitWaveformElement)}::Unable to determine snapshot for id {snapshotId}.", LogLevel.Error);
					return;
				}
				
				// Snapshot samples are timed relative to the recording start rather than the live
				// elapsed time.
				elapsedTimeSpan = snapshot.Started.Subtract(parseResults.DefibConfig.Recorded);

				// Each snapshot holds at most one waveform per WaveformType; a second block of the
				// same type is logged and dropped.
				if (snapshot.Waveforms == null)
				{
					snapshot.Waveforms = new Dictionary<WaveformType, ISnapshotWaveformData>(4);
				}
				else if (snapshot.Waveforms.ContainsKey(waveformType))
				{
					RaiseLogInfoEvent($"{nameof(ProcessSnapshotTransmitWaveformElement)}::A {waveformType} waveform was already processed for chanel id {codedBaseECGLead}, skipping this one.", LogLevel.Error);
					return;
				}

				// The entry is created before the switch below. A channel code that no case
				// handles still leaves an empty waveform under its type.
				snapshot.Waveforms[waveformType] = new SnapshotWaveform
				{
					WaveformData = new List<IDataSample>(),
					DisplayOrder = displayOrder
				};

				dataSamples = snapshot.Waveforms[waveformType].WaveformData;
			}

			// Codes 1–14 and 22 are ECG leads, 15, 48 and 49 are CO2, 16 is SpO2, and 17 is
			// impedance respiration. Codes 18–20 are pressure with PressureUnits.Inch and 51–53
			// are pressure in mmHg. Code 23 is raw pad impedance; any other code adds no samples.
			switch (codedBaseECGLead)
			{
				case 1: //Pads
                case 2: //I
                case 3: //II
				case 4: //III
				case 5: //AVR
				case 6: //AVL
				case 7: //AVF
				case 8: //V
				case 9: //V1
				case 10: //V2
				case 11: //V3
				case 12: //V4
				case 13: //V5
				case 14: //V6
				{
					var leadType = TranslateCodedBaseLeadToType(codedBaseECGLead);
											
					// In live mode DISPLAY_ORDER 1–4 selects Ecg to Ecg4. Any other order leaves
					// dataSamples null, so the block is skipped.
					if (!snapshotId.HasValue)
					{
																		
						switch (displayOrder)
						{
							case 1:
								// Only the first display order records a lead change, stamped with
								// the current parse second and millisecond.
								dataSamples = parseResults.Ecg;
								{
                                    // Update lead information on the internal data 
                                    internalData.LeadChanges.Add(new EventLead(parseResults.Second, parseResults.Millisecond, leadType));
								}

                                break;

							case 2:
								dataSamples = parseResults.Ecg2;
								break;
							
							case 3:
								dataSamples = parseResults.Ecg3;
								break;
							
							case 4:
								dataSamples = parseResults.Ecg4;
								break;
						}
					}
					
					if (dataSamples != null)
					{
						ParseEcgEvtElement(waveformDataObject, parseResults, dataSamples, sampleTime, elapsedTimeSpan, internalData.GetChannelMultiplier(codedBaseECGLead), leadType);
					}

                    break;
				}
				case 15: //Etco2
				{
					dataSamples = snapshotId.HasValue ? dataSamples: parseResults.Etco2;
					// In snapshot mode detected ventilations go into a fresh local list rather
					// than the parse results.
					ventilations = snapshotId.HasValue ? new List<IVentilation>() : parseResults.Etco2Ventilations;

					if (dataSamples != null)
					{
						ParseEtco2EvtElement(waveformDataObject, dataSamples, ventilations, sampleTime, elapsedTimeSpan, internalData.GetChannelMultiplier(codedBaseECGLead), Co2Units.Mmhg);
					}
					break;
				}
				case 16: //Spo2
				{
					dataSamples = snapshotId.HasValue ? dataSamples : parseResults.Spo2;

					if (dataSamples != null)
					{
						ParseSpo2EvtElement(waveformDataObject, dataSamples, sampleTime, elapsedTimeSpan, internalData.GetChannelMultiplier(codedBaseECGLead));
					}
					
					break;
				}
				case 17: //Impendance Respiration 
                {
                    dataSamples = snapshotId.HasValue ? dataSamples : parseResults.ImpedanceRespiration;
					ventilations = snapshotId.HasValue ? new List<IVentilation>() : parseResults.ImpedanceRespirationVentilations;

					if (dataSamples != null)
					{
						double channelMultiplier = internalData.GetChannelMultiplier(codedBaseECGLead);
						ParseImpedanceEvtElement(waveformDataObject, dataSamples, ventilations, sampleTime, elapsedTimeSpan, channelMultiplier);
					}
					
					break;
				}
                case 18: //IBP 1
				{
                    dataSamples = snapshotId.HasValue ? dataSamples : parseResults.Ibp1;

					if (dataSamples != null)
					{
						double channelMultiplier = internalData.GetChannelMultiplier(codedBaseECGLead);

						var pressureUnits = PressureUnits.Inch;
						ParseIbpEvtElement(waveformDataObject, dataSamples, sampleTime, elapsedTimeSpan, channelMultiplier, pressureUnits, channelId, 1);
					}
					
					break;
				}
				case 19: //IBP 2
				{
                    dataSamples = snapshotId.HasValue ? dataSamples : parseResults.Ibp2;

					if (dataSamples != null)
					{
						double channelMultiplier = internalData.GetChannelMultiplier(codedBaseECGLead);

						var pressureUnits = PressureUnits.Inch;
						ParseIbpEvtElement(waveformDataObject, dataSamples, sampleTime, elapsedTimeSpan, channelMultiplier, pressureUnits, channelId, 2);
					}
					
					break;
				}
				case 20: //IBP 3
				{
                    dataSamples = snapshotId.HasValue ? dataSamples : parseResults.Ibp3;

					if (dataSamples != null)
					{
						double channelMultiplier = internalData.GetChannelMultiplier(codedBaseECGLead);

						var pressureUnits = PressureUnits.Inch;
						ParseIbpEvtElement(waveformDataObject, dataSamples, sampleTime, elapsedTimeSpan, channelMultiplier, pressureUnits, channelId, 3);
					}
					
					break;
				}
				case 22: //Filtered Pads ECG Signal
				{
					dataSamples = snapshotId.HasValue ? dataSamples : parseResults.FilteredEcg;

					if (dataSamples != null)
					{
						// This filtered pads channel gets an extra argument of 400 in its
						// multiplier lookup and is always tagged LeadType.Pads.
						var channelMultiplier = internalData.GetChannelMultiplier(codedBaseECGLead, 400);
						ParseEcgEvtElement(waveformDataObject, parseResults, dataSamples, sampleTime, elapsedTimeSpan, channelMultiplier, LeadType.Pads);
					}
					
					break;
				}
				case 23: //Impedance Pads
				{
                    // In live mode the raw samples accumulate on InternalData. In snapshot mode
                    // they are filtered at once and added to the snapshot waveform list.
                    var rawImpSamples = snapshotId.HasValue ? new List<ImpedanceSample>() : internalData.RawImpedanceSamples;

					if (rawImpSamples != null)
					{
						double channelMultiplier = internalData.GetChannelMultiplier(codedBaseECGLead);
                        ParseRawImpedanceEvtElement(waveformDataObject, rawImpSamples, sampleTime, elapsedTimeSpan, channelMultiplier);

                        if (snapshotId.HasValue) // Snapshot processing related:
                        {
                            // Filter takes the array by ref. If it throws, the exception is logged
                            // and the unfiltered array is still added below.
                            var data = rawImpSamples.ToArray();
                            var ventilation = new List<EvmeFen.Utilities.PostProcessing.Ventilation>();
                            // XSeries.Filter is serialised on the static Lock, so concurrent parses
                            // never run the filter at the same time.
                            lock (Lock)
                            {
                                try
                                {
                                    EvmeFen.Utilities.PostProcessing.XSeries.Filter(ref data, ref ventilation);
                                }
                                catch (Exception ex)
                                {
                                    var message = $"Something bad happened while attempting to compute imp filter: {ex}";
                                    RaiseLogInfoEvent(message, LogLevel.Info);
                                    DiagnosticsWriteLine(message);
                                }
                            }
                            // Each filtered ImpedanceSample is cast to DataSampleImpedance so it
                            // fits the snapshot's IDataSample list.
                            dataSamples.AddRange(Array.ConvertAll(data, s => (DataSampleImpedance)s));
                        }
                    }

                    break;
				}
				case 48: //Etco2 - mm/Hg - ventilation detect
				{
                    dataSamples = snapshotId.HasValue ? dataSamples : parseResults.Etco2;
					ventilations = snapshotId.HasValue ? new List<IVentilation>() : parseResults.Etco2Ventilations;

					if (dataSamples != null)
					{
						ParseEtco2EvtElement(waveformDataObject, dataSamples, ventilations, sampleTime, elapsedTimeSpan, internalData.GetChannelMultiplier(codedBaseECGLead), Co2Units.Mmhg);
					}
					
					break;
				}
				case 49: //Etco2 - Kpa- ventilation detect
				{
                    dataSamples = snapshotId.HasValue ? dataSamples : parseResults.Etco2;
					ventilations = snapshotId.HasValue ? new List<IVentilation>() : parseResults.Etco2Ventilations;

					if (dataSamples != null)
					{
						ParseEtco2EvtElement(waveformDataObject, dataSamples, ventilations, sampleTime, elapsedTimeSpan, internalData.GetChannelMultiplier(codedBaseECGLead), Co2Units.Kpa);
					}
					
					break;
				}
				case 51: //IBP 1 - waveform - mmHg
				{
                    dataSamples = snapshotId.HasValue ? dataSamples : parseResults.Ibp1;

					if (dataSamples != null)
					{
						double channelMultiplier = internalData.GetChannelMultiplier(codedBaseECGLead);
						var pressureUnits =  PressureUnits.Mmhg;

						ParseIbpEvtElement(waveformDataObject, dataSamples, sampleTime, elapsedTimeSpan, channelMultiplier, pressureUnits, channelId, 1);
					}

                    break;
				}
				case 52: //IBP 2 - waveform - mmHg
				{
                    dataSamples = snapshotId.HasValue ? dataSamples : parseResults.Ibp2;

					if (dataSamples != null)
					{
						double channelMultiplier = internalData.GetChannelMultiplier(codedBaseECGLead);

						var pressureUnits = PressureUnits.Mmhg;
						ParseIbpEvtElement(waveformDataObject, dataSamples, sampleTime, elapsedTimeSpan, channelMultiplier, pressureUnits, channelId, 2);
					}
					
					break;
				}
				case 53: //IBP 3 - waveform - mmHg
				{
                    dataSamples = snapshotId.HasValue ? dataSamples : parseResults.Ibp3;

					if (dataSamples != null)
					{
						double channelMultiplier = internalData.GetChannelMultiplier(codedBaseECGLead);

						var pressureUnits = PressureUnits.Mmhg;
						ParseIbpEvtElement(waveformDataObject, dataSamples, sampleTime, elapsedTimeSpan, channelMultiplier, pressureUnits, channelId, 3);
					}
					break;
				}
			}

			DiagnosticsWriteLine(strBuilder.ToString());
		}

		/// <summary>
		/// Maps the device's ECG channel codes to LeadType. Code 22, the filtered pads signal, also
		/// maps to Pads, and every other code gives Unknown.
		/// </summary>
		private static LeadType TranslateCodedBaseLeadToType(short value)
		{
			switch (value)
			{
				case 1:
					return LeadType.Pads;
				case 2:
					return LeadType.I;	
				case 3:
					return LeadType.II;
				case 4:
					return LeadType.III;
				case 5:
					return LeadType.AVR;
				case 6:
					return LeadType.AVL;
				case 7:
					return LeadType.AVF;
				case 8:
					return LeadType.V;
				case 9:
					return LeadType.V1;
				case 10:
					return LeadType.V2;
				case 11:
					return LeadType.V3;
				case 12:
					return LeadType.V4;
				case 13:
					return LeadType.V5;
				case 14:
					return LeadType.V6;
				case 22: //Filtered Pads ECG Signal
					return LeadType.Pads;
				default:
					return LeadType.Unknown;
			}
		}

		/// <summary>
		/// Turns each WAVEFORM value into an ECG sample by dividing it by the channel multiplier
		/// and then converting millivolts. It reads the matching WAVEFORM_STATE entry for flags.
		/// The state list must be at least as long as the waveform list, because it is indexed by
		/// the same i.
		/// </summary>
		private void ParseEcgEvtElement(ReaderObject element, ParseResults parseResults, ICollection<IDataSample> samples,
			TimeSpan sampleTime, TimeSpan elapsedTimeSpan, double channelMultiplier, LeadType leadType)
		{
			var milliVolts = element.ValueArray<int>("WAVEFORM").ToList();
			var channelValue = element.ValueArray<int>("WAVEFORM_STATE").ToList();
			var absoluteTimeSpan = elapsedTimeSpan;

			var internalData = parseResults.InternalData[DictionaryKey.InternalData] as InternalData;
			// External sync marks (state bit 0x0001) count only while sync is enabled in
			// InternalData.
			var syncState = internalData.SyncState == SyncState.Enabled;

			for (var i = 0; i < milliVolts.Count; i++)
			{
				var sample = DataSampleEcg.MillivoltsToSample(milliVolts[i] / channelMultiplier);
				var waveformState = channelValue[i];

				var dcOffsetError = (waveformState & 0x0008) == 0x0008;
				
				var internalPacerDetected = (waveformState & 0x0002) == 0x0002;
				var externalPacerDetected = (waveformState & 0x0004) == 0x0004;

				var probeOffDetected = (waveformState & 0x0010) == 0x0010;
				var externalOptioning = (waveformState & 0x0001) == 0x0001 && syncState;
				var optioning = internalPacerDetected;
				var lowGain = (waveformState & 0x0020) == 0x0020;
								
				// A sample is invalid when any of the DC-offset (0x0008), probe-off (0x0010) or
				// low-gain (0x0020) bits is set. For example, state 0x0006 is valid, with both
				// pacer bits set, so the pacer type is Unknown and optioning is true.
				var valid = !dcOffsetError && !probeOffDetected && !lowGain;

				var pacerDetection = PacerDetectionTypes.None;

				if (internalPacerDetected & externalPacerDetected)
				{
					pacerDetection = PacerDetectionTypes.Unknown;
                }
                else if (internalPacerDetected)
                {
                    pacerDetection = PacerDetectionTypes.Internal;
                }
                else if (externalPacerDetected)
                {
                    pacerDetection = PacerDetectionTypes.External;
                }

				// The timestamp is split into whole seconds and the millisecond part. For example,
				// an elapsed time of 1.25 s gives 1 and 250, and each later sample adds
				// sampleTime.
				var dataSampleEcg = new DataSampleEcg((int) absoluteTimeSpan.TotalSeconds, absoluteTimeSpan.Milliseconds, sample, valid, externalOptioning, optioning, false, pacerDetection, leadType, GainSetting.One);
				samples.Add(dataSampleEcg);
				absoluteTimeSpan += sampleTime;
			}
            DumpDataStats(milliVolts, channelValue);
        }

		/// <summary>
		/// Decodes CO2 samples and records a ventilation at every sample whose state has bit 0x0001
		/// set.
		/// </summary>
		private void ParseEtco2EvtElement(ReaderObject element, ICollection<IDataSample> samples, ICollection<IVentilation> ventilations,
			 TimeSpan sampleTime, TimeSpan valueTimeSpan, double channelMultiplier, Co2Units units)
		{
			var etco2Values = element.ValueArray<int>("WAVEFORM").ToList();
			var channelValue = element.ValueArray<int>("WAVEFORM_STATE").ToList();
			var absoluteTimeSpan = valueTimeSpan;

			for (var i = 0; i < etco2Values.Count; i++)
			{
				var co2Value = etco2Values[i]/channelMultiplier;
				var waveformState = channelValue[i];

				var ventilationDetected = (waveformState & 0x0001) == 0x0001;
				var sensorDisconnected = (waveformState & 0x0008) == 0x0008;
                // A negative scaled value is treated as invalid while the sensor-disconnected bit
                // is clear.
                var zeroedValueBecauseSensorDisconnected = !sensorDisconnected && co2Value < 0;
                // The upper limit is 150 for mmHg and 20 for kPa. For example, a raw 1600 with a
                // multiplier of 10 gives 160 mmHg, which is marked invalid.
                var outOfRange = !sensorDisconnected && (co2Value > (units == Co2Units.Mmhg ? 150: 20));

                samples.Add(new DataSampleEtco2((int)absoluteTimeSpan.TotalSeconds, absoluteTimeSpan.Milliseconds, co2Value, !sensorDisconnected && !zeroedValueBecauseSensorDisconnected && !outOfRange, units, ventilationDetected));
				
				if (ventilationDetected && ventilations != null)
				{
					ventilations.Add(new Ventilation((int)absoluteTimeSpan.TotalSeconds, absoluteTimeSpan.Milliseconds));
				}

				absoluteTimeSpan += sampleTime;
			}
            DumpDataStats(etco2Values, channelValue);
        }

		/// <summary>
		/// Builds SpO2 samples whose validity depends only on the sensor-disconnected bit 0x0008.
		/// </summary>
		private void ParseSpo2EvtElement(ReaderObject element, ICollection<IDataSample> samples,
            TimeSpan sampleTime, TimeSpan valueTimeSpan, double channelMultiplier)
		{
            var spo2Values = element.ValueArray<int>("WAVEFORM").ToList();
            var channelStates = element.ValueArray<int>("WAVEFORM_STATE").ToList();
			var absoluteTimeSpan = valueTimeSpan;

			for (var i = 0; i < spo2Values.Count; i++)
			{
				var spo2Value = spo2Values[i] / channelMultiplier;
				var channelValue = channelStates[i];

                var sensorDisconnected = (channelValue & 0x0008) == 0x0008;
				samples.Add(new DataSampleSpo2((int)absoluteTimeSpan.TotalSeconds, absoluteTimeSpan.Milliseconds, spo2Value,!sensorDisconnected));

				absoluteTimeSpan += sampleTime;
            }
            DumpDataStats(spo2Values, channelStates);
        }

		/// <summary>
		/// Builds pressure samples labelled through ParseHighlightsIbpLabel from the physio channel
		/// id and the fixed label 1–3. A sample is invalid when the probe-disconnected bit 0x0001
		/// or the off-scale bit 0x0002 is set.
		/// </summary>
		private void ParseIbpEvtElement(ReaderObject element, ICollection<IDataSample> samples, TimeSpan sampleTime, TimeSpan elapsedTimeSpan, double channelMultiplier, PressureUnits units, int channelId, short label)
		{
			var ibpLabel = ParseHighlightsIbpLabel(channelId, label);

			var milliVolts = element.ValueArray<int>("WAVEFORM").ToList();
			var channelValue = element.ValueArray<int>("WAVEFORM_STATE").ToList();
			var absoluteTimeSpan = elapsedTimeSpan;

			for (var i = 0; i < milliVolts.Count; i++)
			{
				var ibp = milliVolts[i] / channelMultiplier;
				var waveformState = channelValue[i];

				var probeDisconnected = (waveformState & 0x0001) == 0x0001;
				var offScale = (waveformState & 0x0002) == 0x0002;
				var valid = !offScale && !probeDisconnected;

				samples.Add(new DataSampleIbp((int)absoluteTimeSpan.TotalSeconds, absoluteTimeSpan.Milliseconds, ibp, valid, ibpLabel, units));

				absoluteTimeSpan += sampleTime;
            }
            DumpDataStats(milliVolts, channelValue);
        }

        /// <summary>
        /// Writes only the element counts of the waveform and state arrays to diagnostics.
        /// </summary>
        private void DumpDataStats(List<int> samples, List<int> states)
        {
            DiagnosticsWriteLine("Parser> Samples: {0}", samples.Count);
            DiagnosticsWriteLine("Parser> States: {0}", states.Count);
        }

        /// <summary>
        /// Builds thoracic impedance samples. State bit 0x0001 marks the ventilation phase and adds
        /// a Ventilation; bits 0x0008, 0x0010 and 0x0020 make the sample invalid.
        /// </summary>
        private void ParseImpedanceEvtElement(ReaderObject element, ICollection<IDataSample> samples, ICollection<IVentilation> ventilations,
		    TimeSpan sampleTime, TimeSpan elapsedTimeSpan, double channelMultiplier)
		{
			var waveformData = element.ValueArray<int>("WAVEFORM").ToList();
			var channelValue = element.ValueArray<int>("WAVEFORM_STATE").ToList();
			var absoluteTimeSpan = elapsedTimeSpan;

			for (var i = 0; i < waveformData.Count; i++)
			{
				var impThoracicValue = waveformData[i] / channelMultiplier;
				var waveformState = channelValue[i];

				var ventilationPhase = (waveformState & 0x0001) == 0x0001;

				var overload = (waveformState & 0x0008) == 0x0008;
				var aliasingShift = (waveformState & 0x0010) == 0x0010;
				var overSampleWarning = (waveformState & 0x0020) == 0x0020;
				var containsValidValue = !overload && !aliasingShift && !overSampleWarning;

				samples.Add(new DataSampleImpedance((int)absoluteTimeSpan.TotalSeconds, absoluteTimeSpan.Milliseconds, impThoracicValue, containsValidValue, ventilationPhase));

				if (ventilationPhase && ventilations != null)
				{
					ventilations.Add(new Ventilation((int)absoluteTimeSpan.TotalSeconds, absoluteTimeSpan.Milliseconds));
				}
				absoluteTimeSpan += sampleTime;
            }
            DumpDataStats(waveformData, channelValue);
        }

        /// <summary>
        /// Parses the raw impedance evt element.
        /// </summary>
        private void ParseRawImpedanceEvtElement(ReaderObject element, ICollection<ImpedanceSample> samples, TimeSpan sampleTime, TimeSpan elapsedTimeSpan, double channelMultiplier)
        {
            var rawImpedanceSamples = element.ValueArray<int>("WAVEFORM").ToList();
            var channelValue = element.ValueArray<int>("WAVEFORM_STATE").ToList();
            var absoluteTimeSpan = elapsedTimeSpan;

            for (var i = 0; i < rawImpedanceSamples.Count; i++)
            {
                var impedanceValue = rawImpedanceSamples[i];
                // The offset and scaled value are computed here, but the sample below keeps the
                // raw reading.
                var impedanceValueNormalized = (impedanceValue + 32767) / channelMultiplier;
                var waveformState = channelValue[i];
                // Valid only when all five low state bits are clear. For example, 0x0020 still
                // counts as valid, while 0x0004 does not.
                var valid = ((waveformState & 0x001F) == 0x0000);

                samples.Add(new ImpedanceSample {ElapsedMilliseconds = absoluteTimeSpan.TotalMilliseconds, Value = impedanceValue, Valid = valid });
                absoluteTimeSpan += sampleTime;
            }
            DumpDataStats(rawImpedanceSamples, channelValue);
        }

        /// <summary>
        /// Parses the cpr evt element.
        /// </summary>
        private void ParseCprEvtElement(ReaderObject xPath, ICollection<CprSample> samples, TimeSpan sampleTime, TimeSpan elapsedTimeSpan, double channelMultiplier)
		{
			// Each value is divided by the multiplier and then truncated to int. For example, 25
			// with a multiplier of 10 becomes 2.5 and then 2. Every sample is marked valid, and no
			// state array is read.
			var cprValues = xPath.ValueArray<int>("WAVEFORM").Select(waveformValue => waveformValue/channelMultiplier).ToList();
			// ReSharper disable once ImplicitlyCapturedClosure
			var listOfIntegers = cprValues.Select(d => (int) d).ToList();

			var absoluteTimeSpan = elapsedTimeSpan;
			foreach (var listOfInteger in listOfIntegers)
			{
				samples.Add(new CprSample { ElapsedMilliseconds = absoluteTimeSpan.TotalMilliseconds, Valid = true, Value = listOfInteger });
				absoluteTimeSpan += sampleTime;
			}
		}

		/// <summary>
		/// Adds a code-marker event at the current parse time carrying only the description. The
		/// code id, undo flag and timestamp go only to diagnostics, so undone markers are still
		/// added.
		/// </summary>
		private void ProcessCodemarkerEvt(ReaderObject internalNode, ParseResults parseResults)
		{
			if (internalNode == null)
				return;

			var codeMarkerValue = internalNode.Value<int>("CODE_ID", true);
			var isEventUndone = internalNode.Value<bool>("CODEMARKER_UNDO");
			var timestampResult = internalNode.Value<string>("TIMESTAMP");
			var description = internalNode.Value<string>("DESCRIPTION");
			var internalData = parseResults.InternalData[DictionaryKey.InternalData];

            AddEvent(parseResults, new EventCodemarker(parseResults.Second, parseResults.Millisecond, description));
            DiagnosticsWriteLine("Parser> Codemarker> Id: {0} - Enum: {1} - IsUndo: {2} - Timestamp: {3} - Description: {4}", codeMarkerValue, (XidCode)codeMarkerValue, isEventUndone, timestampResult, description);
		}

        /// <summary>
        /// Updates the pacing current and rate from a pace element. Values are truncated to short,
        /// and an event is added only when a value differs from the last one stored on
        /// InternalData.
        /// </summary>
        internal virtual void ParsePaceEvtElement(ReaderObject xPath, ParseResults parseResults)
		{
			if (xPath == null)
				return;

			var dateTimeStamp = xPath.Value<string>("TIMESTAMP");

			var paceState = xPath.Value<int>("CHANNEL_STATE", true);
			var current = xPath.Value<int>("CURRENT");
			var rate = xPath.Value<int>("RATE");
			var codedType = xPath.Value<int>("CODED_TYPE");

			var internalData = ((InternalData)parseResults.InternalData[DictionaryKey.InternalData]);
            var paceCurrentInt16 = (short)current;
			var paceRateInt16 = (short)rate;

			if (internalData.PaceCurrent != paceCurrentInt16)
			{
				AddEvent(parseResults, new EventPaceCurrent(parseResults.Second, parseResults.Millisecond, paceCurrentInt16));
				internalData.PaceCurrent = paceCurrentInt16;
			}

			if (internalData.PaceRate != paceRateInt16)
			{
				AddEvent(parseResults, new EventPaceRate(parseResults.Second, parseResults.Millisecond, paceRateInt16));
				internalData.PaceRate = paceRateInt16;
			}

			DiagnosticsWriteLine("Parser> Pace Event Element - {0} Current: {1} Rate: {2} Coded Type: {3} PaceState: {4} {5}", dateTimeStamp, current, rate, codedType, paceState, (XidCode)paceState);
        }

        /// <summary>
        /// Reads pacing current and rate from a value list whose layout depends on the decoder
        /// version. With v1 they are at indexes 0 and 1; with v2 they are at 1 and 2. For example,
        /// [5, 60, 70] with v2 gives current 60 and rate 70. At least three values are required for
        /// both versions, and other versions are ignored.
        /// </summary>
        private static void UpdatePaceStatus(ParseResults parseResults, IList<int> values, GenericPaceDecoder pace)
        {
            if (parseResults == null || values == null || values.Count < 3)
                return;

            var internalData = (InternalData)parseResults.InternalData[DictionaryKey.InternalData];

            int rawCurrent;
            int rawRate;

            switch (pace)
            {
                case GenericPaceDecoder.v1:
                    rawCurrent = 0;
                    rawRate = 1;
                    break;

                case GenericPaceDecoder.v2:
                    rawCurrent = 1;
                    rawRate = 2;
                    break;

                default: return;
            }

            var current = (short)values[rawCurrent];

            if (internalData.PaceCurrent != current)
            {
                AddEvent(parseResults, new EventPaceCurrent(parseResults.Second, parseResults.Millisecond, current));
                internalData.PaceCurrent = current;
            }

            var rate = (short)values[rawRate];

            if (internalData.PaceRate != rate)
            {
                AddEvent(parseResults, new EventPaceRate(parseResults.Second, parseResults.Millisecond, rate));
                internalData.PaceRate = rate;
            }
        }

        /// <summary>
        /// Any non-empty audio text sets HasAudio, even when no target file is configured. With a
        /// target, the text goes through a temp file that is deleted in finally, even if decoding
        /// throws.
        /// </summary>
        private void ProcessAudioElement(string data, ParseResults parseResults)
		{
			if (!string.IsNullOrEmpty(data))
			{
				parseResults.DefibConfig.HasAudio = true;

                if (parseResults.AudioFileTarget != null)
				{
					var extractedFile = SafeFileOperations.GetTempFileNameWithExtension(DefibParserResources.ProcessAudioElementTransferFileSuffix);
					try
					{
						File.WriteAllText(extractedFile, data);
						DecodeBase64File(extractedFile, parseResults.AudioFileTarget);
					}
					finally
					{
						SafeFileOperations.SilentDelete(extractedFile);
					}
				}
			}
		}

	    /// <summary>
	    /// Decodes the Base64 text file in 4096-byte reads, converting each read to a string and
	    /// appending its decoded bytes to output. A chunk shorter than the buffer logs a message to
	    /// the console, and each chunk must be valid Base64 on its own, or FromBase64String throws.
	    /// </summary>
	    private static void DecodeBase64File(string input, string output)
	    {
	        using (var reader = File.OpenRead(input))
	        using (var writer = File.OpenWrite(output))
	        {
	            var offset = 0;
	            const int byteReadMax = 4096;
	            var toBeConvertedBytesArray = new byte[byteReadMax];

	            int read;
	            while ((read = reader.Read(toBeConvertedBytesArray, offset, byteReadMax)) > 0)
	            {
	                if (read != byteReadMax)
	                {
	                    Console.WriteLine(string.Format(DefibParserResources.DecodeBase64FileErrorString,
	                        read,
	                        byteReadMax));
	                }

	                // Read bytes into a string
	                var base64String = Encoding.UTF8.GetString(toBeConvertedBytesArray, 0, read);

	                // De-serialize base64 to byte array
	                var base64Bytes = Convert.FromBase64String(base64String);
	                writer.Write(base64Bytes, 0, base64Bytes.Length);
	            }
	        }
	    }

	    #endregion [--Event Processing--]

        #region [--Helper Methods--]

        /// <summary>
        /// When the Events list is null, the event is dropped without notice.
        /// </summary>
        protected static void AddEvent(ParseResults parseResults, IEvent value)
        {
            if (parseResults.Events != null)
            {
                parseResults.Events.Add(value);
            }
        }

        /// <summary>
        /// When the Vitals list is null, the vital is dropped without notice.
        /// </summary>
        private static void AddVital(ParseResults parseResults, IVital value)
        {
            if (parseResults.Vitals != null) 
            {
	            parseResults.Vitals.Add(value);
            }
        }

		#endregion [--Helper Methods--]
    }
}
