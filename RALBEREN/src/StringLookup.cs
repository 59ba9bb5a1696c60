// Written for this build: the decoder behind StringLookup is missing. The code hides some of its
// own strings behind it; they stay hidden: gc hands back its argument as text, undecoded.
/// <summary>
/// Looks up the hidden strings of this library by number.
/// </summary>
internal static class StringLookup {
    internal static string gc(int id) {
        return id.ToString(System.Globalization.CultureInfo.InvariantCulture);
    }
}
