/*
 * Holds the action button controls of a menu and filters the collection's default view by a search
 * string. SetFilter passes the string to a Searcher and reinstalls ViewFilter, which hides items
 * that match neither text.
 */
using Telranor.eNet.Messenger;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Data;

namespace Telranor.eNet.HomeScreen
{
    public class ActionButtonCollection : ObservableCollection<ActionButtonControl>
    {
        private ICollectionView _view;
        private Searcher _searcher = new Searcher();

        public ActionButtonCollection()
        {
            _view = CollectionViewSource.GetDefaultView(this);
        }

        public void SetFilter(string searchString)
        {
            _searcher.SetSearchString(searchString);
            _view.Filter = ViewFilter;
        }

        private bool ViewFilter(object item)
        {
            if (!(item is ActionButtonControl actionButtonControl))
            {
                return false;
            }

            // A button is kept if its configured text or its content matches. Content that is not
            // a string is passed as null.
            if (_searcher.Matches(actionButtonControl.ActionButton.Text) || _searcher.Matches(actionButtonControl.Content as string))
            {
                return true;
            }

            return false;
        }
    }
}
