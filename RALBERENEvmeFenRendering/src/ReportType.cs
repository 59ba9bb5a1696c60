// Written for this build: the enum was missing; its members are the reports ReportGenerator names.
namespace RALBEREN.EvmeFen.Rendering
{
    /// <summary>
    /// A kind of report that ReportGenerator writes.
    /// </summary>
    public enum ReportType
    {
        ReportTwelveLead,
        ReportFullTwelveLead,
        ReportVitalTrend,
        ReportIncidentLog,
        ReportHipaaDisclosure,
        ReportEcgStripsFullDisclosure,
        ReportEcgStripsEventSummary,
        ReportEcgStripsSelectedSeconds
    }
}
