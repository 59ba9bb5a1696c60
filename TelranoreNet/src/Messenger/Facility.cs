using System.Collections.Generic;
using System.ComponentModel;

namespace Telranor.eNet.Messenger
{
    /// <summary>
    /// A facility (group) of devices, as the server's device list names it, or a custom group from
    /// the group settings. The destination lists group their devices by it; its header binds
    /// IsChecked and IsExpanded, which raise PropertyChanged.
    /// </summary>
    public class Facility : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public int Id { get; set; }
        public string Name { get; set; }
        public int OrganizationId { get; set; }
        public bool IsCustom { get; set; }
        public List<Device> Devices { get; set; } = new List<Device>();

        public string SortName
        {
            // Falls back to Name when no sort name is set.
            get => _sortName ?? Name;
            set => _sortName = value;
        }
        private string _sortName;

        private bool _isChecked;
        public bool IsChecked
        {
            get => _isChecked;
            set
            {
                _isChecked = value;
                NotifyPropertyChanged("IsChecked");
            }
        }

        private bool _isExpanded = true;
        public bool IsExpanded
        {
            get => _isExpanded;
            set
            {
                _isExpanded = value;
                NotifyPropertyChanged("IsExpanded");
            }
        }

        // The contact menu of video calls keeps its own expanded state (its group header binds
        // this), apart from the destination lists' IsExpanded.
        private bool _isExpandedVideoContact = true;
        public bool IsExpandedVideoContact
        {
            get => _isExpandedVideoContact;
            set
            {
                _isExpandedVideoContact = value;
                NotifyPropertyChanged("IsExpandedVideoContact");
            }
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
