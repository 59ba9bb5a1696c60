// Written for this build: the dashboard sets its cards' dynamic properties through Upsert, which
// was missing. It stands in the namespace that those files use (Telranor.Utilities).
using System.Collections.Generic;

namespace Telranor.Utilities
{
    public static class DictionaryExtensions
    {
        /// <summary>
        /// Adds the key with the value, or replaces the value of a key that is already there.
        /// </summary>
        public static void Upsert<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, TValue value)
        {
            dictionary[key] = value;
        }
    }
}
