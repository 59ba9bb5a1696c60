// Written for this build: the decoder of the hidden strings is missing and stays so (see README).
// It hands back its argument as text, undecoded.
namespace RALBEREN.EvmeFen.Rendering
{
    internal static class StringDecoder
    {
        public static string DecodeString(int code)
        {
            return code.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
