/*
 * Holds the call list as wrappers around CallHistoryItem and sets the collection's default view to
 * sort newest first.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Data;

namespace Telranor.eNet.Video.History
{
    class CallHistoryViewModel
    {
        public ObservableCollection<CallHistoryItemViewModel> Calls
		{
			get
			{
				return _calls;
			}
		}
		
		private ObservableCollection<CallHistoryItemViewModel> _calls = new ObservableCollection<CallHistoryItemViewModel>();

        public CallHistoryViewModel()
        {
            // Sorting is applied to the default view, not to the collection itself, so Calls keeps
            // insertion order while bound views show the latest call first.
            ICollectionView view = CollectionViewSource.GetDefaultView(Calls);
            view.SortDescriptions.Clear();
            view.SortDescriptions.Add(new SortDescription("SortTime", ListSortDirection.Descending));                 // Sort by time
        }

        public void AddCall(CallHistoryItem call)
        {
            CallHistoryItemViewModel viewModel = new CallHistoryItemViewModel(call);
            _calls.Add(viewModel);
        }

        public void DeleteCall(CallHistoryItemViewModel call)
        {
            // Removes by reference, so only a wrapper taken from Calls matches; an unknown one
            // leaves the list unchanged.
            _calls.Remove(call);
        }

        public void DeleteAllCalls()
        {
            _calls.Clear();
        }
    }
}
