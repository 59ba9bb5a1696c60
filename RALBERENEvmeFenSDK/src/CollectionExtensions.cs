// Written for this build: the collection tests that the case and the audio injector call were
// missing.
using System.Collections.Generic;
using System.Linq;

namespace RALBEREN.EvmeFen.SDK
{
	/// <summary>
	/// The collection tests that the SDK calls.
	/// </summary>
	internal static class CollectionExtensions
	{
		public static bool IsNotNullOrEmpty<T>(this IEnumerable<T> values)
		{
			return values != null && values.Any();
		}

		public static bool HasAnyElements<T>(this IEnumerable<T> values)
		{
			return values != null && values.Any();
		}
	}
}
