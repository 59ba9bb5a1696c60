/*
 * Wraps a single device-check record and exposes its self-test results to callers. Most members
 * read the matching value from the record on each access, and nothing is cached here. The rest
 * build display text or combined results from the record's values: pass/fail labels from the ECG,
 * defib and pace flags, a battery label from the battery state, and an error list from the
 * electrode state and condition. The record given to the constructor is the only state the class
 * holds.
 */
using System;
using System.Collections.Generic;
using RALBEREN.EvmeFen.License;
using RALBEREN.EvmeFen.Resource;

namespace RALBEREN.EvmeFen.Parser
{
    /// <summary>
    /// Class for wrapping self-test results.
    /// </summary>
    public class DefibSelfTestResults
    {
        /// <summary>
        /// Every member forwards to this record with no null check, so passing a null record makes
        /// each property throw on first use.
        /// </summary>
        private IDeviceCheckRecord _record;

        /// <summary>
        /// Initializes <see cref="DefibSelfTestResults"/>
        /// </summary>
        public DefibSelfTestResults(IDeviceCheckRecord record)
        {
            // The reference is kept as given, so every later read reflects whatever the record
            // reports at that moment.
            _record = record;
        }

        public IDeviceCheckRecord Record
        {
            get { return _record; }
        }
        public DateTime RecordCreationTime
        {
            get { return _record.RecordCreationTime; }
        }

        public string DeviceCheckTypeLabel
        {
            get { return _record.DeviceCheckTypeLabel; }
        }

        public bool AcConnected
        {
            get { return _record.AcConnected; }
        }

        public string AcConnectedLabel
        {
            get { return _record.AcConnectedLabel; }
        }

        public ReadyStates ReadyStatus
        {
            get { return _record.ReadyStatus; }
        }

        /// <summary>
        /// The six out values are whatever the record writes; this method adds no defaults or
        /// checks of its own.
        /// </summary>
        public void GetElectrodeResults(out ReadyStates ReadyState, out string Status,
            out bool Expired, out DateTime ExpirationDate, out bool ConditionGood, out string Condition)
        {
            _record.GetElectrodeResults(out ReadyState, out Status,
                out Expired, out ExpirationDate, out ConditionGood, out Condition);
        }

        /// <summary>
        /// Passed through unchanged; the result strings and pass flag come straight from the
        /// record.
        /// </summary>
        public void Get30JSelfTestResults(out string Result, out string OneStepCableResult, out bool Passed)
        {
            _record.Get30JSelfTestResults(out Result, out OneStepCableResult, out Passed);
        }

        public bool BatteryOk
        {
            // Only OK counts as good; Low and Charging are reported as not OK.
            get { return (BatteryStatus == BatteryStates.OK); }
        }

        public BatteryStates BatteryStatus
        {
            get { return _record.BatteryStatus; }
        }

        /// <summary>
        /// The label is chosen from the battery state rather than taken from the record. Fail
        /// shares the generic all-caps fail string instead of a battery-specific one, and any state
        /// value not listed here, such as an undefined enum value, falls through to the Unknown
        /// label.
        /// </summary>
        public string BatteryStatusLabel
        {
            get
            {
                switch (_record.BatteryStatus)
                {
                    case BatteryStates.Fail: return Resources.FailAllCaps;
                    case BatteryStates.Low: return Resources.BatteryStatusLabelLow;
                    case BatteryStates.NotInstalled: return Resources.BatteryStatusLabelNotInstalled;
                    case BatteryStates.OK: return Resources.BatteryStatusLabelOk;
                    case BatteryStates.Charging: return Resources.BatteryStatusLabelCharging;
                    default: return Resources.BatteryStatusLabelUnknown;
                }
            }
        }

        public bool EcgOk
        {
            get { return _record.EcgOk; }
        }

        /// <summary>
        /// This text comes from the EcgOk flag, not from a record label, so only two strings are
        /// possible: false gives FailAllCaps and true gives Ok.
        /// </summary>
        public string EcgLabel
        {
            get
            {
                if (!EcgOk)
                    return Resources.FailAllCaps;
                else
                    return Resources.Ok;
            }
        }

        public bool EcgSelfTestMcuTimedOut
        {
            get { return _record.EcgSelfTestMcuTimedOut; }
        }

        public string EcgSelfTestMcuTimedOutLabel
        {
            get { return _record.EcgSelfTestMcuTimedOutLabel; }
        }

        public bool DefibOk
        {
            get { return _record.DefibOk; }
        }

        /// <summary>
        /// Follows the same two-way pattern as the ECG label, driven by DefibOk.
        /// </summary>
        public string DefibLabel
        {
            get
            {
                if (!DefibOk)
                    return Resources.FailAllCaps;
                else
                    return Resources.Ok;
            }
        }

        public bool PdSelfTestDefibFailed
        {
            get { return _record.PdSelfTestDefibFailed; }
        }

        public bool PaceOk
        {
            get { return _record.PaceOk; }
        }

        /// <summary>
        /// Follows the same two-way pattern, driven by PaceOk.
        /// </summary>
        public string PaceLabel
        {
            get
            {
                if (!PaceOk)
                    return Resources.FailAllCaps;
                else
                    return Resources.Ok;
            }
        }

        public bool PdSelfTestPdEngineFailed
        {
            get { return _record.PdSelfTestPdEngineFailed; }
        }

        public string PdSelfTestPdEngineFailedLabel
        {
            get { return _record.PdSelfTestPdEngineFailedLabel; }
        }

        public List<string> BatteryChargerErrorsWarnings
        {
            get { return _record.BatteryChargerErrorsWarnings; }
        }

        /// <summary>
        /// Forwards the record's list under a singular property name.
        /// </summary>
        public List<string> BatteryChargerFailCondition
        {
            get { return _record.BatteryChargerFailConditions; }
        }

        public UInt16 BatteryAvgRttsd_min
        {
            get { return _record.BatteryAvgRttsd_min; }
        }

        public int BatteryVoltage_mv
        {
            get { return _record.BatteryVoltage_mv; }
        }

        /// <summary>
        /// A new list is built on each access, so changes a caller makes to the result do not carry
        /// over to later reads. It holds at most one entry. A Connected state with Good condition
        /// gives an empty list, any other state gives only that state's label, and Connected with a
        /// non-Good condition gives only the condition's label.
        /// </summary>
        public List<string> Errors
        {
            get
            {
                List<string> errors = new List<string>();

                ElectrodeStates state = _record.ElectrodeState;
                // The electrode condition is reported only when the state is OK, so a bad state
                // hides any condition fault and the list never holds both.
                if (state != ElectrodeStates.Connected)
                    errors.Add(_record.ElectrodeStateLabel(state));

                // The condition is read on every call but used only when the state is Connected.
                ElectrodeConditions condition = _record.ElectrodeCondition;
                if ((state == ElectrodeStates.Connected) && (condition != ElectrodeConditions.Good))
                    errors.Add(_record.ElectrodeConditionLabel(condition));

                return errors;
            }
        }
    }
}
