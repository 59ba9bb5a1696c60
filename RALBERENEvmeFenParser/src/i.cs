// Written for this build: the decoder of this part's hidden strings is missing and stays so.
// eg(n) hands back its argument as text, undecoded.
using System.Globalization;

internal static class i
{
    internal static string eg(int n)
    {
        return n.ToString(CultureInfo.InvariantCulture);
    }
}
