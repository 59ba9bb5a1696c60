// Written for this build: the enum was missing; its members are the ones TwelveLeadFullEcgGraph names.
namespace RALBEREN.EvmeFen.Rendering
{
    /// <summary>
    /// The state of a 12-lead trace sample: clear, marked as a lead fault, leads off, or the end.
    /// </summary>
    public enum LeadState
    {
        Clear,
        Marker,
        LeadsOffStop,
        End
    }
}
