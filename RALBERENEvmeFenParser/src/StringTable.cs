// Written for this build: the decoder of this part's hidden strings is missing and stays so.
// Get(n) hands back its argument as text, undecoded.
using System.Globalization;

namespace RALBEREN.EvmeFen.Parser
{
    internal static class StringTable
    {
        internal static string Get(int n)
        {
            return n.ToString(CultureInfo.InvariantCulture);
        }
    }
}
