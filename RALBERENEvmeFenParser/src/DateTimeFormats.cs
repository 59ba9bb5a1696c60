// Written for this build: the table of date and time formats was missing; the M2 parser reads
// device times in the universal form with a trailing Z.
namespace RALBEREN.EvmeFen.Parser
{
    internal sealed class DateTimeFormats
    {
        internal static readonly DateTimeFormats UniversalWithZ = new DateTimeFormats("yyyy-MM-dd'T'HH:mm:ss'Z'");

        private DateTimeFormats(string text)
        {
            Text = text;
        }

        internal string Text { get; }
    }
}
