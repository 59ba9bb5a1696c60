// Written for this build: the enum was missing; UpdatePaceStatus reads pace values by its version.
namespace RALBEREN.EvmeFen.Parser
{
    /// <summary>
    /// Layout versions of a generic pace record.
    /// </summary>
    internal enum GenericPaceDecoder
    {
        v1,
        v2
    }
}
