/*
 * Declares the callback signature that receives a ChangedSettings value from the settings window.
 */
using System.ComponentModel;
using System.Windows;
using Telranor.eNet.Video.Settings;

namespace Telranor.eNet
{
    public partial class SettingsWindow : Window, INotifyPropertyChanged
    {
        public delegate void OnSettingsChangedHandler(ChangedSettings changedSettings);
    }
}
