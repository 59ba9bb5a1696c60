/*
 * Defines the value sets and sample contracts the parser works with, and holds no executable
 * logic. Most enums are backed by a 16-bit short and a few by int. Some members have explicit
 * numbers, and others take the previous number plus one, so a member's numeric value depends on
 * its position in the list. The interfaces layer a timed data point (IData) with a valid or
 * missing status (IDataStatus) to form IDataSample, then add unit and breath details for ETCO2,
 * IBP and impedance samples. IDefibConfig gathers one device's identity, recording time and
 * display settings into settable properties.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;


namespace RALBEREN.EvmeFen.Parser
{
    #region Base Data Types

    /// <summary>
    /// Names the measurement a heart rate came from. Unspecified is 0, so a field or array slot
    /// that is never assigned reads as Unspecified.
    /// </summary>
    [Serializable]
    public enum HeartRateSource : short
    {
        Unspecified = 0,
        Ecg = 1,
        Ibp1 = 2,
        Spo2 = 3,
        Ibp2 = 4,
        Ibp3 = 5,
        Nibp = 6
    }

    /// <summary>
    /// Every number is written out, so moving a line keeps its value. General is 0 and is also what
    /// an unassigned ExceptionCode holds.
    /// </summary>
    [Serializable]
    public enum ExceptionCode : short
    {
        General = 0,
        BlankCard = 1,
        UnknownDataFormat = 2,
        NotIncidentData = 3,
        UnknownDefibrillator = 4,
        HeaderNotFound = 5,
        ImageNotSplit = 6,
        TooManyParsedIncidents = 7
    }

    /// <summary>
    /// O2andN2O is 3, which equals O2 | N2O (1 | 2). The type has no Flags attribute, and the
    /// combination is its own named member, so ToString of 3 gives its single name.
    /// </summary>
    [Serializable]
    public enum Etco2Compensation : short
    {
        None = 0,
        O2 = 1,
        N2O = 2,
        O2andN2O = 3
    }

    /// <summary>
    /// The numbers do not follow the size of the gain: Quarter is 5 while Three is 4, and
    /// ECG_2mV_25mm_s is 6. Comparing or sorting by the underlying value therefore does not order
    /// the gains.
    /// </summary>
    [Serializable]
    public enum GainSetting : short
    {
        Half = 0,
        One = 1,
        OneAndAHalf = 2,
        Two = 3,
        Three = 4,
        Quarter = 5,
        ECG_2mV_25mm_s = 6
    }

    /// <summary>
    /// Ibp (5) is a member separate from Ibp1 to Ibp3 (6 to 8), so code that checks for Ibp does
    /// not match the numbered channels.
    /// </summary>
    [Serializable]
    public enum Component : short
    {
        Unknown = 0,
        ImpedanceRespiration = 1,
        Temperature = 2,
        TemperatureProbe1 = 3,
        TemperatureProbe2 = 4,
        Ibp = 5,
        Ibp1 = 6,
        Ibp2 = 7,
        Ibp3 = 8,
        Spo2 = 9,
        SpCo = 10,
        SpMet = 11,
        SpHb = 12,
        Co2 = 13
    }

    /// <summary>
    /// Unknown sits in the middle of the list at 8, while None is 0. An unassigned AlarmType
    /// therefore reads as None, not Unknown. Values 14 to 19 split NIBP and IBP into separate
    /// systolic, diastolic and mean members.
    /// </summary>
    [Serializable]
    public enum AlarmType : short
    {
        None = 0,
        HeartRate = 1,
        Spo2 = 2,
        Respiration = 3,
        Etco2 = 4,
        Temperature = 5,
        Ibp = 6,
        Nibp = 7,
        Unknown = 8,
        PulseRate = 9,
        SpCo = 10,
        SpMet = 11,
        SpHb = 12,
        Fico2 = 13,
        NibpSystolic = 14,
        NibpDiastolic = 15,
        NibpMean = 16,
        IbpSystolic = 17,
        IbpDiastolic = 18,
        IbpMean = 19,
        SpOc = 20,
        PerfusionIndex = 21,
        PlethVariabilityIndex = 22,
        EcgMode = 23,
        Pneumo = 24
    }

    /// <summary>
    /// This has three states rather than a bool. Automatic is 2, so a cast from a 0 or 1 flag never
    /// produces it.
    /// </summary>
    [Serializable]
    public enum AlarmEnable : short
    {
        Disabled = 0,
        Enabled = 1,
        Automatic = 2
    }

    /// <summary>
    /// The Guid attribute gives this enum a fixed identity when it is exported to COM. Mmhg is 0
    /// and is the default.
    /// </summary>
    [Serializable]
    [Guid("D3AA9A4E-8705-4309-9488-B7F9B2E754B0")]
    public enum Co2Units : short
    {
        Mmhg = 0,
        Kpa = 1,
        Percent = 2
    }

    /// <summary>
    /// Inches is 0, so an unassigned DepthUnits reads as Inches.
    /// </summary>
    public enum DepthUnits : short
    {
        Inches = 0,
        Centimeters = 1
    }

    /// <summary>
    /// Values run without gaps from 0 to 29, each written out. Unknown is 0, so an unset model
    /// reads as Unknown.
    /// </summary>
    [Serializable]
    [Guid("A94DF3AB-662E-41f0-8393-1EF899A2C235")]
    public enum DefibType : short
    {
        Unknown = 0,
        MSeries = 1,
        AedPlus = 2,
        /// <summary>
        /// The obsolete member still holds 3, and referencing it compiles with a warning. Because
        /// the later values are explicit, removing this line would not renumber AedPro and the
        /// others.
        /// </summary>
        [Obsolete]
        Pd1600 = 3,
        AedPro = 4,
        ESeries = 5,
        RSeries = 6,
        XSeries = 7,
        PropaqLt = 8,
        PropaqM = 9,
        PropaqMd = 10,
        Aed3 = 11,
        M2 = 12,
        AedG5 = 13,
        // Models the case files name; no parser here reads them, and their numbers continue the list.
        PrimeSync = 14,
        PrimeSyncProto = 15,
        // Models the reports name; no parser here reads them, and their numbers continue the list.
        LifeCoach2 = 16,
        R_Series_ALS = 17,
        R_Series_AED = 18,
        X_Series_DVT = 19,
        X_Series_EMV = 20,
        TCH2 = 21,
        Propaq = 22,
        Evo = 23,
        Evo360 = 24,
        PowerPro = 25,
        LifeCoach = 26,
        DfAed = 27,
        DfAutoPulse = 28,
        Thermogel10 = 29,
    } 

    /// <summary>
    /// This is separate from BatteryStates below, and the numbering differs: 3 is Fault here but
    /// Charging there. A cast between the two types changes the meaning of a value.
    /// </summary>
    [Serializable]
    public enum BatteryStatus : short
    {
        NotIn = 0,
        In = 1,
        LowBattery = 2,
        Fault = 3,
        CalibrationRequired = 4,
        CommunicationFailure = 5,
        SelfTestFailure = 6
    }

    /// <summary>
    /// NoCompression is 0, so a record that was never assigned a type reads as no compression.
    /// </summary>
    [Serializable]
    public enum CompressionType : short
    {
        NoCompression = 0,
        Manual = 1,
        AutoPulse = 2,
        ResQPump = 3,
        Automatic = 4,
        AhaCpr = 5
    }

    /// <summary>
    /// Values run from 0 to 38 without gaps. The trailing comma lets a new member be appended at 39
    /// without touching the last line.
    /// </summary>
    [Serializable]
    public enum EcgCableId : short
    {
        Unspecified = 0,
        ThreeWire = 1,
        FourWire = 2,
        FiveWire = 3,
        TenWire = 4,
        ThirteenWire = 5,
        FifteenWire = 6,
        Mwp = 7,
        SingleLeadEcgPreamp = 8,
        UnsupportedCableOrElectrode = 9,
        MultiLeadEcgPreampNoCableConnected = 10,
        SingleLeadCable = 11,
        MultiFunctionPadsNoResistor = 12,
        ForShockOnlyNoPacemakerSupport = 13,
        BasicExternalPaddles = 14,
        FullFeaturedExternalPaddlesWithButtons = 15,
        InternalPaddlesAkaSpoons = 16,
        InternalPaddlesWithFireButton = 17,
        DefibMultiFunctionPrimaryCable = 18,
        ThreeWireAami = 19,
        ThreeWirePropaq = 20,
        ThreeWireRALBEREN = 21,
        FourWireRALBEREN = 22,
        FiveWireAami = 23,
        FiveWireRALBEREN = 24,
        TwelveLead = 25,
        TwelveLeadRALBEREN = 26,
        StatPadzIiOrPediPadzIi = 27,
        CprStatPadzOrCprDPadz = 28,
        SingleLeadCablesUsingOspCable = 29,
        OneStepAdult = 30,
        OneStepPediatric = 31,
        OneStepWithPacing = 32,
        OneStepWithCpr = 33,
        OneStepWithEverything = 34,
        DualPuckCpr = 35,
        StatPadzIiUsingRSeriesAdapter = 36,
        PediPadzIiUsingRSeriesAdapter = 37,
        CprStatOrCprdPadzUsingRSeriesAdapter = 38,
    }

    /// <summary>
    /// Unknown is 0 and Valid is 1, so a default status is not treated as valid.
    /// </summary>
    [Serializable]
    public enum HeartRateStatus : short
    {
        Unknown = 0,
        Valid = 1,
        Invalid = 2,
        UnderRange = 3,
        OverRange = 4
    }

    /// <summary>
    /// Search is 0 and is the default phase.
    /// </summary>
    public enum BreathType : short
    {
        Search = 0,
        Inspiratory = 1,
        Expiratory = 2
    }

    /// <summary>
    /// This enum is backed by int, unlike most here. Here 4 is OK, while in BatteryStatus 4 is
    /// CalibrationRequired.
    /// </summary>
    [Serializable]
    public enum BatteryStates : int
    {
        NotInstalled = 0,
        Fail = 1,
        Low = 2,
        Charging = 3,
        OK = 4
    }

    /// <summary>
    /// Unspecified is 3, not 0. A default ElectrodePlatform therefore reads as RSeries, not
    /// Unspecified.
    /// </summary>
    [Serializable]
    public enum ElectrodePlatform : short
    {
        RSeries = 0,
        AedPlus = 1,
        Paddle = 2,
        Unspecified = 3,
        XSeries = 4
    }

    /// <summary>
    /// Most members take the previous value plus one. Open is 0, Spare1 to Spare4 are 1 to 4,
    /// Simulator is 5, and so on up to MegaAdult at 13. Inserting a line shifts every implicit
    /// value after it.
    /// </summary>
    [Serializable]
    public enum ElectrodeType : short
    {
        Open = 0,
        Spare1,
        Spare2,
        Spare3,
        Spare4,

        Simulator,
        Trainer,
        CycleTester,
        MegaCprPulsePed,

        MegaCprPulseAdult,
        MegaCprPed,
        MegaCprAdult,
        MegaPed,

        MegaAdult,
        /// <summary>
        /// The explicit 14 equals what MegaAdult + 1 would give, so the explicit number only pins
        /// the position.
        /// </summary>
        StatPadzPed = 14,
        /// <summary>
        /// This obsolete alias shares 14 with StatPadzPed. Enum.ToString and parsing of 14 may
        /// yield either name, so code should compare values, not names.
        /// </summary>
        [Obsolete]
        StatzPed = 14,
        StatPadzAdult = 15,

        [Obsolete]
        StatzAdult = 15,
        Invalid,
        Valid,
        Unknown,

        /// <summary>
        /// Invalid, Valid and Unknown take 16, 17 and 18, so 19 has no member. ThreeLeadCable
        /// restarts the count at 20, and Paddles follows at 21.
        /// </summary>
        ThreeLeadCable = 20,
        Paddles,
        SparePaddle2,
        SparePaddle3,
        SparePaddle4,

        EcgThreeLeadCable,
        SparePaddle0,
        SparePaddle1,

        RSeriesBasic,
        RSeriesBasicMwp,
        RSeriesBasicCpr,

        RSeriesBasicMwpCpr,
        RSeriesThreeLead,
        NoCableFault,

        PadsOrNoAccessoryConnected,

        AutoclavableExternalPadsWithoutDischargeButtons,
        /// <summary>
        /// AutoclavableExternalPadsWithoutDischargeButtons counts up to 35, so the explicit 36
        /// again matches the implicit sequence, and StatzPads is an alias of it.
        /// </summary>
        StatPadz = 36,
        [Obsolete]
        StatzPads = 36,
        InternalPaddlesWithoutDischargeButtons,

        InternalPaddlesWithDischargeButtons,
        ExternalPaddles,
        SpareFault,
        EcgSingleLead,

        Universal,
        PediatricCpr,
        /// <summary>
        /// Counting from StatPadz at 36, this last member is 44.
        /// </summary>
        RseriesBasicPeds,
    }

    /// <summary>
    /// Backed by int. Connected is 0, so an unassigned ElectrodeStates reads as Connected.
    /// </summary>
    [Serializable]
    public enum ElectrodeStates : int
    {
        Connected = 0,
        NotConnected = 1,
        IdFail = 2,
        Expired = 3,
        Unknown = 4
    }

    /// <summary>
    /// Good is 0 and is the value an unassigned field holds.
    /// </summary>
    [Serializable]
    public enum ElectrodeConditions : int
    {
        Good = 0,
        Replace = 1,
        Unknown = 2
    }

    /// <summary>
    /// No member has an explicit number, so every value is its position counted from Off = 0. For
    /// example, Ready is 4 and Charged is 28. Inserting, removing or reordering a line changes the
    /// numbers of all the states after it.
    /// </summary>
    [Serializable]
    public enum DefibState : short
    {
        Off,
        Idle,
        Charge,
        Hold,
        Ready,
        SelfTest,
        ShortTestPassed,
        ShortTestFailed,
        SelfTestPassed,
        SelfTestFailed,
        EcgSelfTestFailed,
        PrinterSelfTestFailed,
        KeypadSelfTestFailed,
        FalsePowerOffSwitch,
        FalsePowerFailureSignal,
        LeadShort,
        AedPaused,
        Disarmed,
        ChargedReleaseShockButton,
        ShortDetected,
        TestCharging,
        TestCharged,
        TestPassed,
        TestFailed,
        Failure,
        ChargeFailure,
        ChargeLeadFault,
        ChargeLeadShort,
        Charged,
        ChargedUnfaulted,
        ChargedLeadFault,
        ChargedLeadFaulted,
        ChargedLeadShort,
        ChargedLeadShorted,
        FatalChargeError,
        ChargeError,
        LowBattery,
        DischargeTemp,
        Unfaulted,
        LeadFaulted,
        AutoDisarmWarning,
        AutoDisarm,
        UserDisarm,
        DisarmCableFault,
        Fired,
        FpFirePress,
        CapLeakage,
        ChargeTimeoutFail,
        DefaultCalibration,
        CableFault,
        PadsLeadFault,
        On,
        EnergySelected,
        DisarmDuetoNewEnergySelection,
        PdReset,
        PacerSelfTestFailed,
        IncompatiblePdVersion,
        PresentingRhythm,
        MonitoringLeadIi,
        CpSelfTestFailure,
        IncompatibleCpVersion,
        ShutdownWarn,
        AllParameterDefaultsRestored,
        ParameterDefaultRestored,
        TimeChange,
        TimeReset,
        ParameterUpdate,
        CommandFailure,
        LogFull,
        LogCleared,
        LogTransferBegin,
        LogTransferred,
        LogTransferFailed,
        PrinterOffline,
        PrinterDisabled,
        PrinterNoPaper,
        PrinterPlatenOpen,
        FlashParameterMismatch,
        AudioCodecFailure,
        RtcSetFailure,
        PrinterSelfTestFailure,
        OscillatorDrift,
        LastPowerOffEvents,
        FramFailure,
        ServiceLogCleared,
        ButtonShort,
        KeypadSelfTestFailure,
        PacerUsingDefaultCalibration,
    }

    /// <summary>
    /// Implicitly numbered: NotConnected is 0 and Connected is 1.
    /// </summary>
    [Serializable]
    public enum AcStatus : short
    {
        NotConnected,
        Connected
    }

    /// <summary>
    /// Unknown is 0 and Off is 1, so a default value does not claim the alarm is off.
    /// </summary>
    [Serializable]
    public enum AlarmButtonStatus : short
    {
        Unknown = 0,
        Off = 1,
        On = 2,
        Suspended = 3,
        Silenced = 4
    }

    /// <summary>
    /// The hex literals are 1 and 2, and Unknown is 0.
    /// </summary>
    [Serializable]
    public enum CableType : short
    {
        Unknown = 0,
        Ecg = 0x01,
        Defib = 0x02
    }

    /// <summary>
    /// All values are implicit from Unknown = 0. CheckProbe is 14, the two obsolete members below
    /// hold 15 and 16, and LeadChange is 17.
    /// </summary>
    [Serializable]
    public enum ComponentStatus : short
    {
        Unknown,
        Normal,
        Fault,
        Short,
        Connected,
        Disconnected,
        NotConnected,
        Failure,
        ImpedanceShort,
        ImpedanceNotCalibrated,
        SelfTestFailed,
        On,
        Off,
        CommunicationsFailure,
        CheckProbe,
        /// <summary>
        /// These obsolete members are kept in place because deleting them would move LeadChange and
        /// every later status down by two.
        /// </summary>
        [Obsolete]
        LeadFault,
        [Obsolete]
        NoLeadFault,
        LeadChange,
        SelfTestFailure,
        CircuitFailure,
        SensorFailure,
        DiagnosticCode,
        WrongSensor,
        LicenseNotInstalled,
        Calibrating,
        CableFailure,
        LowPerfusion,
        InFactoryMode,
        NotSupportedBySensor,

        /// <summary>
        /// Blank lines do not restart the count: CableLifeExpired is 29 after NotSupportedBySensor
        /// at 28, ServiceCode is 40, and NoBreathRTckt ends the list at 47.
        /// </summary>
        CableLifeExpired,
        BarometricPressRng,
        CalibrationReminder,
        CalibrationRequired,
        CheckFlow,
        GasInputOcclusion,
        MaintenanceReminder,
        MaintenanceRequired,
        NoFilter,
        PurgingInProcess,
        SfmInProgress,
        ServiceCode,

        CalibrationSuccessful,
        CalibrationFailed,
        CheckCalibrationSuccessful,
        CheckCalibrationFailed,

        NoBreathTimeOut,
        NoBreathNrTckt,
        NoBreathRTckt
    }

    /// <summary>
    /// DO NOT CHANGE the name, values or ordering of the values in this enum.
    /// </summary>
    /// <remarks>DO NOT add new enum values inside others in this enum.
    /// </remarks> 
    [Serializable]
    [Guid("55D189F9-0A5B-4255-A489-BC45351136E4")]
    public enum EventType : short
    {
        /// <summary>
        /// None is -1 and PowerOn takes 0 implicitly. An unassigned EventType therefore reads as
        /// PowerOn, not None.
        /// </summary>
        None = -1,
        PowerOn,
        AnalysisStarted,
        AnalysisPadsOff,
        AnalysisHalt,
        AnalysisNoisyEcg,
        AnalysisShockAdvised,
        AnalysisNoShockAdvised,
        AnalysisCheckPatient,
        AnalysisPadsShort,
        AnalysisEcgLarge,
        AnalysisEcgSmall,
        Electrode,
        /// <summary>
        /// Electrode counts to 11, and Annotation jumps to 13, so 12 has no member.
        /// </summary>
        Annotation = 13,
        Shock,
        Paddle,
        CodeMarker,
        ImpedanceFault,
        SyncMode,
        DefibState,
        /// <summary>
        /// DefibState counts to 19, and NibpMeasure jumps to 21, so 20 is unused.
        /// </summary>
        NibpMeasure = 21,
        NibpMode,
        Xmit,
        PacerState,
        TwelveLeadAnalysis,
        TwelveLeadData,
        /// <summary>
        /// TwelveLeadData is 26, so 27 is unused, and the count resumes at IbpZero.
        /// </summary>
        IbpZero = 28,
        AsyncPace,
        Card,
        ShockDelivered,
        /// <summary>
        /// The explicit 32 and 33 match the implicit count after ShockDelivered at 31.
        /// EcgAnalysisSegment's 37 also matches the count after SystemMode at 36.
        /// </summary>
        PatientImpedance = 32,
        PatientCurrent = 33,
        AudioPrompt,
        AnalyzeStatus,
        SystemMode,
        EcgAnalysisSegment = 37,
        /// <summary>
        /// 38 to 41 have no member, and the alarm block restarts at 42.
        /// </summary>
        AlarmHeartRate = 42,
        AlarmSpo2,
        AlarmRespiration,
        AlarmEtco2,
        AlarmTemperature,
        AlarmIbp,
        AlarmNibp, // 48
        IbpPulsatileAlarm,
        TwelveLeadAcquisition,
        CodeLog,
        CaseEnd,
        AlarmPulseRate,
        Recorder,
        EcgCableId,
        AlarmButtonStatus, // 56
        /// <summary>
        /// AlarmButtonStatus ends at 56, so 57 and 58 are unused.
        /// </summary>
        PowerStatus = 59,
        SettingsSpo2 = 60,
        AutoPulse,
        AdaptiveFilterState,
        AlarmSpCo,
        AlarmSpMet, // 64
        /// <summary>
        /// AlarmSpMet is 64, so 65 and 66 are unused.
        /// </summary>
        AlarmFico2 = 67,
        AnalysisAttachPads,
        AnalysisCheckPads,
        /// <summary>
        /// AnalysisCheckPads is 69, so 70 to 76 have no member.
        /// </summary>
        AnalysisIfNoPulsePerformCpr = 77,
        AnalysisPerformCpr,
        AnalysisStopCpr,
        AnalysisUsePads,
        PatientMode,
        Snapshot,
        AdvisoryAnalyzing,
        AdvisoryShockAdvised,
        AdvisoryNoShockAdvised,
        AdvisoryNoisyEcg,
        AdvisoryAnalysisHalted,
        /// <summary>
        /// AdvisoryAnalysisHalted counts to 87, so the explicit 88 only pins the position.
        /// </summary>
        AlarmEnable = 88,
        AlarmSettings,
        Etco2Compensation,
        Gain,
        IbpAlarmEnable,
        Lead,
        PaceCurrent,
        PaceRate,
        SaInterval,
        SaNoise,
        ComponentStatus, //98
        /// <summary>
        /// SaNoise ends at 97 and ComponentStatus is 98, so 99 is unused, and 101 below is also
        /// skipped.
        /// </summary>
        AlarmNoBreath = 100,
        AlarmSpHb = 102,
        AlarmSpOc = 103,
        AlarmPerfusionIndex = 104,
        AlarmPlethVariabilityIndex = 105,

        /// <summary>
        /// AlarmPlethVariabilityIndex is 105, so 106 to 109 have no member.
        /// </summary>
        FilteredEcgStatus = 110,
        ResQPumpStart = 111,
        ResQPumpStop = 112,
        AutoPulseStart = 113,
        AutoPulseStop = 114,
        AccuVentSettings = 115,
        AccuVentPluggedIn = 116,
        AccuVentUnplugged = 117,
        BvmBreathRateTargetSet = 118,
        BvmVolumeTargetSet = 119,
        AnalysisContinuousDisabled = 120,
        AnalysisContinuousEnabled = 121,
        AnalysisNoResult = 122,
        // Events that the renderers write into an event list themselves; no parser here reads them.
        SamplingStopped = 123,
        SamplingResumed = 124,
        UpdatedPaperSpeed = 125
    }

    [Serializable]
    public enum AudioPrompt : short
    {
        /// <summary>
        /// Unknown is -1, so an unassigned AudioPrompt reads as AdultPads (0).
        /// </summary>
        Unknown = -1,
        AdultPads = 0,
        AnalysisHalted = 1,
        AttachDefibrillationPadsToPatientsBareChest = 2,
        AttachCorrectElectrode = 3,
        AttachDefibCable = 4,
        AttachEcgElectrodes = 5,
        AttachDefibPadsToPatientsBareChest = 6,
        AttachPulseSensor = 7,
        BatteryButton = 8,
        BatteryReset = 9,
        BatteryTone = 10,
        CallForHelp = 11,
        ChangeBattery = 12,
        ChangeBatteries = 13,
        Charge = 14,
        ChargeFailed = 15,
        Charging = 16,
        CheckBreathing = 17,
        CheckCirculation = 18,
        CheckDefibPads = 19,
        CheckEcgElectrodes = 20,
        CheckElectrodePads = 21,
        CheckPatient = 22,
        CheckPulse = 23,
        CheckResponsiveness = 24,
        CommunicationEstablished = 25,
        ContinueCpr = 26,
        CprTone = 27,
        DataStored = 28,
        DefibMaintenanceRequired = 29,
        Disarm = 30,
        Done = 31,
        DontTouchAnalyzing = 32,
        DontTouchCharging = 33,
        DontTouchPatient = 34,
        DownloadComplete = 35,
        DownloadData = 36,
        DownloadFailed = 37,
        EcgCable = 38,
        EcgMonitoringCable = 39,
        Eight = 40,
        GiveTwoBreaths = 41,
        GoodCompressions = 42,
        Five = 43,
        Four = 44,
        IfBreathing = 45,
        IfNewBatteriesPressButton = 46,
        IfNoCirculation = 47,
        IfNoCirculationContinueCpr = 48,
        IfNoCirculationStartCpr = 49,
        IfNoPulse = 50,
        IfNoPulseContinueCpr = 51,
        IfNoPulseStartCpr = 52,
        InvalidConfiguration = 53,
        LowBattery = 54,
        ManualMode = 55,
        MonitorMode = 56,
        Nine = 57,
        No = 58,
        NoCirculation = 59,
        NoCirculationStartCpr = 60,
        NoData = 61,
        NoPulse = 62,
        NoPulseStartCpr = 63,
        NoShockAdvised = 64,
        NoShockDelivered = 65,
        NoTreatmentAdvised = 66,
        NoTreatmentDelivered = 67,
        NonRescueMode = 68,
        One = 69,
        OpenAirway = 70,
        OverTen = 71,
        /// <summary>
        /// KeepPatientStill shares 72 with PatientStill. Name lookups for 72 may return either,
        /// while the values from 73 onward continue unchanged.
        /// </summary>
        PatientStill = 72,
        KeepPatientStill = 72,
        PediatricPads = 73,
        PlacePatientInRecoveryPosition = 74,
        PlugCable = 75,
        PlugDefibCable = 76,
        PoweringOff = 77,
        PressFlashingShockButton = 78,
        PressFlashingTreatmentButton = 79,
        LegacyPressShockButton = 80,
        LegacyPressTreatmentButton = 81,
        PulseDetected = 82,
        PushFaster = 83,
        PushHarder = 84,
        ReleaseLeftSoftkey = 85,
        ReleaseRightSoftkey = 86,
        ReleaseShock = 87,
        ReleaseTreatment = 88,
        LegacyReplaceBattery = 89,
        ReplaceElectrodes = 90,
        Return = 91,
        SavingData = 92,
        SelfTestInProgress = 93,
        SemiAuto = 94,
        SemiAutomaticMode = 95,
        Sending = 96,
        SendingData = 97,
        SendingFailed = 98,
        Seven = 99,
        ShockAdvised = 100,
        ShockDelivered = 101,
        Shocks = 102,
        Six = 103,
        ShocksDelivered = 104,
        Sprintf = 105,
        StayCalm = 106,
        StopCpr = 107,
        Ten = 108,
        Three = 109,
        TreatmentAdvised = 110,
        TreatmentDelivered = 111,
        Two = 112,
        UnitFailed = 113,
        UnitOk = 114,
        UsbDeviceConnected = 115,
        UsbNotRecognized = 116,
        Selected = 117,
        Delivered = 118,
        BatteryInsertionTest = 119,
        AdaptiveFilterOn = 120,
        AdaptiveFilterOff = 121,
        Analyze = 122,
        StartCpr = 123,
        StartCompressions = 124,
        ContinueCompressions = 125,
        InstallBatteries = 126,
        ShockWillBeDeliveredInThree = 127,
        AutomaticDefibrillator = 128,
        AttachPadsToPatientsBareChest = 129,
        CheckPads = 130,
        WifiConnectionEstablished = 131,
        PlugInPadsCable = 132,
        ReleaseShockButton = 133,
        DontTouchPatientAnalyzing = 134,
        FullyReleaseAfterEachCompression = 135,
        AdultPatientSelected = 136,
        PlaceSquareBluePadOnChildsBack = 137,
        PlaceRoundGreenPadOnChildsChest = 138,
        RemoveOvalPurplePadAndPlaceOnCenterOfChildsChest = 139,
        LookAtTheScreenForChildPadPlacement = 140,
        ChildPatientSelected = 141,
        PlaceHeelOfOneHandOnThePurplePadAndTheOtherOnTop = 142,
        PlaceOneHandOnThePurplePadAsShown = 143,
        OpenPadPackage = 144,
        PushChestDownAtLeastTwoInches = 145,
        PushToMatchTheTone = 146,
        IfPatientIsAChildPressChildButton = 147,
        FollowDirectionsOnScreenAndPlaceBothPads = 148,
        CutOrTearClothingToExposePatientsBareChest = 149,
        CompletelyRemoveTheChildsShirtCuttingOrTearingIfNeeded = 150,
        RemovePadPackage = 151,
        IncompatiblePadsConnected = 152,
        ReplacePads = 153,
        UnitPoweringOff = 154,
        BatteryHasBeenReplaced = 155,
        PadsExpired = 156,
        BatteryExpired = 157,
        PushSlowerToMatchTheTone = 158,
        PushFasterToMatchTheTone = 159,
        CprOnlyMode = 160,
        TouchRedButtonIfThisIsAnEmergency = 161,
        AttachBluePadToChildsBack = 162,
        TearPurpleSensorFromGreenPad = 163,
        PlacePurpleSensorOnGreenPad = 164,
        AttachGreenPadToCenterOfChildsChest = 165,
        AttachPadsToChildsBackAndChest = 166,
        TrainingBatteryDetected = 167,
        PushSlower = 168,
        PushSofter = 169,
    }

    /// <summary>
    /// None is 0 and is the default. The two other members tell whether something resumed.
    /// </summary>
    public enum EnumNoBreathAlarm : short
    {
        None = 0,
        Resumed = 1,
        NotResumed = 2
    }

    #endregion


    #region Helper classes

    /// <summary>
    /// Defines the interface for all other data parts inside the parser - there
    /// should be function that returns time for each of the datas and the time
    /// should be format is seconds and milliseconds.
    /// </summary>
    public interface IData : IComparable<IData>, IEquatable<IData>
    {
        /// <summary>
        /// The whole seconds and the milliseconds are separate ints, with AsTimeSpan beside them.
        /// Ordering and equality come from each implementer's IComparable&lt;IData&gt; and
        /// IEquatable&lt;IData&gt; members.
        /// </summary>
        int Second { get; }
        int Millisecond { get; }
        TimeSpan AsTimeSpan { get; }
    }

    [Guid("18BAD037-28E5-4921-9E9A-994D6E69F041")]
    public interface IDataStatus : IEquatable<IDataStatus>
    {
        /// <summary>
        /// Valid and Missing are independent flags. The interface sets no rule between them, so
        /// callers check each one.
        /// </summary>
        bool Valid { get; }
        bool Missing { get; }
    }

    public interface IDataSample : IData, IDataStatus
    {
        /// <summary>
        /// Value is combined with the time from IData and the two status flags from IDataStatus.
        /// </summary>
        double Value { get; }
    }

    /// <summary>
    /// Describes the interface that defines ETCO2 datatype
    /// </summary>
    public interface IDataSampleEtco2 : IDataSample
    {
        /// <summary>
        /// Units names the unit this sample reports, while ValueAs takes any Co2Units and returns a
        /// double for that unit.
        /// </summary>
        Co2Units Units { get; }
        bool BreathDetected { get; }
        double ValueAs(Co2Units units);
    }

    public interface IDataSampleIbp : IDataSample
    {
        /// <summary>
        /// Besides its value, time and status, each IBP sample carries a label and a pressure unit.
        /// </summary>
        IbpLabel Label { get; }
        PressureUnits Units { get; }
    }

    public interface IDataSampleImpedance : IDataSample
    {
        /// <summary>
        /// Like the ETCO2 sample, an impedance sample marks whether a breath was detected at that
        /// point.
        /// </summary>
        bool BreathDetected { get; }
    }

    public interface IDefibConfig
    {
        /// <summary>
        /// Date and Time are plain strings beside the DateTime Recorded, and nothing in the
        /// interface keeps them consistent.
        /// </summary>
        string Date { get; set; }

        string Time { get; set; }

        /// <summary>
        /// Gets or sets the recorded date.
        /// </summary>
        /// <value>The recorded date.</value>
        string RecordedDate { get; set; }

        /// <summary>
        /// Gets or sets the recorded time.
        /// </summary>
        /// <value>The recorded time.</value>
        string RecordedTime { get; set; }

        /// <summary>
        /// Gets or sets the recorded.
        /// </summary>
        /// <value>The recorded.</value>
        DateTime Recorded { get; set; }

        /// <summary>
        /// Gets the reference date time.
        /// </summary>
        /// <value>The reference date time.</value>
        DateTime? ReferenceDateTime { get; }

        /// <summary>
        /// Gets or sets the serial number.
        /// </summary>
        /// <value>The serial number.</value>
        string SerialNumber { get; set; }

        /// <summary>
        /// Gets or sets the full serial number.
        /// </summary>
        /// <value>The full serial number.</value>
        string FullSerialNumber { get; set; }

        /// <summary>
        /// Gets or sets the type of the unit.
        /// </summary>
        /// <value>The type of the unit.</value>
        UnitType UnitType { get; set; }

        /// <summary>
        /// Department, UnitId and Software are free-form strings that are settable by any holder of
        /// the interface.
        /// </summary>
        string Department { get; set; }
        string UnitId { get; set; }
        string Software { get; set; }

        /// <summary>
        /// Gets or sets the versions.
        /// </summary>
        /// <value>The versions for every module.</value>
        Dictionary<string, string> Versions { get; set; }

        /// <summary>
        /// Gets or sets the model.
        /// </summary>
        /// <value>The model.</value>
        DefibType Model { get; set; }

        /// <summary>
        /// Gets or sets the case length.
        /// </summary>
        /// <value>The length.</value>
        Int32 Length { get; set; }

        /// <summary>
        /// This is a plain bool, so it has only two states and none for unknown.
        /// </summary>
        bool Biphasic { get; set; }


        /// <summary>
        /// These are the unit and print choices a device reports, each typed by its own enum.
        /// </summary>
        Co2Units Etco2 { get; set; }
        PressureUnits Pressure { get; set; }
        TemperatureUnit Temperature { get; set; }
        TwelveLeadPrintFormat TwelveLeadPrint { get; set; }
        bool ContinuousSpo2 { get; set; }
        bool ContinuousEtco2 { get; set; }
        /// <summary>
        /// Gets or sets the value of true indicates that the non-interpretive
        /// twelve lead is enabled
        /// </summary>
        bool NonInterpretiveTwelveLead { get; set; }

        /// <summary>
        /// Gets or sets the value of true indicates that the twelve lead
        /// measurements are printed
        /// </summary>
        bool TwelveLeadPrintMeasurements { get; set; }

        /// <summary>
        /// Gets or sets the value of true indicates that the twelve lead
        /// analyses are printed
        /// </summary>
        bool TwelveLeadPrintAnalysis { get; set; }
        /// <summary>
        /// Identifier is a string and is separate from UniqueIdentifier, a nullable Guid that may
        /// have no value.
        /// </summary>
        string Identifier { get; set; }

        /// <summary>
        /// Gets or sets the unique identifier.
        /// </summary>
        Guid? UniqueIdentifier { get; set; }

        /// <summary>
        /// Encrypted and HasAudio are settable flags that default to false in a new implementing
        /// object.
        /// </summary>
        bool Encrypted { get; set; }
        bool HasAudio { get; set; }
    }

    #endregion
}
