/*
 * Keeps CaseViewModel items in an observable collection whose default WPF collection view is
 * sorted newest CreatedTime first, until Sort is called again. The collection subscribes to each
 * item's PropertyChanged when the item enters and unsubscribes when it leaves. When a changed
 * property matches the active sort, it raises a Replace for that item so the view can move it to
 * its new place.
 */
using Telranor.eNet.Workflow.CaseNaming;
using Telranor.eNet.Workflow.Database.Entities;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Data;

namespace Telranor.eNet.Workflow;

public class CaseViewModelCollection : ObservableCollection<CaseViewModel>
{
    private readonly ICollectionView _view;

    public CaseViewModelCollection()
    {
        // The default view belongs to this collection, so the sort and filter set here apply to
        // every binding that uses that view.
        _view = CollectionViewSource.GetDefaultView(this);
        SetFilter("");
        Sort("CreatedTime", ListSortDirection.Descending);
    }

    /// <summary>
    /// Clears any earlier sort, so only one sort key is active at a time.
    /// </summary>
    public void Sort(string propertyName, ListSortDirection sortDirection)
    {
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

    /// <summary>
    /// Remove, Replace and Reset can carry null item lists, and both helpers return early on null.
    /// For Replace, old items are unsubscribed before new ones are subscribed, so an item replaced
    /// by itself ends up with exactly one handler.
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
        // The Reset raised by Clear carries no old items, so unsubscribe them here.
        RemovePropertyChanged(Items);
        base.ClearItems();
    }

    private void AddPropertyChanged(IEnumerable items)
    {
        if (items == null)
        {
            return;
        }

        foreach (INotifyPropertyChanged item in items.OfType<INotifyPropertyChanged>())
        {
            item.PropertyChanged += OnItemPropertyChanged;
        }
    }

    private void RemovePropertyChanged(IEnumerable items)
    {
        if (items == null)
        {
            return;
        }

        foreach (INotifyPropertyChanged item in items.OfType<INotifyPropertyChanged>())
        {
            item.PropertyChanged -= OnItemPropertyChanged;
        }
    }

    /// <summary>
    /// The test is a substring check of the changed property's name within each sort property's
    /// name. The Replace event passes the same item as both old and new at its current index.
    /// OnCollectionChanged then unsubscribes and resubscribes that item, which keeps a single
    /// handler on it.
    /// </summary>
    private void OnItemPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        bool found = false;

        foreach (SortDescription sortDescription in _view.SortDescriptions)
        {
            if (sortDescription.PropertyName.Contains(e.PropertyName))
            {
                found = true;
                break;
            }
        }

        if (found)
        {
            var args = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, sender, sender, Items.IndexOf((CaseViewModel)sender));
            OnCollectionChanged(args);
        }
    }
}
