// Stand-in for the missing key decoder of the resource classes: the keys stay hidden.
// It decodes nothing and hands back its argument as text, undecoded.
namespace RALBEREN.EvmeFen.Resource {
    internal static class ResourceKeys {
        internal static string Get(int key) {
            return key.ToString(global::System.Globalization.CultureInfo.InvariantCulture);
        }

        internal static string aj(int key) {
            return Get(key);
        }
    }
}
