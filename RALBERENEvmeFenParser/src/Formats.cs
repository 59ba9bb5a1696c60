// Written for this build: the date and time formats of a recording's configuration were missing;
// they are the ones the PD parser writes its dates and times in.
namespace RALBEREN.EvmeFen.Parser
{
    internal static class Formats
    {
        internal const string RecordedDateString = "MM/dd/yyyy";

        internal const string RecordedTimeString = "HH:mm:ss";
    }
}
