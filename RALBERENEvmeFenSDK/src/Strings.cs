// Written for this build: the names of the CPR details section and its message were missing;
// CprDetails reads and writes its part of the case information with them. Each value is the
// plain name of its constant.
namespace RALBEREN.EvmeFen.Resource
{
	internal static class Strings
	{
		/// <summary>
		/// The parameter named when the case file is missing.
		/// </summary>
		internal const string ERR_ZOLFILENOTFOUND = "zolFilePath";

		internal const string ELEMENT_CPR_REVIEW_STATUS = "CprReviewStatus";
		internal const string ELEMENT_SELECTED_CPR_ORIGIN = "SelectedCprOrigin";
		internal const string ELEMENT_SELECTED_CPR_PERIODS_MODE = "SelectedCprPeriodsMode";
		internal const string ELEMENT_MANUAL_START_SECOND = "ManualStartSecond";
		internal const string ELEMENT_CPR_PERIODS = "CprPeriods";
		internal const string ELEMENT_CPR_PAUSE_PERIODS = "CprPausePeriods";
		internal const string ELEMENT_ROSC_PERIODS = "RoscPeriods";
		internal const string ELEMENT_RESQPUMP_PERIODS = "ResQPumpPeriods";
		internal const string ELEMENT_AUTOPULSE_PERIODS = "AutoPulsePeriods";
		internal const string ELEMENT_SELECTED_VENTILATION_SOURCE = "SelectedVentilationSource";
		internal const string ELEMENT_VENTILATION_LIST = "VentilationList";
		internal const string ELEMENT_AGGREGATE_REPORTING_STATUS = "AggregateReportingStatus";
		internal const string ELEMENT_VENTILATION_PARENT = "Ventilations";
		internal const string ELEMENT_CAPNOGRAPHY_EVENTS = "CapnographyEvents";
		internal const string ELEMENT_PADS_IMPEDANCE_EVENTS = "PadsImpedanceEvents";
		internal const string ELEMENT_ECG_IMPEDANCE_EVENTS = "EcgImpedanceEvents";

		internal const string ELEMENT_PERIOD = "Period";
		internal const string ELEMENT_START_SECONDS = "StartSeconds";
		internal const string ELEMENT_LENGTH_SECONDS = "LengthSeconds";
		internal const string ELEMENT_REASON = "Reason";
		internal const string ELEMENT_REASON_OTHER = "ReasonOther";
		internal const string ELEMENT_REASON_ANNOTATION = "ReasonAnnotation";
		internal const string ELEMENT_CAUSE = "Cause";
		internal const string ELEMENT_CAUSE_OTHER = "CauseOther";

		internal const string ATTRIBUTE_SOURCE_DETERMINISTIC = "SourceDeterministic";
		internal const string ATTRIBUTE_SECONDS = "Seconds";
		internal const string ATTRIBUTE_MILLISECONDS = "Milliseconds";
		internal const string ATTRIBUTE_DATA_ORIGIN = "DataOrigin";
		internal const string ATTRIBUTE_VALID = "Valid";
	}
}
