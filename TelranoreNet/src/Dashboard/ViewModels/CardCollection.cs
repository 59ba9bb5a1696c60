/*
 * Keeps dashboard cards in an observable list whose default collection view carries the sort, so
 * controls bound to the collection show them sorted. Sort(CardSortOrder) picks a primary key and
 * appends unused tie-breakers. The overrides subscribe to PropertyChanged of items that raise it;
 * when a changed property is part of the sort, the item is reported as replaced so the view
 * re-sorts it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Data;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows.Controls;
using Telranor.eNet.Dashboard.Dtos;
using NLog;

namespace Telranor.eNet.Dashboard.ViewModels
{
	public class CardCollection : ObservableCollection<Card>
	{
		private static readonly Logger _logger = LogManager.GetCurrentClassLogger();
		
		private readonly ICollectionView _view;

		public CardSortOrder SortOrder { get; set; }

		public CardCollection(CardSortOrder cardSortOrder)
		{
			// The default view is the one a control gets when bound directly to this collection,
			// so sort descriptions set on it order the bound grid.
			_view = CollectionViewSource.GetDefaultView(this);

			SetFilter("");

			Sort(cardSortOrder);
		}

		/// <summary>
		/// Tie-breakers fill in behind the primary key. ShortestEta ends as SortableEta ascending,
		/// Priority descending, CreatedTime descending. None adds no primary key, leaving Priority,
		/// SortableEta, CreatedTime in that order.
		/// </summary>
		public void Sort(CardSortOrder cardSortOrder)
		{
			SortOrder = cardSortOrder;
			var sortDescriptions = new List<SortDescription>();
			switch (cardSortOrder)
			{
				case CardSortOrder.HighestPriority:
					sortDescriptions.Add(new SortDescription(nameof(Card.Priority), ListSortDirection.Descending));
					break;

				case CardSortOrder.LowestPriority:
					sortDescriptions.Add(new SortDescription(nameof(Card.Priority), ListSortDirection.Ascending));
					break;

				case CardSortOrder.ShortestEta:
					sortDescriptions.Add(new SortDescription(nameof(Card.SortableEta), ListSortDirection.Ascending));
					break;

				case CardSortOrder.LongestEta:
					sortDescriptions.Add(new SortDescription(nameof(Card.SortableEta), ListSortDirection.Descending));
					break;

				case CardSortOrder.Newest:
					sortDescriptions.Add(new SortDescription(nameof(Card.CreatedTime), ListSortDirection.Descending));
					break;

				case CardSortOrder.Oldest:
					sortDescriptions.Add(new SortDescription(nameof(Card.CreatedTime), ListSortDirection.Ascending));
					break;

				case CardSortOrder.None:
				default:
					// None and unknown values clear the view's sort here; the final Sort call
					// below still applies the tie-breakers.
					Sort(sortDescriptions);
					break;
			}

			// Add other sort descriptions, that have not already been used, in the order that they are greatest importance
			// Priority
			if (sortDescriptions.All(se => se.PropertyName != nameof(Card.Priority)))
			{
				sortDescriptions.Add(new SortDescription(nameof(Card.Priority), ListSortDirection.Descending));
			}

			// SortableEta
			if (sortDescriptions.All(se => se.PropertyName != nameof(Card.SortableEta)))
			{
				sortDescriptions.Add(new SortDescription(nameof(Card.SortableEta), ListSortDirection.Ascending));
			}

			// Creation Time
			if (sortDescriptions.All(se => se.PropertyName != nameof(Card.CreatedTime)))
			{
				sortDescriptions.Add(new SortDescription(nameof(Card.CreatedTime), ListSortDirection.Descending));
			}

			Sort(sortDescriptions);
		}

		public void Sort(IEnumerable<SortDescription> sortDescriptions)
		{
			// Clearing first makes the given list replace the previous order instead of extending
			// it.
			_view.SortDescriptions.Clear();
			foreach (var sortDescription in sortDescriptions)
			{
				_view.SortDescriptions.Add(sortDescription);
			}
		}

		public void Sort(string propertyName, ListSortDirection sortDirection)
		{
			Sort(new List<SortDescription>{new SortDescription(propertyName, sortDirection)});
		}

		public void SetFilter(string searchString)
		{
			_view.Filter = ViewFilter;
		}

		/// <summary>
		/// Accepts every item, so all cards stay visible whatever searchString was given.
		/// </summary>
		private bool ViewFilter(object item)
		{
			return true;
		}

		/// <summary>
		/// Keeps one handler per contained item: added items are hooked, removed ones unhooked, and
		/// Replace does both.
		/// </summary>
		protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
		{
			switch (e.Action)
			{
				case NotifyCollectionChangedAction.Add:
					AddPropertyChanged(e.NewItems);
					break;

				case NotifyCollectionChangedAction.Remove:
					RemovePropertyChanged(e.OldItems);
					break;

				case NotifyCollectionChangedAction.Replace:
				case NotifyCollectionChangedAction.Reset:
					RemovePropertyChanged(e.OldItems);
					AddPropertyChanged(e.NewItems);
					break;
			}

			base.OnCollectionChanged(e);
		}

		protected override void ClearItems()
		{
			// Clear raises Reset with no old items, so items are unhooked here while still in
			// Items.
			RemovePropertyChanged(Items);
			base.ClearItems();
		}

		private void AddPropertyChanged(IEnumerable items)
		{
			if (items != null)
			{
				foreach (var INotifyPropertyChanged in items.OfType<INotifyPropertyChanged>())
				{
					INotifyPropertyChanged.PropertyChanged += OnItemPropertyChanged;
				}
			}
		}

		private void RemovePropertyChanged(IEnumerable items)
		{
			if (items != null)
			{
				foreach (var INotifyPropertyChanged in items.OfType<INotifyPropertyChanged>())
				{
					INotifyPropertyChanged.PropertyChanged -= OnItemPropertyChanged;
				}
			}
		}

		private void OnItemPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Check to see if the property being changed is a sort property, so that the card can be resorted
			bool sortPropertyChanged = false;
			// Substring match: a change to Eta matches a SortableEta sort. An empty property name,
			// meaning all properties changed, is contained in every name and also re-sorts.
			foreach (var sortDescription in _view.SortDescriptions)
			{
				// Check using "Contains" instead of exact match since ObservableCard uses multiple sort property name
				if (sortDescription.PropertyName.Contains(e.PropertyName))
				{
					sortPropertyChanged = true;
					break;
				}
			}

			// Only if a sort property was changed will a you need to do a card replace on the card in the collection, making it look like the sort-by property was changed
			if (sortPropertyChanged)
			{
				// Reporting the card as replaced by itself at its own index makes the view
				// reposition it; the Replace branch unhooks and rehooks it, leaving one handler.
				var args = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, sender, sender, Items.IndexOf((Card) sender));
				// Exceptions from collection-change listeners are logged rather than reaching the
				// code that raised PropertyChanged.
				try
				{
					OnCollectionChanged(args);
				}
				catch (Exception ex)
				{
					_logger.Error(ex, "Cards update Error");
				}
			}
		}
	}
}
