/*
 * Keeps a collection of Device objects whose default view shows only the items whose Exists is
 * true.
 */
using System.ComponentModel;
using System.Collections.ObjectModel;
using Telranor.eNet.Video.Zoom;
using System.Windows.Data;

namespace Telranor.eNet.Video.Settings
{
    public class DeviceViewModelCollection : ObservableCollection<Device>
    {
        readonly ICollectionView _view;

        public DeviceViewModelCollection()
        {
            _view = CollectionViewSource.GetDefaultView(this);
            SetFilter();
        }

        /// <summary>
        /// Assigning Filter makes the view apply it again, so calling this re-runs the filter over
        /// current items.
        /// </summary>
        public void SetFilter()
        {
            _view.Filter = ViewFilter;
        }

		private bool ViewFilter(object item)
        {
            var device = item as Device;
            if (device == null)
            {
                return false;
            }
            if (device.Exists)
            {
                return true;
            }
            return false;
        }
    }
}
