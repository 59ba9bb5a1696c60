// Written for this build: the constants were missing. Colours are named as MigraDoc's Color.Parse
// reads them; sizes are MigraDoc unit strings.
namespace RALBEREN.EvmeFen.Rendering
{
    /// <summary>
    /// Colours, sizes, the case file extension and the resource root of the incident-log report.
    /// </summary>
    internal static class Constants
    {
        public const string k_Red = "0xFFFF0000";
        public const string k_Blue = "0xFF0000FF";
        public const string k_Grey = "0xFF808080";

        public const string k_cdf = ".cdf";

        public const string k_ResourcesRootNamespace = "RALBEREN.EvmeFen.Rendering.Resources.";

        public const string k_PointExtraThin = "0.25pt";
        public const string k_PointThin = "0.5pt";

        public const string k_Inch0_7 = "0.7in";
        public const string k_Inch1_5 = "1.5in";
        public const string k_Inch2_0 = "2in";
        public const string k_Inch2_5 = "2.5in";
        public const string k_Inch3 = "3in";
        public const string k_Inch4_5 = "4.5in";

        public const string k_DefibimageHeight = "0.75in";
    }
}
