// Written for this build: the enum was missing; its members follow MagnifiedEcgGraph.DataStateType.
namespace RALBEREN.EvmeFen.Rendering
{
    /// <summary>
    /// The state of a waveform sample. Begin and End stand only at the ends of a trace.
    /// </summary>
    public enum SampleState
    {
        Begin,
        End,
        Good,
        Bad,
        Missing,
        ExternalPacingSpike
    }
}
