// Written for this build: the table of element and field names of the X-series standard-header
// records is missing. Each entry holds its own name, as a hidden string is handed back undecoded,
// so no element of a real recording matches: the README says so.
namespace RALBEREN.EvmeFen.Parser
{
    /// <summary>
    /// Each value repeats its constant's name exactly, capitals included. An ordinal string
    /// comparison against element or field text therefore matches only that spelling.
    /// </summary>
    internal static class StandardHeaderConstants
    {
        /// <summary>
        /// Entries follow ordinal character order, where capitals sort before lower case.
        /// APacExistingPatient precedes AnAcceptAdultPads because 'P' has a lower code than 'n',
        /// and ElementTypemCprEvt comes after ElementTypeWave.
        /// </summary>
        internal const string APacExistingPatient = "APacExistingPatient";

        internal const string AnAcceptAdultPads = "AnAcceptAdultPads";

        internal const string AnAirQueueInCpr = "AnAirQueueInCpr";

        internal const string AnContinuousEtco2 = "AnContinuousEtco2";

        internal const string AnContinuousSpO2 = "AnContinuousSpO2";

        internal const string AnDefibDetectsPaPad = "AnDefibDetectsPaPad";

        internal const string AnRespiration = "AnRespiration";

        internal const string AnTrAcquire = "AnTrAcquire";

        internal const string AnTrAnalysis = "AnTrAnalysis";

        internal const string AnVto = "AnVto";

        internal const string AnnotationEvtXidCode = "AnnotationEvtXidCode";

        /// <summary>
        /// BatteryCapacity sorts between BatteryBadCount and BatteryLowCount, so the Count entries
        /// are not contiguous.
        /// </summary>
        internal const string BatteryBadCount = "BatteryBadCount";

        internal const string BatteryCapacity = "BatteryCapacity";

        internal const string BatteryLowCount = "BatteryLowCount";

        internal const string BatteryYellowCount = "BatteryYellowCount";

        internal const string BeepOnSignal = "BeepOnSignal";

        internal const string Building = "Building";

        internal const string City = "City";

        internal const string ContinuousEtco2 = "ContinuousEtco2";

        internal const string ContinuousSpO2 = "ContinuousSpO2";

        /// <summary>
        /// Inside this class the name DateTime means this string, not System.DateTime. Code added
        /// to the class body that needs the type must write System.DateTime. Callers outside write
        /// StandardHeaderConstants.DateTime, so they meet no clash.
        /// </summary>
        internal const string DateTime = "DateTime";

        internal const string Department = "Department";

        internal const string EcgCableStatus = "EcgCableStatus";

        /// <summary>
        /// The Element entries run from ElementAddSwVersion to ElementTypemCprEvt. ElementSwVersion
        /// precedes ElementSwcVersion because 'V' has a lower code than 'c'.
        /// </summary>
        internal const string ElementAddSwVersion = "ElementAddSwVersion";

        internal const string ElementAssetID = "ElementAssetID";

        internal const string ElementConfigVersion = "ElementConfigVersion";

        internal const string ElementDefibType = "ElementDefibType";

        internal const string ElementDeviceDateTime = "ElementDeviceDateTime";

        internal const string ElementEpochTimeMsec = "ElementEpochTimeMsec";

        internal const string ElementEvtIndex = "ElementEvtIndex";

        internal const string ElementGuiVersion = "ElementGuiVersion";

        internal const string ElementHandleNumber = "ElementHandleNumber";

        internal const string ElementProtocolSettings = "ElementProtocolSettings";

        internal const string ElementSerialNumber = "ElementSerialNumber";

        internal const string ElementSoftwareVersions = "ElementSoftwareVersions";

        internal const string ElementStandardHeader = "ElementStandardHeader";

        internal const string ElementSwVersion = "ElementSwVersion";

        internal const string ElementSwcVersion = "ElementSwcVersion";

        internal const string ElementSwchVersion = "ElementSwchVersion";

        /// <summary>
        /// Two constants with the same name would not compile, while two different names with the
        /// same value would. Here every value is unique because each equals its own name.
        /// </summary>
        internal const string ElementTypeAlarmEvt = "ElementTypeAlarmEvt";

        internal const string ElementTypeAnb12LdEvt = "ElementTypeAnb12LdEvt";

        internal const string ElementTypeAnnotationEvt = "ElementTypeAnnotationEvt";

        internal const string ElementTypeAudio = "ElementTypeAudio";

        internal const string ElementTypeAutoEvt = "ElementTypeAutoEvt";

        internal const string ElementTypeAutoMid = "ElementTypeAutoMid";

        internal const string ElementTypeCaseType = "ElementTypeCaseType";

        internal const string ElementTypeCompEvt = "ElementTypeCompEvt";

        internal const string ElementTypeDeviceConfigEvt = "ElementTypeDeviceConfigEvt";

        internal const string ElementTypeDfbrillEvt = "ElementTypeDfbrillEvt";

        internal const string ElementTypeEcgMeasurement = "ElementTypeEcgMeasurement";

        internal const string ElementTypeEraReportEvt = "ElementTypeEraReportEvt";

        internal const string ElementTypeEtco2Baseline = "ElementTypeEtco2Baseline";

        internal const string ElementTypeOps20Evt = "ElementTypeOps20Evt";

        internal const string ElementTypeOps20Summary = "ElementTypeOps20Summary";

        internal const string ElementTypePaceEvt = "ElementTypePaceEvt";

        internal const string ElementTypeParam = "ElementTypeParam";

        internal const string ElementTypePrequelAnalysis = "ElementTypePrequelAnalysis";

        internal const string ElementTypeRalberenCaseEvt = "ElementTypeRalberenCaseEvt";

        internal const string ElementTypeRelease = "ElementTypeRelease";

        internal const string ElementTypeSorWave = "ElementTypeSorWave";

        internal const string ElementTypeString = "ElementTypeString";

        internal const string ElementTypeTest = "ElementTypeTest";

        internal const string ElementTypeVse = "ElementTypeVse";

        internal const string ElementTypeVseD = "ElementTypeVseD";

        internal const string ElementTypeWave = "ElementTypeWave";

        internal const string ElementTypemCprEvt = "ElementTypemCprEvt";

        internal const string EnergyShock = "EnergyShock";

        /// <summary>
        /// FirstName, MiddleName and LastName are not adjacent, because the list is ordered by name
        /// rather than by field group.
        /// </summary>
        internal const string FirstName = "FirstName";

        internal const string Gender = "Gender";

        internal const string LastName = "LastName";

        internal const string MiddleName = "MiddleName";

        internal const string MilestoneCprNumberBack = "MilestoneCprNumberBack";

        internal const string OnFor = "OnFor";

        internal const string PatientInfo = "PatientInfo";

        internal const string PreCordialShock = "PreCordialShock";

        internal const string RalberenCaseEvtOriginalCaseID = "RalberenCaseEvtOriginalCaseID";

        internal const string RalberenCaseEvtPreviousCaseID = "RalberenCaseEvtPreviousCaseID";

        internal const string ReadinessTest = "ReadinessTest";

        internal const string RrDisplayCoughCpr = "RrDisplayCoughCpr";

        internal const string RunNumber = "RunNumber";

        internal const string SocketYellowBadHandling = "SocketYellowBadHandling";

        /// <summary>
        /// UniqueUnitIdentifier precedes UnitIdentifier because 'q' sorts before 't'.
        /// </summary>
        internal const string UniqueUnitIdentifier = "UniqueUnitIdentifier";

        internal const string UnitIdentifier = "UnitIdentifier";

        /// <summary>
        /// The six Version entries sit together only because they share that prefix.
        /// </summary>
        internal const string VersionAdditionalSoftware = "VersionAdditionalSoftware";

        internal const string VersionBootController = "VersionBootController";

        internal const string VersionCharger = "VersionCharger";

        internal const string VersionConfiguration = "VersionConfiguration";

        internal const string VersionGui = "VersionGui";

        internal const string VersionSoftware = "VersionSoftware";

        internal const string VtIntervention = "VtIntervention";
    }
}
