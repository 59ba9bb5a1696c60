/*
 * Pairs a downloaded case with an error, using default Json.NET naming.
 */
namespace Telranor.eNet.Workflow.Service.Dtos
{
    public class DownloadCaseResponse
    {
        public Error Error { get; set; }
        public Case Case { get; set; }
    }
}
