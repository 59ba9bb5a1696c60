/*
 * Holds one device's identity and state, raising PropertyChanged when Enabled, Name or IsSelected
 * is assigned; Id, Exists and HardwareId change silently. Update refreshes identity fields from
 * another instance while keeping this instance's selection and enabled state.
 */
namespace Telranor.eNet.Video.Zoom
{
    public class Device : System.ComponentModel.INotifyPropertyChanged
    {
        private bool _isSelected;
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises only when a handler is attached, and fires on every assignment even if the value
        /// is unchanged.
        /// </summary>
        private void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }

        public bool Enabled
        {
            get { return _enabled; }
            set
            {
                _enabled = value;
                NotifyPropertyChanged("Enabled");
            }
        }

        public string Name
        {
            get => _name;
            set
            {
                _name = value;
                NotifyPropertyChanged("Name");
            }
        }

        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                _isSelected = value;
                NotifyPropertyChanged("IsSelected");
            }
        }

        public int Id { get; set; }
        public bool Exists { get; set; }
        public string HardwareId { get; set; }

        /// <summary>
        /// New devices start enabled with an empty, non-null name.
        /// </summary>
        private bool _enabled = true;
        private string _name = "";

        public Device()
        {
        }

        public Device(string hardwareId, string name, bool isSelected, int id)
        {
            Id = id;
            HardwareId = hardwareId;
            Name = name;
            IsSelected = isSelected;
        }
        /// <summary>
        /// The argument must not be null; IsSelected and Enabled are left untouched, and only Name
        /// raises a notification here.
        /// </summary>
        public void Update(Device device)
        {
            Id = device.Id;
            HardwareId = device.HardwareId;
            Name = device.Name;
            Exists = device.Exists;
        }
    }
}
