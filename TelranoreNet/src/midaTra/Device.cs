/*
 * Represents one selectable device with a name, id and hardware id, for a UI that binds to it.
 * Enabled, Name and IsSelected raise PropertyChanged when set, but Id, HardwareId and Exists do
 * not. Update copies identity data from another Device and leaves the selection and enabled state
 * alone.
 */
using System;
using System.ComponentModel;

namespace Telranor.eNet.midaTra
{
    public class Device: INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises the event only if a handler is attached; during construction none can be attached
        /// yet.
        /// </summary>
        private void NotifyPropertyChanged(String propertyName)
        {
            if(PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private bool _enabled = true;
        public bool Enabled
        {
            get { return _enabled; }
            set
            {
                _enabled = value;
                NotifyPropertyChanged("Enabled");
            }
        }

        public int Id { get; set; }

        private string _name = "";
        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                NotifyPropertyChanged("Name");
            }
        }

        private bool _isSelected = false;
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                NotifyPropertyChanged("IsSelected");
            }
        }

        /// <summary>
        /// A public field rather than a property, so setting it never raises PropertyChanged.
        /// </summary>
        public bool Exists;

        public string HardwareId { get; set; }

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
        /// Copies Id, HardwareId, Name and Exists but not IsSelected or Enabled, so a refreshed
        /// list keeps the user's choices; only the Name change notifies bindings. A null device
        /// throws NullReferenceException.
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
