// Written for this build: the separator that the snapshot's subheader puts between its parts was
// missing.
namespace RALBEREN.EvmeFen.Rendering
{
    internal static class PlotChars
    {
        public const string Bullet = " \u2022 ";
    }
}
