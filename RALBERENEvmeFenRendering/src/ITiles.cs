// Written for this build: the interface was missing; Tiles implements it.
using System.Collections.Generic;

namespace RALBEREN.EvmeFen.Rendering
{
    /// <summary>
    /// The tiles of a source file, each generated when asked for.
    /// </summary>
    public interface ITiles : IList<ITile>
    {
    }
}
