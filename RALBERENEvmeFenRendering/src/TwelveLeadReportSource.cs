// Written for this build: the enum was missing; its members are the ones ReportTwelveLeadsBase names.
namespace RALBEREN.EvmeFen.Rendering
{
    /// <summary>
    /// Where a 12-lead in a report comes from.
    /// </summary>
    public enum TwelveLeadReportSource
    {
        Device,
        MultiPoint
    }
}
