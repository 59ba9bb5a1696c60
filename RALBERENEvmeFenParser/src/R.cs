// Written for this build: the lookup of this part's localised format strings is missing and its
// table with it; S(text) hands back its argument as it is.
namespace RALBEREN.EvmeFen.Parser
{
    internal static class R
    {
        internal static string S(string text)
        {
            return text;
        }
    }
}
