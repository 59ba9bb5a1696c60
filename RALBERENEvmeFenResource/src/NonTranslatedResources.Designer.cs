namespace RALBEREN.EvmeFen.Resource {

    /// <summary>
    ///    Строго типизированный класс ресурсов для поиска локализованных строк и т.д.
    /// </summary>
    // Этот класс был создан автоматически средством StronglyTypedResourceBuilder
    // класс с помощью такого средства, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, измените файл .ResX, а затем перезапустите ResGen
    // с параметром /str или перестройте свой проект VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public class NonTranslatedResources {
        private static global::System.Resources.ResourceManager resourceMan;
        private static global::System.Globalization.CultureInfo resourceCulture;

        internal NonTranslatedResources() {
        }

        /// <summary>
        ///    Возвращает кэшированный экземпляр ResourceManager, использованный этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (resourceMan == null) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("RALBEREN.EvmeFen.Resource.NonTranslatedResources", typeof(NonTranslatedResources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        /// <summary>
        ///    Переопределяет свойство CurrentUICulture текущего потока для всех
        ///    подстановки ресурсов, используя этот строго типизированный класс ресурсов.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        public static string BatteryUsage {
            get {
                return ResourceManager.GetString("BatteryUsage", resourceCulture);
            }
        }

        public static string Biphasic {
            get {
                return ResourceManager.GetString("Biphasic", resourceCulture);
            }
        }

        public static string Cad {
            get {
                return ResourceManager.GetString("Cad", resourceCulture);
            }
        }

        public static string Config {
            get {
                return ResourceManager.GetString("Config", resourceCulture);
            }
        }

        public static string ConfigTimeZone {
            get {
                return ResourceManager.GetString("ConfigTimeZone", resourceCulture);
            }
        }

        public static string ConfigUserDefId {
            get {
                return ResourceManager.GetString("ConfigUserDefId", resourceCulture);
            }
        }

        public static string Depth {
            get {
                return ResourceManager.GetString("Depth", resourceCulture);
            }
        }

        public static string DeviceInfo {
            get {
                return ResourceManager.GetString("DeviceInfo", resourceCulture);
            }
        }

        public static string EcgStart {
            get {
                return ResourceManager.GetString("EcgStart", resourceCulture);
            }
        }

        public static string ElectrodeState {
            get {
                return ResourceManager.GetString("ElectrodeState", resourceCulture);
            }
        }

        public static string EpochSeconds {
            get {
                return ResourceManager.GetString("EpochSeconds", resourceCulture);
            }
        }

        public static string EventBeforeEcgTimeStamp {
            get {
                return ResourceManager.GetString("EventBeforeEcgTimeStamp", resourceCulture);
            }
        }

        public static string EventBeforeEcgTS {
            get {
                return ResourceManager.GetString("EventBeforeEcgTS", resourceCulture);
            }
        }

        public static string HeartRate {
            get {
                return ResourceManager.GetString("HeartRate", resourceCulture);
            }
        }

        public static string Rate {
            get {
                return ResourceManager.GetString("Rate", resourceCulture);
            }
        }

        public static string SummaryAedModel {
            get {
                return ResourceManager.GetString("SummaryAedModel", resourceCulture);
            }
        }

        public static string SummaryAedSerialNum {
            get {
                return ResourceManager.GetString("SummaryAedSerialNum", resourceCulture);
            }
        }

        public static string SummaryFirmwareVer {
            get {
                return ResourceManager.GetString("SummaryFirmwareVer", resourceCulture);
            }
        }

        public static string XidCode607 {
            get {
                return ResourceManager.GetString("XidCode607", resourceCulture);
            }
        }

        public static string XidCode608 {
            get {
                return ResourceManager.GetString("XidCode608", resourceCulture);
            }
        }

        public static string XidCode609 {
            get {
                return ResourceManager.GetString("XidCode609", resourceCulture);
            }
        }

        public static string XidCode610 {
            get {
                return ResourceManager.GetString("XidCode610", resourceCulture);
            }
        }

        public static string XidCode611 {
            get {
                return ResourceManager.GetString("XidCode611", resourceCulture);
            }
        }

        public static string XidCode612 {
            get {
                return ResourceManager.GetString("XidCode612", resourceCulture);
            }
        }

        public static string XidCode613 {
            get {
                return ResourceManager.GetString("XidCode613", resourceCulture);
            }
        }

        public static string XidCode614 {
            get {
                return ResourceManager.GetString("XidCode614", resourceCulture);
            }
        }

        public static string XidCode615 {
            get {
                return ResourceManager.GetString("XidCode615", resourceCulture);
            }
        }

        public static string XidCode616 {
            get {
                return ResourceManager.GetString("XidCode616", resourceCulture);
            }
        }

        public static string XidCode617 {
            get {
                return ResourceManager.GetString("XidCode617", resourceCulture);
            }
        }

        public static string XidCode618 {
            get {
                return ResourceManager.GetString("XidCode618", resourceCulture);
            }
        }

        public static string XidCode619 {
            get {
                return ResourceManager.GetString("XidCode619", resourceCulture);
            }
        }

        public static string XidCode620 {
            get {
                return ResourceManager.GetString("XidCode620", resourceCulture);
            }
        }

        public static string XidCode621 {
            get {
                return ResourceManager.GetString("XidCode621", resourceCulture);
            }
        }

        public static string XidCode625 {
            get {
                return ResourceManager.GetString("XidCode625", resourceCulture);
            }
        }

        public static string XidCode626 {
            get {
                return ResourceManager.GetString("XidCode626", resourceCulture);
            }
        }

        public static string XidCode627 {
            get {
                return ResourceManager.GetString("XidCode627", resourceCulture);
            }
        }

        public static string XidCode628 {
            get {
                return ResourceManager.GetString("XidCode628", resourceCulture);
            }
        }

        public static string XidCode629 {
            get {
                return ResourceManager.GetString("XidCode629", resourceCulture);
            }
        }

        public static string XidCode630 {
            get {
                return ResourceManager.GetString("XidCode630", resourceCulture);
            }
        }

        public static string XidCode631 {
            get {
                return ResourceManager.GetString("XidCode631", resourceCulture);
            }
        }

        public static string XidCode632 {
            get {
                return ResourceManager.GetString("XidCode632", resourceCulture);
            }
        }

        public static string XidCode633 {
            get {
                return ResourceManager.GetString("XidCode633", resourceCulture);
            }
        }

        public static string XidCode640 {
            get {
                return ResourceManager.GetString("XidCode640", resourceCulture);
            }
        }

        public static string XidCodeAccuVentCableConnected {
            get {
                return ResourceManager.GetString("XidCodeAccuVentCableConnected", resourceCulture);
            }
        }

        public static string XidCodeAccuVentCableDisconnected {
            get {
                return ResourceManager.GetString("XidCodeAccuVentCableDisconnected", resourceCulture);
            }
        }

        public static string XidCodeAccuVentCableSignatureDetected {
            get {
                return ResourceManager.GetString("XidCodeAccuVentCableSignatureDetected", resourceCulture);
            }
        }

        public static string XidCodeAccuVentCircuitFailure {
            get {
                return ResourceManager.GetString("XidCodeAccuVentCircuitFailure", resourceCulture);
            }
        }

        public static string XidCodeAccuventDeviceFailure {
            get {
                return ResourceManager.GetString("XidCodeAccuventDeviceFailure", resourceCulture);
            }
        }

        public static string XidCodeAccuVentSelfTestFailure {
            get {
                return ResourceManager.GetString("XidCodeAccuVentSelfTestFailure", resourceCulture);
            }
        }

        public static string XidCodeAccuVentSensorDisconnected {
            get {
                return ResourceManager.GetString("XidCodeAccuVentSensorDisconnected", resourceCulture);
            }
        }

        public static string XidCodeAccuVentSensorSignatureDetected {
            get {
                return ResourceManager.GetString("XidCodeAccuVentSensorSignatureDetected", resourceCulture);
            }
        }

        public static string XidCodeAccuVentShorted {
            get {
                return ResourceManager.GetString("XidCodeAccuVentShorted", resourceCulture);
            }
        }

        public static string XidCodeAdvisoryAnalysisHalted {
            get {
                return ResourceManager.GetString("XidCodeAdvisoryAnalysisHalted", resourceCulture);
            }
        }

        public static string XidCodeAdvisoryAnalyzing {
            get {
                return ResourceManager.GetString("XidCodeAdvisoryAnalyzing", resourceCulture);
            }
        }

        public static string XidCodeAdvisoryNoisyEcg {
            get {
                return ResourceManager.GetString("XidCodeAdvisoryNoisyEcg", resourceCulture);
            }
        }

        public static string XidCodeAdvisoryNoShockAdvised {
            get {
                return ResourceManager.GetString("XidCodeAdvisoryNoShockAdvised", resourceCulture);
            }
        }

        public static string XidCodeAdvisoryShockAdvised {
            get {
                return ResourceManager.GetString("XidCodeAdvisoryShockAdvised", resourceCulture);
            }
        }

        public static string XidCodeAedAnalysisHalted {
            get {
                return ResourceManager.GetString("XidCodeAedAnalysisHalted", resourceCulture);
            }
        }

        public static string XidCodeAedAnalyzing {
            get {
                return ResourceManager.GetString("XidCodeAedAnalyzing", resourceCulture);
            }
        }

        public static string XidCodeAedAttachPads {
            get {
                return ResourceManager.GetString("XidCodeAedAttachPads", resourceCulture);
            }
        }

        public static string XidCodeAedCableFault {
            get {
                return ResourceManager.GetString("XidCodeAedCableFault", resourceCulture);
            }
        }

        public static string XidCodeAedCharged {
            get {
                return ResourceManager.GetString("XidCodeAedCharged", resourceCulture);
            }
        }

        public static string XidCodeAedCharging {
            get {
                return ResourceManager.GetString("XidCodeAedCharging", resourceCulture);
            }
        }

        public static string XidCodeAedCheckPads {
            get {
                return ResourceManager.GetString("XidCodeAedCheckPads", resourceCulture);
            }
        }

        public static string XidCodeAedCheckPatient {
            get {
                return ResourceManager.GetString("XidCodeAedCheckPatient", resourceCulture);
            }
        }

        public static string XidCodeAedCprIfNoPulse {
            get {
                return ResourceManager.GetString("XidCodeAedCprIfNoPulse", resourceCulture);
            }
        }

        public static string XidCodeAedDefibFailure {
            get {
                return ResourceManager.GetString("XidCodeAedDefibFailure", resourceCulture);
            }
        }

        public static string XidCodeAedDisarmed {
            get {
                return ResourceManager.GetString("XidCodeAedDisarmed", resourceCulture);
            }
        }

        public static string XidCodeAEDFailure {
            get {
                return ResourceManager.GetString("XidCodeAEDFailure", resourceCulture);
            }
        }

        public static string XidCodeAedModeEnter {
            get {
                return ResourceManager.GetString("XidCodeAedModeEnter", resourceCulture);
            }
        }

        public static string XidCodeAedModeExit {
            get {
                return ResourceManager.GetString("XidCodeAedModeExit", resourceCulture);
            }
        }

        public static string XidCodeAedModePause {
            get {
                return ResourceManager.GetString("XidCodeAedModePause", resourceCulture);
            }
        }

        public static string XidCodeAedMonitoringLeadIi {
            get {
                return ResourceManager.GetString("XidCodeAedMonitoringLeadIi", resourceCulture);
            }
        }

        public static string XidCodeAedNoisyEcg {
            get {
                return ResourceManager.GetString("XidCodeAedNoisyEcg", resourceCulture);
            }
        }

        public static string XidCodeAedNoShockAdvisedCpr {
            get {
                return ResourceManager.GetString("XidCodeAedNoShockAdvisedCpr", resourceCulture);
            }
        }

        public static string XidCodeAedPerformCpr {
            get {
                return ResourceManager.GetString("XidCodeAedPerformCpr", resourceCulture);
            }
        }

        public static string XidCodeAedPresentingRhythm {
            get {
                return ResourceManager.GetString("XidCodeAedPresentingRhythm", resourceCulture);
            }
        }

        public static string XidCodeAedShockAdvised {
            get {
                return ResourceManager.GetString("XidCodeAedShockAdvised", resourceCulture);
            }
        }

        public static string XidCodeAedShockDeliveredCpr {
            get {
                return ResourceManager.GetString("XidCodeAedShockDeliveredCpr", resourceCulture);
            }
        }

        public static string XidCodeAedShortDetected {
            get {
                return ResourceManager.GetString("XidCodeAedShortDetected", resourceCulture);
            }
        }

        public static string XidCodeAedStopCpr {
            get {
                return ResourceManager.GetString("XidCodeAedStopCpr", resourceCulture);
            }
        }

        public static string XidCodeAedTestCharged {
            get {
                return ResourceManager.GetString("XidCodeAedTestCharged", resourceCulture);
            }
        }

        public static string XidCodeAedTestCharging {
            get {
                return ResourceManager.GetString("XidCodeAedTestCharging", resourceCulture);
            }
        }

        public static string XidCodeAedTestFailed {
            get {
                return ResourceManager.GetString("XidCodeAedTestFailed", resourceCulture);
            }
        }

        public static string XidCodeAedTestPassed {
            get {
                return ResourceManager.GetString("XidCodeAedTestPassed", resourceCulture);
            }
        }

        public static string XidCodeAedUsePads {
            get {
                return ResourceManager.GetString("XidCodeAedUsePads", resourceCulture);
            }
        }

        public static string XidCodeAlarmsOff {
            get {
                return ResourceManager.GetString("XidCodeAlarmsOff", resourceCulture);
            }
        }

        public static string XidCodeAlarmsSilenced {
            get {
                return ResourceManager.GetString("XidCodeAlarmsSilenced", resourceCulture);
            }
        }

        public static string XidCodeAlarmsSuspended {
            get {
                return ResourceManager.GetString("XidCodeAlarmsSuspended", resourceCulture);
            }
        }

        public static string XidCodeAlarmsSuspendedAlwaysOn {
            get {
                return ResourceManager.GetString("XidCodeAlarmsSuspendedAlwaysOn", resourceCulture);
            }
        }

        public static string XidCodeAllCaseUploadRequestsCompleted {
            get {
                return ResourceManager.GetString("XidCodeAllCaseUploadRequestsCompleted", resourceCulture);
            }
        }

        public static string XidCodeAllParmDefRestored {
            get {
                return ResourceManager.GetString("XidCodeAllParmDefRestored", resourceCulture);
            }
        }

        public static string XidCodeAmsaDisplayValue {
            get {
                return ResourceManager.GetString("XidCodeAmsaDisplayValue", resourceCulture);
            }
        }

        public static string XidCodeAudioCodecFailure {
            get {
                return ResourceManager.GetString("XidCodeAudioCodecFailure", resourceCulture);
            }
        }

        public static string XidCodeAudioFailure {
            get {
                return ResourceManager.GetString("XidCodeAudioFailure", resourceCulture);
            }
        }

        public static string XidCodeAudioRecordingStarted {
            get {
                return ResourceManager.GetString("XidCodeAudioRecordingStarted", resourceCulture);
            }
        }

        public static string XidCodeAuscAbdomenStart {
            get {
                return ResourceManager.GetString("XidCodeAuscAbdomenStart", resourceCulture);
            }
        }

        public static string XidCodeAuscAbdomenStatus {
            get {
                return ResourceManager.GetString("XidCodeAuscAbdomenStatus", resourceCulture);
            }
        }

        public static string XidCodeAuscLeftStart {
            get {
                return ResourceManager.GetString("XidCodeAuscLeftStart", resourceCulture);
            }
        }

        public static string XidCodeAuscLeftStatus {
            get {
                return ResourceManager.GetString("XidCodeAuscLeftStatus", resourceCulture);
            }
        }

        public static string XidCodeAuscRightStart {
            get {
                return ResourceManager.GetString("XidCodeAuscRightStart", resourceCulture);
            }
        }

        public static string XidCodeAuscRightStatus {
            get {
                return ResourceManager.GetString("XidCodeAuscRightStatus", resourceCulture);
            }
        }

        public static string XidCodeAutoPulseStart {
            get {
                return ResourceManager.GetString("XidCodeAutoPulseStart", resourceCulture);
            }
        }

        public static string XidCodeAutoPulseStop {
            get {
                return ResourceManager.GetString("XidCodeAutoPulseStop", resourceCulture);
            }
        }

        public static string XidCodeBatteryCalibrationRequired {
            get {
                return ResourceManager.GetString("XidCodeBatteryCalibrationRequired", resourceCulture);
            }
        }

        public static string XidCodeBatteryCommunicationFailure {
            get {
                return ResourceManager.GetString("XidCodeBatteryCommunicationFailure", resourceCulture);
            }
        }

        public static string XidCodeBatteryConnected {
            get {
                return ResourceManager.GetString("XidCodeBatteryConnected", resourceCulture);
            }
        }

        public static string XidCodeBatteryDisconnected {
            get {
                return ResourceManager.GetString("XidCodeBatteryDisconnected", resourceCulture);
            }
        }

        public static string XidCodeBatteryFault {
            get {
                return ResourceManager.GetString("XidCodeBatteryFault", resourceCulture);
            }
        }

        public static string XidCodeBatterySelfTestFailure {
            get {
                return ResourceManager.GetString("XidCodeBatterySelfTestFailure", resourceCulture);
            }
        }

        public static string XidCodeBluetoothConnectionDown {
            get {
                return ResourceManager.GetString("XidCodeBluetoothConnectionDown", resourceCulture);
            }
        }

        public static string XidCodeBluetoothConnectionUp {
            get {
                return ResourceManager.GetString("XidCodeBluetoothConnectionUp", resourceCulture);
            }
        }

        public static string XidCodeBreathDetected {
            get {
                return ResourceManager.GetString("XidCodeBreathDetected", resourceCulture);
            }
        }

        public static string XidCodeButtonShort {
            get {
                return ResourceManager.GetString("XidCodeButtonShort", resourceCulture);
            }
        }

        public static string XidCodeBvmBreathRateTargetSet {
            get {
                return ResourceManager.GetString("XidCodeBvmBreathRateTargetSet", resourceCulture);
            }
        }

        public static string XidCodeBvmStart {
            get {
                return ResourceManager.GetString("XidCodeBvmStart", resourceCulture);
            }
        }

        public static string XidCodeBvmStop {
            get {
                return ResourceManager.GetString("XidCodeBvmStop", resourceCulture);
            }
        }

        public static string XidCodeBvmVolumeTargetSet {
            get {
                return ResourceManager.GetString("XidCodeBvmVolumeTargetSet", resourceCulture);
            }
        }

        public static string XidCodeCaseUploadCancelledByUser {
            get {
                return ResourceManager.GetString("XidCodeCaseUploadCancelledByUser", resourceCulture);
            }
        }

        public static string XidCodeCaseUploadFailed {
            get {
                return ResourceManager.GetString("XidCodeCaseUploadFailed", resourceCulture);
            }
        }

        public static string XidCodeCaseUploadStatusInfo {
            get {
                return ResourceManager.GetString("XidCodeCaseUploadStatusInfo", resourceCulture);
            }
        }

        public static string XidCodeCellModemConnectionDown {
            get {
                return ResourceManager.GetString("XidCodeCellModemConnectionDown", resourceCulture);
            }
        }

        public static string XidCodeCellModemConnectionUp {
            get {
                return ResourceManager.GetString("XidCodeCellModemConnectionUp", resourceCulture);
            }
        }

        public static string XidCodeClockSyncClockCorrection {
            get {
                return ResourceManager.GetString("XidCodeClockSyncClockCorrection", resourceCulture);
            }
        }

        public static string XidCodeClockSyncDaylightSavingTimeChanged {
            get {
                return ResourceManager.GetString("XidCodeClockSyncDaylightSavingTimeChanged", resourceCulture);
            }
        }

        public static string XidCodeClockSyncFailed {
            get {
                return ResourceManager.GetString("XidCodeClockSyncFailed", resourceCulture);
            }
        }

        public static string XidCodeClockSyncTimeAcquired {
            get {
                return ResourceManager.GetString("XidCodeClockSyncTimeAcquired", resourceCulture);
            }
        }

        public static string XidCodeCo2AlarmLimitDisabled {
            get {
                return ResourceManager.GetString("XidCodeCo2AlarmLimitDisabled", resourceCulture);
            }
        }

        public static string XidCodeCo2BarometricPressRng {
            get {
                return ResourceManager.GetString("XidCodeCo2BarometricPressRng", resourceCulture);
            }
        }

        public static string XidCodeCo2CalibrationFailed {
            get {
                return ResourceManager.GetString("XidCodeCo2CalibrationFailed", resourceCulture);
            }
        }

        public static string XidCodeCo2CalibrationSuccessful {
            get {
                return ResourceManager.GetString("XidCodeCo2CalibrationSuccessful", resourceCulture);
            }
        }

        public static string XidCodeCo2CalReminder {
            get {
                return ResourceManager.GetString("XidCodeCo2CalReminder", resourceCulture);
            }
        }

        public static string XidCodeCo2CalRequired {
            get {
                return ResourceManager.GetString("XidCodeCo2CalRequired", resourceCulture);
            }
        }

        public static string XidCodeCO2CheckAdapter {
            get {
                return ResourceManager.GetString("XidCodeCO2CheckAdapter", resourceCulture);
            }
        }

        public static string XidCodeCo2CheckCalibrationFailed {
            get {
                return ResourceManager.GetString("XidCodeCo2CheckCalibrationFailed", resourceCulture);
            }
        }

        public static string XidCodeCo2CheckCalibrationSuccessful {
            get {
                return ResourceManager.GetString("XidCodeCo2CheckCalibrationSuccessful", resourceCulture);
            }
        }

        public static string XidCodeCo2CheckFlow {
            get {
                return ResourceManager.GetString("XidCodeCo2CheckFlow", resourceCulture);
            }
        }

        public static string XidCodeCo2ComFail {
            get {
                return ResourceManager.GetString("XidCodeCo2ComFail", resourceCulture);
            }
        }

        public static string XidCodeCo2DeviceStatus {
            get {
                return ResourceManager.GetString("XidCodeCo2DeviceStatus", resourceCulture);
            }
        }

        public static string XidCodeCo2Etco2HighAlarm {
            get {
                return ResourceManager.GetString("XidCodeCo2Etco2HighAlarm", resourceCulture);
            }
        }

        public static string XidCodeCo2Etco2LowAlarm {
            get {
                return ResourceManager.GetString("XidCodeCo2Etco2LowAlarm", resourceCulture);
            }
        }

        public static string XidCodeCo2Failure {
            get {
                return ResourceManager.GetString("XidCodeCo2Failure", resourceCulture);
            }
        }

        public static string XidCodeCo2Fico2HighAlarm {
            get {
                return ResourceManager.GetString("XidCodeCo2Fico2HighAlarm", resourceCulture);
            }
        }

        public static string XidCodeCo2GasInputOcclusion {
            get {
                return ResourceManager.GetString("XidCodeCo2GasInputOcclusion", resourceCulture);
            }
        }

        public static string XidCodeCo2MaintenanceReminder {
            get {
                return ResourceManager.GetString("XidCodeCo2MaintenanceReminder", resourceCulture);
            }
        }

        public static string XidCodeCo2MaintenanceRequired {
            get {
                return ResourceManager.GetString("XidCodeCo2MaintenanceRequired", resourceCulture);
            }
        }

        public static string XidCodeCo2NoBreathNrTckt {
            get {
                return ResourceManager.GetString("XidCodeCo2NoBreathNrTckt", resourceCulture);
            }
        }

        public static string XidCodeCo2NoBreathRTckt {
            get {
                return ResourceManager.GetString("XidCodeCo2NoBreathRTckt", resourceCulture);
            }
        }

        public static string XidCodeCo2NoBreathTimeOut {
            get {
                return ResourceManager.GetString("XidCodeCo2NoBreathTimeOut", resourceCulture);
            }
        }

        public static string XidCodeCo2NoFilter {
            get {
                return ResourceManager.GetString("XidCodeCo2NoFilter", resourceCulture);
            }
        }

        public static string XidCodeCo2Off {
            get {
                return ResourceManager.GetString("XidCodeCo2Off", resourceCulture);
            }
        }

        public static string XidCodeCo2On {
            get {
                return ResourceManager.GetString("XidCodeCo2On", resourceCulture);
            }
        }

        public static string XidCodeCO2OutOfAccuracyRange {
            get {
                return ResourceManager.GetString("XidCodeCO2OutOfAccuracyRange", resourceCulture);
            }
        }

        public static string XidCodeCO2OutOfTemperatureRange {
            get {
                return ResourceManager.GetString("XidCodeCO2OutOfTemperatureRange", resourceCulture);
            }
        }

        public static string XidCodeCo2PurgingInProcess {
            get {
                return ResourceManager.GetString("XidCodeCo2PurgingInProcess", resourceCulture);
            }
        }

        public static string XidCodeCo2SelfTestFailure {
            get {
                return ResourceManager.GetString("XidCodeCo2SelfTestFailure", resourceCulture);
            }
        }

        public static string XidCodeCo2ServiceCode {
            get {
                return ResourceManager.GetString("XidCodeCo2ServiceCode", resourceCulture);
            }
        }

        public static string XidCodeCo2SfmInProcess {
            get {
                return ResourceManager.GetString("XidCodeCo2SfmInProcess", resourceCulture);
            }
        }

        public static string XidCodeCommandFailure {
            get {
                return ResourceManager.GetString("XidCodeCommandFailure", resourceCulture);
            }
        }

        public static string XidCodeCommProcessorNotReady {
            get {
                return ResourceManager.GetString("XidCodeCommProcessorNotReady", resourceCulture);
            }
        }

        public static string XidCodeCommProcessorReady {
            get {
                return ResourceManager.GetString("XidCodeCommProcessorReady", resourceCulture);
            }
        }

        public static string XidCodeCpSelfTestFailure {
            get {
                return ResourceManager.GetString("XidCodeCpSelfTestFailure", resourceCulture);
            }
        }

        public static string XidCodeCPUSBCellDevicePresent {
            get {
                return ResourceManager.GetString("XidCodeCPUSBCellDevicePresent", resourceCulture);
            }
        }

        public static string XidCodeCPUSBCellDeviceRemoved {
            get {
                return ResourceManager.GetString("XidCodeCPUSBCellDeviceRemoved", resourceCulture);
            }
        }

        public static string XidCodeCPUSBEthernetDevicePresent {
            get {
                return ResourceManager.GetString("XidCodeCPUSBEthernetDevicePresent", resourceCulture);
            }
        }

        public static string XidCodeCPUSBEthernetDeviceRemoved {
            get {
                return ResourceManager.GetString("XidCodeCPUSBEthernetDeviceRemoved", resourceCulture);
            }
        }

        public static string XidCodeCPUSBStorageDevicePresent {
            get {
                return ResourceManager.GetString("XidCodeCPUSBStorageDevicePresent", resourceCulture);
            }
        }

        public static string XidCodeCPUSBStorageDeviceRemove {
            get {
                return ResourceManager.GetString("XidCodeCPUSBStorageDeviceRemove", resourceCulture);
            }
        }

        public static string XidCodeCVArtifactInImpedanceResp {
            get {
                return ResourceManager.GetString("XidCodeCVArtifactInImpedanceResp", resourceCulture);
            }
        }

        public static string XidCodeDaylightSavingsChange {
            get {
                return ResourceManager.GetString("XidCodeDaylightSavingsChange", resourceCulture);
            }
        }

        public static string XidCodeDaylightSavingTimeAutoStart {
            get {
                return ResourceManager.GetString("XidCodeDaylightSavingTimeAutoStart", resourceCulture);
            }
        }

        public static string XidCodeDaylightSavingTimeAutoStop {
            get {
                return ResourceManager.GetString("XidCodeDaylightSavingTimeAutoStop", resourceCulture);
            }
        }

        public static string XidCodeDaylightSavingTimeManualStart {
            get {
                return ResourceManager.GetString("XidCodeDaylightSavingTimeManualStart", resourceCulture);
            }
        }

        public static string XidCodeDaylightSavingTimeManualStop {
            get {
                return ResourceManager.GetString("XidCodeDaylightSavingTimeManualStop", resourceCulture);
            }
        }

        public static string XidCodeDaylightSavingTimeModeAutoSet {
            get {
                return ResourceManager.GetString("XidCodeDaylightSavingTimeModeAutoSet", resourceCulture);
            }
        }

        public static string XidCodeDaylightSavingTimeModeManualSet {
            get {
                return ResourceManager.GetString("XidCodeDaylightSavingTimeModeManualSet", resourceCulture);
            }
        }

        public static string XidCodeDefib5000ShockServiceReminder {
            get {
                return ResourceManager.GetString("XidCodeDefib5000ShockServiceReminder", resourceCulture);
            }
        }

        public static string XidCodeDefibAutoDisarm {
            get {
                return ResourceManager.GetString("XidCodeDefibAutoDisarm", resourceCulture);
            }
        }

        public static string XidCodeDefibAutoDisarmWarning {
            get {
                return ResourceManager.GetString("XidCodeDefibAutoDisarmWarning", resourceCulture);
            }
        }

        public static string XidCodeDefibCableFault {
            get {
                return ResourceManager.GetString("XidCodeDefibCableFault", resourceCulture);
            }
        }

        public static string XidCodeDefibCableIdChange {
            get {
                return ResourceManager.GetString("XidCodeDefibCableIdChange", resourceCulture);
            }
        }

        public static string XidCodeDefibCapLeakage {
            get {
                return ResourceManager.GetString("XidCodeDefibCapLeakage", resourceCulture);
            }
        }

        public static string XidCodeDefibCharged {
            get {
                return ResourceManager.GetString("XidCodeDefibCharged", resourceCulture);
            }
        }

        public static string XidCodeDefibChargedLdfault {
            get {
                return ResourceManager.GetString("XidCodeDefibChargedLdfault", resourceCulture);
            }
        }

        public static string XidCodeDefibChargedLdfaulted {
            get {
                return ResourceManager.GetString("XidCodeDefibChargedLdfaulted", resourceCulture);
            }
        }

        public static string XidCodeDefibChargedLeadShort {
            get {
                return ResourceManager.GetString("XidCodeDefibChargedLeadShort", resourceCulture);
            }
        }

        public static string XidCodeDefibChargedLeadShorted {
            get {
                return ResourceManager.GetString("XidCodeDefibChargedLeadShorted", resourceCulture);
            }
        }

        public static string XidCodeDefibChargedUnfaulted {
            get {
                return ResourceManager.GetString("XidCodeDefibChargedUnfaulted", resourceCulture);
            }
        }

        public static string XidCodeDefibChargeFailure {
            get {
                return ResourceManager.GetString("XidCodeDefibChargeFailure", resourceCulture);
            }
        }

        public static string XidCodeDefibChargeTimeoutFail {
            get {
                return ResourceManager.GetString("XidCodeDefibChargeTimeoutFail", resourceCulture);
            }
        }

        public static string XidCodeDefibCharging {
            get {
                return ResourceManager.GetString("XidCodeDefibCharging", resourceCulture);
            }
        }

        public static string XidCodeDefibChargingError {
            get {
                return ResourceManager.GetString("XidCodeDefibChargingError", resourceCulture);
            }
        }

        public static string XidCodeDefibChargingLdfault {
            get {
                return ResourceManager.GetString("XidCodeDefibChargingLdfault", resourceCulture);
            }
        }

        public static string XidCodeDefibChargingLdShort {
            get {
                return ResourceManager.GetString("XidCodeDefibChargingLdShort", resourceCulture);
            }
        }

        public static string XidCodeDefibDefaultCalibration {
            get {
                return ResourceManager.GetString("XidCodeDefibDefaultCalibration", resourceCulture);
            }
        }

        public static string XidCodeDefibDisarmCableFault {
            get {
                return ResourceManager.GetString("XidCodeDefibDisarmCableFault", resourceCulture);
            }
        }

        public static string XidCodeDefibDischargeTemp {
            get {
                return ResourceManager.GetString("XidCodeDefibDischargeTemp", resourceCulture);
            }
        }

        public static string XidCodeDefibEnergySelected {
            get {
                return ResourceManager.GetString("XidCodeDefibEnergySelected", resourceCulture);
            }
        }

        public static string XidCodeDefibFailure {
            get {
                return ResourceManager.GetString("XidCodeDefibFailure", resourceCulture);
            }
        }

        public static string XidCodeDefibFatalChargeError {
            get {
                return ResourceManager.GetString("XidCodeDefibFatalChargeError", resourceCulture);
            }
        }

        public static string XidCodeDefibFired {
            get {
                return ResourceManager.GetString("XidCodeDefibFired", resourceCulture);
            }
        }

        public static string XidCodeDefibFpFirePress {
            get {
                return ResourceManager.GetString("XidCodeDefibFpFirePress", resourceCulture);
            }
        }

        public static string XidCodeDefibLdShort {
            get {
                return ResourceManager.GetString("XidCodeDefibLdShort", resourceCulture);
            }
        }

        public static string XidCodeDefibLeadFault {
            get {
                return ResourceManager.GetString("XidCodeDefibLeadFault", resourceCulture);
            }
        }

        public static string XidCodeDefibLowBattery {
            get {
                return ResourceManager.GetString("XidCodeDefibLowBattery", resourceCulture);
            }
        }

        public static string XidCodeDefibOff {
            get {
                return ResourceManager.GetString("XidCodeDefibOff", resourceCulture);
            }
        }

        public static string XidCodeDefibOn {
            get {
                return ResourceManager.GetString("XidCodeDefibOn", resourceCulture);
            }
        }

        public static string XidCodeDefibOutofLeadFault {
            get {
                return ResourceManager.GetString("XidCodeDefibOutofLeadFault", resourceCulture);
            }
        }

        public static string XidCodeDefibPacerFailure {
            get {
                return ResourceManager.GetString("XidCodeDefibPacerFailure", resourceCulture);
            }
        }

        public static string XidCodeDefibPacerSelfTestFailure {
            get {
                return ResourceManager.GetString("XidCodeDefibPacerSelfTestFailure", resourceCulture);
            }
        }

        public static string XidCodeDefibPacerUsingDefaultCalibration {
            get {
                return ResourceManager.GetString("XidCodeDefibPacerUsingDefaultCalibration", resourceCulture);
            }
        }

        public static string XidCodeDefibPadsLeadFault {
            get {
                return ResourceManager.GetString("XidCodeDefibPadsLeadFault", resourceCulture);
            }
        }

        public static string XidCodeDefibPrecharged {
            get {
                return ResourceManager.GetString("XidCodeDefibPrecharged", resourceCulture);
            }
        }

        public static string XidCodeDefibPrecharging {
            get {
                return ResourceManager.GetString("XidCodeDefibPrecharging", resourceCulture);
            }
        }

        public static string XidCodeDefibSelfTestFailure {
            get {
                return ResourceManager.GetString("XidCodeDefibSelfTestFailure", resourceCulture);
            }
        }

        public static string XidCodeDefibShortTestFailed {
            get {
                return ResourceManager.GetString("XidCodeDefibShortTestFailed", resourceCulture);
            }
        }

        public static string XidCodeDefibShortTestPassed {
            get {
                return ResourceManager.GetString("XidCodeDefibShortTestPassed", resourceCulture);
            }
        }

        public static string XidCodeDefibUserDisarm {
            get {
                return ResourceManager.GetString("XidCodeDefibUserDisarm", resourceCulture);
            }
        }

        public static string XidCodeDeltaTempAlarmLimitDisabled {
            get {
                return ResourceManager.GetString("XidCodeDeltaTempAlarmLimitDisabled", resourceCulture);
            }
        }

        public static string XidCodeDeltaTempHighAlarm {
            get {
                return ResourceManager.GetString("XidCodeDeltaTempHighAlarm", resourceCulture);
            }
        }

        public static string XidCodeDeltaTempLowAlarm {
            get {
                return ResourceManager.GetString("XidCodeDeltaTempLowAlarm", resourceCulture);
            }
        }

        public static string XidCodeDisarmDuetoNewEnergySelection {
            get {
                return ResourceManager.GetString("XidCodeDisarmDuetoNewEnergySelection", resourceCulture);
            }
        }

        public static string XidCodeDisclosureLogFailureClearLog {
            get {
                return ResourceManager.GetString("XidCodeDisclosureLogFailureClearLog", resourceCulture);
            }
        }

        public static string XidCodeEcgCableIdChange {
            get {
                return ResourceManager.GetString("XidCodeEcgCableIdChange", resourceCulture);
            }
        }

        public static string XidCodeECGCommunicationsFault {
            get {
                return ResourceManager.GetString("XidCodeECGCommunicationsFault", resourceCulture);
            }
        }

        public static string XidCodeEcgFailure {
            get {
                return ResourceManager.GetString("XidCodeEcgFailure", resourceCulture);
            }
        }

        public static string XidCodeEcgLeadFault {
            get {
                return ResourceManager.GetString("XidCodeEcgLeadFault", resourceCulture);
            }
        }

        public static string XidCodeEcgLeadFaultCheckC {
            get {
                return ResourceManager.GetString("XidCodeEcgLeadFaultCheckC", resourceCulture);
            }
        }

        public static string XidCodeEcgLeadFaultCheckC1 {
            get {
                return ResourceManager.GetString("XidCodeEcgLeadFaultCheckC1", resourceCulture);
            }
        }

        public static string XidCodeEcgLeadFaultCheckC2 {
            get {
                return ResourceManager.GetString("XidCodeEcgLeadFaultCheckC2", resourceCulture);
            }
        }

        public static string XidCodeEcgLeadFaultCheckC3 {
            get {
                return ResourceManager.GetString("XidCodeEcgLeadFaultCheckC3", resourceCulture);
            }
        }

        public static string XidCodeEcgLeadFaultCheckC4 {
            get {
                return ResourceManager.GetString("XidCodeEcgLeadFaultCheckC4", resourceCulture);
            }
        }

        public static string XidCodeEcgLeadFaultCheckC5 {
            get {
                return ResourceManager.GetString("XidCodeEcgLeadFaultCheckC5", resourceCulture);
            }
        }

        public static string XidCodeEcgLeadFaultCheckC6 {
            get {
                return ResourceManager.GetString("XidCodeEcgLeadFaultCheckC6", resourceCulture);
            }
        }

        public static string XidCodeEcgLeadFaultCheckF {
            get {
                return ResourceManager.GetString("XidCodeEcgLeadFaultCheckF", resourceCulture);
            }
        }

        public static string XidCodeEcgLeadFaultCheckL {
            get {
                return ResourceManager.GetString("XidCodeEcgLeadFaultCheckL", resourceCulture);
            }
        }

        public static string XidCodeEcgLeadFaultCheckLA {
            get {
                return ResourceManager.GetString("XidCodeEcgLeadFaultCheckLA", resourceCulture);
            }
        }

        public static string XidCodeEcgLeadFaultCheckLL {
            get {
                return ResourceManager.GetString("XidCodeEcgLeadFaultCheckLL", resourceCulture);
            }
        }

        public static string XidCodeEcgLeadFaultCheckR {
            get {
                return ResourceManager.GetString("XidCodeEcgLeadFaultCheckR", resourceCulture);
            }
        }

        public static string XidCodeEcgLeadFaultCheckRA {
            get {
                return ResourceManager.GetString("XidCodeEcgLeadFaultCheckRA", resourceCulture);
            }
        }

        public static string XidCodeEcgLeadFaultCheckV {
            get {
                return ResourceManager.GetString("XidCodeEcgLeadFaultCheckV", resourceCulture);
            }
        }

        public static string XidCodeEcgLeadFaultCheckV1 {
            get {
                return ResourceManager.GetString("XidCodeEcgLeadFaultCheckV1", resourceCulture);
            }
        }

        public static string XidCodeEcgLeadFaultCheckV2 {
            get {
                return ResourceManager.GetString("XidCodeEcgLeadFaultCheckV2", resourceCulture);
            }
        }

        public static string XidCodeEcgLeadFaultCheckV3 {
            get {
                return ResourceManager.GetString("XidCodeEcgLeadFaultCheckV3", resourceCulture);
            }
        }

        public static string XidCodeEcgLeadFaultCheckV4 {
            get {
                return ResourceManager.GetString("XidCodeEcgLeadFaultCheckV4", resourceCulture);
            }
        }

        public static string XidCodeEcgLeadFaultCheckV5 {
            get {
                return ResourceManager.GetString("XidCodeEcgLeadFaultCheckV5", resourceCulture);
            }
        }

        public static string XidCodeEcgLeadFaultCheckV6 {
            get {
                return ResourceManager.GetString("XidCodeEcgLeadFaultCheckV6", resourceCulture);
            }
        }

        public static string XidCodeEcgOff {
            get {
                return ResourceManager.GetString("XidCodeEcgOff", resourceCulture);
            }
        }

        public static string XidCodeEcgOn {
            get {
                return ResourceManager.GetString("XidCodeEcgOn", resourceCulture);
            }
        }

        public static string XidCodeEcgOutofLeadFault {
            get {
                return ResourceManager.GetString("XidCodeEcgOutofLeadFault", resourceCulture);
            }
        }

        public static string XidCodeECGOverload {
            get {
                return ResourceManager.GetString("XidCodeECGOverload", resourceCulture);
            }
        }

        public static string XidCodeEcgSelfTestFailure {
            get {
                return ResourceManager.GetString("XidCodeEcgSelfTestFailure", resourceCulture);
            }
        }

        public static string XidCodeEcgSingleLeadFailure {
            get {
                return ResourceManager.GetString("XidCodeEcgSingleLeadFailure", resourceCulture);
            }
        }

        public static string XidCodeEcgSingleLeadImpedanceNotCalibrated {
            get {
                return ResourceManager.GetString("XidCodeEcgSingleLeadImpedanceNotCalibrated", resourceCulture);
            }
        }

        public static string XidCodeEcgSingleLeadImpedanceShort {
            get {
                return ResourceManager.GetString("XidCodeEcgSingleLeadImpedanceShort", resourceCulture);
            }
        }

        public static string XidCodeEthernetConnectionDown {
            get {
                return ResourceManager.GetString("XidCodeEthernetConnectionDown", resourceCulture);
            }
        }

        public static string XidCodeEthernetConnectionUp {
            get {
                return ResourceManager.GetString("XidCodeEthernetConnectionUp", resourceCulture);
            }
        }

        public static string XidCodeExcessiveInternalDumps {
            get {
                return ResourceManager.GetString("XidCodeExcessiveInternalDumps", resourceCulture);
            }
        }

        public static string XidCodeExternalPowerConnected {
            get {
                return ResourceManager.GetString("XidCodeExternalPowerConnected", resourceCulture);
            }
        }

        public static string XidCodeExternalPowerDisconnected {
            get {
                return ResourceManager.GetString("XidCodeExternalPowerDisconnected", resourceCulture);
            }
        }

        public static string XidCodeFailedCaseUploadRetriedByUser {
            get {
                return ResourceManager.GetString("XidCodeFailedCaseUploadRetriedByUser", resourceCulture);
            }
        }

        public static string XidCodeFalsePowerFailureSignal {
            get {
                return ResourceManager.GetString("XidCodeFalsePowerFailureSignal", resourceCulture);
            }
        }

        public static string XidCodeFalsePowerOffSwitch {
            get {
                return ResourceManager.GetString("XidCodeFalsePowerOffSwitch", resourceCulture);
            }
        }

        public static string XidCodeFanTurnedOn {
            get {
                return ResourceManager.GetString("XidCodeFanTurnedOn", resourceCulture);
            }
        }

        public static string XidCodeFlashParameterMismatch {
            get {
                return ResourceManager.GetString("XidCodeFlashParameterMismatch", resourceCulture);
            }
        }

        public static string XidCodeFramFailure {
            get {
                return ResourceManager.GetString("XidCodeFramFailure", resourceCulture);
            }
        }

        public static string XidCodeFrontPanelCommsFault {
            get {
                return ResourceManager.GetString("XidCodeFrontPanelCommsFault", resourceCulture);
            }
        }

        public static string XidCodeGoodCompressions {
            get {
                return ResourceManager.GetString("XidCodeGoodCompressions", resourceCulture);
            }
        }

        public static string XidCodeHeartRateHighAlarm {
            get {
                return ResourceManager.GetString("XidCodeHeartRateHighAlarm", resourceCulture);
            }
        }

        public static string XidCodeHeartRateLowAlarm {
            get {
                return ResourceManager.GetString("XidCodeHeartRateLowAlarm", resourceCulture);
            }
        }

        public static string XidCodeHrPrAlarmLimitDisabled {
            get {
                return ResourceManager.GetString("XidCodeHrPrAlarmLimitDisabled", resourceCulture);
            }
        }

        public static string XidCodeIbp1DiaHighAlarm {
            get {
                return ResourceManager.GetString("XidCodeIbp1DiaHighAlarm", resourceCulture);
            }
        }

        public static string XidCodeIbp1DiaLowAlarm {
            get {
                return ResourceManager.GetString("XidCodeIbp1DiaLowAlarm", resourceCulture);
            }
        }

        public static string XidCodeIbp1MeanHighAlarm {
            get {
                return ResourceManager.GetString("XidCodeIbp1MeanHighAlarm", resourceCulture);
            }
        }

        public static string XidCodeIbp1MeanLowAlarm {
            get {
                return ResourceManager.GetString("XidCodeIbp1MeanLowAlarm", resourceCulture);
            }
        }

        public static string XidCodeIbp1SysHighAlarm {
            get {
                return ResourceManager.GetString("XidCodeIbp1SysHighAlarm", resourceCulture);
            }
        }

        public static string XidCodeIbp1SysLowAlarm {
            get {
                return ResourceManager.GetString("XidCodeIbp1SysLowAlarm", resourceCulture);
            }
        }

        public static string XidCodeIbp2DiaHighAlarm {
            get {
                return ResourceManager.GetString("XidCodeIbp2DiaHighAlarm", resourceCulture);
            }
        }

        public static string XidCodeIbp2DiaLowAlarm {
            get {
                return ResourceManager.GetString("XidCodeIbp2DiaLowAlarm", resourceCulture);
            }
        }

        public static string XidCodeIbp2MeanHighAlarm {
            get {
                return ResourceManager.GetString("XidCodeIbp2MeanHighAlarm", resourceCulture);
            }
        }

        public static string XidCodeIbp2MeanLowAlarm {
            get {
                return ResourceManager.GetString("XidCodeIbp2MeanLowAlarm", resourceCulture);
            }
        }

        public static string XidCodeIbp2SysHighAlarm {
            get {
                return ResourceManager.GetString("XidCodeIbp2SysHighAlarm", resourceCulture);
            }
        }

        public static string XidCodeIbp2SysLowAlarm {
            get {
                return ResourceManager.GetString("XidCodeIbp2SysLowAlarm", resourceCulture);
            }
        }

        public static string XidCodeIbp3DiaHighAlarm {
            get {
                return ResourceManager.GetString("XidCodeIbp3DiaHighAlarm", resourceCulture);
            }
        }

        public static string XidCodeIbp3DiaLowAlarm {
            get {
                return ResourceManager.GetString("XidCodeIbp3DiaLowAlarm", resourceCulture);
            }
        }

        public static string XidCodeIbp3MeanHighAlarm {
            get {
                return ResourceManager.GetString("XidCodeIbp3MeanHighAlarm", resourceCulture);
            }
        }

        public static string XidCodeIbp3MeanLowAlarm {
            get {
                return ResourceManager.GetString("XidCodeIbp3MeanLowAlarm", resourceCulture);
            }
        }

        public static string XidCodeIbp3SysHighAlarm {
            get {
                return ResourceManager.GetString("XidCodeIbp3SysHighAlarm", resourceCulture);
            }
        }

        public static string XidCodeIbp3SysLowAlarm {
            get {
                return ResourceManager.GetString("XidCodeIbp3SysLowAlarm", resourceCulture);
            }
        }

        public static string XidCodeIbpCh1AlarmLimitDisabled {
            get {
                return ResourceManager.GetString("XidCodeIbpCh1AlarmLimitDisabled", resourceCulture);
            }
        }

        public static string XidCodeIbpCh2AlarmLimitDisabled {
            get {
                return ResourceManager.GetString("XidCodeIbpCh2AlarmLimitDisabled", resourceCulture);
            }
        }

        public static string XidCodeIbpCh3AlarmLimitDisabled {
            get {
                return ResourceManager.GetString("XidCodeIbpCh3AlarmLimitDisabled", resourceCulture);
            }
        }

        public static string XidCodeIbpFailure {
            get {
                return ResourceManager.GetString("XidCodeIbpFailure", resourceCulture);
            }
        }

        public static string XidCodeIbpProbe1CircuitFailure {
            get {
                return ResourceManager.GetString("XidCodeIbpProbe1CircuitFailure", resourceCulture);
            }
        }

        public static string XidCodeIbpProbe1Connected {
            get {
                return ResourceManager.GetString("XidCodeIbpProbe1Connected", resourceCulture);
            }
        }

        public static string XidCodeIbpProbe1Disconnected {
            get {
                return ResourceManager.GetString("XidCodeIbpProbe1Disconnected", resourceCulture);
            }
        }

        public static string XidCodeIbpProbe1NotConnected {
            get {
                return ResourceManager.GetString("XidCodeIbpProbe1NotConnected", resourceCulture);
            }
        }

        public static string XidCodeIbpProbe1Short {
            get {
                return ResourceManager.GetString("XidCodeIbpProbe1Short", resourceCulture);
            }
        }

        public static string XidCodeIbpProbe1Zeroed {
            get {
                return ResourceManager.GetString("XidCodeIbpProbe1Zeroed", resourceCulture);
            }
        }

        public static string XidCodeIBPProbe1ZeroProbe {
            get {
                return ResourceManager.GetString("XidCodeIbpProbe1ZeroProbe", resourceCulture);
            }
        }

        public static string XidCodeIbpProbe2CircuitFailure {
            get {
                return ResourceManager.GetString("XidCodeIbpProbe2CircuitFailure", resourceCulture);
            }
        }

        public static string XidCodeIbpProbe2Connected {
            get {
                return ResourceManager.GetString("XidCodeIbpProbe2Connected", resourceCulture);
            }
        }

        public static string XidCodeIbpProbe2Disconnected {
            get {
                return ResourceManager.GetString("XidCodeIbpProbe2Disconnected", resourceCulture);
            }
        }

        public static string XidCodeIbpProbe2NotConnected {
            get {
                return ResourceManager.GetString("XidCodeIbpProbe2NotConnected", resourceCulture);
            }
        }

        public static string XidCodeIbpProbe2Short {
            get {
                return ResourceManager.GetString("XidCodeIbpProbe2Short", resourceCulture);
            }
        }

        public static string XidCodeIbpProbe2Zeroed {
            get {
                return ResourceManager.GetString("XidCodeIbpProbe2Zeroed", resourceCulture);
            }
        }

        public static string XidCodeIBPProbe2ZeroProbe {
            get {
                return ResourceManager.GetString("XidCodeIBPProbe2ZeroProbe", resourceCulture);
            }
        }

        public static string XidCodeIbpProbe3CircuitFailure {
            get {
                return ResourceManager.GetString("XidCodeIbpProbe3CircuitFailure", resourceCulture);
            }
        }

        public static string XidCodeIbpProbe3Connected {
            get {
                return ResourceManager.GetString("XidCodeIbpProbe3Connected", resourceCulture);
            }
        }

        public static string XidCodeIbpProbe3Disconnected {
            get {
                return ResourceManager.GetString("XidCodeIbpProbe3Disconnected", resourceCulture);
            }
        }

        public static string XidCodeIbpProbe3NotConnected {
            get {
                return ResourceManager.GetString("XidCodeIbpProbe3NotConnected", resourceCulture);
            }
        }

        public static string XidCodeIbpProbe3Short {
            get {
                return ResourceManager.GetString("XidCodeIbpProbe3Short", resourceCulture);
            }
        }

        public static string XidCodeIbpProbe3Zeroed {
            get {
                return ResourceManager.GetString("XidCodeIbpProbe3Zeroed", resourceCulture);
            }
        }

        public static string XidCodeIBPProbe3ZeroProbe {
            get {
                return ResourceManager.GetString("XidCodeIBPProbe3ZeroProbe", resourceCulture);
            }
        }

        public static string XidCodeIbpSelfTestFailure {
            get {
                return ResourceManager.GetString("XidCodeIbpSelfTestFailure", resourceCulture);
            }
        }

        public static string XidCodeImpFault {
            get {
                return ResourceManager.GetString("XidCodeImpFault", resourceCulture);
            }
        }

        public static string XidCodeImpNoFault {
            get {
                return ResourceManager.GetString("XidCodeImpNoFault", resourceCulture);
            }
        }

        public static string XidCodeImpRespLeadChange {
            get {
                return ResourceManager.GetString("XidCodeImpRespLeadChange", resourceCulture);
            }
        }

        public static string XidCodeImpRespLeadFault {
            get {
                return ResourceManager.GetString("XidCodeImpRespLeadFault", resourceCulture);
            }
        }

        public static string XidCodeImpRespNoLeadFault {
            get {
                return ResourceManager.GetString("XidCodeImpRespNoLeadFault", resourceCulture);
            }
        }

        public static string XidCodeIncompatibleCpVersion {
            get {
                return ResourceManager.GetString("XidCodeIncompatibleCpVersion", resourceCulture);
            }
        }

        public static string XidCodeIncompatiblePDVersion {
            get {
                return ResourceManager.GetString("XidCodeIncompatiblePDVersion", resourceCulture);
            }
        }

        public static string XidCodeIntAssistEnd {
            get {
                return ResourceManager.GetString("XidCodeIntAssistEnd", resourceCulture);
            }
        }

        public static string XidCodeIntAssistStarted {
            get {
                return ResourceManager.GetString("XidCodeIntAssistStarted", resourceCulture);
            }
        }

        public static string XidCodeKeypadSelfTestFailure {
            get {
                return ResourceManager.GetString("XidCodeKeypadSelfTestFailure", resourceCulture);
            }
        }

        public static string XidCodeLastPowerOffEvents {
            get {
                return ResourceManager.GetString("XidCodeLastPowerOffEvents", resourceCulture);
            }
        }

        public static string XidCodeLead12AcquireAborted {
            get {
                return ResourceManager.GetString("XidCodeLead12AcquireAborted", resourceCulture);
            }
        }

        public static string XidCodeLead12ECGTransferFailed {
            get {
                return ResourceManager.GetString("XidCodeLead12ECGTransferFailed", resourceCulture);
            }
        }

        public static string XidCodeLead12ECGTransferSuccessful {
            get {
                return ResourceManager.GetString("XidCodeLead12ECGTransferSuccessful", resourceCulture);
            }
        }

        public static string XidCodeLead12TransmitAborted {
            get {
                return ResourceManager.GetString("XidCodeLead12TransmitAborted", resourceCulture);
            }
        }

        public static string XidCodeLogCleared {
            get {
                return ResourceManager.GetString("XidCodeLogCleared", resourceCulture);
            }
        }

        public static string XidCodeLogFull {
            get {
                return ResourceManager.GetString("XidCodeLogFull", resourceCulture);
            }
        }

        public static string XidCodeLogTransferBegin {
            get {
                return ResourceManager.GetString("XidCodeLogTransferBegin", resourceCulture);
            }
        }

        public static string XidCodeLogTransferEnd {
            get {
                return ResourceManager.GetString("XidCodeLogTransferEnd", resourceCulture);
            }
        }

        public static string XidCodeLogTransferFailed {
            get {
                return ResourceManager.GetString("XidCodeLogTransferFailed", resourceCulture);
            }
        }

        public static string XidCodeLowBattery {
            get {
                return ResourceManager.GetString("XidCodeLowBattery", resourceCulture);
            }
        }

        public static string XidCodeLtaAsystole {
            get {
                return ResourceManager.GetString("XidCodeLtaAsystole", resourceCulture);
            }
        }

        public static string XidCodeLtaExtremeBradycardia {
            get {
                return ResourceManager.GetString("XidCodeLtaExtremeBradycardia", resourceCulture);
            }
        }

        public static string XidCodeLtaExtremeTachycardia {
            get {
                return ResourceManager.GetString("XidCodeLtaExtremeTachycardia", resourceCulture);
            }
        }

        public static string XidCodeLtaVfVt {
            get {
                return ResourceManager.GetString("XidCodeLtaVfVt", resourceCulture);
            }
        }

        public static string XidCodeMonitorMode {
            get {
                return ResourceManager.GetString("XidCodeMonitorMode", resourceCulture);
            }
        }

        public static string XidCodeMonitorSnapshot {
            get {
                return ResourceManager.GetString("XidCodeMonitorSnapshot", resourceCulture);
            }
        }

        public static string XidCodeNewCaseUploadRequest {
            get {
                return ResourceManager.GetString("XidCodeNewCaseUploadRequest", resourceCulture);
            }
        }

        public static string XidCodeNewPatient {
            get {
                return ResourceManager.GetString("XidCodeNewPatient", resourceCulture);
            }
        }

        public static string XidCodeNibpAirLeak {
            get {
                return ResourceManager.GetString("XidCodeNibpAirLeak", resourceCulture);
            }
        }

        public static string XidCodeNibpAlarmLimitDisabled {
            get {
                return ResourceManager.GetString("XidCodeNibpAlarmLimitDisabled", resourceCulture);
            }
        }

        public static string XidCodeNibpArtifact {
            get {
                return ResourceManager.GetString("XidCodeNibpArtifact", resourceCulture);
            }
        }

        public static string XidCodeNibpCalCheck {
            get {
                return ResourceManager.GetString("XidCodeNibpCalCheck", resourceCulture);
            }
        }

        public static string XidCodeNibpCalibrationCheckComplete {
            get {
                return ResourceManager.GetString("XidCodeNibpCalibrationCheckComplete", resourceCulture);
            }
        }

        public static string XidCodeNibpComFail {
            get {
                return ResourceManager.GetString("XidCodeNibpComFail", resourceCulture);
            }
        }

        public static string XidCodeNibpCuffBlock {
            get {
                return ResourceManager.GetString("XidCodeNibpCuffBlock", resourceCulture);
            }
        }

        public static string XidCodeNibpDeviceStatus {
            get {
                return ResourceManager.GetString("XidCodeNibpDeviceStatus", resourceCulture);
            }
        }

        public static string XidCodeNibpDiaHighAlarm {
            get {
                return ResourceManager.GetString("XidCodeNibpDiaHighAlarm", resourceCulture);
            }
        }

        public static string XidCodeNibpDiaLowAlarm {
            get {
                return ResourceManager.GetString("XidCodeNibpDiaLowAlarm", resourceCulture);
            }
        }

        public static string XidCodeNibpEqCheck {
            get {
                return ResourceManager.GetString("XidCodeNibpEqCheck", resourceCulture);
            }
        }

        public static string XidCodeNibpFailure {
            get {
                return ResourceManager.GetString("XidCodeNibpFailure", resourceCulture);
            }
        }

        public static string XidCodeNibpHostError {
            get {
                return ResourceManager.GetString("XidCodeNibpHostError", resourceCulture);
            }
        }

        public static string XidCodeNibpLowVoltage {
            get {
                return ResourceManager.GetString("XidCodeNibpLowVoltage", resourceCulture);
            }
        }

        public static string XidCodeNibpMapHighAlarm {
            get {
                return ResourceManager.GetString("XidCodeNibpMapHighAlarm", resourceCulture);
            }
        }

        public static string XidCodeNibpMapLowAlarm {
            get {
                return ResourceManager.GetString("XidCodeNibpMapLowAlarm", resourceCulture);
            }
        }

        public static string XidCodeNibpNeonateDetected {
            get {
                return ResourceManager.GetString("XidCodeNibpNeonateDetected", resourceCulture);
            }
        }

        public static string XidCodeNibpOff {
            get {
                return ResourceManager.GetString("XidCodeNibpOff", resourceCulture);
            }
        }

        public static string XidCodeNibpOn {
            get {
                return ResourceManager.GetString("XidCodeNibpOn", resourceCulture);
            }
        }

        public static string XidCodeNIBPOutOfRange {
            get {
                return ResourceManager.GetString("XidCodeNIBPOutOfRange", resourceCulture);
            }
        }

        public static string XidCodeNibpOverPressure {
            get {
                return ResourceManager.GetString("XidCodeNibpOverPressure", resourceCulture);
            }
        }

        public static string XidCodeNibpPulseHighAlarm {
            get {
                return ResourceManager.GetString("XidCodeNibpPulseHighAlarm", resourceCulture);
            }
        }

        public static string XidCodeNibpPulseLowAlarm {
            get {
                return ResourceManager.GetString("XidCodeNibpPulseLowAlarm", resourceCulture);
            }
        }

        public static string XidCodeNibpReading {
            get {
                return ResourceManager.GetString("XidCodeNibpReading", resourceCulture);
            }
        }

        public static string XidCodeNibpReadingPending {
            get {
                return ResourceManager.GetString("XidCodeNibpReadingPending", resourceCulture);
            }
        }

        public static string XidCodeNibpReadingStarted {
            get {
                return ResourceManager.GetString("XidCodeNibpReadingStarted", resourceCulture);
            }
        }

        public static string XidCodeNibpReadingStopped {
            get {
                return ResourceManager.GetString("XidCodeNibpReadingStopped", resourceCulture);
            }
        }

        public static string XidCodeNibpSelfTestFailure {
            get {
                return ResourceManager.GetString("XidCodeNibpSelfTestFailure", resourceCulture);
            }
        }

        public static string XidCodeNibpSysHighAlarm {
            get {
                return ResourceManager.GetString("XidCodeNibpSysHighAlarm", resourceCulture);
            }
        }

        public static string XidCodeNibpSysLowAlarm {
            get {
                return ResourceManager.GetString("XidCodeNibpSysLowAlarm", resourceCulture);
            }
        }

        public static string XidCodeNibpTempOutOfRange {
            get {
                return ResourceManager.GetString("XidCodeNibpTempOutOfRange", resourceCulture);
            }
        }

        public static string XidCodeNibpWeakPulse {
            get {
                return ResourceManager.GetString("XidCodeNibpWeakPulse", resourceCulture);
            }
        }

        public static string XidCodeNone {
            get {
                return ResourceManager.GetString("XidCodeNone", resourceCulture);
            }
        }

        public static string XidCodeOscillatorDrift {
            get {
                return ResourceManager.GetString("XidCodeOscillatorDrift", resourceCulture);
            }
        }

        public static string XidCodePacePulseDurationError {
            get {
                return ResourceManager.GetString("XidCodePacePulseDurationError", resourceCulture);
            }
        }

        public static string XidCodePacerAdjustment {
            get {
                return ResourceManager.GetString("XidCodePacerAdjustment", resourceCulture);
            }
        }

        public static string XidCodePacerCurrentFault {
            get {
                return ResourceManager.GetString("XidCodePacerCurrentFault", resourceCulture);
            }
        }

        public static string XidCodePacerCurrentOutOfRange {
            get {
                return ResourceManager.GetString("XidCodePacerCurrentOutOfRange", resourceCulture);
            }
        }

        public static string XidCodePacerEcgLeadFault {
            get {
                return ResourceManager.GetString("XidCodePacerEcgLeadFault", resourceCulture);
            }
        }

        public static string XidCodePacerEnterPacing {
            get {
                return ResourceManager.GetString("XidCodePacerEnterPacing", resourceCulture);
            }
        }

        public static string XidCodePacerEnterPacingEcgFault {
            get {
                return ResourceManager.GetString("XidCodePacerEnterPacingEcgFault", resourceCulture);
            }
        }

        public static string XidCodePacerEnterPacingLeadFault {
            get {
                return ResourceManager.GetString("XidCodePacerEnterPacingLeadFault", resourceCulture);
            }
        }

        public static string XidCodePacerEnterPacingLeadShort {
            get {
                return ResourceManager.GetString("XidCodePacerEnterPacingLeadShort", resourceCulture);
            }
        }

        public static string XidCodePacerFailure {
            get {
                return ResourceManager.GetString("XidCodePacerFailure", resourceCulture);
            }
        }

        public static string XidCodePacerFaultCleared {
            get {
                return ResourceManager.GetString("XidCodePacerFaultCleared", resourceCulture);
            }
        }

        public static string XidCodePacerFaultClearedEcg {
            get {
                return ResourceManager.GetString("XidCodePacerFaultClearedEcg", resourceCulture);
            }
        }

        public static string XidCodePacerFaultedCableFault {
            get {
                return ResourceManager.GetString("XidCodePacerFaultedCableFault", resourceCulture);
            }
        }

        public static string XidCodePacerOff {
            get {
                return ResourceManager.GetString("XidCodePacerOff", resourceCulture);
            }
        }

        public static string XidCodePacerPacingEcgFault {
            get {
                return ResourceManager.GetString("XidCodePacerPacingEcgFault", resourceCulture);
            }
        }

        public static string XidCodePacerPacingEcgUnfaulted {
            get {
                return ResourceManager.GetString("XidCodePacerPacingEcgUnfaulted", resourceCulture);
            }
        }

        public static string XidCodePacerPacingLeadFault {
            get {
                return ResourceManager.GetString("XidCodePacerPacingLeadFault", resourceCulture);
            }
        }

        public static string XidCodePacerPacingLeadShort {
            get {
                return ResourceManager.GetString("XidCodePacerPacingLeadShort", resourceCulture);
            }
        }

        public static string XidCodePacerPacingUnfaulted {
            get {
                return ResourceManager.GetString("XidCodePacerPacingUnfaulted", resourceCulture);
            }
        }

        public static string XidCodePacerPadsCableFault {
            get {
                return ResourceManager.GetString("XidCodePacerPadsCableFault", resourceCulture);
            }
        }

        public static string XidCodePacerPadsLeadFault {
            get {
                return ResourceManager.GetString("XidCodePacerPadsLeadFault", resourceCulture);
            }
        }

        public static string XidCodePacerPadsLeadShort {
            get {
                return ResourceManager.GetString("XidCodePacerPadsLeadShort", resourceCulture);
            }
        }

        public static string XidCodePacerPaused {
            get {
                return ResourceManager.GetString("XidCodePacerPaused", resourceCulture);
            }
        }

        public static string XidCodePacerPausedEcgFault {
            get {
                return ResourceManager.GetString("XidCodePacerPausedEcgFault", resourceCulture);
            }
        }

        public static string XidCodePacerPausedLeadFault {
            get {
                return ResourceManager.GetString("XidCodePacerPausedLeadFault", resourceCulture);
            }
        }

        public static string XidCodePacerPausedLeadShort {
            get {
                return ResourceManager.GetString("XidCodePacerPausedLeadShort", resourceCulture);
            }
        }

        public static string XidCodePacerSelfTestFailure {
            get {
                return ResourceManager.GetString("XidCodePacerSelfTestFailure", resourceCulture);
            }
        }

        public static string XidCodePacerUnfaulted {
            get {
                return ResourceManager.GetString("XidCodePacerUnfaulted", resourceCulture);
            }
        }

        public static string XidCodePaceSyncTestFailed {
            get {
                return ResourceManager.GetString("XidCodePaceSyncTestFailed", resourceCulture);
            }
        }

        public static string XidCodePadsLeadOn {
            get {
                return ResourceManager.GetString("XidCodePadsLeadOn", resourceCulture);
            }
        }

        public static string XidCodeParameterImportFailed {
            get {
                return ResourceManager.GetString("XidCodeParameterImportFailed", resourceCulture);
            }
        }

        public static string XidCodeParameterUpdate {
            get {
                return ResourceManager.GetString("XidCodeParameterUpdate", resourceCulture);
            }
        }

        public static string XidCodeParmDefRestored {
            get {
                return ResourceManager.GetString("XidCodeParmDefRestored", resourceCulture);
            }
        }

        public static string XidCodePatientDischarge {
            get {
                return ResourceManager.GetString("XidCodePatientDischarge", resourceCulture);
            }
        }

        public static string XidCodePatientModeAdult {
            get {
                return ResourceManager.GetString("XidCodePatientModeAdult", resourceCulture);
            }
        }

        public static string XidCodePatientModeNeonate {
            get {
                return ResourceManager.GetString("XidCodePatientModeNeonate", resourceCulture);
            }
        }

        public static string XidCodePatientModePediatric {
            get {
                return ResourceManager.GetString("XidCodePatientModePediatric", resourceCulture);
            }
        }

        public static string XidCodePDBlankTestFailed {
            get {
                return ResourceManager.GetString("XidCodePDBlankTestFailed", resourceCulture);
            }
        }

        public static string XidCodePDBridgeTestFailed {
            get {
                return ResourceManager.GetString("XidCodePDBridgeTestFailed", resourceCulture);
            }
        }

        public static string XidCodePDCalibrationRequired {
            get {
                return ResourceManager.GetString("XidCodePDCalibrationRequired", resourceCulture);
            }
        }

        public static string XidCodePDCommsFailed {
            get {
                return ResourceManager.GetString("XidCodePDCommsFailed", resourceCulture);
            }
        }

        public static string XidCodePDDischargeOvercurrent {
            get {
                return ResourceManager.GetString("XidCodePDDischargeOvercurrent", resourceCulture);
            }
        }

        public static string XidCodePDHostSyncClockFailed {
            get {
                return ResourceManager.GetString("XidCodePDHostSyncClockFailed", resourceCulture);
            }
        }

        public static string XidCodePDInvalidCommand {
            get {
                return ResourceManager.GetString("XidCodePDInvalidCommand", resourceCulture);
            }
        }

        public static string XidCodePDInvalidCommandForCurrentMode {
            get {
                return ResourceManager.GetString("XidCodePDInvalidCommandForCurrentMode", resourceCulture);
            }
        }

        public static string XidCodePdReset {
            get {
                return ResourceManager.GetString("XidCodePdReset", resourceCulture);
            }
        }

        public static string XidCodePDSoftwareUpdateRequired {
            get {
                return ResourceManager.GetString("XidCodePDSoftwareUpdateRequired", resourceCulture);
            }
        }

        public static string XidCodePIHighAlarm {
            get {
                return ResourceManager.GetString("XidCodePIHighAlarm", resourceCulture);
            }
        }

        public static string XidCodePILowAlarm {
            get {
                return ResourceManager.GetString("XidCodePILowAlarm", resourceCulture);
            }
        }

        public static string XidCodePrinterDisabled {
            get {
                return ResourceManager.GetString("XidCodePrinterDisabled", resourceCulture);
            }
        }

        public static string XidCodePrinterNoPaper {
            get {
                return ResourceManager.GetString("XidCodePrinterNoPaper", resourceCulture);
            }
        }

        public static string XidCodePrinterOffLine {
            get {
                return ResourceManager.GetString("XidCodePrinterOffLine", resourceCulture);
            }
        }

        public static string XidCodePrinterOffline1 {
            get {
                return ResourceManager.GetString("XidCodePrinterOffline1", resourceCulture);
            }
        }

        public static string XidCodePrinterPlatenOpen {
            get {
                return ResourceManager.GetString("XidCodePrinterPlatenOpen", resourceCulture);
            }
        }

        public static string XidCodePrinterSelfTestFailure {
            get {
                return ResourceManager.GetString("XidCodePrinterSelfTestFailure", resourceCulture);
            }
        }

        public static string XidCodePushHarder {
            get {
                return ResourceManager.GetString("XidCodePushHarder", resourceCulture);
            }
        }

        public static string XidCodePVIHighAlarm {
            get {
                return ResourceManager.GetString("XidCodePVIHighAlarm", resourceCulture);
            }
        }

        public static string XidCodePVILicenseNotInstalled {
            get {
                return ResourceManager.GetString("XidCodePVILicenseNotInstalled", resourceCulture);
            }
        }

        public static string XidCodePVILowAlarm {
            get {
                return ResourceManager.GetString("XidCodePVILowAlarm", resourceCulture);
            }
        }

        public static string XidCodeReadinessUploadStatus {
            get {
                return ResourceManager.GetString("XidCodeReadinessUploadStatus", resourceCulture);
            }
        }

        public static string XidCodeReleaseShockButton {
            get {
                return ResourceManager.GetString("XidCodeReleaseShockButton", resourceCulture);
            }
        }

        public static string XidCodeRescueProtocolEnter {
            get {
                return ResourceManager.GetString("XidCodeRescueProtocolEnter", resourceCulture);
            }
        }

        public static string XidCodeRescueProtocolExit {
            get {
                return ResourceManager.GetString("XidCodeRescueProtocolExit", resourceCulture);
            }
        }

        public static string XidCodeRespCommunicationsFault {
            get {
                return ResourceManager.GetString("XidCodeRespCommunicationsFault", resourceCulture);
            }
        }

        public static string XidCodeRespRateHighAlarm {
            get {
                return ResourceManager.GetString("XidCodeRespRateHighAlarm", resourceCulture);
            }
        }

        public static string XidCodeRespRateLowAlarm {
            get {
                return ResourceManager.GetString("XidCodeRespRateLowAlarm", resourceCulture);
            }
        }

        public static string XidCodeResQPumpStart {
            get {
                return ResourceManager.GetString("XidCodeResQPumpStart", resourceCulture);
            }
        }

        public static string XidCodeResQPumpStop {
            get {
                return ResourceManager.GetString("XidCodeResQPumpStop", resourceCulture);
            }
        }

        public static string XidCodeRrBrAlarmLimitDisabled {
            get {
                return ResourceManager.GetString("XidCodeRrBrAlarmLimitDisabled", resourceCulture);
            }
        }

        public static string XidCodeRtcSetFailure {
            get {
                return ResourceManager.GetString("XidCodeRtcSetFailure", resourceCulture);
            }
        }

        public static string XidCodeSelfTestFailed {
            get {
                return ResourceManager.GetString("XidCodeSelfTestFailed", resourceCulture);
            }
        }

        public static string XidCodeSelfTestPassed {
            get {
                return ResourceManager.GetString("XidCodeSelfTestPassed", resourceCulture);
            }
        }

        public static string XidCodeServiceLogCleared {
            get {
                return ResourceManager.GetString("XidCodeServiceLogCleared", resourceCulture);
            }
        }

        public static string XidCodeShutdownWarn {
            get {
                return ResourceManager.GetString("XidCodeShutdownWarn", resourceCulture);
            }
        }

        public static string XidCodeSpCoHighAlarm {
            get {
                return ResourceManager.GetString("XidCodeSpCoHighAlarm", resourceCulture);
            }
        }

        public static string XidCodeSpCoLicenseNotInstalled {
            get {
                return ResourceManager.GetString("XidCodeSpCoLicenseNotInstalled", resourceCulture);
            }
        }

        public static string XidCodeSpCoLowAlarm {
            get {
                return ResourceManager.GetString("XidCodeSpCoLowAlarm", resourceCulture);
            }
        }

        public static string XidCodeSpCoSpMetNotSupportedbySensor {
            get {
                return ResourceManager.GetString("XidCodeSpCoSpMetNotSupportedbySensor", resourceCulture);
            }
        }

        public static string XidCodeSpHBHighAlarm {
            get {
                return ResourceManager.GetString("XidCodeSpHBHighAlarm", resourceCulture);
            }
        }

        public static string XidCodeSpHbLicenseNotInstalled {
            get {
                return ResourceManager.GetString("XidCodeSpHbLicenseNotInstalled", resourceCulture);
            }
        }

        public static string XidCodeSpHBLowAlarm {
            get {
                return ResourceManager.GetString("XidCodeSpHBLowAlarm", resourceCulture);
            }
        }

        public static string XidCodeSpMetHighAlarm {
            get {
                return ResourceManager.GetString("XidCodeSpMetHighAlarm", resourceCulture);
            }
        }

        public static string XidCodeSpMetLicenseNotInstalled {
            get {
                return ResourceManager.GetString("XidCodeSpMetLicenseNotInstalled", resourceCulture);
            }
        }

        public static string XidCodeSpMetLowAlarm {
            get {
                return ResourceManager.GetString("XidCodeSpMetLowAlarm", resourceCulture);
            }
        }

        public static string XidCodeSpO2AdhesiveLifeExpired {
            get {
                return ResourceManager.GetString("XidCodeSpO2AdhesiveLifeExpired", resourceCulture);
            }
        }

        public static string XidCodeSpO2AdhesiveLifeExpiring {
            get {
                return ResourceManager.GetString("XidCodeSpO2AdhesiveLifeExpiring", resourceCulture);
            }
        }

        public static string XidCodeSpo2AlarmLimitDisabled {
            get {
                return ResourceManager.GetString("XidCodeSpo2AlarmLimitDisabled", resourceCulture);
            }
        }

        public static string XidCodeSpo2CableFailure {
            get {
                return ResourceManager.GetString("XidCodeSpo2CableFailure", resourceCulture);
            }
        }

        public static string XidCodeSpo2CableLifeExpired {
            get {
                return ResourceManager.GetString("XidCodeSpo2CableLifeExpired", resourceCulture);
            }
        }

        public static string XidCodeSpO2CableLifeExpiring {
            get {
                return ResourceManager.GetString("XidCodeSpO2CableLifeExpiring", resourceCulture);
            }
        }

        public static string XidCodeSpo2Calibrating {
            get {
                return ResourceManager.GetString("XidCodeSpo2Calibrating", resourceCulture);
            }
        }

        public static string XidCodeSpo2CheckProbe {
            get {
                return ResourceManager.GetString("XidCodeSpo2CheckProbe", resourceCulture);
            }
        }

        public static string XidCodeSpo2ComFail {
            get {
                return ResourceManager.GetString("XidCodeSpo2ComFail", resourceCulture);
            }
        }

        public static string XidCodeSpo2DiagnosticCode {
            get {
                return ResourceManager.GetString("XidCodeSpo2DiagnosticCode", resourceCulture);
            }
        }

        public static string XidCodeSpo2Failure {
            get {
                return ResourceManager.GetString("XidCodeSpo2Failure", resourceCulture);
            }
        }

        public static string XidCodeSpo2HighAlarm {
            get {
                return ResourceManager.GetString("XidCodeSpo2HighAlarm", resourceCulture);
            }
        }

        public static string XidCodeSpo2InFactoryMode {
            get {
                return ResourceManager.GetString("XidCodeSpo2InFactoryMode", resourceCulture);
            }
        }

        public static string XidCodeSpo2LimitBelowFctDft {
            get {
                return ResourceManager.GetString("XidCodeSpo2LimitBelowFctDft", resourceCulture);
            }
        }

        public static string XidCodeSpo2LowAlarm {
            get {
                return ResourceManager.GetString("XidCodeSpo2LowAlarm", resourceCulture);
            }
        }

        public static string XidCodeSpo2LowPerfusion {
            get {
                return ResourceManager.GetString("XidCodeSpo2LowPerfusion", resourceCulture);
            }
        }

        public static string XidCodeSpo2Off {
            get {
                return ResourceManager.GetString("XidCodeSpo2Off", resourceCulture);
            }
        }

        public static string XidCodeSpo2On {
            get {
                return ResourceManager.GetString("XidCodeSpo2On", resourceCulture);
            }
        }

        public static string XidCodeSpo2ProbeConnected {
            get {
                return ResourceManager.GetString("XidCodeSpo2ProbeConnected", resourceCulture);
            }
        }

        public static string XidCodeSpo2ProbeDisconnect {
            get {
                return ResourceManager.GetString("XidCodeSpo2ProbeDisconnect", resourceCulture);
            }
        }

        public static string XidCodeSpo2ProbeNotConnected {
            get {
                return ResourceManager.GetString("XidCodeSpo2ProbeNotConnected", resourceCulture);
            }
        }

        public static string XidCodeSpo2SelfTestFailure {
            get {
                return ResourceManager.GetString("XidCodeSpo2SelfTestFailure", resourceCulture);
            }
        }

        public static string XidCodeSpo2SensorFailure {
            get {
                return ResourceManager.GetString("XidCodeSpo2SensorFailure", resourceCulture);
            }
        }

        public static string XidCodeSpO2SensorLifeExpired {
            get {
                return ResourceManager.GetString("XidCodeSpO2SensorLifeExpired", resourceCulture);
            }
        }

        public static string XidCodeSpO2SensorLifeExpiring {
            get {
                return ResourceManager.GetString("XidCodeSpO2SensorLifeExpiring", resourceCulture);
            }
        }

        public static string XidCodeSpO2SensorLifetimeData {
            get {
                return ResourceManager.GetString("XidCodeSpO2SensorLifetimeData", resourceCulture);
            }
        }

        public static string XidCodeSpo2WrongSensor {
            get {
                return ResourceManager.GetString("XidCodeSpo2WrongSensor", resourceCulture);
            }
        }

        public static string XidCodeSpOCHighAlarm {
            get {
                return ResourceManager.GetString("XidCodeSpOCHighAlarm", resourceCulture);
            }
        }

        public static string XidCodeSpOCLicenseNotInstalled {
            get {
                return ResourceManager.GetString("XidCodeSpOCLicenseNotInstalled", resourceCulture);
            }
        }

        public static string XidCodeSpOCLowAlarm {
            get {
                return ResourceManager.GetString("XidCodeSpOCLowAlarm", resourceCulture);
            }
        }

        public static string XidCodeStreamingActive {
            get {
                return ResourceManager.GetString("XidCodeStreamingActive", resourceCulture);
            }
        }

        public static string XidCodeStreamingCommsTestFailed {
            get {
                return ResourceManager.GetString("XidCodeStreamingCommsTestFailed", resourceCulture);
            }
        }

        public static string XidCodeStreamingConnecting {
            get {
                return ResourceManager.GetString("XidCodeStreamingConnecting", resourceCulture);
            }
        }

        public static string XidCodeStreamingEnd {
            get {
                return ResourceManager.GetString("XidCodeStreamingEnd", resourceCulture);
            }
        }

        public static string XidCodeStreamingFailed {
            get {
                return ResourceManager.GetString("XidCodeStreamingFailed", resourceCulture);
            }
        }

        public static string XidCodeStreamingReconnecting {
            get {
                return ResourceManager.GetString("XidCodeStreamingReconnecting", resourceCulture);
            }
        }

        public static string XidCodeSyncFailure {
            get {
                return ResourceManager.GetString("XidCodeSyncFailure", resourceCulture);
            }
        }

        public static string XidCodeSyncOff {
            get {
                return ResourceManager.GetString("XidCodeSyncOff", resourceCulture);
            }
        }

        public static string XidCodeSyncOn {
            get {
                return ResourceManager.GetString("XidCodeSyncOn", resourceCulture);
            }
        }

        public static string XidCodeSystemConfigurationInvalid {
            get {
                return ResourceManager.GetString("XidCodeSystemConfigurationInvalid", resourceCulture);
            }
        }

        public static string XidCodeSystemOn {
            get {
                return ResourceManager.GetString("XidCodeSystemOn", resourceCulture);
            }
        }

        public static string XidCodeTbiDashboardStart {
            get {
                return ResourceManager.GetString("XidCodeTbiDashboardStart", resourceCulture);
            }
        }

        public static string XidCodeTbiDashboardStop {
            get {
                return ResourceManager.GetString("XidCodeTbiDashboardStop", resourceCulture);
            }
        }

        public static string XidCodeTbiETCO2Scale {
            get {
                return ResourceManager.GetString("XidCodeTbiETCO2Scale", resourceCulture);
            }
        }

        public static string XidCodeTbiLocalizedUnit {
            get {
                return ResourceManager.GetString("XidCodeTbiLocalizedUnit", resourceCulture);
            }
        }

        public static string XidCodeTbiSBPScale {
            get {
                return ResourceManager.GetString("XidCodeTbiSBPScale", resourceCulture);
            }
        }

        public static string XidCodeTbiSPO2Scale {
            get {
                return ResourceManager.GetString("XidCodeTbiSPO2Scale", resourceCulture);
            }
        }

        public static string XidCodeTbiTargetBreathRate {
            get {
                return ResourceManager.GetString("XidCodeTbiTargetBreathRate", resourceCulture);
            }
        }

        public static string XidCodeTbiTargetLowerETCO2 {
            get {
                return ResourceManager.GetString("XidCodeTbiTargetLowerETCO2", resourceCulture);
            }
        }

        public static string XidCodeTbiTargetSPO2 {
            get {
                return ResourceManager.GetString("XidCodeTbiTargetSPO2", resourceCulture);
            }
        }

        public static string XidCodeTbiTargetSystolicBloodPressure {
            get {
                return ResourceManager.GetString("XidCodeTbiTargetSystolicBloodPressure", resourceCulture);
            }
        }

        public static string XidCodeTbiTargetUpperETCO2 {
            get {
                return ResourceManager.GetString("XidCodeTbiTargetUpperETCO2", resourceCulture);
            }
        }

        public static string XidCodeTbiVatPause {
            get {
                return ResourceManager.GetString("XidCodeTbiVatPause", resourceCulture);
            }
        }

        public static string XidCodeTbiVatRestart {
            get {
                return ResourceManager.GetString("XidCodeTbiVatRestart", resourceCulture);
            }
        }

        public static string XidCodeTemp1HighAlarm {
            get {
                return ResourceManager.GetString("XidCodeTemp1HighAlarm", resourceCulture);
            }
        }

        public static string XidCodeTemp1LowAlarm {
            get {
                return ResourceManager.GetString("XidCodeTemp1LowAlarm", resourceCulture);
            }
        }

        public static string XidCodeTemp2HighAlarm {
            get {
                return ResourceManager.GetString("XidCodeTemp2HighAlarm", resourceCulture);
            }
        }

        public static string XidCodeTemp2LowAlarm {
            get {
                return ResourceManager.GetString("XidCodeTemp2LowAlarm", resourceCulture);
            }
        }

        public static string XidCodeTempCh1AlarmLimitDisabled {
            get {
                return ResourceManager.GetString("XidCodeTempCh1AlarmLimitDisabled", resourceCulture);
            }
        }

        public static string XidCodeTempCh1DeviceFailure {
            get {
                return ResourceManager.GetString("XidCodeTempCh1DeviceFailure", resourceCulture);
            }
        }

        public static string XidCodeTempCh2AlarmLimitDisabled {
            get {
                return ResourceManager.GetString("XidCodeTempCh2AlarmLimitDisabled", resourceCulture);
            }
        }

        public static string XidCodeTempCh2DeviceFailure {
            get {
                return ResourceManager.GetString("XidCodeTempCh2DeviceFailure", resourceCulture);
            }
        }

        public static string XidCodeTempCommunicationsFault {
            get {
                return ResourceManager.GetString("XidCodeTempCommunicationsFault", resourceCulture);
            }
        }

        public static string XidCodeTempFailure {
            get {
                return ResourceManager.GetString("XidCodeTempFailure", resourceCulture);
            }
        }

        public static string XidCodeTempOutOfRange {
            get {
                return ResourceManager.GetString("XidCodeTempOutOfRange", resourceCulture);
            }
        }

        public static string XidCodeTempProbe1Connected {
            get {
                return ResourceManager.GetString("XidCodeTempProbe1Connected", resourceCulture);
            }
        }

        public static string XidCodeTempProbe1Disconnected {
            get {
                return ResourceManager.GetString("XidCodeTempProbe1Disconnected", resourceCulture);
            }
        }

        public static string XidCodeTempProbe1NotConnected {
            get {
                return ResourceManager.GetString("XidCodeTempProbe1NotConnected", resourceCulture);
            }
        }

        public static string XidCodeTempProbe1Short {
            get {
                return ResourceManager.GetString("XidCodeTempProbe1Short", resourceCulture);
            }
        }

        public static string XidCodeTempProbe2Connected {
            get {
                return ResourceManager.GetString("XidCodeTempProbe2Connected", resourceCulture);
            }
        }

        public static string XidCodeTempProbe2Disconnected {
            get {
                return ResourceManager.GetString("XidCodeTempProbe2Disconnected", resourceCulture);
            }
        }

        public static string XidCodeTempProbe2NotConnected {
            get {
                return ResourceManager.GetString("XidCodeTempProbe2NotConnected", resourceCulture);
            }
        }

        public static string XidCodeTempProbe2Short {
            get {
                return ResourceManager.GetString("XidCodeTempProbe2Short", resourceCulture);
            }
        }

        public static string XidCodeTempSelfTestFailure {
            get {
                return ResourceManager.GetString("XidCodeTempSelfTestFailure", resourceCulture);
            }
        }

        public static string XidCodeTimeChange {
            get {
                return ResourceManager.GetString("XidCodeTimeChange", resourceCulture);
            }
        }

        public static string XidCodeTimeReset {
            get {
                return ResourceManager.GetString("XidCodeTimeReset", resourceCulture);
            }
        }

        public static string XidCodeTreatment {
            get {
                return ResourceManager.GetString("XidCodeTreatment", resourceCulture);
            }
        }

        public static string XidCodeTrendInterval {
            get {
                return ResourceManager.GetString("XidCodeTrendInterval", resourceCulture);
            }
        }

        public static string XidCodeTwelveLeadSnapshot {
            get {
                return ResourceManager.GetString("XidCodeTwelveLeadSnapshot", resourceCulture);
            }
        }

        public static string XidCodeUnknownMultiCableId {
            get {
                return ResourceManager.GetString("XidCodeUnknownMultiCableId", resourceCulture);
            }
        }

        public static string XidCodeUnknownSingleCableId {
            get {
                return ResourceManager.GetString("XidCodeUnknownSingleCableId", resourceCulture);
            }
        }

        public static string XidCodeUnkown {
            get {
                return ResourceManager.GetString("XidCodeUnkown", resourceCulture);
            }
        }

        public static string XidCodeUtcOffsetChange {
            get {
                return ResourceManager.GetString("XidCodeUtcOffsetChange", resourceCulture);
            }
        }

        public static string XidCodeWebConsoleDisconnect {
            get {
                return ResourceManager.GetString("XidCodeWebConsoleDisconnect", resourceCulture);
            }
        }

        public static string XidCodeWiFiConnectionDown {
            get {
                return ResourceManager.GetString("XidCodeWiFiConnectionDown", resourceCulture);
            }
        }

        public static string XidCodeWiFiConnectionUp {
            get {
                return ResourceManager.GetString("XidCodeWiFiConnectionUp", resourceCulture);
            }
        }

        public static string XidCodeWiFiProfileSelected {
            get {
                return ResourceManager.GetString("XidCodeWiFiProfileSelected", resourceCulture);
            }
        }

        public static string AedRescue {
            get {
                return ResourceManager.GetString("AedRescue", resourceCulture);
            }
        }

        public static string AnnotationName {
            get {
                return ResourceManager.GetString("AnnotationName", resourceCulture);
            }
        }

        public static string AnnotationValue {
            get {
                return ResourceManager.GetString("AnnotationValue", resourceCulture);
            }
        }

        public static string DeviceInfoFirmware {
            get {
                return ResourceManager.GetString("DeviceInfoFirmware", resourceCulture);
            }
        }

        public static string DeviceInfoFirmwareBuild {
            get {
                return ResourceManager.GetString("DeviceInfoFirmwareBuild", resourceCulture);
            }
        }

        public static string DeviceInfoModel {
            get {
                return ResourceManager.GetString("DeviceInfoModel", resourceCulture);
            }
        }

        public static string DeviceInfoSerial {
            get {
                return ResourceManager.GetString("DeviceInfoSerial", resourceCulture);
            }
        }

        public static string FirmwareSeparator {
            get {
                return ResourceManager.GetString("FirmwareSeparator", resourceCulture);
            }
        }

        public static string Timestamp {
            get {
                return ResourceManager.GetString("Timestamp", resourceCulture);
            }
        }
    }
}
