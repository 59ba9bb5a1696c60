using System;
using System.Collections.Generic;

namespace RALBEREN.EvmeFen.Parser
{
    /// <summary>
    /// Device Check record
    /// </summary>
    public interface IDeviceCheckRecord
    {
        /// <summary>
        /// The date/time that the record was created
        /// </summary>
        DateTime RecordCreationTime
        {
            // Set when the record was created, which need not match the time the check itself ran.
            get;
        }
        /// <summary>
        /// The sequence number for this check
        /// </summary>
        uint SequenceNumber
        {
            // Gives the order of checks; a gap in the numbers between two records means a check in
            // between is not in this data.
            get;
        }
        /// <summary>
        /// The overall pass/fail status for this check
        /// </summary>
        byte OverallPassFailStatus
        {
            // Raw status byte; OverallPassFailStatusLabel is its display form, so the two must
            // stay in step.
            get;
        }
        /// <summary>
        /// The label (Passed or Failed) for the overall pass/fail status
        /// </summary>
        string OverallPassFailStatusLabel
        {
            get;
        }
        /// <summary>
        /// The record format id for this record
        /// </summary>
        byte RecordFormatId
        {
            get;
        }
        /// <summary>
        /// The record format id label for this record (This will typically be Med-F)
        /// </summary>
        string RecordFormatIdLabel
        {
            get;
        }
        /// <summary>
        /// The device check type (0=Front Panel,1=Device Test command,2=Auto)
        /// </summary>
        uint DeviceCheckType
        {
            // Holds only the codes 0, 1 and 2 listed above; any other value has no label.
            get;
        }
        /// <summary>
        /// The label (Front Panel, Device Check Command, Auto) for the device check type
        /// </summary>
        string DeviceCheckTypeLabel
        {
            get;
        }
        /// <summary>
        /// True if there was a reset during the check
        /// </summary>
        bool ResetDuringCheck
        {
            get;
        }
        /// <summary>
        /// True if there was a Watchdog reset during the check
        /// </summary>
        bool WatchdogResetDuringCheck
        {
            get;
        }
        /// <summary>
        /// The MCU Software version
        /// </summary>
        string McuSoftwareVersion
        {
            // Kept as text and not a number, so compare versions as strings, not by numeric order.
            get;
        }
        /// <summary>
        /// The MCU Boot
        /// </summary>
        string BootVersion
        {
            get;
        }
        /// <summary>
        /// The MCU board version
        /// </summary>
        byte BoardVersion
        {
            get;
        }
        /// <summary>
        /// The MCU CPLD version
        /// </summary>
        byte CpldVersion
        {
            get;
        }
        /// <summary>
        /// The MCU FPGA version
        /// </summary>
        string FpgaVersion
        {
            get;
        }
        /// <summary>
        /// The auto readiness test setting
        /// </summary>
        ushort AutoReadinessTestCfgSetting
        {
            // Raw configuration value; read the On/Off meaning from
            // AutoReadinessTestCfgSettingLabel, not from the number.
            get;
        }
        /// <summary>
        /// The label (On/Off) for the auto readyness test setting
        /// </summary>
        string AutoReadinessTestCfgSettingLabel
        {
            get;
        }
        /// <summary>
        /// The readyness test time setting
        /// </summary>
        ushort ReadinessTestTimeCfgSetting
        {
            get;
        }
        /// <summary>
        /// The label (ReadinessTestTimeCfg) for the readyness test time setting
        /// </summary>
        string ReadinessTestTimeCfgSettingLabel
        {
            get;
        }
        /// <summary>
        /// The print readyness test results setting
        /// </summary>
        ushort PrintReadinessTestResultsCfgSetting
        {
            get;
        }
        /// <summary>
        /// The label (PrintReadinessTest) for the Print Readyness Test Results setting
        /// </summary>
        string PrintReadinessTestResultsCfgSettingLabel
        {
            get;
        }
        /// <summary>
        /// The enable readyness test alert setting
        /// </summary>
        ushort EnableReadinessTestAlertCfgSetting
        {
            get;
        }
        /// <summary>
        /// The label for the enable readyness test alert setting
        /// </summary>
        string EnableReadinessTestAlertCfgSettingLabel
        {
            get;
        }
        /// <summary>
        /// The One Step Padz installed setting
        /// </summary>
        byte OneStepPadzInstalledCfgSetting
        {
            get;
        }
        /// <summary>
        /// The label (On/Off) for the One Step Padz Installed setting
        /// </summary>
        string OneStepPadzInstalledCfgSettingLabel
        {
            get;
        }
        /// <summary>
        /// The PD sub id
        /// </summary>
        byte PdSubId
        {
            get;
        }
        /// <summary>
        /// The PD CCP version
        /// </summary>
        byte PdCcpVersion
        {
            get;
        }
        /// <summary>
        /// The PD Hardware version
        /// </summary>
        byte PdHdweVersion
        {
            get;
        }
        /// <summary>
        /// The PD CPLD version
        /// </summary>
        byte PdCpldVersion
        {
            get;
        }
        /// <summary>
        /// The PD application software version
        /// </summary>
        string PdAppSoftwareVersion
        {
            get;
        }
        /// <summary>
        /// True if the PD MCU timed out on startup
        /// </summary>
        bool PdSelfTestMcuTimedOut
        {
            get;
        }
        /// <summary>
        /// True if the PD defib reported a fail and is disabled
        /// </summary>
        bool PdSelfTestDefibFailed
        {
            get;
        }
        /// <summary>
        /// True if the PD pace reported a fail and is disabled
        /// </summary>
        bool PdSelfTestPaceFailed
        {
            get;
        }
        /// <summary>
        /// True if the PD Engine reported a fail and the unit is disabled
        /// </summary>
        bool PdSelfTestPdEngineFailed
        {
            get;
        }
        /// <summary>
        /// The time it took for the PD to route power on status after boot
        /// </summary>
        uint PdPowerOnSelfTestStatusMsgRcvd_msec
        {
            // Given in milliseconds, as the _msec suffix shows; 1500 means one and a half seconds.
            get;
        }
        /// <summary>
        /// The ECG CCP version
        /// </summary>
        byte EcgCcpVersion
        {
            get;
        }
        /// <summary>
        /// The ECG Hardware version
        /// </summary>
        byte EcgHdweVersion
        {
            get;
        }
        /// <summary>
        /// The ECG CPLD version
        /// </summary>
        byte EcgCpldVersion
        {
            get;
        }
        /// <summary>
        /// The ECG primary boot loader version
        /// </summary>
        byte EcgPrimaryBootLoaderVersion
        {
            get;
        }
        /// <summary>
        /// The ECG secondary boot loader version
        /// </summary>
        byte EcgSecondaryBootLoaderVersion
        {
            get;
        }
        /// <summary>
        /// The SMECG boot version
        /// </summary>
        ushort EcgBootVersion
        {
            get;
        }
        /// <summary>
        /// The ECG primary app software version
        /// </summary>
        ushort EcgPrimaryAppSoftwareVersion
        {
            get;
        }
        /// <summary>
        /// The ECG secondary app software version
        /// </summary>
        ushort EcgSecondaryAppSoftwareVersion
        {
            get;
        }
        /// <summary>
        /// True if the ECG MCU failed to boot
        /// </summary>
        bool EcgSelfTestMcuTimedOut
        {
            get;
        }
        /// <summary>
        /// True if the ECG MCU had memory problem on boot
        /// </summary>
        bool EcgSelfTestMemoryErrorOccurred
        {
            get;
        }
        /// <summary>
        /// True if the ECG MCU watchdog based reset was caused by the app software failing to cycle the 
        /// watchdog
        /// </summary>
        bool EcgSelfTestWatchdogHardwareTestFailed
        {
            get;
        }
        /// <summary>
        /// True if the primary boot code is corrupt
        /// </summary>
        bool EcgSelfTestPrimaryBootProgramCorrupted
        {
            get;
        }
        /// <summary>
        /// True if the secondary boot code is corrupt
        /// </summary>
        bool EcgSelfTestSecondaryBootProgramCorrupted
        {
            get;
        }
        /// <summary>
        /// True if the primary app code is corrupt
        /// </summary>
        bool EcgSelfTestPrimaryAppProgramCorrupted
        {
            get;
        }
        /// <summary>
        /// True if the secondary app code is corrupt
        /// </summary>
        bool EcgSelfTestSecondaryAppProgramCorrupted
        {
            get;
        }
        /// <summary>
        /// True if the secondary app code is running
        /// </summary>
        bool EcgSelfTestSecondaryAppRunning
        {
            get;
        }
        /// <summary>
        /// True if there is an invalid flash memory part
        /// </summary>
        bool EcgSelfTestInvalidFlashMemoryId
        {
            get;
        }
        /// <summary>
        /// True if a watch dog reset occured
        /// </summary>
        bool EcgSelfTestWatchdogResetOccurred
        {
            get;
        }
        /// <summary>
        /// True if the lead gain calibration had an error
        /// </summary>
        bool EcgSelfTestEcgLeadGainCalibrationError
        {
            get;
        }
        /// <summary>
        /// True if there is a sigma delta power supply out of range error
        /// </summary>
        bool EcgSelfTestSigmaDeltaSupplyOutOfRange
        {
            get;
        }
        /// <summary>
        /// True if the primary calibration data is currupted
        /// </summary>
        bool EcgSelfTestPrimaryCalibrationDataCorrupted
        {
            get;
        }
        /// <summary>
        /// True if the secondary calibration data is currupted
        /// </summary>
        bool EcgSelfTestSecondaryCalibrationDataCorrupted
        {
            get;
        }
        /// <summary>
        /// True if AC power is connected on record start
        /// </summary>
        bool AcConnected
        {
            get;
        }
        /// <summary>
        /// True if battery is installed on record start
        /// </summary>
        bool BatteryInstalled
        {
            get;
        }
        /// <summary>
        /// Average voltage of the battery for 20 minutes prior to the device check, in millivolts
        /// </summary>
        int BatteryVoltage_mv
        {
            // Given in millivolts and averaged over the 20 minutes before the check, so 12000
            // means 12 volts.
            get;
        }
        /// <summary>
        /// Battery run time stand by discharge in minutes
        /// </summary>
        ushort BatteryAvgRttsd_min
        {
            // Given in minutes, as the _min suffix shows.
            get;
        }
        /// <summary>
        /// True if the requested charger voltage was out of range
        /// </summary>
        bool RequestedChargerVoltageOutOfRangeWarning
        {
            get;
        }
        /// <summary>
        /// True if the requested charger current was out of range
        /// </summary>
        bool RequestedChargerCurrentOutOfRangeWarning
        {
            get;
        }
        /// <summary>
        /// True if the charger has a low voltage warning state (i.e. undervoltage lockout condition exists)
        /// </summary>
        bool ChargerLowVoltageWarning
        {
            get;
        }
        /// <summary>
        /// True if the charger has a high voltage warning state (i.e. overvoltage/DAC timeout 
        /// condition exists)
        /// </summary>
        bool ChargerHighVoltageWarning
        {
            get;
        }
        /// <summary>
        /// True if the battery detected conditions exist requiring battery replacement (For internal use only)
        /// </summary>
        bool BatteryReplaceFlag
        {
            get;
        }
        /// <summary>
        /// True if no communication with the battery is occurring
        /// </summary>
        bool BatteryCommErrorAlarm
        {
            get;
        }
        /// <summary>
        /// True if battery remaining capacity warning threshold has been passed
        /// </summary>
        bool BatteryRemainingCapacityWarning
        {
            get;
        }
        /// <summary>
        /// True if battery remaining capacity shutdown threshold has been passed
        /// </summary>
        bool BatteryRemainingCapacityShutdown
        {
            get;
        }
        /// <summary>
        /// True if thermistor indicates battery temp out of range
        /// </summary>
        bool OverTempAlarm
        {
            get;
        }
        /// <summary>
        /// True if the battery should be requesting 0 A to be charged
        /// </summary>
        bool TerminateChargeAlarm
        {
            get;
        }
        /// <summary>
        /// True if battery reported single cell had fully charged
        /// </summary>
        bool OverChargedAlarm
        {
            get;
        }
        /// <summary>
        /// True if battery has reported a single cell has dropped below the expected operational voltage
        /// </summary>
        bool BatteryLowVoltageWarning
        {
            get;
        }
        /// <summary>
        /// True if battery has forced a system shutdown due to it's cell voltage dropping below a 
        /// predetermined level
        /// </summary>
        bool BatteryLowVoltageShutdown
        {
            get;
        }
        /// <summary>
        /// True if battery has reported a single cell is above the maximum operational voltage
        /// </summary>
        bool BatteryHighVoltageWarning
        {
            get;
        }
        /// <summary>
        /// True if battery reports that it is requesting greater than 4A
        /// </summary>
        bool ChargerCurrentHighWarning
        {
            get;
        }
        /// <summary>
        /// True if battery is indicating it is fully discharged
        /// </summary>
        bool FullyDischarged
        {
            get;
        }
        /// <summary>
        /// True if battery is indicating it is fully charged
        /// </summary>
        bool FullyCharged
        {
            get;
        }
        /// <summary>
        /// True if battery is indicating an remaining time alarm
        /// </summary>
        bool RemainingTimeAlarm
        {
            get;
        }
        /// <summary>
        /// True if battery is indicating an remaining capacity alarm
        /// </summary>
        bool RemainingCapacityAlarm
        {
            get;
        }
        /// <summary>
        /// True is battery is indicating a terminate discharge alarm
        /// </summary>
        bool TerminateDischargeAlarm
        {
            get;
        }
        /// <summary>
        /// The attached electrode platform bit #
        /// </summary>
        byte ElectrodePlatform
        {
            get;
        }
        /// <summary>
        /// The label for the attached electrode platform bit #
        /// </summary>
        string ElectrodePlatformLabel
        {
            get;
        }
        /// <summary>
        /// The electrode ID
        /// </summary>
        byte ElectrodeId
        {
            get;
        }
        /// <summary>
        /// The label (e.g. Adult/Pedi/No Electrode Type) for the electrode id
        /// </summary>
        string ElectrodeIdLabel
        {
            get;
        }
        /// <summary>
        /// The patient type
        /// </summary>
        byte ElectrodePatientType
        {
            get;
        }
        /// <summary>
        /// The label (Manual/Adult/Pediatric) of the patient type
        /// </summary>
        string ElectrodePatientTypeLabel
        {
            get;
        }
        /// <summary>
        /// The pediatric setting
        /// </summary>
        byte PediatricSetting
        {
            get;
        }
        /// <summary>
        /// The label (Manual/Adult/Pediatric) of the pediatric patient setting
        /// </summary>
        string PediatricSettingLabel
        {
            get;
        }
        /// <summary>
        /// True if Monitor while Pacing is enabled
        /// </summary>
        bool MonitorWhilePacingEnabled
        {
            get;
        }
        /// <summary>
        /// True if the CPR sensor is connected
        /// </summary>
        bool CprSensorConnected
        {
            get;
        }
        /// <summary>
        /// True if there was a wrong pad error
        /// </summary>
        bool RSeriesPadWrongPadError
        {
            get;
        }
        /// <summary>
        /// True if the ID chip detected, but unable to read valid data
        /// </summary>
        bool RSeriesPadIdChipDetectedUnableToReadValidData
        {
            get;
        }
        /// <summary>
        /// True if pad condition sensor waveform was out of specification
        /// </summary>
        bool RSeriesPadConditionSensorVoltageBelowThreshold
        {
            get;
        }
        /// <summary>
        /// True if the pad expiration date was reached
        /// </summary>
        bool RSeriesPadExpirationDateReachedOrExceeded
        {
            get;
        }
        /// <summary>
        /// The R Series pad platform ID
        /// </summary>
        byte RSeriesPadPlatformId
        {
            get;
        }
        /// <summary>
        /// The R series pad age group
        /// </summary>
        byte RSeriesPadPatientType
        {
            get;
        }
        /// <summary>
        /// The label for the age group
        /// </summary>
        string RSeriesPadPatientTypeLabel
        {
            get;
        }
        /// <summary>
        /// The R series defib pad configuration
        /// </summary>
        byte RSeriesPadConfig
        {
            get;
        }
        /// <summary>
        /// The label (Adult Standard/Adult Extended/Adult Extended) for the type of pad
        /// </summary>
        string RSeriesPadConfigLabel
        {
            get;
        }
        /// <summary>
        /// The R series defib pad hardware revision
        /// </summary>
        byte RSeriesPadRevision
        {
            get;
        }
        /// <summary>
        /// The voltage threshold set in the electrode, in millivolts
        /// </summary>
        int RSeriesPadThresholdVoltage_mv
        {
            // Given in millivolts; the sensor reading in RSeriesPadConditionSensorVoltage_mv uses
            // the same unit.
            get;
        }
        /// <summary>
        /// The date the pad expires
        /// </summary>
        DateTime RSeriesPadExpirationDate
        {
            // Compare this with the record time, not the current time, to learn whether the pad
            // had expired when the check ran.
            get;
        }
        /// <summary>
        /// The R series pad manufacturing line
        /// </summary>
        byte RSeriesPadManufacturingLine
        {
            get;
        }
        /// <summary>
        /// The R series pad serial number
        /// </summary>
        uint RSeriesPadSerialNumber
        {
            get;
        }
        /// <summary>
        /// The R series pad manufacturing date
        /// </summary>
        DateTime RSeriesPadManufactureDate
        {
            get;
        }
        /// <summary>
        /// True if the authentication code is correct
        /// </summary>
        bool RSeriesPadAuthenticationCodeCorrect
        {
            get;
        }
        /// <summary>
        /// The voltage level of the R series pad condition sensor, in millivolts
        /// </summary>
        ushort RSeriesPadConditionSensorVoltage_mv
        {
            // Given in millivolts, held in a ushort, so it is never negative and tops out at
            // 65535.
            get;
        }
        /// <summary>
        /// True if the defib was tested
        /// </summary>
        bool TestExecuted
        {
            get;
        }
        /// <summary>
        /// True if the test passed
        /// </summary>
        bool TestPassed
        {
            get;
        }
        /// <summary>
        /// True if the test was aborted
        /// </summary>
        bool TestAborted
        {
            get;
        }
        /// <summary>
        /// True if the test was interrupted
        /// </summary>
        bool TestInterrupted
        {
            get;
        }
        /// <summary>
        /// True if the test had a paddle fault
        /// </summary>
        bool PaddleFault
        {
            get;
        }
        /// <summary>
        /// True if the test had a patient impedance fault
        /// </summary>
        bool PatientImpedanceFault
        {
            get;
        }
        /// <summary>
        /// True if the test had a general power fault
        /// </summary>
        bool PowerFault
        {
            get;
        }
        /// <summary>
        /// True if there was a POST error
        /// </summary>
        bool PostError
        {
            get;
        }
        /// <summary>
        /// True if there was a charge failed error
        /// </summary>
        bool ChargeFailedError
        {
            get;
        }
        /// <summary>
        /// True if there was a general defib error
        /// </summary>
        bool GeneralDefibError
        {
            get;
        }
        /// <summary>
        /// True if the device reset during defib charging
        /// </summary>
        bool ResetOccurredWhileDefibChargingError
        {
            get;
        }
        /// <summary>
        /// True if there was a defib state error
        /// </summary>
        bool DefibStateError
        {
            get;
        }
        /// <summary>
        /// True if there was a shock data pipe error
        /// </summary>
        bool ShockDataPipeError
        {
            get;
        }
        /// <summary>
        /// The test energy delivered, in deciJoules
        /// </summary>
        ushort DefibTestEnergyDelivered_dJ
        {
            // Given in deciJoules, so 300 means 30 J.
            get;
        }
        /// <summary>
        /// The average patient current, in deciAmperes
        /// </summary>
        ushort DefibTestAveragePatientCurrent_dA
        {
            // Given in deciAmperes, so 125 means 12.5 A.
            get;
        }
        /// <summary>
        /// The average patient impedance, in deciOhms
        /// </summary>
        ushort DefibTestAveragePatientImpedance_dOhm
        {
            // Given in deciOhms, so 500 means 50 ohms.
            get;
        }
        /// <summary>
        /// The checksum of the record
        /// </summary>
        uint CheckSum
        {
            // Covers the record bytes; RawData keeps those bytes so the value can be checked
            // again.
            get;
        }

        /// <summary>
        /// The label (e.g. Ready, Not Ready)  of the device's readiness status
        /// </summary>
        string ReadyStatusLabel
        {
            get;
        }
        /// <summary>
        /// The lable (e.g. Battery/AC Powered) of the device's power status
        /// </summary>
        string AcConnectedLabel
        {
            get;
        }
        /// <summary>
        /// The ready status of the device
        /// </summary>
        ReadyStates ReadyStatus
        {
            // A summary drawn from the many fault flags; ReadyStatusLabel is its display form.
            get;
        }
        /// <summary>
        /// Gets the electrode status
        /// </summary>
        /// <param name="ReadyState">The electrode ready state</param>
        /// <param name="Status">The overall status (e.g. Ok or the reason the electrode is not ready)</param>
        /// <param name="Expired">True if the electrode is expired</param>
        /// <param name="ExpirationDate">The expiration date of the electrode</param>
        /// <param name="ConditionGood">True if the electrode condition is good</param>
        /// <param name="Condition">The label (Good/Marginal/Bad) for the electrode condition</param>
        void GetElectrodeResults(out ReadyStates ReadyState, out string Status, out bool Expired, out DateTime ExpirationDate, out bool ConditionGood, out string Condition);
        /// <summary>
        /// Gets the 30J start-up self test results
        /// </summary>
        /// <param name="Result">The label (Passed/Failed) of the start-up self test summary results</param>
        /// <param name="OneStepCableResult">The label (None/OneStep Pads Don't Match Cable) that describes if the Onestep cable failed</param>
        /// <param name="Passed">True of the start-up self test passed</param>
        void Get30JSelfTestResults(out string Result, out string OneStepCableResult, out bool Passed);
        /// <summary>
        /// The device battery status
        /// </summary>
        BatteryStates BatteryStatus
        {
            get;
        }
        /// <summary>
        /// True if the ECG is operational
        /// </summary>
        bool EcgOk
        {
            get;
        }
        /// <summary>
        /// The label Passed/Failed for the ECG self test result where true indicates the MCU timed out on start-up
        /// </summary>
        string EcgSelfTestMcuTimedOutLabel
        {
            get;
        }
        /// <summary>
        /// True if the Defib is operational
        /// </summary>
        bool DefibOk
        {
            get;
        }
        /// <summary>
        /// True if the pacer is operational
        /// </summary>
        bool PaceOk
        {
            get;
        }
        /// <summary>
        /// The label (Failed/Passed) for the power driver failure detect
        /// </summary>
        string PdSelfTestPdEngineFailedLabel
        {
            get;
        }
        /// <summary>
        /// The electrode state
        /// </summary>
        ElectrodeStates ElectrodeState
        {
            get;
        }
        /// <summary>
        /// The electrode state label (e.g. Good/Expired) for the given state
        /// </summary>
        /// <param name="state">The electrode state</param>
        /// <returns>The label for the electrode state</returns>
        string ElectrodeStateLabel(ElectrodeStates state);
        /// <summary>
        /// The electrode condition
        /// </summary>
        ElectrodeConditions ElectrodeCondition
        {
            get;
        }
        /// <summary>
        /// The electrode condition label (e.g. Good/Marginal/Bad) for the electrode condition
        /// </summary>
        /// <param name="condition">The electrode condition</param>
        /// <returns>The electrode condition</returns>
        string ElectrodeConditionLabel(ElectrodeConditions condition);
        /// <summary>
        /// The raw data for this device check
        /// </summary>
        byte[] RawData
        {
            // The unparsed bytes of this check; every field above is read from them.
            get;
        }

        /// <summary>
        /// Gets a list of the errors and warnings for the battery charger faults and fail conditions
        /// </summary>
        List<string> BatteryChargerErrorsWarnings { get; }
        /// <summary>
        /// Gets a list of the battery charger faults and fail conditions
        /// </summary>
        List<string> BatteryChargerFailConditions { get; }
    }

}
