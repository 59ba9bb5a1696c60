namespace RALBEREN.EvmeFen.Resource
{
    using System;

    public partial class Resources
    {
        public static string TwelveLeadAnalysisCode304 { get { return ResourceManager.GetString("TwelveLeadAnalysisCode304", resourceCulture); } }

        public static string TwelveLeadAnalysisCode305 { get { return ResourceManager.GetString("TwelveLeadAnalysisCode305", resourceCulture); } }

        public static string TwelveLeadAnalysisCode306 { get { return ResourceManager.GetString("TwelveLeadAnalysisCode306", resourceCulture); } }

        public static string TwelveLeadAnalysisCode307 { get { return ResourceManager.GetString("TwelveLeadAnalysisCode307", resourceCulture); } }

        public static string TwelveLeadAnalysisCode31 { get { return ResourceManager.GetString("TwelveLeadAnalysisCode31", resourceCulture); } }

        public static string TwelveLeadAnalysisCode32 { get { return ResourceManager.GetString("TwelveLeadAnalysisCode32", resourceCulture); } }

        public static string TwelveLeadAnalysisCode33 { get { return ResourceManager.GetString("TwelveLeadAnalysisCode33", resourceCulture); } }

        public static string TwelveLeadAnalysisCode34 { get { return ResourceManager.GetString("TwelveLeadAnalysisCode34", resourceCulture); } }

        public static string TwelveLeadAnalysisCode350 { get { return ResourceManager.GetString("TwelveLeadAnalysisCode350", resourceCulture); } }

        public static string TwelveLeadAnalysisCode360 { get { return ResourceManager.GetString("TwelveLeadAnalysisCode360", resourceCulture); } }

        public static string TwelveLeadAnalysisCode369 { get { return ResourceManager.GetString("TwelveLeadAnalysisCode369", resourceCulture); } }

        public static string TwelveLeadAnalysisCode370 { get { return ResourceManager.GetString("TwelveLeadAnalysisCode370", resourceCulture); } }

        public static string TwelveLeadAnalysisCode371 { get { return ResourceManager.GetString("TwelveLeadAnalysisCode371", resourceCulture); } }

        public static string TwelveLeadAnalysisCode372 { get { return ResourceManager.GetString("TwelveLeadAnalysisCode372", resourceCulture); } }

        public static string TwelveLeadAnalysisCode380 { get { return ResourceManager.GetString("TwelveLeadAnalysisCode380", resourceCulture); } }

        public static string TwelveLeadAnalysisCode381 { get { return ResourceManager.GetString("TwelveLeadAnalysisCode381", resourceCulture); } }

        public static string TwelveLeadAnalysisCode382 { get { return ResourceManager.GetString("TwelveLeadAnalysisCode382", resourceCulture); } }

        public static string TwelveLeadAnalysisCode383 { get { return ResourceManager.GetString("TwelveLeadAnalysisCode383", resourceCulture); } }

        public static string TwelveLeadAnalysisCode384 { get { return ResourceManager.GetString("TwelveLeadAnalysisCode384", resourceCulture); } }

        public static string TwelveLeadAnalysisCode390 { get { return ResourceManager.GetString("TwelveLeadAnalysisCode390", resourceCulture); } }

        public static string TwelveLeadAnalysisCode391 { get { return ResourceManager.GetString("TwelveLeadAnalysisCode391", resourceCulture); } }

        public static string TwelveLeadAnalysisCode41 { get { return ResourceManager.GetString("TwelveLeadAnalysisCode41", resourceCulture); } }

        public static string TwelveLeadAnalysisCode410 { get { return ResourceManager.GetString("TwelveLeadAnalysisCode410", resourceCulture); } }

        public static string TwelveLeadAnalysisCode411 { get { return ResourceManager.GetString("TwelveLeadAnalysisCode411", resourceCulture); } }

        public static string TwelveLeadAnalysisCode412 { get { return ResourceManager.GetString("TwelveLeadAnalysisCode412", resourceCulture); } }

        public static string TwelveLeadAnalysisCode42 { get { return ResourceManager.GetString("TwelveLeadAnalysisCode42", resourceCulture); } }

        public static string TwelveLeadAnalysisCode43 { get { return ResourceManager.GetString("TwelveLeadAnalysisCode43", resourceCulture); } }

        public static string TwelveLeadAnalysisCode440 { get { return ResourceManager.GetString("TwelveLeadAnalysisCode440", resourceCulture); } }

        public static string TwelveLeadAnalysisCode441 { get { return ResourceManager.GetString("TwelveLeadAnalysisCode441", resourceCulture); } }

        public static string TwelveLeadAnalysisCode442 { get { return ResourceManager.GetString("TwelveLeadAnalysisCode442", resourceCulture); } }

        public static string TwelveLeadAnalysisCode445 { get { return ResourceManager.GetString("TwelveLeadAnalysisCode445", resourceCulture); } }

        public static string TwelveLeadAnalysisCode450 { get { return ResourceManager.GetString("TwelveLeadAnalysisCode450", resourceCulture); } }

        public static string TwelveLeadAnalysisCode460 { get { return ResourceManager.GetString("TwelveLeadAnalysisCode460", resourceCulture); } }

        public static string TwelveLeadAnalysisCode465 { get { return ResourceManager.GetString("TwelveLeadAnalysisCode465", resourceCulture); } }

        public static string TwelveLeadAnalysisCode470 { get { return ResourceManager.GetString("TwelveLeadAnalysisCode470", resourceCulture); } }

        public static string TwelveLeadAnalysisCode471 { get { return ResourceManager.GetString("TwelveLeadAnalysisCode471", resourceCulture); } }

        public static string TwelveLeadAnalysisCode480 { get { return ResourceManager.GetString("TwelveLeadAnalysisCode480", resourceCulture); } }

        public static string TwelveLeadAnalysisCode482 { get { return ResourceManager.GetString("TwelveLeadAnalysisCode482", resourceCulture); } }

        public static string TwelveLeadAnalysisCode487 { get { return ResourceManager.GetString("TwelveLeadAnalysisCode487", resourceCulture); } }

        public static string TwelveLeadAnalysisCode520 { get { return ResourceManager.GetString("TwelveLeadAnalysisCode520", resourceCulture); } }

        public static string TwelveLeadAnalysisCode540 { get { return ResourceManager.GetString("TwelveLeadAnalysisCode540", resourceCulture); } }

        public static string TwelveLeadAnalysisCode541 { get { return ResourceManager.GetString("TwelveLeadAnalysisCode541", resourceCulture); } }

        public static string TwelveLeadAnalysisCode542 { get { return ResourceManager.GetString("TwelveLeadAnalysisCode542", resourceCulture); } }

        public static string TwelveLeadAnalysisCode543 { get { return ResourceManager.GetString("TwelveLeadAnalysisCode543", resourceCulture); } }

        public static string TwelveLeadAnalysisCode544 { get { return ResourceManager.GetString("TwelveLeadAnalysisCode544", resourceCulture); } }

        public static string TwelveLeadAnalysisCode545 { get { return ResourceManager.GetString("TwelveLeadAnalysisCode545", resourceCulture); } }

        public static string TwelveLeadAnalysisCode548 { get { return ResourceManager.GetString("TwelveLeadAnalysisCode548", resourceCulture); } }

        public static string TwelveLeadAnalysisCode570 { get { return ResourceManager.GetString("TwelveLeadAnalysisCode570", resourceCulture); } }

        public static string TwelveLeadAnalysisCode571 { get { return ResourceManager.GetString("TwelveLeadAnalysisCode571", resourceCulture); } }

        public static string TwelveLeadAnalysisCode572 { get { return ResourceManager.GetString("TwelveLeadAnalysisCode572", resourceCulture); } }

        public static string TwelveLeadAnalysisCode573 { get { return ResourceManager.GetString("TwelveLeadAnalysisCode573", resourceCulture); } }

        public static string TwelveLeadAnalysisCode574 { get { return ResourceManager.GetString("TwelveLeadAnalysisCode574", resourceCulture); } }

        public static string TwelveLeadAnalysisCode61 { get { return ResourceManager.GetString("TwelveLeadAnalysisCode61", resourceCulture); } }

        public static string TwelveLeadAnalysisCode62 { get { return ResourceManager.GetString("TwelveLeadAnalysisCode62", resourceCulture); } }

        public static string TwelveLeadAnalysisCode63 { get { return ResourceManager.GetString("TwelveLeadAnalysisCode63", resourceCulture); } }

        public static string TwelveLeadAnalysisCode700 { get { return ResourceManager.GetString("TwelveLeadAnalysisCode700", resourceCulture); } }

        public static string TwelveLeadAnalysisCode740 { get { return ResourceManager.GetString("TwelveLeadAnalysisCode740", resourceCulture); } }

        public static string TwelveLeadAnalysisCode760 { get { return ResourceManager.GetString("TwelveLeadAnalysisCode760", resourceCulture); } }

        public static string TwelveLeadAnalysisCode780 { get { return ResourceManager.GetString("TwelveLeadAnalysisCode780", resourceCulture); } }

        public static string TwelveLeadAnalysisCode782 { get { return ResourceManager.GetString("TwelveLeadAnalysisCode782", resourceCulture); } }

        public static string TwelveLeadAnalysisCode800 { get { return ResourceManager.GetString("TwelveLeadAnalysisCode800", resourceCulture); } }

        public static string TwelveLeadAnalysisCode801 { get { return ResourceManager.GetString("TwelveLeadAnalysisCode801", resourceCulture); } }

        public static string TwelveLeadAnalysisCode802 { get { return ResourceManager.GetString("TwelveLeadAnalysisCode802", resourceCulture); } }

        public static string TwelveLeadAnalysisCode803 { get { return ResourceManager.GetString("TwelveLeadAnalysisCode803", resourceCulture); } }

        public static string TwelveLeadAnalysisCode810 { get { return ResourceManager.GetString("TwelveLeadAnalysisCode810", resourceCulture); } }

        public static string TwelveLeadAnalysisCode820 { get { return ResourceManager.GetString("TwelveLeadAnalysisCode820", resourceCulture); } }

        public static string TwelveLeadAnalysisCode829 { get { return ResourceManager.GetString("TwelveLeadAnalysisCode829", resourceCulture); } }

        public static string TwelveLeadAnalysisCode830 { get { return ResourceManager.GetString("TwelveLeadAnalysisCode830", resourceCulture); } }

        public static string TwelveLeadAnalysisCode831 { get { return ResourceManager.GetString("TwelveLeadAnalysisCode831", resourceCulture); } }

        public static string TwelveLeadAnalysisCode880 { get { return ResourceManager.GetString("TwelveLeadAnalysisCode880", resourceCulture); } }

        public static string TwelveLeadAnalysisCode881 { get { return ResourceManager.GetString("TwelveLeadAnalysisCode881", resourceCulture); } }

        public static string TwelveLeadAnalysisCode882 { get { return ResourceManager.GetString("TwelveLeadAnalysisCode882", resourceCulture); } }

        public static string TwelveLeadAnalysisCode883 { get { return ResourceManager.GetString("TwelveLeadAnalysisCode883", resourceCulture); } }

        public static string TwelveLeadAnalysisCode884 { get { return ResourceManager.GetString("TwelveLeadAnalysisCode884", resourceCulture); } }

        public static string TwelveLeadAnalysisCode885 { get { return ResourceManager.GetString("TwelveLeadAnalysisCode885", resourceCulture); } }

        public static string TwelveLeadAnalysisCode900 { get { return ResourceManager.GetString("TwelveLeadAnalysisCode900", resourceCulture); } }

        public static string TwelveLeadAnalysisCode901 { get { return ResourceManager.GetString("TwelveLeadAnalysisCode901", resourceCulture); } }

        public static string TwelveLeadAnalysisCode902 { get { return ResourceManager.GetString("TwelveLeadAnalysisCode902", resourceCulture); } }

        public static string TwelveLeadAnalysisCode903 { get { return ResourceManager.GetString("TwelveLeadAnalysisCode903", resourceCulture); } }

        public static string TwelveLeadAnalysisCode920 { get { return ResourceManager.GetString("TwelveLeadAnalysisCode920", resourceCulture); } }

        public static string TwelveLeadAnalysisCode930 { get { return ResourceManager.GetString("TwelveLeadAnalysisCode930", resourceCulture); } }

        public static string TwelveLeadAnalysisCode940 { get { return ResourceManager.GetString("TwelveLeadAnalysisCode940", resourceCulture); } }

        public static string TwelveLeadAnalysisCode950 { get { return ResourceManager.GetString("TwelveLeadAnalysisCode950", resourceCulture); } }

        public static string TwelveLeadAnalysisCode960 { get { return ResourceManager.GetString("TwelveLeadAnalysisCode960", resourceCulture); } }

        public static string TwelveLeadAnalysisCode961 { get { return ResourceManager.GetString("TwelveLeadAnalysisCode961", resourceCulture); } }

        public static string TwelveLeadAnalysisCode962 { get { return ResourceManager.GetString("TwelveLeadAnalysisCode962", resourceCulture); } }

        public static string TwelveLeadAnalysisCode963 { get { return ResourceManager.GetString("TwelveLeadAnalysisCode963", resourceCulture); } }

        public static string TwelveLeadAnalysisCode964 { get { return ResourceManager.GetString("TwelveLeadAnalysisCode964", resourceCulture); } }

        public static string TwelveLeadAnalysisCode965 { get { return ResourceManager.GetString("TwelveLeadAnalysisCode965", resourceCulture); } }

        public static string TwelveLeadAnalysisCode966 { get { return ResourceManager.GetString("TwelveLeadAnalysisCode966", resourceCulture); } }

        public static string TwelveLeadAnalysisCode967 { get { return ResourceManager.GetString("TwelveLeadAnalysisCode967", resourceCulture); } }

        public static string TwelveLeadAnalysisCode968 { get { return ResourceManager.GetString("TwelveLeadAnalysisCode968", resourceCulture); } }

        public static string TwelveLeadEcgGraphLeadFaultLabel { get { return ResourceManager.GetString("TwelveLeadEcgGraphLeadFaultLabel", resourceCulture); } }

        public static string TwelveLeadFilter0 { get { return ResourceManager.GetString("TwelveLeadFilter0", resourceCulture); } }

        public static string TwelveLeadFilter1 { get { return ResourceManager.GetString("TwelveLeadFilter1", resourceCulture); } }

        public static string TwelveLeadFontCalibrationDisclaimer { get { return ResourceManager.GetString("TwelveLeadFontCalibrationDisclaimer", resourceCulture); } }

        public static string TwelveLeadGenderFemale { get { return ResourceManager.GetString("TwelveLeadGenderFemale", resourceCulture); } }

        public static string TwelveLeadGenderMale { get { return ResourceManager.GetString("TwelveLeadGenderMale", resourceCulture); } }

        public static string TwelveLeadGenderUnknown { get { return ResourceManager.GetString("TwelveLeadGenderUnknown", resourceCulture); } }

        public static string TwelveLeadIdAtTime { get { return ResourceManager.GetString("TwelveLeadIdAtTime", resourceCulture); } }

        public static string TwelveLeadImageTrend { get { return ResourceManager.GetString("TwelveLeadImageTrend", resourceCulture); } }

        public static string TwelveLeadImageTrendEtco2 { get { return ResourceManager.GetString("TwelveLeadImageTrendEtco2", resourceCulture); } }

        public static string TwelveLeadImageTrendHr { get { return ResourceManager.GetString("TwelveLeadImageTrendHr", resourceCulture); } }

        public static string TwelveLeadImageTrendNibp { get { return ResourceManager.GetString("TwelveLeadImageTrendNibp", resourceCulture); } }

        public static string TwelveLeadImageTrendRr { get { return ResourceManager.GetString("TwelveLeadImageTrendRr", resourceCulture); } }

        public static string TwelveLeadImageTrendSpo2 { get { return ResourceManager.GetString("TwelveLeadImageTrendSpo2", resourceCulture); } }

        public static string TwelveLeadNotchFilterFiftyHertz { get { return ResourceManager.GetString("TwelveLeadNotchFilterFiftyHertz", resourceCulture); } }

        public static string TwelveLeadNotchFilterFourtyHertz { get { return ResourceManager.GetString("TwelveLeadNotchFilterFourtyHertz", resourceCulture); } }

        public static string TwelveLeadNotchFilterOff { get { return ResourceManager.GetString("TwelveLeadNotchFilterOff", resourceCulture); } }

        public static string TwelveLeadNotchFilterOneHundredFiftyHertz { get { return ResourceManager.GetString("TwelveLeadNotchFilterOneHundredFiftyHertz", resourceCulture); } }

        public static string TwelveLeadNotchFilterSixtyHertz { get { return ResourceManager.GetString("TwelveLeadNotchFilterSixtyHertz", resourceCulture); } }

        public static string TwelveLeadNotchFilterUnknown { get { return ResourceManager.GetString("TwelveLeadNotchFilterUnknown", resourceCulture); } }

        public static string TwelveLeadPaperSpeed { get { return ResourceManager.GetString("TwelveLeadPaperSpeed", resourceCulture); } }

        public static string TwelveLeadPaperSpeedVariable { get { return ResourceManager.GetString("TwelveLeadPaperSpeedVariable", resourceCulture); } }

        public static string TwelveLeadPulseCalibrationDisclaimer { get { return ResourceManager.GetString("TwelveLeadPulseCalibrationDisclaimer", resourceCulture); } }

        public static string TwelveLeadReportSourceDevice { get { return ResourceManager.GetString("TwelveLeadReportSourceDevice", resourceCulture); } }

        public static string TwelveLeadReportSourceMUSE { get { return ResourceManager.GetString("TwelveLeadReportSourceMUSE", resourceCulture); } }

        public static string TwelveLeadReportSourcePDF { get { return ResourceManager.GetString("TwelveLeadReportSourcePDF", resourceCulture); } }

        public static string TwelveLeadReportSourceUnknown { get { return ResourceManager.GetString("TwelveLeadReportSourceUnknown", resourceCulture); } }

        public static string UnableToCopyFile { get { return ResourceManager.GetString("UnableToCopyFile", resourceCulture); } }

        public static string UnableToDeleteFile { get { return ResourceManager.GetString("UnableToDeleteFile", resourceCulture); } }

        public static string UnitsBpm { get { return ResourceManager.GetString("UnitsBpm", resourceCulture); } }

        public static string UnitsGdl { get { return ResourceManager.GetString("UnitsGdl", resourceCulture); } }

        public static string UnitsMldl { get { return ResourceManager.GetString("UnitsMldl", resourceCulture); } }

        public static string Unknown { get { return ResourceManager.GetString("Unknown", resourceCulture); } }

        public static string UnknownDataFormat { get { return ResourceManager.GetString("UnknownDataFormat", resourceCulture); } }

        public static string UnknownDefibrillator { get { return ResourceManager.GetString("UnknownDefibrillator", resourceCulture); } }

        public static string UnknownErrorDuringPrinting { get { return ResourceManager.GetString("UnknownErrorDuringPrinting", resourceCulture); } }

        public static string UnknownErrorInSecureServer { get { return ResourceManager.GetString("UnknownErrorInSecureServer", resourceCulture); } }

        public static string UnknownErrorOccurred { get { return ResourceManager.GetString("UnknownErrorOccurred", resourceCulture); } }

        public static string UploadAborted { get { return ResourceManager.GetString("UploadAborted", resourceCulture); } }

        public static string UploadBegunBy { get { return ResourceManager.GetString("UploadBegunBy", resourceCulture); } }

        public static string UploadSuccessful { get { return ResourceManager.GetString("UploadSuccessful", resourceCulture); } }

        public static string UsbDrive { get { return ResourceManager.GetString("UsbDrive", resourceCulture); } }

        public static string UsbDriveErasedInXSeconds { get { return ResourceManager.GetString("UsbDriveErasedInXSeconds", resourceCulture); } }

        public static string UsbErase { get { return ResourceManager.GetString("UsbErase", resourceCulture); } }

        public static string UsbTransfer { get { return ResourceManager.GetString("UsbTransfer", resourceCulture); } }

        public static string UseMostRecentlyUsedNetwork { get { return ResourceManager.GetString("UseMostRecentlyUsedNetwork", resourceCulture); } }

        public static string UserGuideNotFound { get { return ResourceManager.GetString("UserGuideNotFound", resourceCulture); } }

        public static string UserNameRequiredForUpload { get { return ResourceManager.GetString("UserNameRequiredForUpload", resourceCulture); } }

        public static string ValidatingDistributionList { get { return ResourceManager.GetString("ValidatingDistributionList", resourceCulture); } }

        public static string ValidDestinationDirectoryRequired { get { return ResourceManager.GetString("ValidDestinationDirectoryRequired", resourceCulture); } }

        public static string ValidDirectoryRequired { get { return ResourceManager.GetString("ValidDirectoryRequired", resourceCulture); } }

        public static string ValidEmailAddressRequired { get { return ResourceManager.GetString("ValidEmailAddressRequired", resourceCulture); } }

        public static string ValidReplyAddressRequired { get { return ResourceManager.GetString("ValidReplyAddressRequired", resourceCulture); } }

        public static string ValidSourceDirectoryRequired { get { return ResourceManager.GetString("ValidSourceDirectoryRequired", resourceCulture); } }

        public static string ValueAlarmed { get { return ResourceManager.GetString("ValueAlarmed", resourceCulture); } }

        public static string ValueRegular { get { return ResourceManager.GetString("ValueRegular", resourceCulture); } }

        public static string ValueRegularFixed { get { return ResourceManager.GetString("ValueRegularFixed", resourceCulture); } }

        public static string VentilationSourceEcgImpedance { get { return ResourceManager.GetString("VentilationSourceEcgImpedance", resourceCulture); } }

        public static string VentilationSourceEtco2 { get { return ResourceManager.GetString("VentilationSourceEtco2", resourceCulture); } }

        public static string VentilationSourceNone { get { return ResourceManager.GetString("VentilationSourceNone", resourceCulture); } }

        public static string VentilationSourcePadsImpedance { get { return ResourceManager.GetString("VentilationSourcePadsImpedance", resourceCulture); } }

        public static string VentilationSourceUserEntered { get { return ResourceManager.GetString("VentilationSourceUserEntered", resourceCulture); } }

        public static string Version { get { return ResourceManager.GetString("Version", resourceCulture); } }

        public static string VitalAccuVent { get { return ResourceManager.GetString("VitalAccuVent", resourceCulture); } }

        public static string VitalAlarmDisabled { get { return ResourceManager.GetString("VitalAlarmDisabled", resourceCulture); } }

        public static string VitalAlarmHigh { get { return ResourceManager.GetString("VitalAlarmHigh", resourceCulture); } }

        public static string VitalAlarmLow { get { return ResourceManager.GetString("VitalAlarmLow", resourceCulture); } }

        public static string VitalAlarmNone { get { return ResourceManager.GetString("VitalAlarmNone", resourceCulture); } }

        public static string VitalCprCompression { get { return ResourceManager.GetString("VitalCprCompression", resourceCulture); } }

        public static string VitalEtco2 { get { return ResourceManager.GetString("VitalEtco2", resourceCulture); } }

        public static string VitalFico2 { get { return ResourceManager.GetString("VitalFico2", resourceCulture); } }

        public static string VitalHeartRate { get { return ResourceManager.GetString("VitalHeartRate", resourceCulture); } }

        public static string VitalInvalid { get { return ResourceManager.GetString("VitalInvalid", resourceCulture); } }

        public static string VitalPerfusionIndex { get { return ResourceManager.GetString("VitalPerfusionIndex", resourceCulture); } }

        public static string VitalPlethVariabilityIndex { get { return ResourceManager.GetString("VitalPlethVariabilityIndex", resourceCulture); } }

        public static string VitalPressure { get { return ResourceManager.GetString("VitalPressure", resourceCulture); } }

        public static string VitalPressureMeanFirst { get { return ResourceManager.GetString("VitalPressureMeanFirst", resourceCulture); } }

        public static string VitalPressureMeanOnly { get { return ResourceManager.GetString("VitalPressureMeanOnly", resourceCulture); } }

        public static string VitalPressureNoMean { get { return ResourceManager.GetString("VitalPressureNoMean", resourceCulture); } }

        public static string VitalRespirationRate { get { return ResourceManager.GetString("VitalRespirationRate", resourceCulture); } }

        public static string VitalsDescriptionSeparator { get { return ResourceManager.GetString("VitalsDescriptionSeparator", resourceCulture); } }

        public static string VitalSpCo { get { return ResourceManager.GetString("VitalSpCo", resourceCulture); } }

        public static string VitalSpHb { get { return ResourceManager.GetString("VitalSpHb", resourceCulture); } }

        public static string VitalSpMet { get { return ResourceManager.GetString("VitalSpMet", resourceCulture); } }

        public static string VitalSpo2 { get { return ResourceManager.GetString("VitalSpo2", resourceCulture); } }

        public static string VitalSpOc { get { return ResourceManager.GetString("VitalSpOc", resourceCulture); } }

        public static string VitalTemperature { get { return ResourceManager.GetString("VitalTemperature", resourceCulture); } }

        public static string VitalTemperatureDT { get { return ResourceManager.GetString("VitalTemperatureDT", resourceCulture); } }

        public static string VitalTemperatureT0 { get { return ResourceManager.GetString("VitalTemperatureT0", resourceCulture); } }

        public static string VitalTemperatureT1 { get { return ResourceManager.GetString("VitalTemperatureT1", resourceCulture); } }

        public static string VitalTypeAccuVent { get { return ResourceManager.GetString("VitalTypeAccuVent", resourceCulture); } }

        public static string VitalTypeCprCompression { get { return ResourceManager.GetString("VitalTypeCprCompression", resourceCulture); } }

        public static string VitalTypeEtco2 { get { return ResourceManager.GetString("VitalTypeEtco2", resourceCulture); } }

        public static string VitalTypeFico2 { get { return ResourceManager.GetString("VitalTypeFico2", resourceCulture); } }

        public static string VitalTypeHeartRate { get { return ResourceManager.GetString("VitalTypeHeartRate", resourceCulture); } }

        public static string VitalTypeIbp { get { return ResourceManager.GetString("VitalTypeIbp", resourceCulture); } }

        public static string VitalTypeNibp { get { return ResourceManager.GetString("VitalTypeNibp", resourceCulture); } }

        public static string VitalTypePerfusionIndex { get { return ResourceManager.GetString("VitalTypePerfusionIndex", resourceCulture); } }

        public static string VitalTypePi { get { return ResourceManager.GetString("VitalTypePi", resourceCulture); } }

        public static string VitalTypePlethVariabilityIndex { get { return ResourceManager.GetString("VitalTypePlethVariabilityIndex", resourceCulture); } }

        public static string VitalTypePvi { get { return ResourceManager.GetString("VitalTypePvi", resourceCulture); } }

        public static string VitalTypeRespirationRate { get { return ResourceManager.GetString("VitalTypeRespirationRate", resourceCulture); } }

        public static string VitalTypeSpCo { get { return ResourceManager.GetString("VitalTypeSpCo", resourceCulture); } }

        public static string VitalTypeSpHb { get { return ResourceManager.GetString("VitalTypeSpHb", resourceCulture); } }

        public static string VitalTypeSpMet { get { return ResourceManager.GetString("VitalTypeSpMet", resourceCulture); } }

        public static string VitalTypeSpo2 { get { return ResourceManager.GetString("VitalTypeSpo2", resourceCulture); } }

        public static string VitalTypeSpOc { get { return ResourceManager.GetString("VitalTypeSpOc", resourceCulture); } }

        public static string VitalTypeTemperature { get { return ResourceManager.GetString("VitalTypeTemperature", resourceCulture); } }

        public static string VitalTypeTwl { get { return ResourceManager.GetString("VitalTypeTwl", resourceCulture); } }

        public static string WaveformCprCompression { get { return ResourceManager.GetString("WaveformCprCompression", resourceCulture); } }

        public static string WaveformCprWaveform { get { return ResourceManager.GetString("WaveformCprWaveform", resourceCulture); } }

        public static string WaveformEcg { get { return ResourceManager.GetString("WaveformEcg", resourceCulture); } }

        public static string WaveformEcg2 { get { return ResourceManager.GetString("WaveformEcg2", resourceCulture); } }

        public static string WaveformEcg3 { get { return ResourceManager.GetString("WaveformEcg3", resourceCulture); } }

        public static string WaveformEcg4 { get { return ResourceManager.GetString("WaveformEcg4", resourceCulture); } }

        public static string WaveformEtco2 { get { return ResourceManager.GetString("WaveformEtco2", resourceCulture); } }

        public static string WaveformFilteredEcg { get { return ResourceManager.GetString("WaveformFilteredEcg", resourceCulture); } }

        public static string WaveformIbp1 { get { return ResourceManager.GetString("WaveformIbp1", resourceCulture); } }

        public static string WaveformIbp2 { get { return ResourceManager.GetString("WaveformIbp2", resourceCulture); } }

        public static string WaveformIbp3 { get { return ResourceManager.GetString("WaveformIbp3", resourceCulture); } }

        public static string WaveformSpo2 { get { return ResourceManager.GetString("WaveformSpo2", resourceCulture); } }

        public static string WaveformTypeAutopulseLoadSignal { get { return ResourceManager.GetString("WaveformTypeAutopulseLoadSignal", resourceCulture); } }

        public static string WaveformTypeBatteryCapacity { get { return ResourceManager.GetString("WaveformTypeBatteryCapacity", resourceCulture); } }

        public static string WaveformTypeCO2 { get { return ResourceManager.GetString("WaveformTypeCO2", resourceCulture); } }

        public static string WaveformTypeCPRAcceleration { get { return ResourceManager.GetString("WaveformTypeCPRAcceleration", resourceCulture); } }

        public static string WaveformTypeFilteredECG { get { return ResourceManager.GetString("WaveformTypeFilteredECG", resourceCulture); } }

        public static string WaveformTypeIBP { get { return ResourceManager.GetString("WaveformTypeIBP", resourceCulture); } }

        public static string WaveformTypeIBP1 { get { return ResourceManager.GetString("WaveformTypeIBP1", resourceCulture); } }

        public static string WaveformTypeIBP2 { get { return ResourceManager.GetString("WaveformTypeIBP2", resourceCulture); } }

        public static string WaveformTypeIBP3 { get { return ResourceManager.GetString("WaveformTypeIBP3", resourceCulture); } }

        public static string WaveformTypeImpedanceRespiration { get { return ResourceManager.GetString("WaveformTypeImpedanceRespiration", resourceCulture); } }

        public static string WaveformTypeNIBP { get { return ResourceManager.GetString("WaveformTypeNIBP", resourceCulture); } }

        public static string WaveformTypePadsImpedance { get { return ResourceManager.GetString("WaveformTypePadsImpedance", resourceCulture); } }

        public static string WaveformTypeSpCO { get { return ResourceManager.GetString("WaveformTypeSpCO", resourceCulture); } }

        public static string WaveformTypeSpHB { get { return ResourceManager.GetString("WaveformTypeSpHB", resourceCulture); } }

        public static string WaveformTypeSpMET { get { return ResourceManager.GetString("WaveformTypeSpMET", resourceCulture); } }

        public static string WaveformTypeSpO2 { get { return ResourceManager.GetString("WaveformTypeSpO2", resourceCulture); } }

        public static string WaveformTypeTemperature { get { return ResourceManager.GetString("WaveformTypeTemperature", resourceCulture); } }

        public static string WaveformTypeTwelveLead_Lead_aVF { get { return ResourceManager.GetString("WaveformTypeTwelveLead_Lead_aVF", resourceCulture); } }

        public static string WaveformTypeTwelveLead_Lead_aVL { get { return ResourceManager.GetString("WaveformTypeTwelveLead_Lead_aVL", resourceCulture); } }

        public static string WaveformTypeTwelveLead_Lead_aVR { get { return ResourceManager.GetString("WaveformTypeTwelveLead_Lead_aVR", resourceCulture); } }

        public static string UIDPattern { get { return ResourceManager.GetString("UIDPattern", resourceCulture); } }
    }
}
