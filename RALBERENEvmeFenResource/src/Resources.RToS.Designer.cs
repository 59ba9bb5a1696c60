namespace RALBEREN.EvmeFen.Resource {
    public partial class Resources {

        public static string RelayUpgrade {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473799852), resourceCulture);
            }
        }

        public static string RemainingCapacityAlarm {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473799903), resourceCulture);
            }
        }

        public static string RemainingTimeAlarm {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473799932), resourceCulture);
            }
        }

        public static string RemovableDisk {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473799909), resourceCulture);
            }
        }

        public static string RemovedXFromResultsSuperseded {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473799953), resourceCulture);
            }
        }

        public static string ReplyAddressRequired {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473799981), resourceCulture);
            }
        }

        public static string Report_ReportDate {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473800016), resourceCulture);
            }
        }

        public static string ReportDefaultFont {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473800056), resourceCulture);
            }
        }

        public static string ReportDefaultFont2 {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473800032), resourceCulture);
            }
        }

        public static string ReportFileNameFormatSerialNumber_Date_Time {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473800073), resourceCulture);
            }
        }

        public static string ReportFileNameFormatSerialNumber_Date_Time_PatientId {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473800154), resourceCulture);
            }
        }

        public static string ReportFileNameFormatSerialNumber_Date_Time_ReportName {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473798173), resourceCulture);
            }
        }

        public static string ReportHipaaDisclosure_Date {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473798177), resourceCulture);
            }
        }

        public static string ReportHipaaDisclosure_Detail {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473798210), resourceCulture);
            }
        }

        public static string ReportHipaaDisclosure_HipaaNotes {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473798301), resourceCulture);
            }
        }

        public static string ReportHipaaDisclosure_NoData {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473798324), resourceCulture);
            }
        }

        public static string ReportHipaaDisclosure_NotesDateTimeFormat {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473798359), resourceCulture);
            }
        }

        public static string ReportHipaaDisclosure_PrimaryHeader {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473798375), resourceCulture);
            }
        }

        public static string ReportHipaaDisclosure_User {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473798457), resourceCulture);
            }
        }

        public static string ReportIncidentLog_Case {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473798490), resourceCulture);
            }
        }

        public static string ReportIncidentLog_CaseDate {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473798527), resourceCulture);
            }
        }

        public static string ReportIncidentLog_CaseDuration {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473798552), resourceCulture);
            }
        }

        public static string ReportIncidentLog_CaseEndTime {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473798581), resourceCulture);
            }
        }

        public static string ReportIncidentLog_CaseShocksDelivered {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473798609), resourceCulture);
            }
        }

        public static string ReportIncidentLog_CaseStartTime {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473798629), resourceCulture);
            }
        }

        public static string ReportIncidentLog_Comments {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473798659), resourceCulture);
            }
        }

        public static string ReportIncidentLog_Date {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473798748), resourceCulture);
            }
        }

        public static string ReportIncidentLog_Device {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473798721), resourceCulture);
            }
        }

        public static string ReportIncidentLog_DeviceId {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473798752), resourceCulture);
            }
        }

        public static string ReportIncidentLog_DeviceType {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473798785), resourceCulture);
            }
        }

        public static string ReportIncidentLog_EventTimeline {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473798876), resourceCulture);
            }
        }

        public static string ReportIncidentLog_NoComments {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473798906), resourceCulture);
            }
        }

        public static string ReportIncidentLog_Patient {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473798933), resourceCulture);
            }
        }

        public static string ReportIncidentLog_PatientDob {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473798965), resourceCulture);
            }
        }

        public static string ReportIncidentLog_PatientGender {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473798992), resourceCulture);
            }
        }

        public static string ReportIncidentLog_PatientHeight {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473799022), resourceCulture);
            }
        }

        public static string ReportIncidentLog_PatientId {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473799044), resourceCulture);
            }
        }

        public static string ReportIncidentLog_PatientName {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473799078), resourceCulture);
            }
        }

        public static string ReportIncidentLog_PatientWeight {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473799106), resourceCulture);
            }
        }

        public static string ReportIncidentLog_PhsicianSignature {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473801240), resourceCulture);
            }
        }

        public static string ReportIncidentLog_PrintName {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473801266), resourceCulture);
            }
        }

        public static string ReportIncidentLog_SerialNumber {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473801292), resourceCulture);
            }
        }

        public static string ReportIncidentLog_SoftwareVersion {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473801321), resourceCulture);
            }
        }

        public static string ReportIncidentLog_TimelineHeader {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473801345), resourceCulture);
            }
        }

        public static string ReportIncidentLogDateOfBirthFormat {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473801432), resourceCulture);
            }
        }

        public static string ReportIncidentLogNoData {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473801457), resourceCulture);
            }
        }

        public static string ReportNameEventSummary {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473801495), resourceCulture);
            }
        }

        public static string ReportNameFullDisclosure {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473801524), resourceCulture);
            }
        }

        public static string ReportNameHipaaDisclosure {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473801563), resourceCulture);
            }
        }

        public static string ReportNameIncidentLog {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473801595), resourceCulture);
            }
        }

        public static string ReportNameSnapshot {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473801631), resourceCulture);
            }
        }

        public static string ReportNameTrend {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473801600), resourceCulture);
            }
        }

        public static string ReportNameTwelveLead {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473801646), resourceCulture);
            }
        }

        public static string ReportNoStrips {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473801681), resourceCulture);
            }
        }

        public static string ReportOf {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473801726), resourceCulture);
            }
        }

        public static string ReportPage {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473801709), resourceCulture);
            }
        }

        public static string ReportPreparedBy {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473801758), resourceCulture);
            }
        }

        public static string ReportSnapshotNoData {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473801733), resourceCulture);
            }
        }

        public static string ReportStripsFooterSize {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473801768), resourceCulture);
            }
        }

        public static string ReportStripsHeaderSize {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473801805), resourceCulture);
            }
        }

        public static string ReportTitle {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473801842), resourceCulture);
            }
        }

        public static string ReportTitleFullDisclosure {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473801884), resourceCulture);
            }
        }

        public static string ReportTrendArtifactIndicator {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473801916), resourceCulture);
            }
        }

        public static string ReportTrendColumnKeyDate {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473801951), resourceCulture);
            }
        }

        public static string ReportTrendColumnKeyTime {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473801982), resourceCulture);
            }
        }

        public static string ReportTrendColumnNameDate {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473802013), resourceCulture);
            }
        }

        public static string ReportTrendColumnNameEtco2 {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473802045), resourceCulture);
            }
        }

        public static string ReportTrendColumnNameHeartRatePulseRate {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473802078), resourceCulture);
            }
        }

        public static string ReportTrendColumnNameIbp {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473802092), resourceCulture);
            }
        }

        public static string ReportTrendColumnNameNibp {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473802131), resourceCulture);
            }
        }

        public static string ReportTrendColumnNameNibpDiastolic {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473802163), resourceCulture);
            }
        }

        public static string ReportTrendColumnNameNibpMean {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473802180), resourceCulture);
            }
        }

        public static string ReportTrendColumnNameNibpSystolic {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473802208), resourceCulture);
            }
        }

        public static string ReportTrendColumnNamePerfusionIndex {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473800248), resourceCulture);
            }
        }

        public static string ReportTrendColumnNamePlethVariabilityIndex {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473800274), resourceCulture);
            }
        }

        public static string ReportTrendColumnNameRespirationRate {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473800291), resourceCulture);
            }
        }

        public static string ReportTrendColumnNameSpCo {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473800374), resourceCulture);
            }
        }

        public static string ReportTrendColumnNameSpHb {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473800406), resourceCulture);
            }
        }

        public static string ReportTrendColumnNameSpMet {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473800438), resourceCulture);
            }
        }

        public static string ReportTrendColumnNameSpo2 {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473800471), resourceCulture);
            }
        }

        public static string ReportTrendColumnNameSpOc {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473800503), resourceCulture);
            }
        }

        public static string ReportTrendColumnNameTemperature {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473800535), resourceCulture);
            }
        }

        public static string ReportTrendColumnNameTemperatureDT {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473800558), resourceCulture);
            }
        }

        public static string ReportTrendColumnNameTemperatureT1 {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473800583), resourceCulture);
            }
        }

        public static string ReportTrendColumnNameTemperatureT2 {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473800664), resourceCulture);
            }
        }

        public static string ReportTrendColumnNameTime {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473800689), resourceCulture);
            }
        }

        public static string ReportTrendFormatStringDate {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473800721), resourceCulture);
            }
        }

        public static string ReportTrendFormatStringTime {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473800755), resourceCulture);
            }
        }

        public static string ReportTrendInvalidIndicator {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473800781), resourceCulture);
            }
        }

        public static string ReportTrendNoData {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473800815), resourceCulture);
            }
        }

        public static string ReportTrendValue {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473800855), resourceCulture);
            }
        }

        public static string ReportTrendValueAlarmed {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473800894), resourceCulture);
            }
        }

        public static string ReportTwelveLeadAcquiredBy {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473800924), resourceCulture);
            }
        }

        public static string ReportTwelveLeadDeviceId {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473800957), resourceCulture);
            }
        }

        public static string ReportTwelveLeadHeartRate {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473800988), resourceCulture);
            }
        }

        public static string ReportTwelveLeadHeartRateBPM {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473801020), resourceCulture);
            }
        }

        public static string ReportTwelveLeadNoData {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473801055), resourceCulture);
            }
        }

        public static string ReportTwelveLeadPatientAge {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473801084), resourceCulture);
            }
        }

        public static string ReportTwelveLeadPatientId {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473801117), resourceCulture);
            }
        }

        public static string ReportTwelveLeadPatientName {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473801149), resourceCulture);
            }
        }

        public static string ReportTwelveLeadPatientNameBlank {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473801183), resourceCulture);
            }
        }

        public static string ReportTwelveLeadPatientSex {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473801206), resourceCulture);
            }
        }

        public static string ReportTwelveLeadPDuration {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473803287), resourceCulture);
            }
        }

        public static string ReportTwelveLeadPrInterval {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473803319), resourceCulture);
            }
        }

        public static string ReportTwelveLeadPrtAxis {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473803344), resourceCulture);
            }
        }

        public static string ReportTwelveLeadQrsDuration {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473803382), resourceCulture);
            }
        }

        public static string ReportTwelveLeadQtQtc {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473803408), resourceCulture);
            }
        }

        public static string ReportTwelveLeadRecorded {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473803444), resourceCulture);
            }
        }

        public static string ReportTwelveLeadStatus {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473803483), resourceCulture);
            }
        }

        public static string ReportTwelveLeadStudyAbnormalQWaves {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473803512), resourceCulture);
            }
        }

        public static string ReportTwelveLeadStudyAciTipiProbability {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473803538), resourceCulture);
            }
        }

        public static string ReportTwelveLeadStudyAciTipiScore {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473803552), resourceCulture);
            }
        }

        public static string ReportTwelveLeadStudyAciTipiScoreNotCalculatedBecause {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473803640), resourceCulture);
            }
        }

        public static string ReportTwelveLeadStudyAge {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473803708), resourceCulture);
            }
        }

        public static string ReportTwelveLeadStudyAge41To50 {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473803683), resourceCulture);
            }
        }

        public static string ReportTwelveLeadStudyAge50OrMore {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473803768), resourceCulture);
            }
        }

        public static string ReportTwelveLeadStudyChestPain {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473803799), resourceCulture);
            }
        }

        public static string ReportTwelveLeadStudyComplainNone {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473803820), resourceCulture);
            }
        }

        public static string ReportTwelveLeadStudyComplaintPrimary {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473803844), resourceCulture);
            }
        }

        public static string ReportTwelveLeadStudyComplaintSecondary {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473803928), resourceCulture);
            }
        }

        public static string ReportTwelveLeadStudyEarlyRepol {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473803950), resourceCulture);
            }
        }

        public static string ReportTwelveLeadStudyErrorAciTipiAnalysisHalted {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473803972), resourceCulture);
            }
        }

        public static string ReportTwelveLeadStudyErrorAciTipiDataNotEntered {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473804050), resourceCulture);
            }
        }

        public static string ReportTwelveLeadStudyErrorAciTipiLeadReversedMissingOrSignalArtifacts {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473804120), resourceCulture);
            }
        }

        public static string ReportTwelveLeadStudyErrorAciTipiPatientUnder18 {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473804172), resourceCulture);
            }
        }

        public static string ReportTwelveLeadStudyErrorTpiDataNotEntered {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473804250), resourceCulture);
            }
        }

        public static string ReportTwelveLeadStudyGender {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473804260), resourceCulture);
            }
        }

        public static string ReportTwelveLeadStudyGenderAndAge {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473802246), resourceCulture);
            }
        }

        public static string ReportTwelveLeadStudyGenderFemale {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473802334), resourceCulture);
            }
        }

        public static string ReportTwelveLeadStudyGenderMale {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473802358), resourceCulture);
            }
        }

        public static string ReportTwelveLeadStudyHeartRate {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473802380), resourceCulture);
            }
        }

        public static string ReportTwelveLeadStudyHistoryOfDiabetes {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473802409), resourceCulture);
            }
        }

        public static string ReportTwelveLeadStudyHistoryOfHypertension {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473802494), resourceCulture);
            }
        }

        public static string ReportTwelveLeadStudyHyperacuteTWaves {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473802511), resourceCulture);
            }
        }

        public static string ReportTwelveLeadStudyInvertedTWaves {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473802531), resourceCulture);
            }
        }

        public static string ReportTwelveLeadStudyLbbb {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473802613), resourceCulture);
            }
        }

        public static string ReportTwelveLeadStudyLvh {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473802645), resourceCulture);
            }
        }

        public static string ReportTwelveLeadStudyMdMustReviewUnconfirmedEcg {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473802676), resourceCulture);
            }
        }

        public static string ReportTwelveLeadStudyNibp {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473802690), resourceCulture);
            }
        }

        public static string ReportTwelveLeadStudyNoXAbnormalitiesDetected {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473802722), resourceCulture);
            }
        }

        public static string ReportTwelveLeadStudyOr {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473802798), resourceCulture);
            }
        }

        public static string ReportTwelveLeadStudyPacemaker {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473802828), resourceCulture);
            }
        }

        public static string ReportTwelveLeadStudyPericarditis {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473802857), resourceCulture);
            }
        }

        public static string ReportTwelveLeadStudyPrimaryStSegment {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473802881), resourceCulture);
            }
        }

        public static string ReportTwelveLeadStudyRbbb {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473802965), resourceCulture);
            }
        }

        public static string ReportTwelveLeadStudySignificantQWaves {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473802997), resourceCulture);
            }
        }

        public static string ReportTwelveLeadStudyStDepression {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473803018), resourceCulture);
            }
        }

        public static string ReportTwelveLeadStudyStElevation {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473803042), resourceCulture);
            }
        }

        public static string ReportTwelveLeadStudyTimeSinceOnset {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473803129), resourceCulture);
            }
        }

        public static string ReportTwelveLeadStudyTpi48HourCardiacArrest {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473803155), resourceCulture);
            }
        }

        public static string ReportTwelveLeadStudyTpiIntracranialHemorrhage {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473803229), resourceCulture);
            }
        }

        public static string ReportTwelveLeadStudyTpiMajorBleed {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473803242), resourceCulture);
            }
        }

        public static string ReportTwelveLeadStudyTpiNoteContraindications {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473805315), resourceCulture);
            }
        }

        public static string ReportTwelveLeadStudyTpiNotePreliminary {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473805391), resourceCulture);
            }
        }

        public static string ReportTwelveLeadStudyTpiOneYearMortality {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473805469), resourceCulture);
            }
        }

        public static string ReportTwelveLeadStudyTpiPredictedOutcomes {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473805484), resourceCulture);
            }
        }

        public static string ReportTwelveLeadStudyTpiProbabilities {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473805564), resourceCulture);
            }
        }

        public static string ReportTwelveLeadStudyTpiScoreNotCalculatedBecause {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473805584), resourceCulture);
            }
        }

        public static string ReportTwelveLeadStudyTpiThirtyDayMortality {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473805656), resourceCulture);
            }
        }

        public static string ReportTwelveLeadStudyTpiValuePercent {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473805673), resourceCulture);
            }
        }

        public static string ReportTwelveLeadStudyTpiWithout {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473805756), resourceCulture);
            }
        }

        public static string ReportTwelveLeadStudyTpiWithThrombolysis {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473805786), resourceCulture);
            }
        }

        public static string ReportTwelveLeadStudyTWaves {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473805801), resourceCulture);
            }
        }

        public static string ReportTwelveLeadValueDuration {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473805835), resourceCulture);
            }
        }

        public static string ReportTwelveLeadValuePrtAxis {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473805863), resourceCulture);
            }
        }

        public static string ReportTwelveLeadValueQtQtc {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473805890), resourceCulture);
            }
        }

        public static string ReportTwelveLeadVentRate {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473805923), resourceCulture);
            }
        }

        public static string ReportTypeReportEcgStripsEventSummary {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473805954), resourceCulture);
            }
        }

        public static string ReportTypeReportEcgStripsFullDisclosure {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473806038), resourceCulture);
            }
        }

        public static string ReportTypeReportEcgStripsSelectedSeconds {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473806052), resourceCulture);
            }
        }

        public static string ReportTypeReportFullTwelveLead {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473806139), resourceCulture);
            }
        }

        public static string ReportTypeReportHipaaDisclosure {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473806160), resourceCulture);
            }
        }

        public static string ReportTypeReportIncidentLog {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473806190), resourceCulture);
            }
        }

        public static string ReportTypeReportSnapshot {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473806216), resourceCulture);
            }
        }

        public static string ReportTypeReportTwelveLead {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473806255), resourceCulture);
            }
        }

        public static string ReportTypeReportVitalTrend {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473806280), resourceCulture);
            }
        }

        public static string RequestedChargerCurrentOutOfRangeWarning {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473806313), resourceCulture);
            }
        }

        public static string RequestedChargerVoltageOutOfRangeWarning {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473804344), resourceCulture);
            }
        }

        public static string RequiredDataDestinationNotSpecified {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473804367), resourceCulture);
            }
        }

        public static string RequiredFieldsNotCompleted {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473804385), resourceCulture);
            }
        }

        public static string RequiresPremiumLicense {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473804418), resourceCulture);
            }
        }

        public static string RespirationImpedanceFault {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473804455), resourceCulture);
            }
        }

        public static string RespirationImpedanceLeadFault {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473804487), resourceCulture);
            }
        }

        public static string RespirationImpedanceOutOfFault {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473804515), resourceCulture);
            }
        }

        public static string RespirationImpedanceOutOfLeadFault {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473804600), resourceCulture);
            }
        }

        public static string RespirationSourceCO2 {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473804625), resourceCulture);
            }
        }

        public static string RespirationSourceImpedenceRespiration {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473804660), resourceCulture);
            }
        }

        public static string RespirationSourceUnspecified {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473804680), resourceCulture);
            }
        }

        public static string RestartedForChangesToTakeEffect {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473804715), resourceCulture);
            }
        }

        public static string RetrieverDataEntryErrorLine {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473804737), resourceCulture);
            }
        }

        public static string RetrieverServiceStarted {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473804771), resourceCulture);
            }
        }

        public static string RetrieverServiceStarting {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473804801), resourceCulture);
            }
        }

        public static string RetrieverServiceStatus {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473804832), resourceCulture);
            }
        }

        public static string RetrieverServiceStopped {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473804869), resourceCulture);
            }
        }

        public static string RetrieverServiceStopping {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473804907), resourceCulture);
            }
        }

        public static string Retrieving12LeadCatalog {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473804938), resourceCulture);
            }
        }

        public static string RSeriesDeviceCheckFile {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473804968), resourceCulture);
            }
        }

        public static string RSeriesElectrode3Lead {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473805005), resourceCulture);
            }
        }

        public static string RSeriesElectrodeBasic {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473805041), resourceCulture);
            }
        }

        public static string RSeriesElectrodeBasicCpr {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473805077), resourceCulture);
            }
        }

        public static string RSeriesElectrodeBasicMwp {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473805108), resourceCulture);
            }
        }

        public static string RSeriesElectrodeBasicMwpCpr {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473805147), resourceCulture);
            }
        }

        public static string RSeriesPadConditionSensorVoltageBelowThreshold {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473805173), resourceCulture);
            }
        }

        public static string RSeriesPadConfigBasic {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473805186), resourceCulture);
            }
        }

        public static string RSeriesPadConfigBasicCpr {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473805222), resourceCulture);
            }
        }

        public static string RSeriesPadConfigBasicMwp {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473805253), resourceCulture);
            }
        }

        public static string RSeriesPadConfigBasicMwpCpr {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473805284), resourceCulture);
            }
        }

        public static string RSeriesPadExpirationDateReachedOrExceeded {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473872902), resourceCulture);
            }
        }

        public static string RSeriesPadIdChipDetectedUnableToReadValidData {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473872982), resourceCulture);
            }
        }

        public static string RSeriesPadWrongPadError {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473872994), resourceCulture);
            }
        }

        public static string RSeriesPlatform {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473873024), resourceCulture);
            }
        }

        public static string RunNumber {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473873070), resourceCulture);
            }
        }

        public static string SecureServerIsRunning {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473873118), resourceCulture);
            }
        }

        public static string SecurityFailed {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473873090), resourceCulture);
            }
        }

        public static string SelectADestinationFolder {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473873135), resourceCulture);
            }
        }

        public static string SelectAll {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473873166), resourceCulture);
            }
        }

        public static string SelectedDevice {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473873214), resourceCulture);
            }
        }

        public static string SelectFolder {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473873195), resourceCulture);
            }
        }

        public static string SendAttachement {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473873238), resourceCulture);
            }
        }

        public static string SensitivityHigh {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473873276), resourceCulture);
            }
        }

        public static string SensitivityNormal {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473873258), resourceCulture);
            }
        }

        public static string SerialCable {
            get {
                return ResourceManager.GetString(ResourceKeys.Get(1473873298), resourceCulture);
            }
        }

        public static string ReportIncidentLog {
            get {
                return ResourceManager.GetString("ReportIncidentLog", resourceCulture);
            }
        }

        public static string ReportIncidentLog_DataTime_Hours {
            get {
                return ResourceManager.GetString("ReportIncidentLog_DataTime_Hours", resourceCulture);
            }
        }

        public static string ReportIncidentLog_DataTime_Minutes {
            get {
                return ResourceManager.GetString("ReportIncidentLog_DataTime_Minutes", resourceCulture);
            }
        }

        public static string ReportIncidentLog_DataTime_Seconds {
            get {
                return ResourceManager.GetString("ReportIncidentLog_DataTime_Seconds", resourceCulture);
            }
        }

        public static string ReportIncidentLog_FieldDisplayName {
            get {
                return ResourceManager.GetString("ReportIncidentLog_FieldDisplayName", resourceCulture);
            }
        }

        public static string ReportIncidentLog_ImageNotSupportedException {
            get {
                return ResourceManager.GetString("ReportIncidentLog_ImageNotSupportedException", resourceCulture);
            }
        }

        public static string ReportName {
            get {
                return ResourceManager.GetString("ReportName", resourceCulture);
            }
        }

        public static string ReportName_FieldDisplayName {
            get {
                return ResourceManager.GetString("ReportName_FieldDisplayName", resourceCulture);
            }
        }

        public static string ReportThermalRowInvalid {
            get {
                return ResourceManager.GetString("ReportThermalRowInvalid", resourceCulture);
            }
        }

        public static string RestDiscoveryDefaultPassword {
            get {
                return ResourceManager.GetString("RestDiscoveryDefaultPassword", resourceCulture);
            }
        }

        public static string RestDiscoveryDefaultUserName {
            get {
                return ResourceManager.GetString("RestDiscoveryDefaultUserName", resourceCulture);
            }
        }
    }
}
