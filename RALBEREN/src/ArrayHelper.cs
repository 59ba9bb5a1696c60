// Written for this build: the array test that CatalogClient calls was missing.
/// <summary>
/// Array tests.
/// </summary>
internal static class ArrayHelper {
    /// <summary>
    /// True when the array holds at least one element.
    /// </summary>
    internal static bool HasContent<T>(T[] values) {
        return values != null && values.Length > 0;
    }
}
