// Written for this build: the English resource table of the AED G5 output (schemas, texts) is
// missing. Each entry holds its own name, as a hidden string is handed back undecoded.
namespace RALBEREN.EvmeFen.Parser
{
    internal static class Resource_EN
    {
        internal const string EndOfDisclosures = "EndOfDisclosures";

        internal const string UnknownType = "UnknownType";

        internal const string XmlConfigSchemaURL = "XmlConfigSchemaURL";

        internal const string XmlG5Schema = "XmlG5Schema";

        internal const string XmlRescueSchema = "XmlRescueSchema";

        internal const string XmlSchemaSummaryV2_4 = "XmlSchemaSummaryV2_4";
    }
}
