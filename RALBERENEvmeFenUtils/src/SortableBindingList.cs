/*
 * A BindingList that sorts by a public property when a bound control asks. It builds an OrderBy
 * delegate from an expression tree and caches it per property and direction. A snapshot of the
 * items is refreshed on every change event. ApplySortCore sorts that snapshot and reloads the
 * visible items from the result. The stored direction starts as Descending and flips after each
 * sort, so successive sorts alternate.
 */
using System;
using System.Linq.Expressions;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Reflection;

namespace RALBEREN.EvmeFen.Utils
{
	public class SortableBindingList<T> : BindingList<T>
	{
		/// <summary>
		/// Static, so it is shared by all instances for the same T; keys join the type GUID,
		/// property name and method name, giving one delegate per property and direction.
		/// </summary>
		private readonly static Dictionary<string, Func<List<T>, IEnumerable<T>>> cachedOrderByExpressions = new Dictionary<string, Func<List<T>, IEnumerable<T>>>();
		private List<T> originalList;

		private PropertyDescriptor sortProperty;
		private ListSortDirection sortDirection = ListSortDirection.Descending;

		private Action<SortableBindingList<T>, List<T>> populateBaseList = (x, y) => x.ResetItems(y);

		public SortableBindingList()
		{
			originalList = new List<T>();
		}
		public SortableBindingList(IEnumerable<T> enumerable)
		{
			populateBaseList = (x, y) => x.ResetItems(y);
			sortDirection = ListSortDirection.Descending;

			originalList = enumerable.ToList();
			populateBaseList(this, originalList);
		}

		public SortableBindingList(List<T> list)
		{
			populateBaseList = (x, y) => x.ResetItems(y);
			sortDirection = ListSortDirection.Descending;

			originalList = list;
			populateBaseList(this, originalList);
		}

		protected override bool SupportsSortingCore
		{
			get
			{
				return true;
			}
		}

		protected override ListSortDirection SortDirectionCore
		{
			get
			{
				return sortDirection;
			}
		}


		protected override PropertyDescriptor SortPropertyCore
		{
			get
			{
				return sortProperty;
			}
		}


		protected override void ApplySortCore(PropertyDescriptor prop, ListSortDirection direction)
		{
			sortProperty = prop;
			// For values 20, 40, 30, the first sort finds Descending, calls OrderByDescending and
			// shows 40, 30, 20; the next sort uses OrderBy and shows 20, 30, 40.
			var orderByMethodName = sortDirection == ListSortDirection.Ascending ? "OrderBy" : "OrderByDescending";
			var cacheKey = typeof(T).GUID.ToString() + prop.Name + orderByMethodName;
			if (!cachedOrderByExpressions.ContainsKey(cacheKey))
				CreateOrderByMethod(prop, orderByMethodName, cacheKey);

			ResetItems(cachedOrderByExpressions[cacheKey](originalList).ToList());
			ResetBindings();
			sortDirection = sortDirection == ListSortDirection.Ascending ? ListSortDirection.Descending : ListSortDirection.Ascending;
		}

		/// <summary>
		/// Compiles x =&gt; Enumerable.OrderBy(x, itm =&gt; itm.Property) using the two-parameter
		/// overload with no comparer; the descriptor must name a public property of T, because it
		/// is looked up by name through reflection.
		/// </summary>
		private static void CreateOrderByMethod(PropertyDescriptor prop, string orderByMethodName, string cacheKey)
		{
			var param = Expression.Parameter(typeof(List<T>), "x");
			var sortedItem = Expression.Parameter(typeof(T), "itm");

			var property = typeof(T).GetProperty(prop.Name);
			var sortLambda = Expression.Lambda(Expression.MakeMemberAccess(sortedItem, property), new ParameterExpression[] { sortedItem });

			var genericMethod = typeof(Enumerable).GetMethods().Single(r => (r.Name == orderByMethodName) && r.GetParameters().Length == 2).MakeGenericMethod(new Type[] { typeof(T), prop.PropertyType });

			var sortCallExpression = Expression.Call(genericMethod, new Expression[]{
				param,
				sortLambda
			});

			var lambda = Expression.Lambda<Func<List<T>, IEnumerable<T>>>(sortCallExpression, new ParameterExpression[] { param });
			cachedOrderByExpressions.Add(cacheKey, lambda.Compile());
		}


		protected override void RemoveSortCore()
		{
			ResetItems(originalList);
		}

		/// <summary>
		/// ClearItems and InsertItem each raise ListChanged, which replaces the snapshot field; the
		/// list passed in is still read through its own reference, so the loop is unaffected.
		/// </summary>
		private void ResetItems(IList<T> items)
		{
			ClearItems();
			for (int i = 0; i < items.Count; i++)
			{
				InsertItem(i, items[i]);
			}
		}

		/// <summary>
		/// The base method is called after the snapshot is taken. Each change replaces the snapshot with the current items,
		/// so a later sort starts from the list as it is shown.
		/// </summary>
		protected override void OnListChanged(ListChangedEventArgs e)
		{
			originalList = Items.ToList();
			base.OnListChanged(e);
		}
	}
}
