/*
 * A mutable holder of server values with public getters and setters and no validation, so each
 * string and ListenerIP stays null and each number stays zero until a caller assigns it.
 */
using System.Net;

namespace eNetCommLib
{
    /// <summary>
    /// The server values read from eNetCommLib.dll.config, as eNetSettings reports them.
    /// </summary>
    public class EnetServerSettings
    {
        public string ServerAddress { get; set; }
        public string WebDownloadDirectory { get; set; }
        public IPAddress ListenerIP { get; set; }
        public int ListenerIPIndex { get; set; }
        public int ListenerPort { get; set; }
        public int BufferSize { get; set; }
        public int RetryCount { get; set; }
        public bool StreamingEnabled { get; set; }
        public bool DebuggingEnabled { get; set; }
        public string XORSeed { get; set; }
    }
}
