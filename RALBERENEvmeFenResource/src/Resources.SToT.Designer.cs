namespace RALBEREN.EvmeFen.Resource {
    public partial class Resources {

        public static string SerialCableTransferOnPortAtKbps {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473873340), resourceCulture);
            }
        }

        public static string ServerInitFailed {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473873370), resourceCulture);
            }
        }

        public static string ServerSetupFailed {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473873345), resourceCulture);
            }
        }

        public static string ServiceNotFound {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473873385), resourceCulture);
            }
        }

        public static string Shockable {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473873431), resourceCulture);
            }
        }

        public static global::System.Drawing.Bitmap ShockImage {
            get {
                object obj = ResourceManager.GetObject(ResourceKeys.Get(1473873415), resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static string ShortOrTestConnector {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473873456), resourceCulture);
            }
        }

        public static string ShowAndStatusViewer {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473873499), resourceCulture);
            }
        }

        public static string SimoonsResultConsiderPcta {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473873533), resourceCulture);
            }
        }

        public static string SimoonsResultConsiderThrombolysisUnder70 {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473873565), resourceCulture);
            }
        }

        public static string SimoonsResultConsiderThrombolysisUnder80 {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473873580), resourceCulture);
            }
        }

        public static string SimoonsResultNoResult {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473873603), resourceCulture);
            }
        }

        public static string SkippedDeletingFileBecauseOfErrors {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473873639), resourceCulture);
            }
        }

        public static string SnapshotPatientId {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473873720), resourceCulture);
            }
        }

        public static string SnapshotReportDescriptor {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473873696), resourceCulture);
            }
        }

        public static string SnapshotTypeAedAnalysisResults {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473873735), resourceCulture);
            }
        }

        public static string SnapshotTypeAedCheckPatient {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473873820), resourceCulture);
            }
        }

        public static string SnapshotTypeAedPresenting {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473873854), resourceCulture);
            }
        }

        public static string SnapshotTypeAlarm {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473873886), resourceCulture);
            }
        }

        public static string SnapshotTypeDefib {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473873862), resourceCulture);
            }
        }

        public static string SnapshotTypeLifeThreatAlarm {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473873902), resourceCulture);
            }
        }

        public static string SnapshotTypeMonitor {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473871880), resourceCulture);
            }
        }

        public static string SnapshotTypePacer {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473871922), resourceCulture);
            }
        }

        public static string SnapshotTypeTreatment {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473871962), resourceCulture);
            }
        }

        public static string SnapshotTypeTwelveLead {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473871998), resourceCulture);
            }
        }

        public static string SnapshotTypeUnknown {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473871971), resourceCulture);
            }
        }

        public static string SomeDataFieldsRequireCompletion {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473872005), resourceCulture);
            }
        }

        public static string SomeFieldsRequireMissingOrValidData {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473872035), resourceCulture);
            }
        }

        public static string SourceAndDestinationDirectoriesAreTheSame {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473872117), resourceCulture);
            }
        }

        public static string SourceDirectoryDoesNotExist {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473872133), resourceCulture);
            }
        }

        public static string Spo2UnitsPercent {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473872167), resourceCulture);
            }
        }

        public static string SslBioDoAcceptFailed {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473872206), resourceCulture);
            }
        }

        public static string SslCryptoReadFailed {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473872241), resourceCulture);
            }
        }

        public static string SslCryptoWriteFailed {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473872283), resourceCulture);
            }
        }

        public static string SslMemoryAllocationFailed {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473872318), resourceCulture);
            }
        }

        public static string SslStartThreadFailed {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473872350), resourceCulture);
            }
        }

        public static string SslThreadSetupFailed {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473872321), resourceCulture);
            }
        }

        public static string Started {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473872356), resourceCulture);
            }
        }

        public static string StartService {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473872410), resourceCulture);
            }
        }

        public static string StatPadzIiOff {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473872389), resourceCulture);
            }
        }

        public static string StatPadzIiOn {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473872433), resourceCulture);
            }
        }

        public static string StatusDelivered {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473872476), resourceCulture);
            }
        }

        public static string StatusFailed {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473872458), resourceCulture);
            }
        }

        public static string StatusProgressX {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473872501), resourceCulture);
            }
        }

        public static string StatusUndelivered {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473872483), resourceCulture);
            }
        }

        public static string StatusUnknown {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473872523), resourceCulture);
            }
        }

        public static string Stopped {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473872567), resourceCulture);
            }
        }

        public static string StopService {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473872549), resourceCulture);
            }
        }

        public static string SubjectLineRequired {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473872599), resourceCulture);
            }
        }

        public static string Submitting12Lead {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473872633), resourceCulture);
            }
        }

        public static string Submitting12LeadXofY {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473872608), resourceCulture);
            }
        }

        public static string SyncStateDisabled {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473872651), resourceCulture);
            }
        }

        public static string SyncStateEnabled {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473872691), resourceCulture);
            }
        }

        public static string SyncStateFailure {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473872730), resourceCulture);
            }
        }

        public static string SyncStateInternal {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473872705), resourceCulture);
            }
        }

        public static string SyncStateRemote {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473872745), resourceCulture);
            }
        }

        public static string SystemModeAcCharger {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473872791), resourceCulture);
            }
        }

        public static string SystemModeAedMode {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473872825), resourceCulture);
            }
        }

        public static string SystemModeAutoDefib {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473872801), resourceCulture);
            }
        }

        public static string SystemModeAutoMonitor {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473872843), resourceCulture);
            }
        }

        public static string SystemModeBiomedical {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473872879), resourceCulture);
            }
        }

        public static string SystemModeDataTransfer {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473874962), resourceCulture);
            }
        }

        public static string SystemModeDeviceCheck {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473874999), resourceCulture);
            }
        }

        public static string SystemModeDeviceCheckCaseUploadMode {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473875035), resourceCulture);
            }
        }

        public static string SystemModeExitRescueProtocol {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473875053), resourceCulture);
            }
        }

        public static string SystemModeIllegalPace {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473875080), resourceCulture);
            }
        }

        public static string SystemModeManualDefib {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473875116), resourceCulture);
            }
        }

        public static string SystemModeManualMode {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473875152), resourceCulture);
            }
        }

        public static string SystemModeManualMonitor {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473875195), resourceCulture);
            }
        }

        public static string SystemModeManualPace {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473875225), resourceCulture);
            }
        }

        public static string SystemModeManufacturingConfiguration {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473875260), resourceCulture);
            }
        }

        public static string SystemModeMentor {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473875287), resourceCulture);
            }
        }

        public static string SystemModeMonitor {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473875326), resourceCulture);
            }
        }

        public static string SystemModeNibpService {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473875302), resourceCulture);
            }
        }

        public static string SystemModeOff {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473875338), resourceCulture);
            }
        }

        public static string SystemModePaceOrAuto {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473875382), resourceCulture);
            }
        }

        public static string SystemModePowerDownCaseUploadMode {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473875417), resourceCulture);
            }
        }

        public static string SystemModeRescueProtocol {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473875441), resourceCulture);
            }
        }

        public static string SystemModeStandBy {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473875472), resourceCulture);
            }
        }

        public static string SystemModeSystemCalibration {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473875512), resourceCulture);
            }
        }

        public static string SystemModeSystemConfiguration {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473875546), resourceCulture);
            }
        }

        public static string SystemModeUtility {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473875574), resourceCulture);
            }
        }

        public static string SystemModeVerify {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473875614), resourceCulture);
            }
        }

        public static string TemperatureChannelDelta {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473875589), resourceCulture);
            }
        }

        public static string TemperatureChannelOne {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473875627), resourceCulture);
            }
        }

        public static string TemperatureChannelTwo {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473875663), resourceCulture);
            }
        }

        public static string TemperatureUnitCelcius {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473875699), resourceCulture);
            }
        }

        public static string TemperatureUnitCelsius {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473875728), resourceCulture);
            }
        }

        public static string TemperatureUnitFahrenheit {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473875765), resourceCulture);
            }
        }

        public static string TerminateChargeAlarm {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473875797), resourceCulture);
            }
        }

        public static string TerminateDischargeAlarm {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473875832), resourceCulture);
            }
        }

        public static string TheApplicationWillNowClose {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473875870), resourceCulture);
            }
        }

        public static string Time {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473875903), resourceCulture);
            }
        }

        public static string TimeFormat {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473875890), resourceCulture);
            }
        }

        public static string TimeGap {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473875875), resourceCulture);
            }
        }

        public static string TrendDescriptor {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473875921), resourceCulture);
            }
        }

        public static string TrendOriginNibp {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473875967), resourceCulture);
            }
        }

        public static string TrendOriginPeriodic {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473875941), resourceCulture);
            }
        }

        public static string TrendOriginSnapshot {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473873935), resourceCulture);
            }
        }

        public static string TrendOriginTwelveLead {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473873969), resourceCulture);
            }
        }

        public static string TrendReportFooterSize {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473874005), resourceCulture);
            }
        }

        public static string TrendValueStatusAlarmHigh {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473874041), resourceCulture);
            }
        }

        public static string TrendValueStatusAlarmLow {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473874073), resourceCulture);
            }
        }

        public static string TrendValueStatusInvalid {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473874104), resourceCulture);
            }
        }

        public static string TrendValueStatusValid {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473874142), resourceCulture);
            }
        }

        public static string TrendValueWithIbpMeasurement {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473874114), resourceCulture);
            }
        }

        public static string TrendValueWithMeasurement {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473874205), resourceCulture);
            }
        }

        public static string TrendValueWithNibpMeasurement {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473874237), resourceCulture);
            }
        }

        public static string TwelveLeadActionEnded {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473874265), resourceCulture);
            }
        }

        public static string TwelveLeadActionHalted {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473874301), resourceCulture);
            }
        }

        public static string TwelveLeadActionStarted {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473874274), resourceCulture);
            }
        }

        public static string TwelveLeadAnalysisCode1 {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473874304), resourceCulture);
            }
        }

        public static string TwelveLeadAnalysisCode1000 {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473874342), resourceCulture);
            }
        }

        public static string TwelveLeadAnalysisCode1001 {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473874375), resourceCulture);
            }
        }

        public static string TwelveLeadAnalysisCode1002 {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473874400), resourceCulture);
            }
        }

        public static string TwelveLeadAnalysisCode101 {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473874433), resourceCulture);
            }
        }

        public static string TwelveLeadAnalysisCode102 {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473874465), resourceCulture);
            }
        }

        public static string TwelveLeadAnalysisCode1020 {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473874497), resourceCulture);
            }
        }

        public static string TwelveLeadAnalysisCode1022 {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473874530), resourceCulture);
            }
        }

        public static string TwelveLeadAnalysisCode103 {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473874563), resourceCulture);
            }
        }

        public static string TwelveLeadAnalysisCode104 {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473874595), resourceCulture);
            }
        }

        public static string TwelveLeadAnalysisCode1040 {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473874627), resourceCulture);
            }
        }

        public static string TwelveLeadAnalysisCode105 {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473874716), resourceCulture);
            }
        }

        public static string TwelveLeadAnalysisCode1050 {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473874748), resourceCulture);
            }
        }

        public static string TwelveLeadAnalysisCode106 {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473874781), resourceCulture);
            }
        }

        public static string TwelveLeadAnalysisCode1060 {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473874813), resourceCulture);
            }
        }

        public static string TwelveLeadAnalysisCode107 {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473874846), resourceCulture);
            }
        }

        public static string TwelveLeadAnalysisCode1070 {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473874878), resourceCulture);
            }
        }

        public static string TwelveLeadAnalysisCode1071 {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473874911), resourceCulture);
            }
        }

        public static string TwelveLeadAnalysisCode108 {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473874936), resourceCulture);
            }
        }

        public static string TwelveLeadAnalysisCode1080 {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473877016), resourceCulture);
            }
        }

        public static string TwelveLeadAnalysisCode1081 {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473877049), resourceCulture);
            }
        }

        public static string TwelveLeadAnalysisCode1082 {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473877082), resourceCulture);
            }
        }

        public static string TwelveLeadAnalysisCode1083 {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473877115), resourceCulture);
            }
        }

        public static string TwelveLeadAnalysisCode1084 {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473877140), resourceCulture);
            }
        }

        public static string TwelveLeadAnalysisCode1100 {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473877173), resourceCulture);
            }
        }

        public static string TwelveLeadAnalysisCode111 {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473877206), resourceCulture);
            }
        }

        public static string TwelveLeadAnalysisCode112 {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473877238), resourceCulture);
            }
        }

        public static string TwelveLeadAnalysisCode113 {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473877270), resourceCulture);
            }
        }

        public static string TwelveLeadAnalysisCode1138 {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473877302), resourceCulture);
            }
        }

        public static string TwelveLeadAnalysisCode1139 {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473877335), resourceCulture);
            }
        }

        public static string TwelveLeadAnalysisCode1140 {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473877360), resourceCulture);
            }
        }

        public static string TwelveLeadAnalysisCode1141 {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473877393), resourceCulture);
            }
        }

        public static string TwelveLeadAnalysisCode1142 {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473877426), resourceCulture);
            }
        }

        public static string TwelveLeadAnalysisCode1143 {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473877459), resourceCulture);
            }
        }

        public static string TwelveLeadAnalysisCode1145 {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473877484), resourceCulture);
            }
        }

        public static string TwelveLeadAnalysisCode1150 {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473877517), resourceCulture);
            }
        }

        public static string TwelveLeadAnalysisCode1151 {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473877550), resourceCulture);
            }
        }

        public static string TwelveLeadAnalysisCode1160 {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473877583), resourceCulture);
            }
        }

        public static string TwelveLeadAnalysisCode1161 {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473877608), resourceCulture);
            }
        }

        public static string TwelveLeadAnalysisCode1170 {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473877641), resourceCulture);
            }
        }

        public static string TwelveLeadAnalysisCode1171 {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473877674), resourceCulture);
            }
        }

        public static string TwelveLeadAnalysisCode1172 {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473877707), resourceCulture);
            }
        }

        public static string TwelveLeadAnalysisCode1180 {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473877732), resourceCulture);
            }
        }

        public static string TwelveLeadAnalysisCode1181 {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473877765), resourceCulture);
            }
        }

        public static string TwelveLeadAnalysisCode1182 {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473877798), resourceCulture);
            }
        }

        public static string TwelveLeadAnalysisCode141 {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473877831), resourceCulture);
            }
        }

        public static string TwelveLeadAnalysisCode142 {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473877863), resourceCulture);
            }
        }

        public static string TwelveLeadAnalysisCode143 {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473877895), resourceCulture);
            }
        }

        public static string TwelveLeadAnalysisCode144 {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473877927), resourceCulture);
            }
        }

        public static string TwelveLeadAnalysisCode1450 {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473877959), resourceCulture);
            }
        }

        public static string TwelveLeadAnalysisCode1451 {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473877984), resourceCulture);
            }
        }

        public static string TwelveLeadAnalysisCode1452 {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473875969), resourceCulture);
            }
        }

        public static string TwelveLeadAnalysisCode1453 {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473876002), resourceCulture);
            }
        }

        public static string TwelveLeadAnalysisCode1454 {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473876035), resourceCulture);
            }
        }

        public static string TwelveLeadAnalysisCode1455 {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473876124), resourceCulture);
            }
        }

        public static string TwelveLeadAnalysisCode1456 {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473876157), resourceCulture);
            }
        }

        public static string TwelveLeadAnalysisCode1457 {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473876190), resourceCulture);
            }
        }

        public static string TwelveLeadAnalysisCode1458 {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473876223), resourceCulture);
            }
        }

        public static string TwelveLeadAnalysisCode161 {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473876248), resourceCulture);
            }
        }

        public static string TwelveLeadAnalysisCode162 {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473876280), resourceCulture);
            }
        }

        public static string TwelveLeadAnalysisCode163 {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473876312), resourceCulture);
            }
        }

        public static string TwelveLeadAnalysisCode164 {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473876344), resourceCulture);
            }
        }

        public static string TwelveLeadAnalysisCode1670 {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473876376), resourceCulture);
            }
        }

        public static string TwelveLeadAnalysisCode1671 {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473876409), resourceCulture);
            }
        }

        public static string TwelveLeadAnalysisCode1672 {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473876442), resourceCulture);
            }
        }

        public static string TwelveLeadAnalysisCode1673 {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473876475), resourceCulture);
            }
        }

        public static string TwelveLeadAnalysisCode1680 {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473876500), resourceCulture);
            }
        }

        public static string TwelveLeadAnalysisCode1682 {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473876533), resourceCulture);
            }
        }

        public static string TwelveLeadAnalysisCode1684 {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473876566), resourceCulture);
            }
        }

        public static string TwelveLeadAnalysisCode1687 {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473876599), resourceCulture);
            }
        }

        public static string TwelveLeadAnalysisCode1693 {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473876624), resourceCulture);
            }
        }

        public static string TwelveLeadAnalysisCode1694 {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473876657), resourceCulture);
            }
        }

        public static string TwelveLeadAnalysisCode1699 {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473876690), resourceCulture);
            }
        }

        public static string TwelveLeadAnalysisCode171 {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473876723), resourceCulture);
            }
        }

        public static string TwelveLeadAnalysisCode172 {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473876755), resourceCulture);
            }
        }

        public static string TwelveLeadAnalysisCode174 {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473876787), resourceCulture);
            }
        }

        public static string TwelveLeadAnalysisCode175 {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473876819), resourceCulture);
            }
        }

        public static string TwelveLeadAnalysisCode176 {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473876851), resourceCulture);
            }
        }

        public static string TwelveLeadAnalysisCode181 {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473876883), resourceCulture);
            }
        }

        public static string TwelveLeadAnalysisCode2 {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473876915), resourceCulture);
            }
        }

        public static string TwelveLeadAnalysisCode20 {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473876945), resourceCulture);
            }
        }

        public static string TwelveLeadAnalysisCode2046 {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473876976), resourceCulture);
            }
        }

        public static string TwelveLeadAnalysisCode2047 {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473879057), resourceCulture);
            }
        }

        public static string TwelveLeadAnalysisCode2048 {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473879090), resourceCulture);
            }
        }

        public static string TwelveLeadAnalysisCode21 {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473879123), resourceCulture);
            }
        }

        public static string TwelveLeadAnalysisCode211 {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473879154), resourceCulture);
            }
        }

        public static string TwelveLeadAnalysisCode212 {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473879186), resourceCulture);
            }
        }

        public static string TwelveLeadAnalysisCode22 {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473879218), resourceCulture);
            }
        }

        public static string TwelveLeadAnalysisCode221 {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473879249), resourceCulture);
            }
        }

        public static string TwelveLeadAnalysisCode222 {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473879281), resourceCulture);
            }
        }

        public static string TwelveLeadAnalysisCode223 {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473879313), resourceCulture);
            }
        }

        public static string TwelveLeadAnalysisCode23 {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473879345), resourceCulture);
            }
        }

        public static string TwelveLeadAnalysisCode231 {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473879376), resourceCulture);
            }
        }

        public static string TwelveLeadAnalysisCode232 {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473879408), resourceCulture);
            }
        }

        public static string TwelveLeadAnalysisCode233 {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473879440), resourceCulture);
            }
        }

        public static string TwelveLeadAnalysisCode234 {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473879472), resourceCulture);
            }
        }

        public static string TwelveLeadAnalysisCode235 {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473879504), resourceCulture);
            }
        }

        public static string TwelveLeadAnalysisCode236 {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473879536), resourceCulture);
            }
        }

        public static string TwelveLeadAnalysisCode24 {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473879568), resourceCulture);
            }
        }

        public static string TwelveLeadAnalysisCode241 {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473879607), resourceCulture);
            }
        }

        public static string TwelveLeadAnalysisCode242 {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473879639), resourceCulture);
            }
        }

        public static string TwelveLeadAnalysisCode243 {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473879671), resourceCulture);
            }
        }

        public static string TwelveLeadAnalysisCode25 {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473879703), resourceCulture);
            }
        }

        public static string TwelveLeadAnalysisCode251 {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473879734), resourceCulture);
            }
        }

        public static string TwelveLeadAnalysisCode252 {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473879766), resourceCulture);
            }
        }

        public static string TwelveLeadAnalysisCode26 {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473879798), resourceCulture);
            }
        }

        public static string TwelveLeadAnalysisCode267 {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473879829), resourceCulture);
            }
        }

        public static string TwelveLeadAnalysisCode27 {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473879861), resourceCulture);
            }
        }

        public static string TwelveLeadAnalysisCode271 {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473879892), resourceCulture);
            }
        }

        public static string TwelveLeadAnalysisCode28 {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473879924), resourceCulture);
            }
        }

        public static string TwelveLeadAnalysisCode29 {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473879963), resourceCulture);
            }
        }

        public static string TwelveLeadAnalysisCode290 {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473879994), resourceCulture);
            }
        }

        public static string TwelveLeadAnalysisCode291 {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473880026), resourceCulture);
            }
        }

        public static string TwelveLeadAnalysisCode292 {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473880058), resourceCulture);
            }
        }

        public static string TwelveLeadAnalysisCode293 {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473878042), resourceCulture);
            }
        }

        public static string TwelveLeadAnalysisCode299 {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473878074), resourceCulture);
            }
        }

        public static string TwelveLeadAnalysisCode30 {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473878106), resourceCulture);
            }
        }

        public static string TwelveLeadAnalysisCode300 {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473878137), resourceCulture);
            }
        }

        public static string TwelveLeadAnalysisCode302 {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473878169), resourceCulture);
            }
        }

        public static string TwelveLeadAnalysisCode303 {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473878201), resourceCulture);
            }
        }

        public static string Source {
            get {
                return ResourceManager.GetString("Source", resourceCulture);
            }
        }
    }
}
