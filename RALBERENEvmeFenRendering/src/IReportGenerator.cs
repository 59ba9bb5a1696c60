// Written for this build: the interface was missing. ReportGenerator implements it; the program
// (018) holds its report generator through it, with the members it calls.
using RALBEREN.EvmeFen.Utils;

namespace RALBEREN.EvmeFen.Rendering
{
    /// <summary>
    /// Writes PDF reports from recordings.
    /// </summary>
    public interface IReportGenerator
    {
        string Author { get; set; }

        event Progress LoadProgress;

        string GenerateReportTwelveLead(string fileName, string destinationFolder);

        string GenerateReportVitalTrend(string fileName, string destinationFolder, int interval = 0);

        string GenerateReportVitalTrend(string fileName, string destinationFolder, PdfAlgorithmType algorithm);
    }
}
