// Written for this build: the table of XML names of the AED G5 output is missing. Each entry
// holds its own name, as a hidden string is handed back undecoded.
namespace RALBEREN.EvmeFen.Parser
{
    /// <summary>
    /// Every constant's value is the same text as its name, so Key.REF compares equal only to the
    /// string "REF".
    /// </summary>
    internal static class Key
    {
        /// <summary>
        /// Entries are sorted by ordinal character code, where capitals come before lower case.
        /// That is why REF, with a capital E, comes before RecordNumber.
        /// </summary>
        internal const string ConfigSchemaNameSpace = "ConfigSchemaNameSpace";

        /// <summary>
        /// LOW and REF are upper case in value as well as in name, so an ordinal comparison with
        /// "low" or "Ref" does not match.
        /// </summary>
        internal const string LOW = "LOW";

        internal const string MultValueMaskName = "MultValueMaskName";

        internal const string REF = "REF";

        internal const string RecordNumber = "RecordNumber";

        internal const string SummarySchemaNameSpace = "SummarySchemaNameSpace";

        internal const string XmlFileAttributeLengthSchemaNameSpaceValue = "XmlFileAttributeLengthSchemaNameSpaceValue";

        internal const string XmlFileDataSchemaValue = "XmlFileDataSchemaValue";

        internal const string XmlFileDataTimeSchemaNameSpaceValue = "XmlFileDataTimeSchemaNameSpaceValue";

        /// <summary>
        /// The three XmlRescueData entries differ only in their final digit.
        /// </summary>
        internal const string XmlRescueDataV1 = "XmlRescueDataV1";

        internal const string XmlRescueDataV2 = "XmlRescueDataV2";

        internal const string XmlRescueDataV3 = "XmlRescueDataV3";

        internal const string XmlRescueRecordTypeValue = "XmlRescueRecordTypeValue";

        internal const string XmlRescueRecordValue = "XmlRescueRecordValue";

        internal const string XmlRescueSchemaNameSpaceEpochValue = "XmlRescueSchemaNameSpaceEpochValue";

        internal const string XmlRescueSchemaNameSpaceRescueCountValue = "XmlRescueSchemaNameSpaceRescueCountValue";

        internal const string XmlRescueSchemaNameSpaceValue = "XmlRescueSchemaNameSpaceValue";

        internal const string XmlRescueSchemaNameSpaceVerValue = "XmlRescueSchemaNameSpaceVerValue";
    }
}
