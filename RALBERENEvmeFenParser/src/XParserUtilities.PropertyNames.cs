// Written for this build: the half of XParserUtilities that holds the full-disclosure record's
// field names is missing. Each holds its own name, as a hidden string is handed back undecoded, so
// AnalyzeAudioDetails finds no full-disclosure root in a real recording (the README says so).
namespace RALBEREN.EvmeFen.Parser
{
    public static partial class XParserUtilities
    {
        private const string FULLDISCLOSURE_PROPERTY = "FULLDISCLOSURE_PROPERTY";

        private const string TYPE_PROPERTY = "TYPE_PROPERTY";

        private const string VITALSIGNS_PROPERTY = "VITALSIGNS_PROPERTY";

        private const string TYPEID_PROPERTY = "TYPEID_PROPERTY";

        private const string PROPERTIES_PROPERTY = "PROPERTIES_PROPERTY";

        private const string SECONDS_PROPERTY = "SECONDS_PROPERTY";

        private const string MILLI_SECONDS_PROPERTY = "MILLI_SECONDS_PROPERTY";
    }
}
