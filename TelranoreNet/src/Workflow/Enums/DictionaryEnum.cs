/*
 * Provides generic lookups between ids and display names in a dictionary table. NameToId scans the
 * entries, compares names ignoring case under the current culture, and returns the first match or
 * the default.
 */
using System.Collections.Generic;

namespace Telranor.eNet.Workflow.Enums
{
    public class DictionaryEnum
	{
        public static T NameToId<T>(Dictionary<T, string> idToNames, string name, T defaultValue)
        {
            foreach (var kvp in idToNames)
            {
                if (string.Compare(kvp.Value, name, System.StringComparison.CurrentCultureIgnoreCase) == 0)
                {
                    return kvp.Key;
                }
            }

            return defaultValue;
        }

        public static string IdToName<T>(Dictionary<T, string> idToNames, T id, T defaultValue)
        {
            // An unknown id is replaced by the default, so the default must be a key in the table
            // or the indexer below throws KeyNotFoundException.
            if (!idToNames.ContainsKey(id))
            {
                id = defaultValue;
            }

            return idToNames[id];
        }
    }
}
