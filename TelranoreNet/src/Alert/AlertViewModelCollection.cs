/*
 * An observable list of alert view models whose default collection view sorts newest first by
 * CreatedTime. It subscribes to each item's PropertyChanged as items enter and leave the list.
 * When a changed property is one the view sorts on, it raises a Replace of that item in place so
 * the view re-sorts it.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;

namespace Telranor.eNet.Alert
{
    public class AlertViewModelCollection : ObservableCollection<AlertViewModel>
    {
        private readonly ICollectionView _view;

        public AlertViewModelCollection()
        {
            _view = CollectionViewSource.GetDefaultView(this);
            SetFilter("");
            Sort("CreatedTime", ListSortDirection.Descending);
        }

        public void Sort(string propertyName, ListSortDirection sortDirection)
        {
             // Clearing first means the view is sorted by exactly one property at a time.
             _view.SortDescriptions.Clear();
             _view.SortDescriptions.Add(new SortDescription(propertyName, sortDirection));
        }

        public void SetFilter(string searchString)
        {
            _view.Filter = ViewFilter;
        }

        private bool ViewFilter(object item)
        {
            return true;
        }

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            // Handlers are detached from outgoing items and attached to incoming ones, so each
            // listed item holds one subscription; a Replace does both.
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    AddPropertyChanged(e.NewItems);
                    break;
                case NotifyCollectionChangedAction.Remove:
                    RemovePropertyChanged(e.OldItems);
                    break;
                case NotifyCollectionChangedAction.Reset:
                case NotifyCollectionChangedAction.Replace:
                    RemovePropertyChanged(e.OldItems);
                    AddPropertyChanged(e.NewItems);
                    break;
            }

            base.OnCollectionChanged(e);
        }

        private void AddPropertyChanged(IEnumerable items)
        {
            if (items != null)
            {
                foreach (INotifyPropertyChanged item in items.OfType<INotifyPropertyChanged>())
                {
                    item.PropertyChanged += OnItemPropertyChanged;
                }
            }
        }

        private void RemovePropertyChanged(IEnumerable items)
        {
            if (items != null)
            {
                foreach (INotifyPropertyChanged item in items.OfType<INotifyPropertyChanged>())
                {
                    item.PropertyChanged -= OnItemPropertyChanged;
                }
            }
        }

        private void OnItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var propertyAffectsSort = false;
            foreach (var description in _view.SortDescriptions)
            {
                // This is a substring test on the sort property name: with the default CreatedTime
                // sort, a TimeAgoText change does not match, while a CreatedTime change does.
                if (description.PropertyName.Contains(e.PropertyName))
                {
                    propertyAffectsSort = true;
                    break;
                }
            }

            if (propertyAffectsSort)
            {
                // The old and new item are the same object at its current index. Passing this back
                // through OnCollectionChanged detaches and reattaches the handler, leaving one
                // subscription, and the base notification makes the view re-place the item.
                var resetAction = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, sender, sender, Items.IndexOf((AlertViewModel)sender));
                OnCollectionChanged(resetAction);
            }
        }
    }
}
