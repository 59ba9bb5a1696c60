/*
 * Observable list of messages whose default WPF collection view is filtered and sorted. The filter
 * hides incoming messages that are still missing parts and keeps those whose subject, text, sender
 * alias or recipient alias match the searcher. Each item's PropertyChanged is hooked when it is
 * added and unhooked when it is removed or cleared. A change to a property named in a sort
 * description raises a Replace, so the view re-sorts that item.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;
using Telranor.eNet.Messenger;

namespace Telranor.eNet.Messenger
{
  public class MessageCollection : ObservableCollection<Message>
  {
    public MessageCollection()
    {
      // Field initializers run before the constructor body, so _searcher already exists when
      // SetFilter runs here.
      _view = CollectionViewSource.GetDefaultView(this);
      SetFilter("");

      // Default order is newest first by SortedSent.
      Sort("SortedSent", ListSortDirection.Descending);
    }

    public void Sort(string propertyName, ListSortDirection sortDirection)
    {
      _view.SortDescriptions.Clear();
      _view.SortDescriptions.Add(new SortDescription(propertyName, sortDirection));
    }

    private Searcher _searcher = new Searcher();

    private ICollectionView _view;

    public void SetFilter(string searchString)
    {
      _searcher.SetSearchString(searchString);

      // Reassigning Filter makes the view re-apply it with the new search string.
      _view.Filter = ViewFilter;
    }

    private bool ViewFilter(object item)
    {
      var message = item as Message;
      if (message == null)
        return false;

      // An incoming message is hidden until all of its expected parts have arrived.
      if (message.Direction == Directions.Incoming && message.Parts.Count < message.ExpectedPartCount)
        return false;

      if (_searcher.Matches(message.Subject) || 
          _searcher.Matches(message.Text) || 
          _searcher.Matches(message.Sender.Alias) || 
          _searcher.Matches(message.Recipient.Alias))
        return true;

      return false;

    }

    protected override void ClearItems()
    {
      // Handlers are detached here because the Reset event raised by clearing carries no old
      // items.
      RemovePropertyChanged(Items);
      base.ClearItems();
    }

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
        // For a Reset, OldItems and NewItems are null, so the null checks turn both calls into
        // no-ops.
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
        foreach (INotifyPropertyChanged obj in items.OfType<INotifyPropertyChanged>())
        {
          obj.PropertyChanged += OnItemPropertyChanged;
        }
      }
    }

    private void RemovePropertyChanged(IEnumerable items)
    {
      if (items != null)
      {
        foreach (INotifyPropertyChanged obj in items.OfType<INotifyPropertyChanged>())
        {
          obj.PropertyChanged -= OnItemPropertyChanged;
        }
      }
    }

    private void OnItemPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      var isSortDirty = false;
      foreach (var sortDescription in _view.SortDescriptions)
      {
        // Substring match, so a change to "Sent" also dirties the sort on "SortedSent".
        if (sortDescription.PropertyName.Contains(e.PropertyName))
        {
          isSortDirty = true;
          break;
        }
      }

      if (isSortDirty)
      {
        // Replace with the same item as old and new; it passes through the override above, which
        // unhooks and rehooks the handler, so the item stays subscribed exactly once.
        var newEventArgs = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, sender, sender, Items.IndexOf((Message)sender));
        OnCollectionChanged(newEventArgs);
      }
    }
  }
}
