namespace RALBEREN.EvmeFen.Resource {
    public partial class Resources {
        
        /// <summary>
        ///   Looks up a localized string similar to (Possibly watchdog reset occurred in the middle of check).
        /// </summary>
        public static string MiscCheckInfoWatchdogResetOccurredDuringCheck {
            get {
                return ResourceManager.GetString("MiscCheckInfoWatchdogResetOccurredDuringCheck", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to *****(...more events logged)*****.
        /// </summary>
        public static string MoreEventsLogged {
            get {
                return ResourceManager.GetString("MoreEventsLogged", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MWP.
        /// </summary>
        public static string Mwp {
            get {
                return ResourceManager.GetString("Mwp", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MWP and CPR.
        /// </summary>
        public static string MwpAndCpr {
            get {
                return ResourceManager.GetString("MwpAndCpr", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to New Network.
        /// </summary>
        public static string NewNetwork {
            get {
                return ResourceManager.GetString("NewNetwork", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Air Leak.
        /// </summary>
        public static string NibpModeAirLeak {
            get {
                return ResourceManager.GetString("NibpModeAirLeak", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Ambient temperature out of range.
        /// </summary>
        public static string NibpModeAmbientTemperatureOutOfRange {
            get {
                return ResourceManager.GetString("NibpModeAmbientTemperatureOutOfRange", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Artifact.
        /// </summary>
        public static string NibpModeArtifact {
            get {
                return ResourceManager.GetString("NibpModeArtifact", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Auto.
        /// </summary>
        public static string NibpModeAuto {
            get {
                return ResourceManager.GetString("NibpModeAuto", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Calibration check.
        /// </summary>
        public static string NibpModeCalibrationCheck {
            get {
                return ResourceManager.GetString("NibpModeCalibrationCheck", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Calibration check complete.
        /// </summary>
        public static string NibpModeCalibrationCheckComplete {
            get {
                return ResourceManager.GetString("NibpModeCalibrationCheckComplete", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Communications failure.
        /// </summary>
        public static string NibpModeCommunicationsFailure {
            get {
                return ResourceManager.GetString("NibpModeCommunicationsFailure", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cuff block.
        /// </summary>
        public static string NibpModeCuffBlock {
            get {
                return ResourceManager.GetString("NibpModeCuffBlock", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Device status.
        /// </summary>
        public static string NibpModeDeviceStatus {
            get {
                return ResourceManager.GetString("NibpModeDeviceStatus", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Equipment check.
        /// </summary>
        public static string NibpModeEquipmentCheck {
            get {
                return ResourceManager.GetString("NibpModeEquipmentCheck", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Failure.
        /// </summary>
        public static string NibpModeFailure {
            get {
                return ResourceManager.GetString("NibpModeFailure", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Host error.
        /// </summary>
        public static string NibpModeHostError {
            get {
                return ResourceManager.GetString("NibpModeHostError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Idle.
        /// </summary>
        public static string NibpModeIdle {
            get {
                return ResourceManager.GetString("NibpModeIdle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Low voltage.
        /// </summary>
        public static string NibpModeLowVoltage {
            get {
                return ResourceManager.GetString("NibpModeLowVoltage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Neonate detected.
        /// </summary>
        public static string NibpModeNeonateDetected {
            get {
                return ResourceManager.GetString("NibpModeNeonateDetected", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Off.
        /// </summary>
        public static string NibpModeOff {
            get {
                return ResourceManager.GetString("NibpModeOff", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to On.
        /// </summary>
        public static string NibpModeOn {
            get {
                return ResourceManager.GetString("NibpModeOn", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Over pressure.
        /// </summary>
        public static string NibpModeOverPressure {
            get {
                return ResourceManager.GetString("NibpModeOverPressure", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Reading.
        /// </summary>
        public static string NibpModeReading {
            get {
                return ResourceManager.GetString("NibpModeReading", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Reading pending.
        /// </summary>
        public static string NibpModeReadingPending {
            get {
                return ResourceManager.GetString("NibpModeReadingPending", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Reading started.
        /// </summary>
        public static string NibpModeReadingStarted {
            get {
                return ResourceManager.GetString("NibpModeReadingStarted", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Reading stopped.
        /// </summary>
        public static string NibpModeReadingStopped {
            get {
                return ResourceManager.GetString("NibpModeReadingStopped", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Self test failure.
        /// </summary>
        public static string NibpModeSelfTestFailure {
            get {
                return ResourceManager.GetString("NibpModeSelfTestFailure", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Stat.
        /// </summary>
        public static string NibpModeStat {
            get {
                return ResourceManager.GetString("NibpModeStat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Weak pulse.
        /// </summary>
        public static string NibpModeWeakPulse {
            get {
                return ResourceManager.GetString("NibpModeWeakPulse", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No.
        /// </summary>
        public static string No {
            get {
                return ResourceManager.GetString("No", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No Bluetooth&lt;SUP&gt;&amp;#174;&lt;/SUP&gt; devices found.
        /// </summary>
        public static string NoBluetoothDevicesFound {
            get {
                return ResourceManager.GetString("NoBluetoothDevicesFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No Distribution Lists Available .
        /// </summary>
        public static string NoDistributionLists {
            get {
                return ResourceManager.GetString("NoDistributionLists", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No empty ports found.
        /// </summary>
        public static string NoEmptyPort {
            get {
                return ResourceManager.GetString("NoEmptyPort", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No files to compress were selected.
        /// </summary>
        public static string NoFilesToCompress {
            get {
                return ResourceManager.GetString("NoFilesToCompress", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No new 12-Lead case files are available for review.
        /// </summary>
        public static string NoNew12Leads {
            get {
                return ResourceManager.GetString("NoNew12Leads", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No new cases found on the USB-Lancard. Check the slot and device and try again..
        /// </summary>
        public static string NoNewCasesFound {
            get {
                return ResourceManager.GetString("NoNewCasesFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cannot switch view: No removable drives present.
        /// </summary>
        public static string NoRemovableDrivesPresent {
            get {
                return ResourceManager.GetString("NoRemovableDrivesPresent", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to NA.
        /// </summary>
        public static string NotApplicable {
            get {
                return ResourceManager.GetString("NotApplicable", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Not connected.
        /// </summary>
        public static string NotConnected {
            get {
                return ResourceManager.GetString("NotConnected", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ERROR: This file does not contain incident data..
        /// </summary>
        public static string NotIncidentData {
            get {
                return ResourceManager.GetString("NotIncidentData", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Not initialized.
        /// </summary>
        public static string NotInitialized {
            get {
                return ResourceManager.GetString("NotInitialized", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Not installed.
        /// </summary>
        public static string NotInstalled {
            get {
                return ResourceManager.GetString("NotInstalled", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Not ready.
        /// </summary>
        public static string NotReadyAllCaps {
            get {
                return ResourceManager.GetString("NotReadyAllCaps", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Not shockable.
        /// </summary>
        public static string NotShockable {
            get {
                return ResourceManager.GetString("NotShockable", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Off.
        /// </summary>
        public static string Off {
            get {
                return ResourceManager.GetString("Off", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to OK.
        /// </summary>
        public static string Ok {
            get {
                return ResourceManager.GetString("Ok", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to OK to erase USB-Lancard&amp;#xa;Please wait ....
        /// </summary>
        public static string OkToEraseUsbDrive {
            get {
                return ResourceManager.GetString("OkToEraseUsbDrive", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Error:  Source card is write protected.
        /// </summary>
        public static string OmnidriveErrorCardWriteProtected {
            get {
                return ResourceManager.GetString("OmnidriveErrorCardWriteProtected", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Error while erasing card.
        /// </summary>
        public static string OmnidriveErrorErasingCard {
            get {
                return ResourceManager.GetString("OmnidriveErrorErasingCard", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Error while reading card.
        /// </summary>
        public static string OmnidriveErrorReadingCard {
            get {
                return ResourceManager.GetString("OmnidriveErrorReadingCard", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Error: No card in PCMCIA slots.
        /// </summary>
        public static string OmnidriveNoCardInSlots {
            get {
                return ResourceManager.GetString("OmnidriveNoCardInSlots", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ERROR: Software not installed.
        /// </summary>
        public static string OmnidriveSoftwareNotInstalled {
            get {
                return ResourceManager.GetString("OmnidriveSoftwareNotInstalled", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to On.
        /// </summary>
        public static string On {
            get {
                return ResourceManager.GetString("On", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Once a Day.
        /// </summary>
        public static string OnceADay {
            get {
                return ResourceManager.GetString("OnceADay", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to One-Step cable OK&amp;#xa;&amp;#xa;Remove-all&amp;#xa;electrodes before&amp;#xa;disconnecting.
        /// </summary>
        public static string OneStepCableOK {
            get {
                return ResourceManager.GetString("OneStepCableOK", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Only one AED was found on the network and an outside line prefix was not specified.  If this is the one you wish to download from, click &quot;yes&quot;.  Otherwise, click &quot;no&quot;..
        /// </summary>
        public static string OnlyDefibFoundWouldYouUseIt {
            get {
                return ResourceManager.GetString("OnlyDefibFoundWouldYouUseIt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The one device connected does not have any data which matches the search request..
        /// </summary>
        public static string OnlyDeviceChosen {
            get {
                return ResourceManager.GetString("OnlyDeviceChosen", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Only if Fail.
        /// </summary>
        public static string OnlyIfFail {
            get {
                return ResourceManager.GetString("OnlyIfFail", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Error opening temp file for compression stdout pipe.
        /// </summary>
        public static string OpenTempfileFailed {
            get {
                return ResourceManager.GetString("OpenTempfileFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Operation cancelled by user.
        /// </summary>
        public static string OperationCancelled {
            get {
                return ResourceManager.GetString("OperationCancelled", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Operation failed.
        /// </summary>
        public static string OperationFailed {
            get {
                return ResourceManager.GetString("OperationFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Operation not supported by this device.
        /// </summary>
        public static string OperationNotSupported {
            get {
                return ResourceManager.GetString("OperationNotSupported", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Operation timed out.
        /// </summary>
        public static string OperationTimedOut {
            get {
                return ResourceManager.GetString("OperationTimedOut", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Asystole.
        /// </summary>
        public static string OriginatingRhythmAsystole {
            get {
                return ResourceManager.GetString("OriginatingRhythmAsystole", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Extreme Bradycardia.
        /// </summary>
        public static string OriginatingRhythmExtremeBradycardia {
            get {
                return ResourceManager.GetString("OriginatingRhythmExtremeBradycardia", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Extreme Tachycardia.
        /// </summary>
        public static string OriginatingRhythmExtremeTachycardia {
            get {
                return ResourceManager.GetString("OriginatingRhythmExtremeTachycardia", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to None.
        /// </summary>
        public static string OriginatingRhythmNone {
            get {
                return ResourceManager.GetString("OriginatingRhythmNone", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to VF/VT.
        /// </summary>
        public static string OriginatingRhythmVfVt {
            get {
                return ResourceManager.GetString("OriginatingRhythmVfVt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The outgoing e-mail account name cannot be empty..
        /// </summary>
        public static string OutgoingEmailAccountRequired {
            get {
                return ResourceManager.GetString("OutgoingEmailAccountRequired", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The outgoing e-mail account password cannot be empty..
        /// </summary>
        public static string OutgoingEmailPasswordRequired {
            get {
                return ResourceManager.GetString("OutgoingEmailPasswordRequired", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to You must enter a sender name for the outgoing mail account..
        /// </summary>
        public static string OutgoingMailAccountNameRequired {
            get {
                return ResourceManager.GetString("OutgoingMailAccountNameRequired", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to You must specify a password for the sender&apos;s outgoing mail account..
        /// </summary>
        public static string OutgoingMailPasswordRequired {
            get {
                return ResourceManager.GetString("OutgoingMailPasswordRequired", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to You must enter a name for the outgoing mail server..
        /// </summary>
        public static string OutgoingMailServerNameRequired {
            get {
                return ResourceManager.GetString("OutgoingMailServerNameRequired", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to You must specify a port number to connect to the outgoing mail server..
        /// </summary>
        public static string OutgoingMailServerPortRequired {
            get {
                return ResourceManager.GetString("OutgoingMailServerPortRequired", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Over-Charged.
        /// </summary>
        public static string OverChargedAlarm {
            get {
                return ResourceManager.GetString("OverChargedAlarm", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Over-temp.
        /// </summary>
        public static string OverTempAlarm {
            get {
                return ResourceManager.GetString("OverTempAlarm", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to (L).
        /// </summary>
        public static string PacerStateAdjustement {
            get {
                return ResourceManager.GetString("PacerStateAdjustement", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Adjustment.
        /// </summary>
        public static string PacerStateAdjustment {
            get {
                return ResourceManager.GetString("PacerStateAdjustment", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cable fault when pacing.
        /// </summary>
        public static string PacerStateCableFaultWhenPacing {
            get {
                return ResourceManager.GetString("PacerStateCableFaultWhenPacing", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Current fault.
        /// </summary>
        public static string PacerStateCurrentFault {
            get {
                return ResourceManager.GetString("PacerStateCurrentFault", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Current out of range.
        /// </summary>
        public static string PacerStateCurrentOutOfRange {
            get {
                return ResourceManager.GetString("PacerStateCurrentOutOfRange", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Disabled.
        /// </summary>
        public static string PacerStateDisabled {
            get {
                return ResourceManager.GetString("PacerStateDisabled", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ECG lead fault.
        /// </summary>
        public static string PacerStateEcgLeadFault {
            get {
                return ResourceManager.GetString("PacerStateEcgLeadFault", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Enabled.
        /// </summary>
        public static string PacerStateEnabled {
            get {
                return ResourceManager.GetString("PacerStateEnabled", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Enter pacing.
        /// </summary>
        public static string PacerStateEnterPacing {
            get {
                return ResourceManager.GetString("PacerStateEnterPacing", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Enter pacing, ECG fault.
        /// </summary>
        public static string PacerStateEnterPacingEcgFault {
            get {
                return ResourceManager.GetString("PacerStateEnterPacingEcgFault", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Enter pacing, lead fault.
        /// </summary>
        public static string PacerStateEnterPacingLeadFault {
            get {
                return ResourceManager.GetString("PacerStateEnterPacingLeadFault", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Enter pacing, lead short.
        /// </summary>
        public static string PacerStateEnterPacingLeadShort {
            get {
                return ResourceManager.GetString("PacerStateEnterPacingLeadShort", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Failure.
        /// </summary>
        public static string PacerStateFailure {
            get {
                return ResourceManager.GetString("PacerStateFailure", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Fault cleared.
        /// </summary>
        public static string PacerStateFaultCleared {
            get {
                return ResourceManager.GetString("PacerStateFaultCleared", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Fault cleared, ECG fault.
        /// </summary>
        public static string PacerStateFaultClearedEcg {
            get {
                return ResourceManager.GetString("PacerStateFaultClearedEcg", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Lead short.
        /// </summary>
        public static string PacerStateLeadShort {
            get {
                return ResourceManager.GetString("PacerStateLeadShort", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Off.
        /// </summary>
        public static string PacerStateOff {
            get {
                return ResourceManager.GetString("PacerStateOff", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Output out of range.
        /// </summary>
        public static string PacerStateOutputOutOfRange {
            get {
                return ResourceManager.GetString("PacerStateOutputOutOfRange", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Pace pulse width error.
        /// </summary>
        public static string PacerStatePacePulseDurationError {
            get {
                return ResourceManager.GetString("PacerStatePacePulseDurationError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Pacing, ECG fault.
        /// </summary>
        public static string PacerStatePacingEcgFault {
            get {
                return ResourceManager.GetString("PacerStatePacingEcgFault", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Pacing, ECG, unfaulted.
        /// </summary>
        public static string PacerStatePacingEcgUnfaulted {
            get {
                return ResourceManager.GetString("PacerStatePacingEcgUnfaulted", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Pacing, lead fault.
        /// </summary>
        public static string PacerStatePacingLeadFault {
            get {
                return ResourceManager.GetString("PacerStatePacingLeadFault", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Pacing, lead short.
        /// </summary>
        public static string PacerStatePacingLeadShort {
            get {
                return ResourceManager.GetString("PacerStatePacingLeadShort", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Pacing, unfaulted.
        /// </summary>
        public static string PacerStatePacingUnfaulted {
            get {
                return ResourceManager.GetString("PacerStatePacingUnfaulted", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Pads cable fault.
        /// </summary>
        public static string PacerStatePadsCableFault {
            get {
                return ResourceManager.GetString("PacerStatePadsCableFault", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Pads lead fault.
        /// </summary>
        public static string PacerStatePadsLeadFault {
            get {
                return ResourceManager.GetString("PacerStatePadsLeadFault", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Pads lead short.
        /// </summary>
        public static string PacerStatePadsLeadShort {
            get {
                return ResourceManager.GetString("PacerStatePadsLeadShort", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Paused.
        /// </summary>
        public static string PacerStatePaused {
            get {
                return ResourceManager.GetString("PacerStatePaused", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Paused, ECG fault.
        /// </summary>
        public static string PacerStatePausedEcgFault {
            get {
                return ResourceManager.GetString("PacerStatePausedEcgFault", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Paused, lead fault.
        /// </summary>
        public static string PacerStatePausedLeadFault {
            get {
                return ResourceManager.GetString("PacerStatePausedLeadFault", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Paused, lead short.
        /// </summary>
        public static string PacerStatePausedLeadShort {
            get {
                return ResourceManager.GetString("PacerStatePausedLeadShort", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Paused, unfaulted.
        /// </summary>
        public static string PacerStatePausedUnfaulted {
            get {
                return ResourceManager.GetString("PacerStatePausedUnfaulted", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Self test failed.
        /// </summary>
        public static string PacerStateSelfTestFailed {
            get {
                return ResourceManager.GetString("PacerStateSelfTestFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Start pacing.
        /// </summary>
        public static string PacerStateStartPacing {
            get {
                return ResourceManager.GetString("PacerStateStartPacing", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Start pacing, ECG fault.
        /// </summary>
        public static string PacerStateStartPacingEcgFault {
            get {
                return ResourceManager.GetString("PacerStateStartPacingEcgFault", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Start pacing, lead fault.
        /// </summary>
        public static string PacerStateStartPacingLeadFault {
            get {
                return ResourceManager.GetString("PacerStateStartPacingLeadFault", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Start pacing, lead short.
        /// </summary>
        public static string PacerStateStartPacingLeadShort {
            get {
                return ResourceManager.GetString("PacerStateStartPacingLeadShort", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Unfaulted.
        /// </summary>
        public static string PacerStateUnfaulted {
            get {
                return ResourceManager.GetString("PacerStateUnfaulted", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Autoclavable external paddles without discharge buttons.
        /// </summary>
        public static string PaddleAutoclavableExternalPaddlesWithoutDischargeButtons {
            get {
                return ResourceManager.GetString("PaddleAutoclavableExternalPaddlesWithoutDischargeButtons", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to External Paddles.
        /// </summary>
        public static string PaddleExternalPaddles {
            get {
                return ResourceManager.GetString("PaddleExternalPaddles", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Internal paddles with discharge buttons.
        /// </summary>
        public static string PaddleInternalPaddlesWithDischargeButtons {
            get {
                return ResourceManager.GetString("PaddleInternalPaddlesWithDischargeButtons", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Internal paddles without discharge buttons.
        /// </summary>
        public static string PaddleInternalPaddlesWithoutDischargeButtons {
            get {
                return ResourceManager.GetString("PaddleInternalPaddlesWithoutDischargeButtons", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No Cable Connected.
        /// </summary>
        public static string PaddleNoCable {
            get {
                return ResourceManager.GetString("PaddleNoCable", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No pads or accessories connected to paddles..
        /// </summary>
        public static string PaddleNoPadsOrAccessoriesConnected {
            get {
                return ResourceManager.GetString("PaddleNoPadsOrAccessoriesConnected", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Spare.
        /// </summary>
        public static string PaddleSpare {
            get {
                return ResourceManager.GetString("PaddleSpare", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to STAT.padz.
        /// </summary>
        public static string PaddleStatPadz {
            get {
                return ResourceManager.GetString("PaddleStatPadz", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Autoclavable External Pads without Discharge Pads.
        /// </summary>
        public static string PaddleTypeAutoclavableExtPadsNoDischarge {
            get {
                return ResourceManager.GetString("PaddleTypeAutoclavableExtPadsNoDischarge", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to AutoPulse.
        /// </summary>
        public static string PaddleTypeAutoPulse {
            get {
                return ResourceManager.GetString("PaddleTypeAutoPulse", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cable with Monitoring pads.
        /// </summary>
        public static string PaddleTypeCableMfPads {
            get {
                return ResourceManager.GetString("PaddleTypeCableMfPads", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to CPR pads.
        /// </summary>
        public static string PaddleTypeCprPads {
            get {
                return ResourceManager.GetString("PaddleTypeCprPads", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to External Pads.
        /// </summary>
        public static string PaddleTypeExtPads {
            get {
                return ResourceManager.GetString("PaddleTypeExtPads", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Internal pads without Discharge Buttons.
        /// </summary>
        public static string PaddleTypeInPadsNoDischarge {
            get {
                return ResourceManager.GetString("PaddleTypeInPadsNoDischarge", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Internal pads with Discharge Buttons.
        /// </summary>
        public static string PaddleTypeIntPadsDischarge {
            get {
                return ResourceManager.GetString("PaddleTypeIntPadsDischarge", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Internal Pads with no Discharge Buttons.
        /// </summary>
        public static string PaddleTypeIntPadsNoDischarge {
            get {
                return ResourceManager.GetString("PaddleTypeIntPadsNoDischarge", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No Cable Connected.
        /// </summary>
        public static string PaddleTypeNoCable {
            get {
                return ResourceManager.GetString("PaddleTypeNoCable", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Spare Paddle, type 1.
        /// </summary>
        public static string PaddleTypeSparePaddle1 {
            get {
                return ResourceManager.GetString("PaddleTypeSparePaddle1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Spare Paddle, type 2.
        /// </summary>
        public static string PaddleTypeSparePaddle2 {
            get {
                return ResourceManager.GetString("PaddleTypeSparePaddle2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to STAT.padz (F1404).
        /// </summary>
        public static string PaddleTypeStatPadz {
            get {
                return ResourceManager.GetString("PaddleTypeStatPadz", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Error: Failed to parse case file..
        /// </summary>
        public static string ParseCaseError {
            get {
                return ResourceManager.GetString("ParseCaseError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Error: Failed to parse image file..
        /// </summary>
        public static string ParseImageError {
            get {
                return ResourceManager.GetString("ParseImageError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Error: Could not parse image.
        /// </summary>
        public static string ParseImageErrorMustRunImageToFiles {
            get {
                return ResourceManager.GetString("ParseImageErrorMustRunImageToFiles", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Error: Failed to parse information file..
        /// </summary>
        public static string ParseInfoError {
            get {
                return ResourceManager.GetString("ParseInfoError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Error: Failed to parse realtime trend file..
        /// </summary>
        public static string ParseRealtimeTrendError {
            get {
                return ResourceManager.GetString("ParseRealtimeTrendError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Error: Failed to parse waveform file..
        /// </summary>
        public static string ParseWaveError {
            get {
                return ResourceManager.GetString("ParseWaveError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to PASS.
        /// </summary>
        public static string Pass {
            get {
                return ResourceManager.GetString("Pass", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Passwords are case sensitive and are required and must match..
        /// </summary>
        public static string PasswordRequiredAndMustMatch {
            get {
                return ResourceManager.GetString("PasswordRequiredAndMustMatch", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Impedance above 61.
        /// </summary>
        public static string PatientImpedanceAbove61 {
            get {
                return ResourceManager.GetString("PatientImpedanceAbove61", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Impedance above mid.
        /// </summary>
        public static string PatientImpedanceAboveMid {
            get {
                return ResourceManager.GetString("PatientImpedanceAboveMid", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Impedance below 22.
        /// </summary>
        public static string PatientImpedanceBelow22 {
            get {
                return ResourceManager.GetString("PatientImpedanceBelow22", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Impedance below mid.
        /// </summary>
        public static string PatientImpedanceBelowMid {
            get {
                return ResourceManager.GetString("PatientImpedanceBelowMid", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ECG lead off.
        /// </summary>
        public static string PatientImpedanceEcgLeadOff {
            get {
                return ResourceManager.GetString("PatientImpedanceEcgLeadOff", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ECG lead on.
        /// </summary>
        public static string PatientImpedanceEcgLeadOn {
            get {
                return ResourceManager.GetString("PatientImpedanceEcgLeadOn", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Internal failure.
        /// </summary>
        public static string PatientImpedanceInternalFailure {
            get {
                return ResourceManager.GetString("PatientImpedanceInternalFailure", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Not applicable.
        /// </summary>
        public static string PatientImpedanceNotApplicable {
            get {
                return ResourceManager.GetString("PatientImpedanceNotApplicable", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Not calibrated.
        /// </summary>
        public static string PatientImpedanceNotCalibrated {
            get {
                return ResourceManager.GetString("PatientImpedanceNotCalibrated", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Not valid.
        /// </summary>
        public static string PatientImpedanceNotValid {
            get {
                return ResourceManager.GetString("PatientImpedanceNotValid", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ECG Lead Open.
        /// </summary>
        public static string PatientImpedanceOpen {
            get {
                return ResourceManager.GetString("PatientImpedanceOpen", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ECG Lead Short.
        /// </summary>
        public static string PatientImpedanceShort {
            get {
                return ResourceManager.GetString("PatientImpedanceShort", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Unknown.
        /// </summary>
        public static string PatientImpedanceUnknown {
            get {
                return ResourceManager.GetString("PatientImpedanceUnknown", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Adult.
        /// </summary>
        public static string PatientModeAdult {
            get {
                return ResourceManager.GetString("PatientModeAdult", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Neonate.
        /// </summary>
        public static string PatientModeNeonate {
            get {
                return ResourceManager.GetString("PatientModeNeonate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to New.
        /// </summary>
        public static string PatientModeNew {
            get {
                return ResourceManager.GetString("PatientModeNew", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Pediatric.
        /// </summary>
        public static string PatientModePediatric {
            get {
                return ResourceManager.GetString("PatientModePediatric", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Name.
        /// </summary>
        public static string PatientName {
            get {
                return ResourceManager.GetString("PatientName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Defibrillator.
        /// </summary>
        public static string PdfAuthorDefault {
            get {
                return ResourceManager.GetString("PdfAuthorDefault", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to RALBEREN Data Relay Service.
        /// </summary>
        public static string PdfAuthorSolveRelRelayService {
            get {
                return ResourceManager.GetString("PdfAuthorSolveRelRelayService", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Defibrillation Test Failed.
        /// </summary>
        public static string PdSelfTestDefibFailed {
            get {
                return ResourceManager.GetString("PdSelfTestDefibFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Microcontroller Test timed out.
        /// </summary>
        public static string PdSelfTestMcuTimedOut {
            get {
                return ResourceManager.GetString("PdSelfTestMcuTimedOut", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Pacing Test Failed.
        /// </summary>
        public static string PdSelfTestPaceFailed {
            get {
                return ResourceManager.GetString("PdSelfTestPaceFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Power Engine Test Failed.
        /// </summary>
        public static string PdSelfTestPdEngineFailed {
            get {
                return ResourceManager.GetString("PdSelfTestPdEngineFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Pediatric.
        /// </summary>
        public static string Pediatric {
            get {
                return ResourceManager.GetString("Pediatric", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to PediPadz II Off.
        /// </summary>
        public static string PediPadzIiOff {
            get {
                return ResourceManager.GetString("PediPadzIiOff", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Ped. STAT.padz II On.
        /// </summary>
        public static string PediPadzIiOn {
            get {
                return ResourceManager.GetString("PediPadzIiOn", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to AED Plus.
        /// </summary>
        public static string PlatformAedPlus {
            get {
                return ResourceManager.GetString("PlatformAedPlus", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to R Series Paddle.
        /// </summary>
        public static string PlatformPaddle {
            get {
                return ResourceManager.GetString("PlatformPaddle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to R Series Electrode.
        /// </summary>
        public static string PlatformRSeriesElectrode {
            get {
                return ResourceManager.GetString("PlatformRSeriesElectrode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to You must specify a port to bind to for this protocol..
        /// </summary>
        public static string PortNumberRequired {
            get {
                return ResourceManager.GetString("PortNumberRequired", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to FTP And Data ports must be different..
        /// </summary>
        public static string PortNumbersMustBeDifferent {
            get {
                return ResourceManager.GetString("PortNumbersMustBeDifferent", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to CurrentNetworkSchedule.PcScheduling.Stop() - Possibly shutting down when already stopped.
        /// </summary>
        public static string PossiblyShutDownWhenAlreadyStopped {
            get {
                return ResourceManager.GetString("PossiblyShutDownWhenAlreadyStopped", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to POST.
        /// </summary>
        public static string POST {
            get {
                return ResourceManager.GetString("POST", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to WARNING: Power-off detected; internal battery has discharged..
        /// </summary>
        public static string PowerOffDetected {
            get {
                return ResourceManager.GetString("PowerOffDetected", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cold-start.
        /// </summary>
        public static string PowerUpTypeColdStart {
            get {
                return ResourceManager.GetString("PowerUpTypeColdStart", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Defib-start.
        /// </summary>
        public static string PowerUpTypeDefibStart {
            get {
                return ResourceManager.GetString("PowerUpTypeDefibStart", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Warm-start.
        /// </summary>
        public static string PowerUpTypeWarmStart {
            get {
                return ResourceManager.GetString("PowerUpTypeWarmStart", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Watchdog-start.
        /// </summary>
        public static string PowerUpTypeWatchdogStart {
            get {
                return ResourceManager.GetString("PowerUpTypeWatchdogStart", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Presented.
        /// </summary>
        public static string Presented {
            get {
                return ResourceManager.GetString("Presented", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to All.
        /// </summary>
        public static string PressureComponentAll {
            get {
                return ResourceManager.GetString("PressureComponentAll", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Diastolic.
        /// </summary>
        public static string PressureComponentDiastolic {
            get {
                return ResourceManager.GetString("PressureComponentDiastolic", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Mean.
        /// </summary>
        public static string PressureComponentMean {
            get {
                return ResourceManager.GetString("PressureComponentMean", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No reading.
        /// </summary>
        public static string PressureComponentNone {
            get {
                return ResourceManager.GetString("PressureComponentNone", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Pulse.
        /// </summary>
        public static string PressureComponentPulse {
            get {
                return ResourceManager.GetString("PressureComponentPulse", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Systolic.
        /// </summary>
        public static string PressureComponentSystolic {
            get {
                return ResourceManager.GetString("PressureComponentSystolic", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to kPa.
        /// </summary>
        public static string PressureUnitsKpa {
            get {
                return ResourceManager.GetString("PressureUnitsKpa", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to mmHg.
        /// </summary>
        public static string PressureUnitsMmhg {
            get {
                return ResourceManager.GetString("PressureUnitsMmhg", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to American Indian or Alaska Native.
        /// </summary>
        public static string RaceTypeAmericanIndian {
            get {
                return ResourceManager.GetString("RaceTypeAmericanIndian", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Asian or Pacific Islander.
        /// </summary>
        public static string RaceTypeAsian {
            get {
                return ResourceManager.GetString("RaceTypeAsian", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Black or African-American.
        /// </summary>
        public static string RaceTypeBlack {
            get {
                return ResourceManager.GetString("RaceTypeBlack", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Hispanic.
        /// </summary>
        public static string RaceTypeHispanic {
            get {
                return ResourceManager.GetString("RaceTypeHispanic", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Other.
        /// </summary>
        public static string RaceTypeOther {
            get {
                return ResourceManager.GetString("RaceTypeOther", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Undocumented.
        /// </summary>
        public static string RaceTypeUndocumented {
            get {
                return ResourceManager.GetString("RaceTypeUndocumented", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Unknown.
        /// </summary>
        public static string RaceTypeUnknown {
            get {
                return ResourceManager.GetString("RaceTypeUnknown", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to White.
        /// </summary>
        public static string RaceTypeWhite {
            get {
                return ResourceManager.GetString("RaceTypeWhite", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Comp./min.
        /// </summary>
        public static string RateUnitsCompressionsPerMinute {
            get {
                return ResourceManager.GetString("RateUnitsCompressionsPerMinute", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Pa.
        /// </summary>
        public static string ReadingNamePa {
            get {
                return ResourceManager.GetString("ReadingNamePa", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Ppa.
        /// </summary>
        public static string ReadingNamePpa {
            get {
                return ResourceManager.GetString("ReadingNamePpa", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Qa.
        /// </summary>
        public static string ReadingNameQa {
            get {
                return ResourceManager.GetString("ReadingNameQa", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Qd.
        /// </summary>
        public static string ReadingNameQd {
            get {
                return ResourceManager.GetString("ReadingNameQd", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Ra.
        /// </summary>
        public static string ReadingNameRa {
            get {
                return ResourceManager.GetString("ReadingNameRa", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Rd.
        /// </summary>
        public static string ReadingNameRd {
            get {
                return ResourceManager.GetString("ReadingNameRd", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Rpa.
        /// </summary>
        public static string ReadingNameRpa {
            get {
                return ResourceManager.GetString("ReadingNameRpa", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Rpd.
        /// </summary>
        public static string ReadingNameRpd {
            get {
                return ResourceManager.GetString("ReadingNameRpd", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Sa.
        /// </summary>
        public static string ReadingNameSa {
            get {
                return ResourceManager.GetString("ReadingNameSa", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Sd.
        /// </summary>
        public static string ReadingNameSd {
            get {
                return ResourceManager.GetString("ReadingNameSd", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Spa.
        /// </summary>
        public static string ReadingNameSpa {
            get {
                return ResourceManager.GetString("ReadingNameSpa", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Ste.
        /// </summary>
        public static string ReadingNameSte {
            get {
                return ResourceManager.GetString("ReadingNameSte", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Stj.
        /// </summary>
        public static string ReadingNameStj {
            get {
                return ResourceManager.GetString("ReadingNameStj", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Stm.
        /// </summary>
        public static string ReadingNameStm {
            get {
                return ResourceManager.GetString("ReadingNameStm", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Ta.
        /// </summary>
        public static string ReadingNameTa {
            get {
                return ResourceManager.GetString("ReadingNameTa", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Tpa.
        /// </summary>
        public static string ReadingNameTpa {
            get {
                return ResourceManager.GetString("ReadingNameTpa", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Ready.
        /// </summary>
        public static string Ready {
            get {
                return ResourceManager.GetString("Ready", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Ready.
        /// </summary>
        public static string ReadyAllCaps {
            get {
                return ResourceManager.GetString("ReadyAllCaps", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Fail.
        /// </summary>
        public static string ReadyStatesFail {
            get {
                return ResourceManager.GetString("ReadyStatesFail", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Not Ready.
        /// </summary>
        public static string ReadyStatesNotReady {
            get {
                return ResourceManager.GetString("ReadyStatesNotReady", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Ready.
        /// </summary>
        public static string ReadyStatesReady {
            get {
                return ResourceManager.GetString("ReadyStatesReady", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Download of data records from the unit is at {0}% completion..
        /// </summary>
        public static string RealtimeDownloadProgress {
            get {
                return ResourceManager.GetString("RealtimeDownloadProgress", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Error Code.
        /// </summary>
        public static string RealtimeErrorCode {
            get {
                return ResourceManager.GetString("RealtimeErrorCode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to File.
        /// </summary>
        public static string RealtimeIgnoreFile {
            get {
                return ResourceManager.GetString("RealtimeIgnoreFile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Receive finished..
        /// </summary>
        public static string RealtimeReceiveComplete {
            get {
                return ResourceManager.GetString("RealtimeReceiveComplete", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Realtime data download started..
        /// </summary>
        public static string RealtimeStarted {
            get {
                return ResourceManager.GetString("RealtimeStarted", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Error: Failed to start realtime download..
        /// </summary>
        public static string RealtimeStartError {
            get {
                return ResourceManager.GetString("RealtimeStartError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Attempt failed..
        /// </summary>
        public static string RealtimeStartFail {
            get {
                return ResourceManager.GetString("RealtimeStartFail", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Downloading data using Realtime protocol..
        /// </summary>
        public static string RealtimeStarting {
            get {
                return ResourceManager.GetString("RealtimeStarting", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Error: Stopping SocketZDR failed..
        /// </summary>
        public static string RealtimeStopError {
            get {
                return ResourceManager.GetString("RealtimeStopError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Download aborted..
        /// </summary>
        public static string RealtimeStopped {
            get {
                return ResourceManager.GetString("RealtimeStopped", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Disconnecting..
        /// </summary>
        public static string RealtimeStopping {
            get {
                return ResourceManager.GetString("RealtimeStopping", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Defib Lead Fault.
        /// </summary>
        public static string RecorderModeDefibLeadFault {
            get {
                return ResourceManager.GetString("RecorderModeDefibLeadFault", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Defib Out-of-Lead Fault.
        /// </summary>
        public static string RecorderModeDefibOutOfLeadFault {
            get {
                return ResourceManager.GetString("RecorderModeDefibOutOfLeadFault", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ECG Lead Fault.
        /// </summary>
        public static string RecorderModeEcgLeadFault {
            get {
                return ResourceManager.GetString("RecorderModeEcgLeadFault", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ECG Out-of-Lead Fault.
        /// </summary>
        public static string RecorderModeEcgOutOfLeadFault {
            get {
                return ResourceManager.GetString("RecorderModeEcgOutOfLeadFault", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Failure.
        /// </summary>
        public static string RecorderModeFailure {
            get {
                return ResourceManager.GetString("RecorderModeFailure", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Off.
        /// </summary>
        public static string RecorderModeOff {
            get {
                return ResourceManager.GetString("RecorderModeOff", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to On.
        /// </summary>
        public static string RecorderModeOn {
            get {
                return ResourceManager.GetString("RecorderModeOn", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Off.
        /// </summary>
        public static string RecorderStateOff {
            get {
                return ResourceManager.GetString("RecorderStateOff", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to On.
        /// </summary>
        public static string RecorderStateOn {
            get {
                return ResourceManager.GetString("RecorderStateOn", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0} record(s) copied to {1}..
        /// </summary>
        public static string RecordsCopiedTo {
            get {
                return ResourceManager.GetString("RecordsCopiedTo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Fax.
        /// </summary>
        public static string RelayFax {
            get {
                return ResourceManager.GetString("RelayFax", resourceCulture);
            }
        }
        
        public static string NullString {
            get {
                return ResourceManager.GetString("NullString", resourceCulture);
            }
        }
        
        public static string Parser_CantFindCaseData {
            get {
                return ResourceManager.GetString("Parser_CantFindCaseData", resourceCulture);
            }
        }
        
        public static string Pattern {
            get {
                return ResourceManager.GetString("Pattern", resourceCulture);
            }
        }
        
        public static string RealtimeFilesNotSupportedByReport {
            get {
                return ResourceManager.GetString("RealtimeFilesNotSupportedByReport", resourceCulture);
            }
        }
    }
}
