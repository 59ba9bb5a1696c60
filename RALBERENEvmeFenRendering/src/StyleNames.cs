// Written for this build: the style names of the 12-lead report were missing. MigraDoc's own
// StyleNames holds none of these, so they are the project's names for the styles it adds.
namespace RALBEREN.EvmeFen.Rendering
{
    internal static class StyleNames
    {
        public const string DefaultNormal = MigraDocCore.DocumentObjectModel.StyleNames.Normal;
        public const string Title = "Title";
        public const string HeaderSubTitles = "HeaderSubTitles";
        public const string TwelveLeadReportSubHeader = "TwelveLeadReportSubHeader";
        public const string TwelveLeadReportLeadHeader = "TwelveLeadReportLeadHeader";
        public const string TwelveLeadReportReadingHeader = "TwelveLeadReportReadingHeader";
        public const string TwelveLeadReportValueOrLocation = "TwelveLeadReportValueOrLocation";
    }
}
