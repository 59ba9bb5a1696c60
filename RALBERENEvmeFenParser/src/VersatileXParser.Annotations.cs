/*
 * One part of the parser's partial class. It reads the text and event code of a single annotation
 * element, dispatches on the code in one switch, and ends by writing a diagnostic line with the
 * text, the code and the code's name. Callers must set parseResults.Second and
 * parseResults.Millisecond for the element before the call, because every event built here copies
 * them when it is constructed. State that spans elements lives in the InternalData entry of
 * parseResults, so the calls must come in file order for the power snapshots, sync state, IBP zero
 * flags and pump times to come out right. A few cases read further fields through the same reader
 * or pass it to AccuMonitorParser, so it must be the reader for this element.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml.Linq;
using Newtonsoft.Json;
using SimpleInjector;
using static i;

// ReSharper disable PossibleLossOfFraction
// ReSharper disable PossibleMultipleEnumeration
// ReSharper disable UnusedParameter.Local



namespace RALBEREN.EvmeFen.Parser
{
    /// <summary>
    /// Event processor for ICS X-Series devices
    /// </summary>
    public partial class VersatileXParser : ParserExtended, IAnonymize, IDefibParser, IDefibParserExtended
    {
        #region Parsing

        /// <summary>
        /// Turns one annotation element into zero or more typed events on parseResults. The element's event
        /// code selects a case. Most cases add one event stamped with parseResults.Second and parseResults.Millisecond.
        /// Some also update the per-file InternalData state that later events read. Codes that are
        /// unknown or deliberately dropped go to IgnoreEvent and do not throw.
        /// </summary>
        internal virtual void ParseAnnotationEvtElement(ReaderObject reader, ParseResults parseResults)
        {
            // The text field is read as optional. It is only used in the diagnostic line written
            // after the switch.
            string textA = reader.Value<string>(eg(-2013781118), false);  

            // The event code is read as required, since every branch below depends on it.
            int eventCodeA = reader.Value<int>(eg(-2013781099), true);  

            // The "as" cast yields null if the entry is missing or of another type. Cases that
            // read or write internalData (power, battery, sync, IBP zero, ResQ pump) need an
            // InternalData to be stored here before parsing starts.
            var internalData = parseResults.InternalData[eg(-2013778075)] as InternalData;  
            // Every label casts an XidCode member to int, and C# rejects two labels with the same
            // constant value. Each numeric code therefore reaches at most one section. Any number
            // without a label, including one that is no XidCode member at all, reaches default.
            switch (eventCodeA)
            {
                #region LogMessages
                // Start: 1 = poweron
                case (int)XidCode.PowerUp:
                    {
                        // A power-up code is always reported as a cold start. The element carries
                        // no other start type that is read here.
                        AddEvent(parseResults, new EventPowerOn(parseResults.Second, parseResults.Millisecond, PowerUpType.ColdStart));
                        // Every section ends in break, because C# forbids falling from one
                        // non-empty section into the next. Shared handling is written as stacked
                        // labels over one block, as in the dropped-code groups further down.
                        break;
                    }

                // Battery Status: 2 = LOW BATT
                case (int)XidCode.LowBattery:
                    {
                        // The state is updated before the event is built, so the event carries the
                        // new battery status together with the last known AC status.
                        internalData.BatteryStatus = BatteryStatus.LowBattery;
                        // Each power status event is a full snapshot of AC and battery state, not
                        // a delta. The AC value comes from whichever AC code was seen last.
                        AddEvent(parseResults, new EventPowerStatus(parseResults.Second, parseResults.Millisecond,
                                                          internalData.AcStatus, //show the ac status
                                                          internalData.BatteryStatus));
                        break;
                    }

                // Shutdown warn: 3 = LOG_SHUTDOWN_PENDING
                case (int)XidCode.ShutdownWarning:
                    {
                        // Device-state codes such as this one build an EventDefibState from the
                        // code alone. Nothing else is read from the element and InternalData is
                        // not touched, so these cases do not depend on earlier elements.
                        AddEvent(parseResults, new EventDefibState(parseResults.Second, parseResults.Millisecond, DefibState.ShutdownWarn));
                        break;
                    }

                // Line Status: 4 = LOG_AC_POWER, 5 = LOG_BATTERY_POWER
                case (int)XidCode.LogAcPower:
                    {
                        // AC state is kept across elements. Later battery events repeat this value
                        // until another AC code changes it.
                        internalData.AcStatus = AcStatus.Connected;
                        // With an earlier LowBattery element and no battery code since, this
                        // snapshot reads (Connected, LowBattery): the battery half carries over
                        // from that earlier element.
                        AddEvent(parseResults, new EventPowerStatus(parseResults.Second, parseResults.Millisecond,
                                                          internalData.AcStatus,
                                                          internalData.BatteryStatus));
                        break;
                    }
                // Battery-power means AC has gone. The battery status is left as it was and is
                // repeated in the event.
                case (int)XidCode.LogBatteryPower:
                    {
                        // Only the AC half of the tracked state changes here. The codes
                        // LogAcPower, BatteryRemoved and LogBatteryPower in that order give the
                        // snapshots (Connected, previous), then (Connected, NotIn), then
                        // (NotConnected, NotIn).
                        internalData.AcStatus = AcStatus.NotConnected;
                        AddEvent(parseResults, new EventPowerStatus(parseResults.Second, parseResults.Millisecond,
                                                          internalData.AcStatus,
                                                          internalData.BatteryStatus));
                        break;
                    }

                // Battery Status: 6 = LOG_BATTERY_INSTALLED, 7 = LOG_BATTERY_REMOVED
                case (int)XidCode.BatteryInstalled:
                    {
                        // Setting the state before AddEvent keeps the snapshot consistent with
                        // this element. Swapping the two lines would report the previous battery
                        // status.
                        internalData.BatteryStatus = BatteryStatus.In;
                        AddEvent(parseResults, new EventPowerStatus(parseResults.Second, parseResults.Millisecond,
                                                          internalData.AcStatus,
                                                          internalData.BatteryStatus));
                        break;
                    }
                // Mirrors the installed case: the status is written first, then the snapshot is
                // built from it.
                case (int)XidCode.BatteryRemoved:
                    {
                        internalData.BatteryStatus = BatteryStatus.NotIn;
                        AddEvent(parseResults, new EventPowerStatus(parseResults.Second, parseResults.Millisecond,
                                                          internalData.AcStatus,
                                                          internalData.BatteryStatus));
                        break;
                    }

                // Battery Status: 8 = LOG_BATT_SYSTEM_ERROR
                case (int)XidCode.BatterySystemError:
                    {
                        // Faults and warnings such as this one replace the tracked battery status
                        // outright. Only the latest status is kept, so a later BatteryInstalled or
                        // LowBattery code overwrites it, and the AC events in between repeat
                        // Fault.
                        internalData.BatteryStatus = BatteryStatus.Fault;
                        AddEvent(parseResults, new EventPowerStatus(parseResults.Second, parseResults.Millisecond,
                                                          internalData.AcStatus,
                                                          internalData.BatteryStatus));
                        break;
                    }

                // Battery Status: 9 = LOG_BATT_CALIBRATION_WARN
                case (int)XidCode.BatteryCalibrationRequired:
                    {
                        internalData.BatteryStatus = BatteryStatus.CalibrationRequired;
                        AddEvent(parseResults, new EventPowerStatus(parseResults.Second, parseResults.Millisecond,
                                                          internalData.AcStatus,
                                                          internalData.BatteryStatus));
                        break;
                    }

                // Battery Status: 10 = LOG_BATT_I2C_ERROR
                case (int)XidCode.BatteryI2CError:
                    {
                        // An I2C error is stored as CommunicationFailure. A status of In, for
                        // example, becomes CommunicationFailure until the next battery code
                        // arrives.
                        internalData.BatteryStatus = BatteryStatus.CommunicationFailure;
                        AddEvent(parseResults, new EventPowerStatus(parseResults.Second, parseResults.Millisecond,
                                                          internalData.AcStatus,
                                                          internalData.BatteryStatus)); 
                        break;
                    }

				// Battery Status: 343 = BATT_SELFTEST_FAIL
                case (int)XidCode.BatterySelfTestFailure:
                    {
                        // The self-test failure follows the same state-then-snapshot pattern as
                        // the other battery codes, so it too changes the battery status that later
                        // AC events repeat.
                        internalData.BatteryStatus = BatteryStatus.SelfTestFailure;
                        AddEvent(parseResults, new EventPowerStatus(parseResults.Second, parseResults.Millisecond,
                                                          internalData.AcStatus,
                                                          internalData.BatteryStatus));
                        break;
                    }

                // This case emits only a device state event and leaves the tracked power state
                // untouched.
                case (int)XidCode.DefibServiceLogCleared:
                    {
                        AddEvent(parseResults, new EventDefibState(parseResults.Second, parseResults.Millisecond, DefibState.ServiceLogCleared));
                        break;
                    }

                // Mode: 11 = LOG_PATIENT_MODE_NEW
                case (int)XidCode.PatientModeNew:
                    {
                        // Patient-mode codes only emit an event. The mode is not stored in
                        // InternalData, so nothing later in this method reads it.
                        AddEvent(parseResults, new EventPatientMode(parseResults.Second, parseResults.Millisecond, PatientMode.New));
                        break;
                    }

                // Mode: 364 = LOG_PATIENT_MODE_ADULT
                case (int)XidCode.PatientModeAdult:
                    {
                        AddEvent(parseResults, new EventPatientMode(parseResults.Second, parseResults.Millisecond, PatientMode.Adult));
                        break;
                    }

                // Mode: 366 = LOG_PATIENT_MODE_NEONATE
                case (int)XidCode.PatientModeNeonate:
                    {
                        AddEvent(parseResults, new EventPatientMode(parseResults.Second, parseResults.Millisecond,PatientMode.Neonate));
                        break;
                    }

                // Mode: 365 = LOG_PATIENT_MODE_PEDIATRIC
                case (int)XidCode.PatientModePediatric:
                    {
                        AddEvent(parseResults, new EventPatientMode(parseResults.Second, parseResults.Millisecond,
                                                          PatientMode.Pediatric));
                        break;
                    }

                // Button: 16 = LOG_BUTTON_SHORT
                case (int)XidCode.ButtonShort:
                    {
                        // The short-press code gives a DefibState event. The key-stroke hang-up
                        // code next uses the same event type with a different state.
                        AddEvent(parseResults, new EventDefibState(parseResults.Second, parseResults.Millisecond, DefibState.ButtonShort));
                        break;
                    }

				// Key stroke: 342 = KEY STROKE-HANGUP
                case (int)XidCode.ButtonShortShorted:
                    {
                        // The key-stroke hang-up code is reported as a keypad self-test failure,
                        // not as a button event.
                        AddEvent(parseResults, new EventDefibState(parseResults.Second, parseResults.Millisecond, DefibState.KeypadSelfTestFailure));
                        break;
                    }

                // State: 17 = LOG_PARAM_DEFAULT_RESTORE
                case (int)XidCode.AllParameterDefaultsRestored:
                    {
                        // Restoring all parameters and restoring a single parameter map to two
                        // distinct DefibState values, so the two codes produce different events.
                        AddEvent(parseResults, new EventDefibState(parseResults.Second, parseResults.Millisecond,
                                                         DefibState.AllParameterDefaultsRestored));
                        break;
                    }

                // State: 18 = LOG_SINGLE_PARAM_DEFAULT_RESTORE
                case (int)XidCode.ParameterDefaultsRestored:
                    {
                        AddEvent(parseResults, new EventDefibState(parseResults.Second, parseResults.Millisecond,
                                                         DefibState.ParameterDefaultRestored));
                        break;
                    }

                // State: 19 = LOG_NEW_TIME_CLOCK
                case (int)XidCode.TimeChanged:
                    {
                        // The time stamp is taken from parseResults as for every other event. This
                        // method does not adjust it for the clock change it reports.
                        AddEvent(parseResults, new EventDefibState(parseResults.Second, parseResults.Millisecond, DefibState.TimeChange));
                        break;
                    }

                // State: 20 = LOG_TIME_CLOCK_RESET
                case (int)XidCode.TimeReset:
                    {
                        AddEvent(parseResults, new EventDefibState(parseResults.Second, parseResults.Millisecond, DefibState.TimeReset));
                        break;
                    }

                // State: 21 = LOG_PARAM_SET
                case (int)XidCode.ParameterUpdate:
                    {
                        AddEvent(parseResults, new EventDefibState(parseResults.Second, parseResults.Millisecond, DefibState.ParameterUpdate));
                        break;
                    }

                // State: 22 = LOG_REMOTE_CMD_REJECTED
                case (int)XidCode.RemoteCmdRejected:
                    {
                        // A rejected remote command is reported under the broader CommandFailure
                        // state.
                        AddEvent(parseResults, new EventDefibState(parseResults.Second, parseResults.Millisecond, DefibState.CommandFailure));
                        break;
                    }

                // State: 23 = LOG_EXT_MEMORY_FULL
                case (int)XidCode.ExtendedMemoryFull:
                    {
                        // A full extended memory is reported as LogFull.
                        AddEvent(parseResults, new EventDefibState(parseResults.Second, parseResults.Millisecond, DefibState.LogFull));
                        break;
                    }

                // State: 24 = LOG_ERASE_BOARD_DONE
                case (int)XidCode.LogBoardCleared:
                    {
                        // The board-erase code maps to LogCleared, a state separate from the
                        // ServiceLogCleared used for the service log code above.
                        AddEvent(parseResults, new EventDefibState(parseResults.Second, parseResults.Millisecond, DefibState.LogCleared));
                        break;
                    }

                // State: 334 = LOG_XFER_START
                case (int)XidCode.LogTransferBegin:
                    {
                        // Transfer begin, done and failed each map to their own DefibState value.
                        // This method does not pair them, so each arrives as a separate event.
                        AddEvent(parseResults, new EventDefibState(parseResults.Second, parseResults.Millisecond, DefibState.LogTransferBegin));
                        break;
                    }

				// State: 335 = LOG_DATA_TRANSFERRED
                case (int)XidCode.LogTransferred:
                    {
                        AddEvent(parseResults, new EventDefibState(parseResults.Second, parseResults.Millisecond, DefibState.LogTransferred));
                        break;
                    }

				// State: 368 = LOG_XFER_FAILED
                case (int)XidCode.LogTransferFailed:
                    {
                        AddEvent(parseResults, new EventDefibState(parseResults.Second, parseResults.Millisecond, DefibState.LogTransferFailed));
                        break;
                    }

                // State: 25 = PTR_OFFLINE
                case (int)XidCode.PrinterOffline:
                    {
                        // The printer offline, disabled, no-paper and platen-open codes all report
                        // through EventDefibState, not through component status events.
                        AddEvent(parseResults, new EventDefibState(parseResults.Second, parseResults.Millisecond, DefibState.PrinterOffline));
                        break;
                    }

                // State: 373 = LOG_PRINTER_DISABLED
                case (int)XidCode.PrinterDisabled:
                    {
                        AddEvent(parseResults, new EventDefibState(parseResults.Second, parseResults.Millisecond, DefibState.PrinterDisabled));
                        break;
                    }

                // State: 26 = PTR_NO_PAPER
                case (int)XidCode.PrinterNoPaper:
                    {
                        AddEvent(parseResults, new EventDefibState(parseResults.Second, parseResults.Millisecond, DefibState.PrinterNoPaper));
                        break;
                    }

				// State: 27 = PTR_PLATEN_OPEN
                case (int)XidCode.PrinterPlatenOpen:
                    {
                        AddEvent(parseResults, new EventDefibState(parseResults.Second, parseResults.Millisecond, DefibState.PrinterPlatenOpen));
                        break;
                    }

				// State: 321 = FLASH_PARAM_MISMATCH
                case (int)XidCode.FlashParameterMismatch:
                    {
                        AddEvent(parseResults, new EventDefibState(parseResults.Second, parseResults.Millisecond, DefibState.FlashParameterMismatch));
                        break;
                    }

				// State: 322 = SELFTEST_PASS
                case (int)XidCode.SelfTestPassed:
                    {
                        // SelfTestPassed and SelfTestFailed map to states of the same names.
                        // PdSelfTestFail further down also uses DefibState.SelfTestFailed, so
                        // those two codes give identical events.
                        AddEvent(parseResults, new EventDefibState(parseResults.Second, parseResults.Millisecond, DefibState.SelfTestPassed));
                        break;
                    }

				// State: 323 = SELFTEST_FAIL
                case (int)XidCode.SelfTestFailed:
                    {
                        AddEvent(parseResults, new EventDefibState(parseResults.Second, parseResults.Millisecond, DefibState.SelfTestFailed));
                        break;
                    }

				// State: 336 = AUDIO_CODEC_FAILURE
                case (int)XidCode.AudioCodecFailure:
                    {
                        // Each hardware failure code in this run maps one to one onto a DefibState
                        // member of similar name, with nothing read from the element.
                        AddEvent(parseResults, new EventDefibState(parseResults.Second, parseResults.Millisecond, DefibState.AudioCodecFailure));
                        break;
                    }

				// State: 337 = RTC_SET_FAILURE
                case (int)XidCode.RtcSetFailure:
                    {
                        AddEvent(parseResults, new EventDefibState(parseResults.Second, parseResults.Millisecond, DefibState.RtcSetFailure));
                        break;
                    }

				// State: 341 = PRINTER_SELF_TEST_FAIL
                case (int)XidCode.PrinterSelfTestFailure:
                    {
                        AddEvent(parseResults, new EventDefibState(parseResults.Second, parseResults.Millisecond, DefibState.PrinterSelfTestFailure));
                        break;
                    }

				// State: 351 = OSCILLATOR_DRIFT
                case (int)XidCode.OscillatorDrift:
                    {
                        AddEvent(parseResults, new EventDefibState(parseResults.Second, parseResults.Millisecond, DefibState.OscillatorDrift));
                        break;
                    }

				// State: 369 = LOG_LAST_POWER_OFF_EVENTS
                case (int)XidCode.LogLastPowerOffEvents:
                    {
                        // The last-power-off code reports a single state. Any events it refers to
                        // are not read here.
                        AddEvent(parseResults, new EventDefibState(parseResults.Second, parseResults.Millisecond, DefibState.LastPowerOffEvents));
                        break;
                    }

				// Power: 370 = LOG_FALSE_POWER_OFF
                case (int)XidCode.FalseOffState:
                    {
                        // Neither false-power code changes the tracked AC or battery status. Both
                        // only report a device state.
                        AddEvent(parseResults, new EventDefibState(parseResults.Second, parseResults.Millisecond, DefibState.FalsePowerOffSwitch));
                        break;
                    }

                // Power: 371 = LOG_FALSE_POWER_FAIL
                case (int)XidCode.FalsePowerFailureSignal:
                    {
                        AddEvent(parseResults, new EventDefibState(parseResults.Second, parseResults.Millisecond, DefibState.FalsePowerFailureSignal));
                        break;
                    }

				// State: 382 = LOG_FRAM_FAILURE
                case (int)XidCode.LogFramFailure:
                    {
                        AddEvent(parseResults, new EventDefibState(parseResults.Second, parseResults.Millisecond, DefibState.FramFailure));
                        break;
                    }

                // RecorderMode: 28 = LOG_RECORDER_ON
                case (int)XidCode.RecorderOn:
                    {
                        // Recorder on, off and fail use EventRecorderMode with the matching
                        // RecorderMode value.
                        AddEvent(parseResults, new EventRecorderMode(parseResults.Second, parseResults.Millisecond, RecorderMode.On));
                        break;
                    }

                // RecorderMode: 29 = LOG_RECORDER_OFF
                case (int)XidCode.RecorderOff:
                    {
                        AddEvent(parseResults, new EventRecorderMode(parseResults.Second, parseResults.Millisecond, RecorderMode.Off));
                        break;
                    }

                // RecorderMode: 30 = LOG_RECORDER_FAIL
                case (int)XidCode.RecorderFail:
                    {
                        AddEvent(parseResults, new EventRecorderMode(parseResults.Second, parseResults.Millisecond, RecorderMode.Failure));
                        break;
                    }

                // Patient Impedance: 31 = LOG_LA_LL_LEAD_IMP_FAULT, 32 = LOG_LA_LL_LEAD_GOOD
                case (int)XidCode.PadImpedanceOutOfRange:
                    {
                        // The flag is true for the out-of-range code and false for the in-range
                        // code. The source Pads tags both halves of the pair.
                        AddEvent(parseResults, new EventImpedanceFault(parseResults.Second, parseResults.Millisecond,
                                                             true,
                                                             ImpedanceFaultSource.Pads));
                        break;
                    }
                case (int)XidCode.PadImpedanceInRange:
                    {
                        AddEvent(parseResults, new EventImpedanceFault(parseResults.Second, parseResults.Millisecond,
                                                             false,
                                                             ImpedanceFaultSource.Pads));
                        break;
                    }

                // Patient Impedance: 33 = LOG_LA_LL_LEAD_IMP_FAULT, 34 = LOG_LA_LL_LEAD_GOOD
                case (int)XidCode.EcgLaLlImpedanceOutOfRange:
                    {
                        // The LA-LL pair is tagged EcgMultiLead, while the per-electrode fault
                        // codes further down name LA and LL as separate sources.
                        AddEvent(parseResults, new EventImpedanceFault(parseResults.Second, parseResults.Millisecond,
                                                             true,
                                                             ImpedanceFaultSource.EcgMultiLead));
                        break;
                    }
                case (int)XidCode.EcgLaLlImpedanceInRange:
                    {
                        AddEvent(parseResults, new EventImpedanceFault(parseResults.Second, parseResults.Millisecond,
                                                             false,
                                                             ImpedanceFaultSource.EcgMultiLead));
                        break;
                    }

                // EcgCableId: 35 = LOG_12_LEAD_CBL
                case (int) XidCode.DefibEcgCableId:
                    {
                        // The cable type is read from an optional field and mapped through
                        // GetEcgCableId. The same field name serves both cable codes. This case
                        // tags the result as a defibrillation cable.
                        int ecgCableTypeA = reader.Value<int>(eg(-2013771636), false);
                        // When the optional field is absent, ecgCableTypeA holds whatever
                        // reader.Value returns for a missing optional int, and GetEcgCableId maps
                        // that value like any other.
                        var ecgCableTypeE = GetEcgCableId(ecgCableTypeA);
                        
                        // CableType.Defib is fixed by this case, not read from the element.
                        AddEvent(parseResults, new EventEcgCableId(parseResults.Second, parseResults.Millisecond,
                                                         ecgCableTypeE, CableType.Defib));
                        break;
                    }


                // EcgCableId: 36 = LOG_15_LEAD_CBL
                case (int)XidCode.EcgCableId:
                    {
                        // Same field and mapping as the previous case. Here the result is tagged
                        // as an ECG cable.
                        int ecgCableD = reader.Value<int>(eg(-2013771636), false);
                        var ecgCableType = GetEcgCableId(ecgCableD);
                        
                        AddEvent(parseResults, new EventEcgCableId(parseResults.Second, parseResults.Millisecond,
                                                         ecgCableType, CableType.Ecg));
                        break;
                    }

                //No patient: 37 = LOG_NO_PATIENT_IMP_FAULT
				//No patient: 38 = LOG_NO_PATIENT_IMP_GOOD
                case (int)XidCode.NoPatientImpedanceOutOfRange:
                // Both no-patient codes share one branch and produce no event.
                case (int)XidCode.NoPatientImpedanceInRange:
                    {
                        // Decprecated just call IgnoreEvent()
                        IgnoreEvent(eventCodeA);
                        break;
                    }

                // Wrn status: 39 = LOG_WRN_IMP_FAULT, 40 = LOG_WRN_IMP_GOOD
                case (int)XidCode.RespirationImpedanceOutOfRange:
                    {
                        // Fault and good codes for the same source are paired. true marks the
                        // fault starting and false marks it clearing, so review can pair them into
                        // intervals.
                        AddEvent(parseResults, new EventImpedanceFault(parseResults.Second, parseResults.Millisecond,
                                                             true,
                                                             ImpedanceFaultSource.RespirationImpedance));
                        break;
                    }
                // The in-range code closes the interval that the out-of-range code opened, using
                // the same source value.
                case (int)XidCode.RespirationImpedanceInRange:
                    {
                        AddEvent(parseResults, new EventImpedanceFault(parseResults.Second, parseResults.Millisecond,
                                                             false,
                                                             ImpedanceFaultSource.RespirationImpedance));
                        break;
                    }

                // Wrn status: 41 = LOG_WRN_CMP_IMP_FAULT, 42 = LOG_WRN_CMP_IMP_GOOD
                case (int)XidCode.RespirationImpedanceLeadOutOfRange:
                    {
                        // The lead variant has its own source, RespirationImpedanceLead, so its
                        // intervals stay apart from the plain respiration impedance pair above.
                        AddEvent(parseResults, new EventImpedanceFault(parseResults.Second, parseResults.Millisecond,
                                                              true,
                                                              ImpedanceFaultSource.RespirationImpedanceLead));
                        break;
                    }
                case (int)XidCode.RespirationImpedanceLeadInRange:
                    {
                        AddEvent(parseResults, new EventImpedanceFault(parseResults.Second, parseResults.Millisecond,
                                                              false,
                                                              ImpedanceFaultSource.RespirationImpedanceLead));
                        break;
                    }

                
                 // Warn 43 = LOG_CMP_LEAD_CHANGE
                case (int)XidCode.LeadChange:
                    {
                        // A lead change is a component status on impedance respiration, not an
                        // impedance fault. It therefore has no true/false pairing.
                        AddEvent(parseResults, new EventComponentStatus(parseResults.Second, parseResults.Millisecond,
                                                              Component.ImpedanceRespiration,
                                                              ComponentStatus.LeadChange));
                        break;
                    }

                // Hardware: 324 = IMPEDANCE_SELFTEST_SHORT
                case (int)XidCode.ImpedanceState_Short:
                    {
                        // Impedance self-test results are electrode events for a single-lead ECG
                        // on the X-Series platform. The status and impedance values differ per
                        // case.
                        AddEvent(parseResults, new EventElectrode(parseResults.Second, parseResults.Millisecond,
                                                        ComponentStatus.ImpedanceShort,
                                                        ElectrodeType.EcgSingleLead,
                                                        PatientImpedance.Short,
                                                        ElectrodePlatform.XSeries));
                        break;
                    }

                // Hardware: 325 = IMPEDANCE_SELFTEST_NOT_CAL
                case (int)XidCode.ImpedanceState_NotCalibrated:
                    {
                        // NotCalibrated pairs ComponentStatus.ImpedanceNotCalibrated with
                        // PatientImpedance.NotCalibrated. All three self-test cases keep the
                        // electrode type and platform fixed.
                        AddEvent(parseResults, new EventElectrode(parseResults.Second, parseResults.Millisecond,
                                                        ComponentStatus.ImpedanceNotCalibrated,
                                                        ElectrodeType.EcgSingleLead,
                                                        PatientImpedance.NotCalibrated,
                                                        ElectrodePlatform.XSeries));
                        break;
                    }

                // Hardware: 326 = IMPEDANCE_SELFTEST_FAIL = OPTION_LA_LL_CAL_FAILURE
                case (int)XidCode.ImpedanceState_InternalFailure:
                    {
                        // The internal-failure case uses the generic ComponentStatus.Failure
                        // rather than an impedance-specific status.
                        AddEvent(parseResults, new EventElectrode(parseResults.Second, parseResults.Millisecond,
                                                        ComponentStatus.Failure,
                                                        ElectrodeType.EcgSingleLead,
                                                        PatientImpedance.InternalFailure,
                                                        ElectrodePlatform.XSeries));
                        break;
                    }

                // This ECG self-test code is reported as a device state, not as an electrode event
                // like the three impedance self-test cases above.
                case (int)XidCode.LogEcgSelfTestFailUcInCal:
                    {
                        AddEvent(parseResults, new EventDefibState(parseResults.Second, parseResults.Millisecond,
                                                         DefibState.EcgSelfTestFailed));
                        break;
                    }

                #region Single ECG Electrode

                // Hardware: 678 = LOG_LA_LL_FAULT
                case (int)XidCode.SingleEcgLeadLaFault:
                    {
                        // Per-electrode fault codes only ever report the fault as present (true).
                        // No matching clear code is handled for these electrodes.
                        AddEvent(parseResults, new EventImpedanceFault(parseResults.Second, parseResults.Millisecond,
                                                             true,
                                                             ImpedanceFaultSource.LA));
                        break;
                    }

                // Hardware: 679 = LOG_LA_LL_FAULT
                case (int)XidCode.SingleEcgLeadLlFault:
                    {
                        // Each per-electrode case differs only in its ImpedanceFaultSource value.
                        // Supporting another electrode takes a new case with its own source.
                        AddEvent(parseResults, new EventImpedanceFault(parseResults.Second, parseResults.Millisecond,
                                                             true,
                                                             ImpedanceFaultSource.LL));
                        break;
                    }

                // Hardware: 680 = LOG_LA_LL_FAULT
                case (int)XidCode.SingleEcgLeadRaFault:
                    {
                        AddEvent(parseResults, new EventImpedanceFault(parseResults.Second, parseResults.Millisecond,
                                                             true,
                                                             ImpedanceFaultSource.RA));
                        break;
                    }

                // Hardware: 681 = LOG_LA_LL_FAULT
                case (int)XidCode.SingleEcgLeadV1Fault:
                    {
                        AddEvent(parseResults, new EventImpedanceFault(parseResults.Second, parseResults.Millisecond,
                                                     true,
                                                     ImpedanceFaultSource.V1));
                        break;
                    }

                // Hardware: 682 = LOG_LA_LL_FAULT
                case (int)XidCode.SingleEcgLeadV2Fault:
                    {
                        AddEvent(parseResults, new EventImpedanceFault(parseResults.Second, parseResults.Millisecond,
                                                     true,
                                                     ImpedanceFaultSource.V2));
                        break;
                    }

                // Hardware: 683 = LOG_LA_LL_FAULT
                case (int)XidCode.SingleEcgLeadV3Fault:
                    {
                        // There is no range check across these codes: a number between two listed
                        // electrode codes that has no label of its own goes to default.
                        AddEvent(parseResults, new EventImpedanceFault(parseResults.Second, parseResults.Millisecond,
                                                     true,
                                                     ImpedanceFaultSource.V3));
                        break;
                    }

                // Hardware: 684 = LOG_LA_LL_FAULT
                case (int)XidCode.SingleEcgLeadV4Fault:
                    {
                        AddEvent(parseResults, new EventImpedanceFault(parseResults.Second, parseResults.Millisecond,
                                                         true,
                                                         ImpedanceFaultSource.V4));
                        break;
                    }

                // Hardware: 685 = LOG_LA_LL_FAULT
                case (int)XidCode.SingleEcgLeadV5Fault:
                    {
                        AddEvent(parseResults, new EventImpedanceFault(parseResults.Second, parseResults.Millisecond,
                                                             true,
                                                             ImpedanceFaultSource.V5));
                        break;
                    }

                // Hardware: 686 = LOG_LA_LL_FAULT
                case (int)XidCode.SingleEcgLeadV6Fault:
                    {
                        AddEvent(parseResults, new EventImpedanceFault(parseResults.Second, parseResults.Millisecond,
                                                             true,
                                                             ImpedanceFaultSource.V6));
                        break;
                    }

                // Hardware: 687 = LOG_LA_LL_FAULT
                case (int)XidCode.SingleEcgLeadC1Fault:
                    {
                        // The C-lead codes follow the same pattern as the V-leads above, with one
                        // source per code.
                        AddEvent(parseResults, new EventImpedanceFault(parseResults.Second, parseResults.Millisecond,
                                                             true,
                                                             ImpedanceFaultSource.C1));
                        break;
                    }

                // Hardware: 689 = LOG_LA_LL_FAULT
                case (int)XidCode.SingleEcgLeadC2Fault:
                    {
                        AddEvent(parseResults, new EventImpedanceFault(parseResults.Second, parseResults.Millisecond,
                                                             true,
                                                             ImpedanceFaultSource.C2));
                        break;
                    }

                // Hardware: 690 = LOG_LA_LL_FAULT
                case (int)XidCode.SingleEcgLeadC3Fault:
                    {
                        AddEvent(parseResults, new EventImpedanceFault(parseResults.Second, parseResults.Millisecond,
                                                             true,
                                                             ImpedanceFaultSource.C3));
                        break;
                    }

                // Hardware: 691 = LOG_LA_LL_FAULT
                case (int)XidCode.SingleEcgLeadC4Fault:
                    {
                        AddEvent(parseResults, new EventImpedanceFault(parseResults.Second, parseResults.Millisecond,
                                                             true,
                                                             ImpedanceFaultSource.C4));
                        break;
                    }

                // Hardware: 692 = LOG_LA_LL_FAULT
                case (int)XidCode.SingleEcgLeadC5Fault:
                    {
                        AddEvent(parseResults, new EventImpedanceFault(parseResults.Second, parseResults.Millisecond,
                             true,
                             ImpedanceFaultSource.C5));
                        break;
                    }

                // Hardware: 693 = LOG_LA_LL_FAULT
                case (int)XidCode.SingleEcgLeadC6Fault:
                    {
                        AddEvent(parseResults, new EventImpedanceFault(parseResults.Second, parseResults.Millisecond,
                                                             true,
                                                             ImpedanceFaultSource.C6));
                        break;
                    }

                #endregion

                #region EEG Electrode
                // ICU Electrode

                // Hardware: 700 = LOG_V_FAULT = 687
                case (int)XidCode.EegElectrodeV:
                    {
                        // The electrode codes in this region also report only the fault as
                        // present. Each one names its own impedance source.
                        AddEvent(parseResults, new EventImpedanceFault(parseResults.Second, parseResults.Millisecond,
                                                             true,
                                                             ImpedanceFaultSource.V));
                        break;
                    }

                // Hardware: 701 = LOG_C_FAULT = 693
                case (int)XidCode.EegElectrodeC:
                    {

                        // The EEG electrode codes use their own sources, V, C, L, F and R, which
                        // are separate from the single-lead sources such as V1 or C6.
                        AddEvent(parseResults, new EventImpedanceFault(parseResults.Second, parseResults.Millisecond,
                                                             true,
                                                             ImpedanceFaultSource.C));
                        break;
                    }

                // Hardware: 702 = LOG_L_FAULT = 679
                case (int)XidCode.EegElectrodeL:
                    {
                        AddEvent(parseResults, new EventImpedanceFault(parseResults.Second, parseResults.Millisecond,
                                                             true,
                                                             ImpedanceFaultSource.L));
                        break;
                    }

                // Hardware: 703 = LOG_F_FAULT = 680
                case (int)XidCode.EegElectrodeF:
                    {
                        AddEvent(parseResults, new EventImpedanceFault(parseResults.Second, parseResults.Millisecond,
                                                             true,
                                                             ImpedanceFaultSource.F));
                        break;
                    }

                // Hardware: 704 = LOG_R_FAULT = 678
                case (int)XidCode.EegElectrodeR:
                    {
                        AddEvent(parseResults, new EventImpedanceFault(parseResults.Second, parseResults.Millisecond,
                                                             true,
                                                             ImpedanceFaultSource.R));
                        break;
                    }
                #endregion

                // Hardware: 44 = LOG_TEMP_HALTED_FAIL
                case (int)XidCode.TempHaltedFail:
                    {
                        // A halted temperature reading is reported as a Failure of the whole
                        // temperature component, while the probe cases below name Probe1 or
                        // Probe2.
                        AddEvent(parseResults, new EventComponentStatus(parseResults.Second, parseResults.Millisecond,
                                                              Component.Temperature,
                                                              ComponentStatus.Failure));
                        break;
                    }

                // Temperature Module: 45 = LOG_TMP_IO_FAIL = LOG_TMP_I2C_FAIL, 46 = LOG_TMP_1_SHORT, 47 = LOG_TMP_2_SHORT
                //                     48 = LOG_TMP_1_FAIL, 49 = LOG_TMP_2_FAIL, 50 = LOG_TMP_MODULE_FAIL, 51 = LOG_NO_TMP_MOD, 52 = LOG_TMP_I2C_FAIL, 53 = LOG_TMP_CALIBRATION_ERR
                case (int)XidCode.TempModuleIoFail:
                // All temperature module codes in this group are dropped without an event.
                case (int)XidCode.TempShort:
                case (int)XidCode.TempProbe2Short:
                case (int)XidCode.TempProbe1Failure:
                case (int)XidCode.TempProbe2Failure:
                case (int)XidCode.TempModuleFailure:
                case (int)XidCode.TempModuleNotPresent:
                case (int)XidCode.TempModuleI2CFailure:
                case (int)XidCode.TempModuleCalibrationError:
                    {
                        // IgnoreEvent receives the code that actually arrived, not one value for
                        // the whole group.
                        IgnoreEvent(eventCodeA);
                        break;
                    }

                // Patient: 54 = LOG_Probe1_False, Component: 55 = LOG_Probe2_False
                case (int)XidCode.Probe1NotConnected:
                    {
                        // A probe reported as not connected is mapped to a Short status on that
                        // probe.
                        AddEvent(parseResults, new EventComponentStatus(parseResults.Second, parseResults.Millisecond,
                                                              Component.TemperatureProbe1,
                                                              ComponentStatus.Short));
                        break;
                    }
                case (int)XidCode.Probe2NotConnected:
                    {
                        AddEvent(parseResults, new EventComponentStatus(parseResults.Second, parseResults.Millisecond,
                                                              Component.TemperatureProbe2,
                                                              ComponentStatus.Short));
                        break;
                    }

                
                // Probe failure codes map to Failure. That is distinct from the Short used for the
                // probe-false codes and from the SelfTestFailure used for the temperature
                // self-test code.
                case (int)XidCode.Probe1Failure:
                    {
                        AddEvent(parseResults, new EventComponentStatus(parseResults.Second, parseResults.Millisecond,
                                                              Component.TemperatureProbe1,
                                                              ComponentStatus.Failure));
                        break;
                    }
                case (int)XidCode.Probe2Failure:
                    {
                        AddEvent(parseResults, new EventComponentStatus(parseResults.Second, parseResults.Millisecond,
                                                              Component.TemperatureProbe2,
                                                              ComponentStatus.Failure));
                        break;
                    }

                // Removed maps to Disconnected and the matching connect code to Connected, so each
                // probe has a pair of statuses for unplugging and plugging in.
                case (int)XidCode.TempProbe1Removed:
                    {
                        AddEvent(parseResults, new EventComponentStatus(parseResults.Second, parseResults.Millisecond,
                                                              Component.TemperatureProbe1,
                                                              ComponentStatus.Disconnected));
                        break;
                    }
                case (int)XidCode.TempProbe1Connected:
                    {
                        AddEvent(parseResults, new EventComponentStatus(parseResults.Second, parseResults.Millisecond,
                                                              Component.TemperatureProbe1,
                                                              ComponentStatus.Connected));
                        break;
                    }
                 
                // Patient: 54 = LOG_Probe1_False, Component: 55 = LOG_Probe2_False
                // this is quite confusing as the underlying xid is LOG_TMP1_PROBE_MISSING, (not the same as PROBE_NOT_CONNECTED)
                // and it is not repeated...
                case (int)XidCode.TempProbe1NotConnected:
                    {
                        // This maps to NotConnected, which is a different status from the Short
                        // used for the probe-false codes above.
                        AddEvent(parseResults, new EventComponentStatus(parseResults.Second, parseResults.Millisecond,
                                                               Component.TemperatureProbe1,
                                                               ComponentStatus.NotConnected));
                        break;
                    }

               case (int)XidCode.TempProbe2Removed:
                    {
                        AddEvent(parseResults, new EventComponentStatus(parseResults.Second, parseResults.Millisecond,
                                                              Component.TemperatureProbe2,
                                                              ComponentStatus.Disconnected));
                        break;
                    }
                case (int)XidCode.TempProbe2Connected:
                    {
                        AddEvent(parseResults, new EventComponentStatus(parseResults.Second, parseResults.Millisecond,
                                                              Component.TemperatureProbe2,
                                                              ComponentStatus.Connected));
                        break;
                    }

                // this is quite confusing as the underlying xid is LOG_TMP2_PROBE_MISSING (not the same as PROBE_NOT_CONNECTED)
                case (int)XidCode.TempProbe2NotConnected:
                    {
                        AddEvent(parseResults, new EventComponentStatus(parseResults.Second, parseResults.Millisecond,
                            Component.TemperatureProbe2,
                            ComponentStatus.NotConnected));
                        break;
                    }

                 // Hardware: 347 = TEMPERATURE_SELFTEST_FAIL. The actual XID: TEMPERATURE_INTERNAL_FAILURE,  OPTION_TEMP_INT_FAILURE
                 case (int)XidCode.TemperatureSelfTestFail:
                    {
                        // The self-test failure is reported on Component.Temperature, not on
                        // either probe.
                        AddEvent(parseResults, new EventComponentStatus(parseResults.Second, parseResults.Millisecond,
                                                              Component.Temperature,
                                                              ComponentStatus.SelfTestFailure));
                        break;
                    }

                
                // The general IBP failure is reported against Component.Ibp, the whole module,
                // while the channel cases below use Ibp1 to Ibp3.
                case (int)XidCode.IBPFailure:
                    {
                        AddEvent(parseResults, new EventComponentStatus(parseResults.Second, parseResults.Millisecond,
                                                              Component.Ibp,
                                                              ComponentStatus.Failure));
                        break;
                    }

                // These IBP internal and calibration codes are dropped. Only the general IBP
                // failure above produces an event.
                case (int)XidCode.IBPInternalFailure:
                case (int)XidCode.IBPSerialFlashFail:
                case (int)XidCode.IBPSoftwareFail:
                case (int)XidCode.IBPCalibrationWarning:
                case (int)XidCode.IBPAdcCalibrationError:
                case (int)XidCode.IBPCalibration34Error:
                case (int)XidCode.IBPCalibration1Error:
                case (int)XidCode.IBPCalibration2Error:
                case (int)XidCode.IBPS101Timeout:
                case (int)XidCode.IBPUnknownResponse:
                    {
                        // The internal, flash, software, calibration, timeout and unknown-response
                        // codes all reach this single IgnoreEvent call.
                        IgnoreEvent(eventCodeA);
                        break;
                    }

                // IBP channel-false codes map to Short, matching the temperature probe-false
                // handling.
                case (int)XidCode.IBPChannel1False:
                    {
                        AddEvent(parseResults, new EventComponentStatus(parseResults.Second, parseResults.Millisecond,
                                                              Component.Ibp1,
                                                              ComponentStatus.Short));
                        break;
                    }

                case (int)XidCode.IBPChannel2False:
                    {
                        AddEvent(parseResults, new EventComponentStatus(parseResults.Second, parseResults.Millisecond,
                                                              Component.Ibp2,
                                                              ComponentStatus.Short));
                        break;
                    }
                
                case (int)XidCode.IBPChannel3False:
                    {
                        AddEvent(parseResults, new EventComponentStatus(parseResults.Second, parseResults.Millisecond,
                                                              Component.Ibp3,
                                                              ComponentStatus.Short));
                        break;
                    }

                // Channel fail codes map to CircuitFailure, distinct from the generic Failure used
                // for the module-wide IBP failure.
                case (int)XidCode.IBPChannel1Fail:
                    {
                        AddEvent(parseResults, new EventComponentStatus(parseResults.Second, parseResults.Millisecond,
                                                              Component.Ibp1,
                                                              ComponentStatus.CircuitFailure));
                        break;
                    }

                case (int)XidCode.IBPChannel2Fail:
                    {
                        AddEvent(parseResults, new EventComponentStatus(parseResults.Second, parseResults.Millisecond,
                                                              Component.Ibp2,
                                                              ComponentStatus.CircuitFailure));
                        break;
                    }

                case (int)XidCode.IBPChannel3Fail:
                    {
                        AddEvent(parseResults, new EventComponentStatus(parseResults.Second, parseResults.Millisecond,
                                                              Component.Ibp3,
                                                              ComponentStatus.CircuitFailure));
                        break;
                    }

                case (int)XidCode.IBPZeroed1:
                    {
                        // The per-lead zero status is stored so later readings can tell whether
                        // the channel has been zeroed.
                        internalData.InvasiveBloodPressureZeroStatuses[(short)LeadType.I] = ZeroStatus.Zeroed;

                        // The channel argument is zero-based (0, 1, 2 for leads 1 to 3), while the
                        // stored status is indexed by the LeadType value.
                        AddEvent(parseResults, new EventIbpZero(parseResults.Second, parseResults.Millisecond, ZeroStatus.Zeroed, 0));
                        break;
                    }

                case (int)XidCode.IBPZeroed2:
                    {
                        // LeadType.II indexes the same zero-status store as the case above. The
                        // store is written before the event is built, but the event does not read
                        // it.
                        internalData.InvasiveBloodPressureZeroStatuses[(short)LeadType.II] = ZeroStatus.Zeroed;
                        
                        // Channel index 1 here corresponds to Lead2.
                        AddEvent(parseResults, new EventIbpZero(parseResults.Second, parseResults.Millisecond, ZeroStatus.Zeroed, 1));
                        break;
                    }

                case (int)XidCode.IBPZeroed3:
                    {
                        // No code in this switch resets these statuses, so writing Zeroed again
                        // for a lead leaves the store unchanged.
                        internalData.InvasiveBloodPressureZeroStatuses[(short)LeadType.III] = ZeroStatus.Zeroed;
                        
                        // Channel index 2 here corresponds to Lead3.
                        AddEvent(parseResults, new EventIbpZero(parseResults.Second, parseResults.Millisecond, ZeroStatus.Zeroed, 2));
                        break;
                    }

                // IBP channel connection codes use the same Disconnected, Connected and
                // NotConnected set as the temperature probes.
                case (int)XidCode.IBPChannel1Disconnected:
                    {
                        AddEvent(parseResults, new EventComponentStatus(parseResults.Second, parseResults.Millisecond,
                                                              Component.Ibp1,
                                                              ComponentStatus.Disconnected));
                        break;
                    }

                case (int)XidCode.IBPChannel1Connected:
                    {
                        AddEvent(parseResults, new EventComponentStatus(parseResults.Second, parseResults.Millisecond,
                                                              Component.Ibp1,
                                                              ComponentStatus.Connected));
                        break;
                    }

                case (int)XidCode.IBPChannel1NotConnected:
                    {
                        AddEvent(parseResults, new EventComponentStatus(parseResults.Second, parseResults.Millisecond,
                                                              Component.Ibp1,
                                                              ComponentStatus.NotConnected));
                        break;
                    }

                case (int)XidCode.IBPChannel2Disconnected:
                    {
                        AddEvent(parseResults, new EventComponentStatus(parseResults.Second, parseResults.Millisecond,
                                                              Component.Ibp2,
                                                              ComponentStatus.Disconnected));
                        break;
                    }

                case (int)XidCode.IBPChannel2Connected:
                    {
                        AddEvent(parseResults, new EventComponentStatus(parseResults.Second, parseResults.Millisecond,
                                                              Component.Ibp2,
                                                              ComponentStatus.Connected));
                        break;
                    }

                case (int)XidCode.IBPChannel2NotConnected:
                    {
                        AddEvent(parseResults, new EventComponentStatus(parseResults.Second, parseResults.Millisecond,
                                                              Component.Ibp2,
                                                              ComponentStatus.NotConnected));
                        break;
                    }

                case (int)XidCode.IBPChannel3Disconnected:
                    {
                        AddEvent(parseResults, new EventComponentStatus(parseResults.Second, parseResults.Millisecond,
                                                              Component.Ibp3,
                                                              ComponentStatus.Disconnected));
                        break;
                    }

                case (int)XidCode.IBPChannel3Connected:
                    {
                        AddEvent(parseResults, new EventComponentStatus(parseResults.Second, parseResults.Millisecond,
                                                              Component.Ibp3,
                                                              ComponentStatus.Connected));
                        break;
                    }

                case (int)XidCode.IBPChannel3NotConnected:
                    {
                        AddEvent(parseResults, new EventComponentStatus(parseResults.Second, parseResults.Millisecond,
                                                              Component.Ibp3,
                                                              ComponentStatus.NotConnected));
                        break;
                    }

                // Hardware: 346 = IBP_SELFTEST_FAIL
                case (int)XidCode.IbpSelfTestFail:
                    {
                        // The IBP self-test failure is attributed to the module as a whole, like
                        // the general IBP failure above.
                        AddEvent(parseResults, new EventComponentStatus(parseResults.Second, parseResults.Millisecond,
                                                              Component.Ibp,
                                                              ComponentStatus.SelfTestFailure));
                        break;
                    }

                // NIBPmodeOn = 104, NIBPmodeOff = 105, NIBPmodeFail = 106, NIBPmodeCommFail = 107, NIBPmodeReading = 108, NIBPmodeReadPending = 109, NIBPmodeReadStart = 110, NIBPmodeReadStop = 111
                // VSS NIBP - For now, we cannot use a descripton of the log ids as the VSS is different. Here, they are hard coded...
                // The same VOID XIDs though...
                case (int)XidCode.NIBPMesssageModeOn:
                    {
                        // NIBP mode codes build EventNibpMode values rather than component status
                        // events, and each case fixes one NibpMode member.
                        AddEvent(parseResults, new EventNibpMode(parseResults.Second, parseResults.Millisecond,
                                                       NibpMode.On));
                        break;
                    }

                case (int)XidCode.NIBPMessageModeOff:
                    {
                        AddEvent(parseResults, new EventNibpMode(parseResults.Second, parseResults.Millisecond,
                                                       NibpMode.Off));
                        break;
                    }

                case (int)XidCode.NIBPMessageModeFail:
                    {
                        AddEvent(parseResults, new EventNibpMode(parseResults.Second, parseResults.Millisecond,
                                                       NibpMode.Failure));
                        break;
                    }

                case (int)XidCode.NIBPMessageModeCommunicationError:
                    {
                        AddEvent(parseResults, new EventNibpMode(parseResults.Second, parseResults.Millisecond,
                                                       NibpMode.CommunicationsFailure));
                        break;
                    }

                // Reading, pending, started and stopped are the NIBP cycle codes that produce
                // events. The connected-to-done progress codes further down are dropped.
                case (int)XidCode.NIBPMessageModeReading:
                    {
                        AddEvent(parseResults, new EventNibpMode(parseResults.Second, parseResults.Millisecond,
                                                       NibpMode.Reading));
                        break;
                    }

                case (int)XidCode.NIBPMessageModeReadingPending:
                    {
                        AddEvent(parseResults, new EventNibpMode(parseResults.Second, parseResults.Millisecond,
                                                       NibpMode.ReadingPending));
                        break;
                    }

                case (int)XidCode.NIBPMessageModeReadingStarted:
                    {
                        AddEvent(parseResults, new EventNibpMode(parseResults.Second, parseResults.Millisecond,
                                                       NibpMode.ReadingStarted));
                        break;
                    }

                case (int)XidCode.NIBPMessageModeReadingStopped:
                    {
                        AddEvent(parseResults, new EventNibpMode(parseResults.Second, parseResults.Millisecond,
                                                       NibpMode.ReadingStopped));
                        break;
                    }
                
                // Low compressor voltage is reported as NibpMode.LowVoltage.
                case (int)XidCode.NIBPMessageModeLowCompressorVoltage:
                    {
                        AddEvent(parseResults, new EventNibpMode(parseResults.Second, parseResults.Millisecond,
                                                       NibpMode.LowVoltage));
                        break;
                    }

                // NIBP: 112 = NIBP_CONNECTED
                // NIBP: 113 = NIBP_DISCONNECTED - replaced by NIBP_IDLE
                // NIBP: 114 = NIBP_IDLE
                // NIBP: 115 = NIBP_ARMED
                // NIBP:  	116=	NIBP_PNEUTRACK_STARTING,
				// NIBP:  	117=	NIBP_MEASURING,
				// NIBP:  	118=	NIBP_DEFLATING,
				// NIBP:  	119=	NIBP_DONE_READING,
                case (int)XidCode.NIBPMessageModeConnected:
                // The NIBP cycle-progress codes from connected through done-reading are dropped.
                // Only mode changes and faults become events.
                case (int)XidCode.NIBPMessageModeDisconnected:
                case (int)XidCode.NIBPMessageModeIdle:
                case (int)XidCode.NIBPMessageModeArmed:
                case (int)XidCode.NIBPMessageModePneuTrackStarting:
                case (int)XidCode.NIBPMessageModeMeasuring:
                case (int)XidCode.NIBPMessageModeDeflating:
                case (int)XidCode.NIBPMessageModeReadingDone:
                    {
                        // One IgnoreEvent call serves all eight progress codes stacked above it.
                        IgnoreEvent(eventCodeA);
                        break;
                    }

                // Calibration check to do and check done map to CalibrationCheck and
                // CalibrationCheckComplete, so the two ends of a check give different events.
                case (int)XidCode.NIBPMessageModeCalibrationCheckToDo:
                    {
                        AddEvent(parseResults, new EventNibpMode(parseResults.Second, parseResults.Millisecond,
                                                       NibpMode.CalibrationCheck));
                        break;
                    }
                    
                case (int)XidCode.NIBPMessageModeDeviceStatus:
                    {
                        AddEvent(parseResults, new EventNibpMode(parseResults.Second, parseResults.Millisecond,
                                                       NibpMode.DeviceStatus));
                        break;
                    }

                // From here each specific NIBP fault code has its own NibpMode member. The generic
                // fault code after them is dropped.
                case (int)XidCode.NIBPMessageModeCuffBlock:
                    {
                        AddEvent(parseResults, new EventNibpMode(parseResults.Second, parseResults.Millisecond,
                                                       NibpMode.CuffBlock));
                        break;
                    }

                case (int)XidCode.NIBPMessageModeOverPressure:
                    {
                        AddEvent(parseResults, new EventNibpMode(parseResults.Second, parseResults.Millisecond,
                                                       NibpMode.OverPressure));
                        break;
                    }

                case (int)XidCode.NIBPMessageModeAirLeak:
                    {
                        AddEvent(parseResults, new EventNibpMode(parseResults.Second, parseResults.Millisecond,
                                                       NibpMode.AirLeak));
                        break;
                    }

                case (int)XidCode.NIBPMessageModeHostError:
                    {
                        AddEvent(parseResults, new EventNibpMode(parseResults.Second, parseResults.Millisecond,
                                                       NibpMode.HostError));
                        break;
                    }

                case (int)XidCode.NIBPMessageModeWeakPulse:
                    {
                        AddEvent(parseResults, new EventNibpMode(parseResults.Second, parseResults.Millisecond,
                                                       NibpMode.WeakPulse));
                        break;
                    }

                case (int)XidCode.NIBPMessageModeEquipmentCheck:
                    {
                        AddEvent(parseResults, new EventNibpMode(parseResults.Second, parseResults.Millisecond,
                                                       NibpMode.EquipmentCheck));
                        break;
                    }

                case (int)XidCode.NIBPMessageModeAmbientTempOutOfRange:
                    {
                        AddEvent(parseResults, new EventNibpMode(parseResults.Second, parseResults.Millisecond,
                                                       NibpMode.AmbientTemperatureOutOfRange));
                        break;
                    }

                case (int)XidCode.NIBPMessageModeArtifact:
                    {
                        AddEvent(parseResults, new EventNibpMode(parseResults.Second, parseResults.Millisecond,
                                                       NibpMode.Artifact));
                        break;
                    }

                // Neonate detection is reported as an NIBP mode, separate from the patient-mode
                // codes near the top of the switch.
                case (int)XidCode.NIBPMessageModeNeonateDetected:
                    {
                        AddEvent(parseResults, new EventNibpMode(parseResults.Second, parseResults.Millisecond,
                                                       NibpMode.NeonateDetected));
                        break;
                    }

                // The generic NIBP fault code is dropped, while the specific NIBP fault codes
                // above are reported.
                case (int)XidCode.NIBPMessageModeFault:
                    {
                        IgnoreEvent(eventCodeA);
                        break;
                    }

                // Hardware: 344 = NIBP_SELFTEST_FAIL
                case (int)XidCode.NibpSelfTestFail:
                    {
                        // The NIBP self-test failure uses the NIBP mode event, unlike the IBP and
                        // temperature self-test failures, which are component statuses.
                        AddEvent(parseResults, new EventNibpMode(parseResults.Second, parseResults.Millisecond,
                                                       NibpMode.SelfTestFailure));
                        break;
                    }

                // Hardware: 379 = NIBP_CALIBRATION_CHECK_DONE
                case (int)XidCode.NIBPMessageModeCalibrationCheckDone:
                    {
                        AddEvent(parseResults, new EventNibpMode(parseResults.Second, parseResults.Millisecond,
                                                       NibpMode.CalibrationCheckComplete));
                        break;
                    }
                // SpO2 Status: 132 = LOG_SPO2_ON, 133 = LOG_SPO2_OFF
                case (int)XidCode.SpO2On:
                    {
                        // SpO2 cases build EventComponentStatus with Component.Spo2. The
                        // exceptions are the license and unsupported-probe codes, which name SpCo
                        // or SpMet.
                        AddEvent(parseResults, new EventComponentStatus(parseResults.Second, parseResults.Millisecond,
                            Component.Spo2,
                            ComponentStatus.On));
                        break;
                    }

                case (int)XidCode.SpO2Off:
                    {
                        AddEvent(parseResults, new EventComponentStatus(parseResults.Second, parseResults.Millisecond,
                            Component.Spo2,
                            ComponentStatus.Off));
                        break;
                    }

                // SpO2 Status: 134 = LOG_SPO2_FAIL = LOG_SPO2_HW_FAIL
                case (int)XidCode.SpO2Failure:
                    {
                        AddEvent(parseResults, new EventComponentStatus(parseResults.Second, parseResults.Millisecond,
                            Component.Spo2,
                            ComponentStatus.Failure));
                        break;
                    }

                // SpO2 Status: 135 = LOG_SPO2_COMM_FAIL
                case (int)XidCode.SpO2CommunicationsFailure:
                    {
                        AddEvent(parseResults, new EventComponentStatus(parseResults.Second, parseResults.Millisecond,
                            Component.Spo2,
                            ComponentStatus.CommunicationsFailure));
                        break;
                    }

                // SpO2 Status: 145 = LOG_SPO2_SELFTEST_FAIL
                case (int)XidCode.SpO2SelfTestFailure:
                    {
                        AddEvent(parseResults, new EventComponentStatus(parseResults.Second, parseResults.Millisecond,
                            Component.Spo2,
                            ComponentStatus.SelfTestFailure));
                        break;
                    }

                // SpO2 Status: 136 = LOG_SPO2_NOISE_CHECK_SENSOR
                case (int)XidCode.SpO2SensorFailure:
                    {
                        // The noise-check code named above is reported as SensorFailure.
                        AddEvent(parseResults, new EventComponentStatus(parseResults.Second, parseResults.Millisecond,
                            Component.Spo2,
                            ComponentStatus.SensorFailure));
                        break;
                    }

                // SpO2 Status: 137 = LOG_SPO2_WRONG_SENSOR
                case (int)XidCode.SpO2ProbeCheck:
                {
                    // ProbeCheck maps to CheckProbe. The separate Spo2WrongSensor case further
                    // down maps to WrongSensor.
                    AddEvent(parseResults, new EventComponentStatus(parseResults.Second, parseResults.Millisecond,
                        Component.Spo2,
                        ComponentStatus.CheckProbe));
                        break;
                    }

                // SpO2 Status: 138 = LOG_SPO2_DISCONNECTED_SENSOR, 139 = LOG_SPO2_NEW_SENSOR, 140 = LOG_SPO2_NO_SENSOR
                case (int) XidCode.SpO2SensorDisconnected:
                    {
                        // Disconnected, Connected and NotConnected for SpO2 follow the same
                        // three-way split used for the probes and the IBP channels.
                        AddEvent(parseResults, new EventComponentStatus(parseResults.Second, parseResults.Millisecond,
                            Component.Spo2,
                            ComponentStatus.Disconnected));
                        break;
                    }
                case (int)XidCode.SpO2ValidDisposableSensorConnected:
                    {
                        AddEvent(parseResults, new EventComponentStatus(parseResults.Second, parseResults.Millisecond,
                            Component.Spo2,
                            ComponentStatus.Connected));
                        break;
                    }
                case (int)XidCode.SpO2SensorNotConnected:
                    {
                        AddEvent(parseResults, new EventComponentStatus(parseResults.Second, parseResults.Millisecond,
                                                              Component.Spo2,
                                                              ComponentStatus.NotConnected));
                        break;
                    }

                // XIDS 141-144 ignored : LOG_SPO2_CUMULATIVE_BIT0, LOG_SPO2_CUMULATIVE_BIT1, LOG_SPO2_CUMULATIVE_BIT2, LOG_SPO2_CUMULATIVE_BIT3
                // XIDS 399-402 ignored : LOG_RRa_CUMULATIVE_BIT0, LOG_RRa_CUMULATIVE_BIT1, LOG_RRa_CUMULATIVE_BIT2, LOG_RRa_CUMULATIVE_BIT3 
                case (int)XidCode.SpO2CumulativeBit0:
                // Cumulative bit codes for SpO2 and RRa carry no standalone meaning here and are
                // dropped.
                case (int)XidCode.SpO2CumulativeBit1:
                case (int)XidCode.SpO2CumulativeBit2:
                case (int)XidCode.SpO2CumulativeBit3:
                case (int)XidCode.RRaCumulativeBit0:
                case (int)XidCode.RRaCumulativeBit1:
                case (int)XidCode.RRaCumulativeBit2:
                case (int)XidCode.RRaCumulativeBit3: 
                    {
                        // Eight codes, four for each parameter, reach this one IgnoreEvent call.
                        IgnoreEvent(eventCodeA);
                        break;

                    }

                 // Hardware: 146 = LOG_SPO2_DIAG
                 case (int)XidCode.SpO2DiagnosticCode:
                    {
                        // The diagnostic code is reported as a status only, and no diagnostic
                        // value is read from the element.
                        AddEvent(parseResults, new EventComponentStatus(parseResults.Second, parseResults.Millisecond,
                                                              Component.Spo2,
                                                              ComponentStatus.DiagnosticCode));
                        break;
                    }

                 case (int)XidCode.Spo2WrongSensor:
                     {
                         AddEvent(parseResults, new EventComponentStatus(parseResults.Second, parseResults.Millisecond,
                                                               Component.Spo2,
                                                               ComponentStatus.WrongSensor));
                         break;
                     }
                // OPTION_SPCO_LICENSE	LOG_SPO2_NO_SPCO_LIC		
                 case (int)XidCode.OptionSpcoLicence:
                    {
                         // Missing licenses are reported against the SpCo and SpMet components,
                         // not against Spo2.
                         AddEvent(parseResults, new EventComponentStatus(parseResults.Second, parseResults.Millisecond,
                                                               Component.SpCo,
                                                               ComponentStatus.LicenseNotInstalled));
                         break;
                    }

                 // OPTION_SPMET_LICENSE, LOG_SPO2_NO_SPMET_LIC
                 case (int)XidCode.OptionSpmetLicence:
                    {
                        AddEvent(parseResults, new EventComponentStatus(parseResults.Second, parseResults.Millisecond,
                                                              Component.SpMet,
                                                              ComponentStatus.LicenseNotInstalled));
                        break;
                    }

                // SpO2 Status: 406
                case (int)XidCode.LogSpo2Baro:
                    {
                        // This code is reported as SpO2 calibrating.
                        AddEvent(parseResults, new EventComponentStatus(parseResults.Second, parseResults.Millisecond,
                                                              Component.Spo2,
                                                              ComponentStatus.Calibrating));
                        break;
                    }

                 // Hardware: 407 = LOG_SPO2_CABLE_FAILURE
                 case (int)XidCode.SpO2CableFailure:
                    {
                        AddEvent(parseResults, new EventComponentStatus(parseResults.Second, parseResults.Millisecond,
                                                              Component.Spo2,
                                                              ComponentStatus.CableFailure));
                        break;
                    }

                // Signal IQ: 408 = LOG_SPO2_LP_OFF
                case (int)XidCode.SpO2LowPerfusionOff:
                    {
                        // The low-perfusion-off code is reported as LowPerfusion. This switch has
                        // no separate status for the opposite transition.
                        AddEvent(parseResults, new EventComponentStatus(parseResults.Second, parseResults.Millisecond,
                                                              Component.Spo2,
                                                              ComponentStatus.LowPerfusion));
                        break;
                    }

                 // SpO2 Status: 409 = LOG_SPO2_BARO
                 case (int)XidCode.BarometricPressureRange:
                    {
                        // This code is reported as SpO2 in factory mode.
                        AddEvent(parseResults, new EventComponentStatus(parseResults.Second, parseResults.Millisecond,
                                                              Component.Spo2,
                                                              ComponentStatus.InFactoryMode));
                        break;
                    }

                // Hardware: 541 = Spot CheckFail Unsupported Probe Type
                case (int)XidCode.SpotCheckFail_UnsupportedProbeType:
                    {
                        // The unsupported-probe spot check is attributed to SpMet, not to SpO2.
                        AddEvent(parseResults, new EventComponentStatus(parseResults.Second, parseResults.Millisecond,
                                                              Component.SpMet,
                                                              ComponentStatus.NotSupportedBySensor));
                        break;
                    }

                case (int)XidCode.Spo2ProbeLifeTimeExpired:
                {
                    // An expired probe lifetime maps to CableLifeExpired.
                    AddEvent(parseResults, new EventComponentStatus(parseResults.Second, parseResults.Millisecond,
                        Component.Spo2,
                        ComponentStatus.CableLifeExpired));
                    break;
                }

                case (int)XidCode.CapnoOn:
                    {
                        // Capnography codes use Component.Co2 throughout, and each case fixes one
                        // ComponentStatus member.
                        AddEvent(parseResults, new EventComponentStatus(parseResults.Second, parseResults.Millisecond,
                                                              Component.Co2,
                                                              ComponentStatus.On));
                        break;
                    }

                case (int)XidCode.CapnoOff:
                    {
                        AddEvent(parseResults, new EventComponentStatus(parseResults.Second, parseResults.Millisecond,
                                                              Component.Co2,
                                                              ComponentStatus.Off));
                        break;
                    }

                case (int)XidCode.CapnoFail:
                    {
                        AddEvent(parseResults, new EventComponentStatus(parseResults.Second, parseResults.Millisecond,
                                                              Component.Co2,
                                                              ComponentStatus.Failure));
                        break;
                    }

                // The communications failure uses the same ComponentStatus member as the SpO2
                // communications failure. Only the Component value tells the two apart.
                case (int)XidCode.CapnoCommFail:
                    {
                        AddEvent(parseResults, new EventComponentStatus(parseResults.Second, parseResults.Millisecond,
                                                              Component.Co2,
                                                              ComponentStatus.CommunicationsFailure));
                        break;
                    }

                case (int)XidCode.CapnoBaroRng:
                    {
                        AddEvent(parseResults, new EventComponentStatus(parseResults.Second, parseResults.Millisecond,
                                                              Component.Co2,
                                                              ComponentStatus.BarometricPressRng));
                        break;
                    }

                case (int)XidCode.CapnoCalWarn:
                    {
                        // Calibration and maintenance each have a reminder level and a required
                        // level, mapped to separate statuses so the two levels give different
                        // events.
                        AddEvent(parseResults, new EventComponentStatus(parseResults.Second, parseResults.Millisecond,
                                                              Component.Co2,
                                                              ComponentStatus.CalibrationReminder));
                        break;
                    }

                case (int)XidCode.CapnoCalReq:
                    {
                        AddEvent(parseResults, new EventComponentStatus(parseResults.Second, parseResults.Millisecond,
                                                              Component.Co2,
                                                              ComponentStatus.CalibrationRequired));
                        break;
                    }

                case (int)XidCode.CapnoCheckFlow:
                    {
                        AddEvent(parseResults, new EventComponentStatus(parseResults.Second, parseResults.Millisecond,
                                                              Component.Co2,
                                                              ComponentStatus.CheckFlow));
                        break;
                    }

                case (int)XidCode.CapnoGasInputOcc:
                    {
                        AddEvent(parseResults, new EventComponentStatus(parseResults.Second, parseResults.Millisecond,
                                                              Component.Co2,
                                                              ComponentStatus.GasInputOcclusion));
                        break;
                    }

                case (int)XidCode.CapnoMaintWarn:
                    {
                        AddEvent(parseResults, new EventComponentStatus(parseResults.Second, parseResults.Millisecond,
                                                              Component.Co2,
                                                              ComponentStatus.MaintenanceReminder));
                        break;
                    }

                case (int)XidCode.CapnoMaintReq:
                    {
                        AddEvent(parseResults, new EventComponentStatus(parseResults.Second, parseResults.Millisecond,
                                                              Component.Co2,
                                                              ComponentStatus.MaintenanceRequired));
                        break;
                    }

                case (int)XidCode.CapnoNoFilter:
                    {
                        AddEvent(parseResults, new EventComponentStatus(parseResults.Second, parseResults.Millisecond,
                                                              Component.Co2,
                                                              ComponentStatus.NoFilter));
                        break;
                    }

                case (int)XidCode.CapnoPurging:
                    {
                        AddEvent(parseResults, new EventComponentStatus(parseResults.Second, parseResults.Millisecond,
                                                              Component.Co2,
                                                              ComponentStatus.PurgingInProcess));
                        break;
                    }

                case (int)XidCode.CapnoSfmInprogress:
                    {
                        AddEvent(parseResults, new EventComponentStatus(parseResults.Second, parseResults.Millisecond,
                                                              Component.Co2,
                                                              ComponentStatus.SfmInProgress));
                        break;
                    }

                // The service code is reported as a status only, and the service code value itself
                // is not read from the element.
                case (int)XidCode.CapnoServiceCode:
                    {
                        AddEvent(parseResults, new EventComponentStatus(parseResults.Second, parseResults.Millisecond,
                                                              Component.Co2,
                                                              ComponentStatus.ServiceCode));
                        break;
                    }

                // Calibration and check-calibration results map to four separate statuses, one for
                // the success and one for the failure of each.
                case (int)XidCode.CapnoCalSuccess:
                    {
                        AddEvent(parseResults, new EventComponentStatus(parseResults.Second, parseResults.Millisecond,
                                                              Component.Co2,
                                                              ComponentStatus.CalibrationSuccessful));
                        break;
                    }
                    
                case (int)XidCode.CapnoCalFail:
                    {
                        AddEvent(parseResults, new EventComponentStatus(parseResults.Second, parseResults.Millisecond,
                                                              Component.Co2,
                                                              ComponentStatus.CalibrationFailed));
                        break;
                    }

                case (int)XidCode.CapnoCheckCalSuccess:
                    {
                        AddEvent(parseResults, new EventComponentStatus(parseResults.Second, parseResults.Millisecond,
                            Component.Co2, ComponentStatus.CheckCalibrationSuccessful));
                        break;
                    }

                case (int)XidCode.CapnoCheckCalFail:
                {
                    AddEvent(parseResults, new EventComponentStatus(parseResults.Second, parseResults.Millisecond,
                        Component.Co2, ComponentStatus.CheckCalibrationFailed));
                    break;
                }

                // The capnography bit-rate message codes are dropped.
                case (int)XidCode.CapnoInitMeasBitRateMessage:
                case (int)XidCode.CapnoStartMeasBitRateMessage:
                case (int)XidCode.CapnoConfigureFfmBitRateMessage:
                case (int)XidCode.CapnoMeasMeasBitRateMessage:
                {
                    // The four bit-rate message codes reach this single IgnoreEvent call.
                    IgnoreEvent(eventCodeA);
                    break;
                }
  

                case (int)XidCode.CapnoNoBreathTimeout:

                    {
                        // The three no-breath codes each map to their own status.
                        AddEvent(parseResults, new EventComponentStatus(parseResults.Second, parseResults.Millisecond,
                                                              Component.Co2,
                                                              ComponentStatus.NoBreathTimeOut));
                        break;
                    }

                case (int)XidCode.CapnoNoBreathNrTckt:
                    {
                        AddEvent(parseResults, new EventComponentStatus(parseResults.Second, parseResults.Millisecond,
                                                              Component.Co2,
                                                              ComponentStatus.NoBreathNrTckt));
                        break;
                    }

                case (int)XidCode.CapnoNoBreathRTckt:
                    {
                        AddEvent(parseResults, new EventComponentStatus(parseResults.Second, parseResults.Millisecond,
                                                              Component.Co2,
                                                              ComponentStatus.NoBreathRTckt));
                        break;
                    }

                case (int)XidCode.LogCapnoSelfTestFail:
                    {
                        AddEvent(parseResults, new EventComponentStatus(parseResults.Second, parseResults.Millisecond,
                            Component.Co2, 
                            ComponentStatus.SelfTestFailure));
                        break;
                    }

				// The capnography status messages in this group are dropped.
				case (int)XidCode.CapnoUncalMessage:
                case (int)XidCode.CapnoInitMessage:
                case (int)XidCode.CapnoReadyMessage:
                    {
                        // The uncalibrated, init and ready messages are dropped here.
                        IgnoreEvent(eventCodeA);
                        break;
                    }

                // The capnography abnormal-check codes in this group are dropped.
                case (int)XidCode.CapnoIrCheckRateAbnormal:
                case (int)XidCode.CapnoIrCheckCurveAbnormal:
                case (int)XidCode.CapnoO2CompInternalUnstable:
                    {
                        IgnoreEvent(eventCodeA);
                        break;
                    }

                // The request and the proceed codes map to two different device states.
                case (int)XidCode.POWER_OFF_REQUEST:
                    {
                        AddEvent(parseResults, new EventDefibState(parseResults.Second, parseResults.Millisecond, DefibState.On));
                        break;
                    }

                case (int)XidCode.POWER_OFF_PROCEED:
                    {
                        AddEvent(parseResults, new EventDefibState(parseResults.Second, parseResults.Millisecond, DefibState.Off));
                        break;
                    }

                // LOG_PACER_OFF
                case (int)XidCode.PacerFail:
                    {
                        // PacerFail and FaultPaceFailure both map to PacerState.Failure, so the
                        // two codes produce identical events.
                        AddEvent(parseResults, new EventPace(parseResults.Second, parseResults.Millisecond,
                                                    PacerState.Failure));
                        break;
                    }

                case (int)XidCode.Failure:
                    {
                        // The generic Failure code maps to DefibState.Failure, the same state the
                        // AedFailure case uses further down.
                        AddEvent(parseResults, new EventDefibState(parseResults.Second, parseResults.Millisecond, DefibState.Failure));
                        break;
                    }

                // FAULT_VOLTAGE_CAP_LEAKAGE
                case (int)XidCode.OPTION_CAP_LEAK_DETECT:
                    {
                        AddEvent(parseResults, new EventDefibState(parseResults.Second, parseResults.Millisecond, DefibState.CapLeakage));
                        break;
                    }

                // FAULT_CHARGE_TIMEOUT
                case (int)XidCode.FaultChargeTimeout:
                    {
                        AddEvent(parseResults, new EventDefibState(parseResults.Second, parseResults.Millisecond,
                                                         DefibState.ChargeTimeoutFail));
                        break;
                    }

                // FAULT_CHARGE_CABLES_CONNECTED
                case (int)XidCode.FaultChargeCablesConnected:
                    {
                        // The charge-cables fault and the AED cable fault both report
                        // DefibState.CableFault.
                        AddEvent(parseResults, new EventDefibState(parseResults.Second, parseResults.Millisecond, DefibState.CableFault));
                        break;
                    }

                case (int)XidCode.FaultPadsLeadFault:
                    {
                        AddEvent(parseResults, new EventDefibState(parseResults.Second, parseResults.Millisecond, DefibState.PadsLeadFault));
                        break;
                    }

                // LOG_CAL_CONSTANTS_NOT_READ_SUPERCAP
                case (int)XidCode.LogCalConstNotReadSupercap:
                    {
                        // Calibration constants not being read is reported as
                        // DefibState.DefaultCalibration.
                        AddEvent(parseResults, new EventDefibState(parseResults.Second, parseResults.Millisecond,
                                                         DefibState.DefaultCalibration));
                        break;
                    }

                case (int)XidCode.FaultLeadShort:
                    {
                        AddEvent(parseResults, new EventDefibState(parseResults.Second, parseResults.Millisecond, DefibState.LeadShort));
                        break;
                    }
                    
                // OPTION_SYNC_ON = 282
                case (int)XidCode.OptionSyncOn:
                    {
                        // The event carries its own value, so it may be added before the state is
                        // stored. Later code reads internalData.SyncState for the current mode.
                        AddEvent(parseResults, new EventSyncMode(parseResults.Second, parseResults.Millisecond, SyncState.Enabled));

                        // This stored value is the only sync state kept across elements. Enabled,
                        // Disabled and Failure each overwrite it.
                        internalData.SyncState = SyncState.Enabled;

                        break;
                    }

                // OPTION_SYNC_OFF = 283
                case (int)XidCode.OptionSyncOff:
                    {
                        AddEvent(parseResults, new EventSyncMode(parseResults.Second, parseResults.Millisecond, SyncState.Disabled));

                        internalData.SyncState = SyncState.Disabled;

                        break;
                    }
                // Failure is stored as the sync state as well, not only reported as an event.
                case (int)XidCode.OptionSyncFail:
                    {
                        AddEvent(parseResults, new EventSyncMode(parseResults.Second, parseResults.Millisecond, SyncState.Failure));

                        internalData.SyncState = SyncState.Failure;

                        break;
                    }

                // LOG_ENERGY_SELECT
                case (int)XidCode.DefibEnergySelect:
                    {
                        // Energy selection is reported as a state only, and no energy value is
                        // read from the element.
                        AddEvent(parseResults, new EventDefibState(parseResults.Second, parseResults.Millisecond,
                                                         DefibState.EnergySelected));
                        break;
                    }

                // OPTION_CHARGE_START
                case (int)XidCode.OptionChargeStart:
                    {
                        // OptionChargeStart and AedCharging both give DefibState.Charge.
                        AddEvent(parseResults, new EventDefibState(parseResults.Second, parseResults.Millisecond, DefibState.Charge));
                        break;
                    }

                // FAULT_CHRG_CABLE_FAULT
                case (int)XidCode.OptionChargeCableFault:
                    {
                        AddEvent(parseResults, new EventDefibState(parseResults.Second, parseResults.Millisecond,
                                                         DefibState.ChargeLeadFault));
                        break;
                    }

                // FaultChargeCabelShort reports ChargeLeadShort, the short counterpart of the
                // ChargeLeadFault state above.
                case (int)XidCode.FaultChargeCabelShort:
                    {
                        AddEvent(parseResults, new EventDefibState(parseResults.Second, parseResults.Millisecond, DefibState.ChargeLeadShort));

                        break;
                    }

                // FAULT_CHARGE_FAIL
                case (int)XidCode.FaultChargeFail:
                    {
                        // FaultChargeFail, FaultChargeLowLevel and FaultChargeError map to
                        // FatalChargeError, ChargeError and ChargeFailure respectively, three
                        // separate states.
                        AddEvent(parseResults, new EventDefibState(parseResults.Second, parseResults.Millisecond,
                                                         DefibState.FatalChargeError));
                        break;
                    }


                // FAULT_CHARGE_FAIL
                case (int)XidCode.FaultChargeLowLevel:
                    {
                        AddEvent(parseResults, new EventDefibState(parseResults.Second, parseResults.Millisecond, DefibState.ChargeError));
                        break;
                    }

                case (int)XidCode.FaultChargeError:
                    {
                        AddEvent(parseResults, new EventDefibState(parseResults.Second, parseResults.Millisecond,
                            DefibState.ChargeFailure));
                        break;
                    }

                // A low battery during charge is a DefibState event. It does not update the
                // tracked BatteryStatus that the power status events report.
                case (int)XidCode.FaultChargeLowBattery:
                    {
                        AddEvent(parseResults, new EventDefibState(parseResults.Second, parseResults.Millisecond, DefibState.LowBattery));
                        break;
                    }

                case (int)XidCode.FaultDischargeTemp:
                    {
                        AddEvent(parseResults, new EventDefibState(parseResults.Second, parseResults.Millisecond, DefibState.DischargeTemp));
                        break;
                    }

                // OPTION_CHARGE_EOC
                case (int)XidCode.OptionChargeEoc:
                    {
                        // OptionChargeEoc and AedCharged both give DefibState.Charged.
                        AddEvent(parseResults, new EventDefibState(parseResults.Second, parseResults.Millisecond, DefibState.Charged));
                        break;
                    }

                // OPTION_CHARGED_FIRE
                case (int)XidCode.OptionChargedFire:
                    {
                        // OptionChargedFire maps to ChargedReleaseShockButton, a state separate
                        // from Fired.
                        AddEvent(parseResults, new EventDefibState(parseResults.Second, parseResults.Millisecond, DefibState.ChargedReleaseShockButton));
                        break;
                    }

                // FAULT_CHRG_CABLE_FAULT
                case (int)XidCode.OptionChargedCableFault:
                    {
                        // Charged-state cable codes use the ChargedLead members of DefibState,
                        // kept apart from the ChargeLead members used while charging.
                        AddEvent(parseResults, new EventDefibState(parseResults.Second, parseResults.Millisecond,
                                                         DefibState.ChargedLeadFault));
                        break;
                    }

                case (int)XidCode.OptionChargedCableShort:
                    {
                        AddEvent(parseResults, new EventDefibState(parseResults.Second, parseResults.Millisecond,
                            DefibState.ChargedLeadShort));
                        break;
                    }

                case (int)XidCode.OptionChargedCable:
                    {
                        AddEvent(parseResults, new EventDefibState(parseResults.Second, parseResults.Millisecond,
                            DefibState.ChargedUnfaulted));
                        break;
                    }

                // LOG_CHARGED_CABLE_FAULTED
                case (int)XidCode.LogChargedCableFaulted:
                    {
                        AddEvent(parseResults, new EventDefibState(parseResults.Second, parseResults.Millisecond,
                                                         DefibState.ChargedLeadFaulted));
                        break;
                    }

                case (int)XidCode.LogChargedCableShorted:
                    {
                        AddEvent(parseResults, new EventDefibState(parseResults.Second, parseResults.Millisecond,
                            DefibState.ChargedLeadShorted));
                        break;
                    }

                // FAULT_SELFTEST_WARNING 
                case (int)XidCode.OptionAutoDisarmWarning:
                    {
                        AddEvent(parseResults, new EventDefibState(parseResults.Second, parseResults.Millisecond,
                            DefibState.AutoDisarmWarning));
                        break;
                    }

                //OPTION_AUTO_DISARM_TIMEOUT
                case (int)XidCode.OptionAutoDisarmTimeout:
                    {
                        // The auto-disarm warning and the auto-disarm timeout are two separate
                        // states, each produced only by its own code.
                        AddEvent(parseResults, new EventDefibState(parseResults.Second, parseResults.Millisecond,
                            DefibState.AutoDisarm));
                        break;
                    }

                // FAULT_CHARGE_INTERRUPTED 
                case (int)XidCode.OptionUserDisamr:
                    {
                        AddEvent(parseResults, new EventDefibState(parseResults.Second, parseResults.Millisecond,
                                                         DefibState.UserDisarm));
                        break;
                    }

                // OPTION_CHARGE_CMD_ABORT
                case (int)XidCode.OptionChargeCmdAbort:
                    {
                        AddEvent(parseResults, new EventDefibState(parseResults.Second, parseResults.Millisecond,
                                                         DefibState.DisarmCableFault));
                        break;
                    }

                case (int)XidCode.FaultChargedDisarmNewSelection:
                    {
                        // A disarm caused by a new energy selection is reported as its own state,
                        // separate from a user disarm.
                        AddEvent(parseResults, new EventDefibState(parseResults.Second, parseResults.Millisecond, DefibState.DisarmDuetoNewEnergySelection));

                        break;
                    }

                // OPTION_FIRE_START
                case (int)XidCode.OptionFireStart:
                    {
                        // Fire start is reported as DefibState.Fired. The front-panel fire press
                        // and reset codes after it are separate states.
                        AddEvent(parseResults, new EventDefibState(parseResults.Second, parseResults.Millisecond, DefibState.Fired));
                        break;
                    }

                // FP_FIRE_PRESS
                case (int)XidCode.FPFirePress:
                    {
                        AddEvent(parseResults, new EventDefibState(parseResults.Second, parseResults.Millisecond, DefibState.FpFirePress));

                        break;
                    }

                // PD_RESET
                case (int)XidCode.PDReset:
                    {
                        AddEvent(parseResults, new EventDefibState(parseResults.Second, parseResults.Millisecond, DefibState.PdReset));

                        break;
                    }

                case (int)XidCode.OutShortTestPass:
                    {
                        // The output short test pass and fail codes map to ShortTestPassed and
                        // ShortTestFailed.
                        AddEvent(parseResults, new EventDefibState(parseResults.Second, parseResults.Millisecond, DefibState.ShortTestPassed));

                        break;
                    }

                case (int)XidCode.OutputShortTestFailw:
                    {
                        AddEvent(parseResults, new EventDefibState(parseResults.Second, parseResults.Millisecond, DefibState.ShortTestFailed));

                        break;
                    }

                // PD_SELFTEST_FAIL
                case (int)XidCode.PdSelfTestFail:
                    {
                        AddEvent(parseResults, new EventDefibState(parseResults.Second, parseResults.Millisecond, DefibState.SelfTestFailed));

                        break;
                    }

                case (int)XidCode.LogPacerSelfTestFail:
                    {
                        // The pacer self-test failure here is a DefibState event. The separate
                        // PacerSelfTestFail code further down gives an EventPace with
                        // PacerState.SelfTestFailed.
                        AddEvent(parseResults, new EventDefibState(parseResults.Second, parseResults.Millisecond,
                                                         DefibState.PacerSelfTestFailed));

                        break;
                    }

                case (int)XidCode.OptionPacingDefaultCalibration:
                    {
                        AddEvent(parseResults, new EventDefibState(parseResults.Second, parseResults.Millisecond,
                            DefibState.PacerUsingDefaultCalibration));
                        break;
                    }

                case (int)XidCode.FaultIncompatiblePdVersion:
                    {
                        AddEvent(parseResults, new EventDefibState(parseResults.Second, parseResults.Millisecond, DefibState.IncompatiblePdVersion));

                        break;
                    }

                // OPTION_PACING_OFF
                case (int)XidCode.OptionPacingOff:
                    {
                        // Pacer state cases build EventPace. Only the start, adjust-pulse and
                        // R-wave fault cases also read pulse data from the element.
                        AddEvent(parseResults, new EventPace(parseResults.Second, parseResults.Millisecond, PacerState.Off));
                        break;
                    }

                // FAULT_PACE_FAILURE
                case (int)XidCode.FaultPaceFailure:
                    {
                        AddEvent(parseResults, new EventPace(parseResults.Second, parseResults.Millisecond, PacerState.Failure));
                        break;
                    }

                // OPTION_PC_ADJUST_PULSE_MODE
                case (int)XidCode.OptionPcAdjustPulseMode:
                    {
                        // The Adjustment state event is added first so it precedes any pulse state
                        // change that the element's pulse data triggers.
                        var stateA = new EventPace(parseResults.Second, parseResults.Millisecond, PacerState.Adjustment);

                        AddEvent(parseResults, stateA);

                        // The pulse data is read from this same element and is applied as a pacing
                        // start.
                        ChangePacerPulseState(parseResults, ReadPacerPulseData(reader), PACER_EVENT_TYPE.OPTION_PACING_START);

                        break;
                    }

                // OPTION_PC_NO_PAUSE_MODE
                case (int)XidCode.OptionPcNoPauseMode:
                    {
                        // No-pause mode is reported as PacerState.Paused, and unlike the
                        // adjust-pulse case it reads no pulse data.
                        var stateA = new EventPace(parseResults.Second, parseResults.Millisecond, PacerState.Paused);
                        AddEvent(parseResults, stateA);
                        break;
                    }

                case (int)XidCode.FaultPacerPausedLeadFault:
                    {
                        // The paused-fault codes use the Paused pacer states, distinct from the
                        // Pads, EnterPacing and Pacing fault families further down.
                        AddEvent(parseResults, new EventPace(parseResults.Second, parseResults.Millisecond, PacerState.PausedLeadFault));
                        break;
                    }

                case (int)XidCode.FaultPacerPausedLeadShort:
                    {
                        AddEvent(parseResults, new EventPace(parseResults.Second, parseResults.Millisecond, PacerState.PausedLeadShort));
                        break;
                    }

                case (int)XidCode.FaultPacerPausedEcgFault:
                    {
                        AddEvent(parseResults, new EventPace(parseResults.Second, parseResults.Millisecond, PacerState.PausedEcgFault));
                        break;
                    }

                case (int)XidCode.FaultCableFaultWhenPacing:
                    {
                        AddEvent(parseResults, new EventPace(parseResults.Second, parseResults.Millisecond, PacerState.CableFaultWhenPacing));
                        break;
                    }

                // FAULT_PACER_CABLE_FAULT
                case (int)XidCode.FaultPacerCableFault:
                    {
                        // The event is built into a local before AddEvent. The braces around each
                        // section give it its own scope, so names such as eventA and stateA do not
                        // clash between cases.
                        var eventA = new EventPace(parseResults.Second, parseResults.Millisecond, PacerState.PadsCableFault);
                            
                        AddEvent(parseResults, eventA);
                        break;
                    }
 
                // FAULT_RECORD_LEAD_FAULT
                case (int)XidCode.FaultRecordPacerLeadFault:
                    {
                        var eventA = new EventPace(parseResults.Second, parseResults.Millisecond, PacerState.PadsLeadFault);

                        AddEvent(parseResults, eventA);
                        break;
                    }

                case (int)XidCode.FaultRecordPacerLeadShort:
                    {
                        var eventA = new EventPace(parseResults.Second, parseResults.Millisecond, PacerState.PadsLeadShort);

                        AddEvent(parseResults, eventA);
                        break;
                    }

                // FAULT_RECORD_ECG_FAULT
                case (int)XidCode.FaultRecordPacerEcgFault:
                    {
                        var eventA = new EventPace(parseResults.Second, parseResults.Millisecond, PacerState.EcgLeadFault);

                        AddEvent(parseResults, eventA);
                        break;
                    }

                // FAULT_PACE_CLEARED_RECORD
                case (int)XidCode.OptionPaceClearedRecord:
                    {
                        // The three clearing codes map to three states: Unfaulted, FaultCleared
                        // and FaultClearedEcg.
                        var eventA = new EventPace(parseResults.Second, parseResults.Millisecond, PacerState.Unfaulted);

                        AddEvent(parseResults, eventA);
                        break;
                    }

                case (int)XidCode.FaultPaceClearedOnFaultfree:
                    {
                        var eventA = new EventPace(parseResults.Second, parseResults.Millisecond, PacerState.FaultCleared);

                        AddEvent(parseResults, eventA);
                        break;
                    }

                case (int)XidCode.FaultPaceClearedOnFaultfreeEcg:
                    {
                        var eventA = new EventPace(parseResults.Second, parseResults.Millisecond, PacerState.FaultClearedEcg);

                        AddEvent(parseResults, eventA);
                        break;
                    }

                // OPTION_PACING_START
                case (int)XidCode.OptionPacingStart:
                    {
                        var stateA = new EventPace(parseResults.Second, parseResults.Millisecond, PacerState.EnterPacing);

                        AddEvent(parseResults, stateA);
                        // Start of pacing updates the pulse state after the EnterPacing event has
                        // been added.
                        ChangePacerPulseState(parseResults, ReadPacerPulseData(reader), PACER_EVENT_TYPE.OPTION_PACING_START);
                        break;
                    }

                // FAULT_PACER_CABLE_FAULT
                // OPTION_PACING_R_WAVE_LEAD_FAULT
                case (int)XidCode.OptionPacerRWaveLeadFault:
                    {
                        var eventA = new EventPace(parseResults.Second, parseResults.Millisecond, PacerState.EnterPacingLeadFault);

                        // ReadPacerPulseData runs only after AddEvent, so if reading the pulse
                        // fields throws, the EnterPacingLeadFault event has already been passed
                        // on.
                        AddEvent(parseResults, eventA);
                        
                        // R-wave fault variants update the pulse state with the fault type rather
                        // than the plain start type.
                        ChangePacerPulseState(parseResults, ReadPacerPulseData(reader), PACER_EVENT_TYPE.OPTION_PACING_R_WAVE_FAULT);
                        break;
                    }

              
                case (int)XidCode.OptionPacerCabelFailure:
                    {
                          // This code reports EnterPacingLeadShort, a state no other case uses,
                          // while sharing the R-wave fault pulse type with its neighbours.
                          var eventA = new EventPace(parseResults.Second, parseResults.Millisecond, PacerState.EnterPacingLeadShort);

                        AddEvent(parseResults, eventA);
                        
                        // The cable failure code uses the same R-wave fault pulse update as the
                        // lead fault case.
                        ChangePacerPulseState(parseResults, ReadPacerPulseData(reader), PACER_EVENT_TYPE.OPTION_PACING_R_WAVE_FAULT);
                        break;
                    }
 
           
                // OPTION_PACING_R_WAVE_ECG_FAULT
                case (int)XidCode.OptionPacingRWaveEcgFault:
                    {
                        var eventA = new EventPace(parseResults.Second, parseResults.Millisecond, PacerState.EnterPacingEcgFault);

                        AddEvent(parseResults, eventA);
                        
                        // All three R-wave cases read their pulse data from the same element that
                        // carried the code.
                        ChangePacerPulseState(parseResults, ReadPacerPulseData(reader), PACER_EVENT_TYPE.OPTION_PACING_R_WAVE_FAULT);
                        break;
                    }

                // FAULT_PACE_CLEARED_ADJUST
                case (int)XidCode.OptionPaceClearedAdjust:
                    {
                        var eventA = new EventPace(parseResults.Second, parseResults.Millisecond, PacerState.PacingUnfaulted);

                        AddEvent(parseResults, eventA);
                        break;
                    }

                case (int)XidCode.OptionPaceClearedAdjustEcg:
                    {
                        var eventA = new EventPace(parseResults.Second, parseResults.Millisecond, PacerState.PacingEcgUnfaulted);

                        AddEvent(parseResults, eventA);

                        break;
                    }

                // PacingEcgFault and the pad and cable-short faults after it report a state only,
                // and none of them reads pulse data.
                case (int)XidCode.FaultPacerAdjustEcg:
                    {
                        var eventA = new EventPace(parseResults.Second, parseResults.Millisecond, PacerState.PacingEcgFault);

                        AddEvent(parseResults, eventA);
                        
                        break;
                    }

                // FAULT_PACER_ADJUST_PAD
                case (int)XidCode.FaultPacerAdjustPad:
                    {
                        var eventA = new EventPace(parseResults.Second, parseResults.Millisecond, PacerState.PacingLeadFault);

                        AddEvent(parseResults, eventA);
                        
                        break;
                    }

                case (int)XidCode.FaultPacerAdjustCableShort:
                    {
                        var eventA = new EventPace(parseResults.Second, parseResults.Millisecond, PacerState.PacingLeadShort);

                        AddEvent(parseResults, eventA);
                        
                        break;
                    }

                // FAULT_PACER_ADJUST_CURRENT
                case (int)XidCode.FaultPacerAdjustCurrent:
                    {
                        AddEvent(parseResults, new EventPace(parseResults.Second, parseResults.Millisecond, PacerState.CurrentFault));
                        break;
                    }

                // Pacer: 339
                case (int)XidCode.PacerSelfTestFail:
                    {
                        AddEvent(parseResults, new EventPace(parseResults.Second, parseResults.Millisecond, PacerState.SelfTestFailed));
                        break;
                    }

                // Pacer: 378
                case (int)XidCode.FaultPacerOutputOutOfRange:
                    {
                        // An out-of-range pacer output is reported as PacerState.OutputOutOfRange.
                        AddEvent(parseResults, new EventPace(parseResults.Second, parseResults.Millisecond, PacerState.OutputOutOfRange));
                        break;
                    }

                // Alarm buttons: 317, 318
                case (int)XidCode.AlarmSilenced:
                    {
                        // Alarm silence and alarm suspend use EventAlarmButtonStatus, a type no
                        // other case here builds.
                        AddEvent(parseResults, new EventAlarmButtonStatus(parseResults.Second, parseResults.Millisecond, AlarmButtonStatus.Silenced));
                        break;
                    }

                case (int)XidCode.AlarmSuspended:
                    {
                        AddEvent(parseResults, new EventAlarmButtonStatus(parseResults.Second, parseResults.Millisecond, AlarmButtonStatus.Suspended));
                        break;
                    }

                // System mode: 410 - 413
                case (int)XidCode.SystemModeAed:
                    {
                        // The system mode codes map onto four SystemMode members, which include
                        // entering and leaving the rescue protocol.
                        AddEvent(parseResults, new EventSystemMode(parseResults.Second, parseResults.Millisecond, SystemMode.AedMode));
                        break;
                    }

                case (int)XidCode.SystemModeManual:
                    {
                        AddEvent(parseResults, new EventSystemMode(parseResults.Second, parseResults.Millisecond, SystemMode.ManualMode));
                        break;
                    }

                case (int)XidCode.RescueProtocolStart:
                    {
                        AddEvent(parseResults, new EventSystemMode(parseResults.Second, parseResults.Millisecond, SystemMode.RescueProtocol));
                        break;
                    }

                case (int)XidCode.RescueProtocolExit:
                    {
                        AddEvent(parseResults, new EventSystemMode(parseResults.Second, parseResults.Millisecond, SystemMode.ExitRescueProtocol));
                        break;
                    }

                // AED: 414 - 540
                case (int)XidCode.AedPaused:
                    {
                        // The AED codes from here mix two event types: EventDefibState for device
                        // states and the generic Event for analysis and advisory prompts.
                        AddEvent(parseResults, new EventDefibState(parseResults.Second, parseResults.Millisecond, DefibState.AedPaused));
                        break;
                    }

                case (int)XidCode.AedAttachPads:
                    {
                        // Analysis prompts use the generic Event type with no payload.
                        AddEvent(parseResults, new Event(parseResults.Second, parseResults.Millisecond, EventType.AnalysisAttachPads, null));
                        break;
                    }

                case (int)XidCode.AedAnalysisStarted:
                    {
                        AddEvent(parseResults, new Event(parseResults.Second, parseResults.Millisecond, EventType.AnalysisStarted, null));
                        break;
                    }

                case (int)XidCode.AedShockAdvised:
                    {
                        AddEvent(parseResults, new Event(parseResults.Second, parseResults.Millisecond, EventType.AnalysisShockAdvised, null));
                        break;
                    }

                case (int)XidCode.AedCharging:
                    {
                        // A charge during AED operation uses the same Charge state as a manual
                        // charge, so both look the same downstream.
                        AddEvent(parseResults, new EventDefibState(parseResults.Second, parseResults.Millisecond, DefibState.Charge));
                        break;
                    }

                case (int)XidCode.AedCharged:
                    {
                        AddEvent(parseResults, new EventDefibState(parseResults.Second, parseResults.Millisecond, DefibState.Charged));
                        break;
                    }

                case (int)XidCode.AedShockDelivered:
                    {
                        // A delivered AED shock is a generic Event of type ShockDelivered, not a
                        // DefibState such as Fired.
                        AddEvent(parseResults, new Event(parseResults.Second, parseResults.Millisecond, EventType.ShockDelivered, null));
                        break;
                    }

                case (int)XidCode.AedNoShockAdvised:
                    {
                        AddEvent(parseResults, new Event(parseResults.Second, parseResults.Millisecond, EventType.AnalysisNoShockAdvised, null));
                        break;
                    }

                case (int)XidCode.AedIfNoPulsePerformCpr:
                    {
                        AddEvent(parseResults, new Event(parseResults.Second, parseResults.Millisecond, EventType.AnalysisIfNoPulsePerformCpr, null));
                        break;
                    }

                case (int)XidCode.AedPerformCpr:
                    {
                        AddEvent(parseResults, new Event(parseResults.Second, parseResults.Millisecond, EventType.AnalysisPerformCpr, null));
                        break;
                    }

                case (int)XidCode.AedStopCpr:
                    {
                        AddEvent(parseResults, new Event(parseResults.Second, parseResults.Millisecond, EventType.AnalysisStopCpr, null));
                        break;
                    }

                case (int)XidCode.AedCheckPads:
                    {
                        AddEvent(parseResults, new Event(parseResults.Second, parseResults.Millisecond, EventType.AnalysisCheckPads, null));
                        break;
                    }

                case (int)XidCode.AedCheckPatient:
                    {
                        AddEvent(parseResults, new Event(parseResults.Second, parseResults.Millisecond, EventType.AnalysisCheckPatient, null));
                        break;
                    }

                case (int)XidCode.AedUsePads:
                    {
                        AddEvent(parseResults, new Event(parseResults.Second, parseResults.Millisecond, EventType.AnalysisUsePads, null));
                        break;
                    }

                case (int)XidCode.AedCableFault:
                    {
                        AddEvent(parseResults, new EventDefibState(parseResults.Second, parseResults.Millisecond, DefibState.CableFault));
                        break;
                    }

                case (int)XidCode.AedDisarmed:
                    {
                        AddEvent(parseResults, new EventDefibState(parseResults.Second, parseResults.Millisecond, DefibState.Disarmed));
                        break;
                    }

                case (int)XidCode.AedNoisyEcg:
                    {
                        AddEvent(parseResults, new Event(parseResults.Second, parseResults.Millisecond, EventType.AnalysisNoisyEcg, null));
                        break;
                    }

                case (int)XidCode.AedAnalysisHalted:
                    {
                        AddEvent(parseResults, new Event(parseResults.Second, parseResults.Millisecond, EventType.AnalysisHalt, null));
                        break;
                    }

                case (int)XidCode.AedPresentingRhythm:
                    {
                        AddEvent(parseResults, new EventDefibState(parseResults.Second, parseResults.Millisecond, DefibState.PresentingRhythm));
                        break;
                    }

                case (int)XidCode.AedMonitoringLeadII:
                    {
                        AddEvent(parseResults, new EventDefibState(parseResults.Second, parseResults.Millisecond, DefibState.MonitoringLeadIi));
                        break;
                    }

                case (int)XidCode.AdvisoryAnalyzing:
                    {
                        // Advisory codes have their own Advisory event types, separate from the
                        // Analysis types even where the wording matches, as with the noisy ECG
                        // codes.
                        AddEvent(parseResults, new Event(parseResults.Second, parseResults.Millisecond, EventType.AdvisoryAnalyzing, null));
                        break;
                    }

                case (int)XidCode.AdvisoryShockAdvised:
                    {
                        AddEvent(parseResults, new Event(parseResults.Second, parseResults.Millisecond, EventType.AdvisoryShockAdvised, null));
                        break;
                    }

                case (int)XidCode.AdvisoryNoShockAdvised:
                    {
                        AddEvent(parseResults, new Event(parseResults.Second, parseResults.Millisecond, EventType.AdvisoryNoShockAdvised, null));
                        break;
                    }

                case (int)XidCode.AdvisoryNoisyEcg:
                    {
                        AddEvent(parseResults, new Event(parseResults.Second, parseResults.Millisecond, EventType.AdvisoryNoisyEcg, null));
                        break;
                    }

                case (int)XidCode.AdvisoryAnalysisHalted:
                    {
                        AddEvent(parseResults, new Event(parseResults.Second, parseResults.Millisecond, EventType.AdvisoryAnalysisHalted, null));
                        break;
                    }

                // A short detected during AED use is reported as ShortDetected, separate from the
                // ShortTestPassed and ShortTestFailed states of the output short test.
                case (int)XidCode.AedShortDetected:
                    {
                        AddEvent(parseResults, new EventDefibState(parseResults.Second, parseResults.Millisecond, DefibState.ShortDetected));
                        break;
                    }

                // Test charge codes use TestCharging and TestCharged, kept apart from the Charge
                // and Charged states of a real charge.
                case (int)XidCode.AedTestCharging:
                    {
                        AddEvent(parseResults, new EventDefibState(parseResults.Second, parseResults.Millisecond, DefibState.TestCharging));
                        break;
                    }

                case (int)XidCode.AedTestCharged:
                    {
                        AddEvent(parseResults, new EventDefibState(parseResults.Second, parseResults.Millisecond, DefibState.TestCharged));
                        break;
                    }

                case (int)XidCode.AedTestPassed:
                    {
                        AddEvent(parseResults, new EventDefibState(parseResults.Second, parseResults.Millisecond, DefibState.TestPassed));
                        break;
                    }

                case (int)XidCode.AedTestFailed:
                    {
                        AddEvent(parseResults, new EventDefibState(parseResults.Second, parseResults.Millisecond, DefibState.TestFailed));
                        break;
                    }

                case (int)XidCode.AedFailure:
                    {
                        AddEvent(parseResults, new EventDefibState(parseResults.Second, parseResults.Millisecond, DefibState.Failure));
                        break;
                    }

                // PDAC_2_ALERT
                case (int)XidCode.LogPdac2Alert:
                    {
                        // Alert codes from the two power boards are dropped.
                        IgnoreEvent(eventCodeA);

                        break;
                    }

                // PC_1_ALERT
                case (int)XidCode.LogPc1Alert:
                    {
                        IgnoreEvent(eventCodeA);

                        break;
                    }

                // FAULT_SC_CP_TEMP_HIGH
                case (int)XidCode.FaultScCpTempHigh:
                    {
                        // A high temperature fault on this board is reported as CpSelfTestFailure.
                        AddEvent(parseResults, new EventDefibState(parseResults.Second, parseResults.Millisecond,
                            DefibState.CpSelfTestFailure));

                        break;
                    }

                // FAULT_INCOMPATIBLE_CP_VERSION
                case (int)XidCode.FaultIncompatibleCpVersion:
                    {
                        AddEvent(parseResults, new EventDefibState(parseResults.Second, parseResults.Millisecond,
                            DefibState.IncompatibleCpVersion));

                        break;
                    }

                case (int)XidCode.OptionResqpodPumpStartAtSecond:
                    {
                        // The pump start time is kept as an offset from the start of the log. For
                        // example, 125 s and 300 ms gives 00:02:05.300.
                        internalData.ResQPumpStart = new TimeSpan(0, 0, 0, parseResults.Second, parseResults.Millisecond);
                        // The start offset is stored before the event is built. The event itself
                        // carries only the time stamp and no payload.
                        AddEvent(parseResults, new Event(parseResults.Second, parseResults.Millisecond, EventType.ResQPumpStart, null));
                        break;
                    }
                    
                case (int)XidCode.OptionResqpodPumpStopAtSecond:
                    {
                        // The stop offset is stored the same way, so the pump duration is the stop
                        // offset minus the start offset.
                        internalData.ResQPumpStop = new TimeSpan(0, 0, 0, parseResults.Second, parseResults.Millisecond);
                        // A stop with no earlier start leaves ResQPumpStart at whatever
                        // InternalData already holds, because this method does not check the order
                        // of the two codes.
                        AddEvent(parseResults, new Event(parseResults.Second, parseResults.Millisecond, EventType.ResQPumpStop, null));
                        break;
                    }

                //Event receoved from the Autopulse
                case (int)XidCode.OptionAutoPulseStart:
                    {
                        // AutoPulse start and stop are generic events only. Unlike the pump codes,
                        // they store no time in InternalData.
                        AddEvent(parseResults, new Event(parseResults.Second, parseResults.Millisecond, EventType.AutoPulseStart, null));
                        break;
                    }

                case (int)XidCode.OptionAutoPulseStop:
                    {
                        AddEvent(parseResults, new Event(parseResults.Second, parseResults.Millisecond, EventType.AutoPulseStop, null));
                        break;
                    }

                case (int)XidCode.AccuVentCableConnected:
                    {
                        // Ventilation codes are handed on to the AccuVent parser, keyed by the
                        // enum member name. Renaming a member changes the key that parser
                        // receives.
                        AccuMonitorParser.Parse(XidCode.AccuVentCableConnected.ToString(), reader, parseResults);
                        break;
                    }

                case (int)XidCode.AccuVentCableDisconnected:
                    {
                        // Each ventilation case passes its own member name, so AccuMonitorParser
                        // receives a string such as "AccuVentCableDisconnected" rather than the
                        // number.
                        AccuMonitorParser.Parse(XidCode.AccuVentCableDisconnected.ToString(), reader, parseResults);
                        break;
                    }

                case (int)XidCode.BvmBreathRateTargetSet:
                    {
                        AccuMonitorParser.Parse(XidCode.BvmBreathRateTargetSet.ToString(), reader, parseResults);
                        break;
                    }

                case (int)XidCode.BvmVolumeTargetSet:
                    {
                        AccuMonitorParser.Parse(XidCode.BvmVolumeTargetSet.ToString(), reader, parseResults);
                        break;
                    }
                
                // Any code not listed is dropped without an error, so new device codes do not stop
                // parsing.
                default:
                    {
                        // Default also receives numbers that match no XidCode member, and
                        // eventCodeA is passed on as the raw number.
                        IgnoreEvent(eventCodeA);

                        break;
                    }

                #endregion
            }
            // This diagnostic line is written for every element, whether it was handled or
            // dropped. Casting an undefined code to XidCode prints its number instead of a name.
            DiagnosticsWriteLine(eg(-2013781017), new object[] { textA, eventCodeA, ((XidCode)eventCodeA).ToString() });  

        }
        #endregion
    }
}
