using System.Collections.Generic;

namespace Telranor.Helpers.Extensions
{
    public static class EnumerableExtensions
    {
        /// <summary>
        /// The values joined by the separator, as string.Join gives them.
        /// </summary>
        public static string Join(this IEnumerable<string> values, string separator)
        {
            return string.Join(separator, values);
        }
    }
}
