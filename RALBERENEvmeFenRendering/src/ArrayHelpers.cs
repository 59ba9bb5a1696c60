// Written for this build: the helpers were missing.
using System.Collections.Generic;
using System.Linq;

namespace RALBEREN.EvmeFen.Rendering
{
    /// <summary>
    /// Checks that a sequence holds something.
    /// </summary>
    internal static class ArrayHelpers
    {
        /// <summary>
        /// True when the sequence is not null and has at least one item.
        /// </summary>
        public static bool HasItems<T>(IEnumerable<T> items)
        {
            return items != null && items.Any();
        }

        /// <summary>
        /// True when the array is not null and has at least one element.
        /// </summary>
        public static bool HasContent<T>(T[] items)
        {
            return items != null && items.Length > 0;
        }
    }
}
