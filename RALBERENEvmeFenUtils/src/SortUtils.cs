/*
 * Sorts comparable values with LINQ OrderBy, which is stable, so equal items keep their input
 * order; a null source yields null.
 */
using System.Collections.Generic;
using System.Linq;

namespace RALBEREN.EvmeFen.Utils
{
	public static class SortUtils
	{
		public static List<T> ToStableSortedList<T>(this IEnumerable<T> values) where T : System.IComparable<T>
			=> values?.OrderBy(i => i).ToList();

		public static IEnumerable<T> ToStableSortedEnumerable<T>(this IEnumerable<T> values) where T : System.IComparable<T>
			=> values?.OrderBy(i => i);
	}
}
