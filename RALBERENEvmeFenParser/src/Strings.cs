// Written for this build: the parser's diagnostic format strings were missing; RParser and
// Measurements write their trace lines with them.
namespace RALBEREN.EvmeFen.Parser
{
    internal static class Strings
    {
        /// <summary>
        /// Block, file position, elapsed seconds, message.
        /// </summary>
        internal const string ParseStart = "{0,-24} FP={1,8} T={2,12:0.000}  {3}";

        /// <summary>
        /// File position, length.
        /// </summary>
        internal const string FileCreate = "File create FP={0,8} L={1,8}";

        /// <summary>
        /// Format of a time of day or elapsed time, to the millisecond.
        /// </summary>
        internal const string CurrentDateTimePrecision = @"hh\:mm\:ss\.fff";

        /// <summary>
        /// Alarm mark, second data.
        /// </summary>
        internal const string SEGMENT__MEASUREMENTS__TO_STRING = "{0}{1}";

        /// <summary>
        /// Prefix of the resource keys of the 12-lead analysis statements.
        /// </summary>
        internal const string TwelveLead_R_ = "TwelveLead_R_";
    }
}
