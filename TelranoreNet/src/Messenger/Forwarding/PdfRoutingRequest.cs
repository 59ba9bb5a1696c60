/*
 * Holds a PDF's file path, its file name and a monitor title, all set once by the constructor and
 * only read afterwards.
 */
namespace Telranor.eNet.Messenger.Forwarding
{
    public class PdfRoutingRequest
    {
        public string FilePath { get; }
        public string FileName { get; }
        public string MonitorTitle { get; }
        
        public PdfRoutingRequest(string filePath, string fileName, string monitorTitle)
        {
            this.FilePath = filePath;
            this.FileName = fileName;
            this.MonitorTitle = monitorTitle;
        }
    }
}
