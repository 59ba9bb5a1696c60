// Written for this build: the X-series parser's resource table is missing. Each entry holds its
// own name, as a hidden string is handed back undecoded.
namespace RALBEREN.EvmeFen.Parser
{
    internal static class DefibParserResources
    {
        internal const string DecodeBase64FileErrorString = "DecodeBase64FileErrorString";

        internal const string ProcessAudioElementTransferFileSuffix = "ProcessAudioElementTransferFileSuffix";
    }
}
