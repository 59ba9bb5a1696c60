// Missing shared constants: only the members that the code uses.
namespace RALBEREN.EvmeFen.Resource {
    public static class Constants {
        public const string ConsolasFont = "Consolas";
    }
}
