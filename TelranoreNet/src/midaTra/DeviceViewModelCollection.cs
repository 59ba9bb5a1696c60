/*
 * Observable collection of devices whose default collection view shows only devices with Exists
 * set to true. The constructor installs the filter on that view, and SetFilter installs it again.
 * GetDefaultView returns the view shared by this collection, so every binding to the collection
 * sees the filter.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Data;

namespace Telranor.eNet.midaTra {
    public class DeviceViewModelCollection : ObservableCollection<Device> {
        private readonly ICollectionView _view;

        public DeviceViewModelCollection() {
            _view = CollectionViewSource.GetDefaultView(this);
            SetFilter();
        }

        public void SetFilter() {
            _view.Filter = ViewFilter;
        }

        private bool ViewFilter(object item) {
            Device device = item as Device;
            if (device == null) {
                return false;
            }
            if (device.Exists) {
                return true;
            }
            return false;
        }
    }
}
