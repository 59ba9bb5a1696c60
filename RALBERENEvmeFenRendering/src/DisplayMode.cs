// Written for this build: the enum was missing; its members follow MagnifiedEcgGraph.DisplayModeType.
namespace RALBEREN.EvmeFen.Rendering
{
    /// <summary>
    /// How a waveform graph lays out its grid.
    /// </summary>
    public enum DisplayMode
    {
        Zoomed,
        Normal,
        Extended,
        Tile,
        StripsReport,
        SnapshotReport
    }
}
