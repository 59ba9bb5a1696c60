// Written for this build: the interface was missing; Tile2 implements it.
using System;
using System.Drawing;

namespace RALBEREN.EvmeFen.Rendering
{
    /// <summary>
    /// A rendered stretch of a case: its image, where it starts and how long it is.
    /// </summary>
    public interface ITile : ICloneable
    {
        Image Image { get; }

        DateTime Min { get; }

        TimeSpan Span { get; }
    }
}
