/*
 * Fills the settings window's audio device and alarm type combo boxes, and checks the PTZ speed
 * and video grid text boxes before the settings are accepted. Both fill methods clear a combo box,
 * add plain name strings and then select one of those strings, so selection works by matching
 * names rather than objects. ValidateSettings runs an ordered chain of checks built on BoundsCheck
 * and Conversion.StringToInt, shows a message box for the first failure only and returns false, or
 * returns true once every check passes.
 */
using Telranor;
using Telranor.eNet;
using Telranor.eNet.Messenger;
using Telranor.eNet.Video.Zoom;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Effects;

namespace Telranor.eNet
{
    /// <summary>
    /// Interaction logic for SettingsWindow.xaml
    /// </summary>
    public partial class SettingsWindow : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// The selected name is appended when no device in deviceList carries it, so a saved device
        /// that is no longer reported still shows as selected. Example: devices "Mic A" and "Mic B"
        /// with selected "Headset" give items Mic A, Mic B, Headset, with Headset selected. Devices
        /// sharing a name are each added.
        /// </summary>
        private void FillOutAudioComboBox(System.Windows.Controls.ComboBox comboBox, System.Collections.Generic.List<Telranor.eNet.Video.Zoom.Device> deviceList, string selectedDeviceName)
        {
            // Clearing first keeps repeated calls from piling up names left over from an earlier
            // fill.
            comboBox.Items.Clear();

            foreach (Telranor.eNet.Video.Zoom.Device item in deviceList)
            {
                comboBox.Items.Add(item.Name);
            }

            if (!comboBox.Items.Contains(selectedDeviceName))
            {
                comboBox.Items.Add(selectedDeviceName);
            }

            comboBox.SelectedItem = selectedDeviceName;
        }

        /// <summary>
        /// Lists every name in _alarmTypeToNameDictionary in the dictionary's enumeration order and
        /// selects the name whose key equals alarmTypeToSelect; since dictionary keys are unique,
        /// at most one entry can match.
        /// </summary>
        private void PopulateAlarmTypeComboBox(System.Windows.Controls.ComboBox comboBox, Telranor.eNet.Messenger.AlarmTypes alarmTypeToSelect)
        {
            comboBox.Items.Clear();

            string nameToSelect = "";

            foreach (System.Collections.Generic.KeyValuePair<Telranor.eNet.Messenger.AlarmTypes, string> kvp in Telranor.eNet.Globals.Settings.Alarm._alarmTypeToNameDictionary)
            {
                comboBox.Items.Add(kvp.Value);

                if (kvp.Key == alarmTypeToSelect)
                {
                    nameToSelect = kvp.Value;
                }
            }

            // The selection is set after the loop because the matching name is only known once the
            // whole dictionary has been enumerated.
            comboBox.SelectedItem = nameToSelect;
        }

        /// <summary>
        /// The six range checks run before the min/max comparisons, so by the time StringToInt is
        /// called each text is already known to parse as an integer from 0 to 100. Example: min pan
        /// 70 and max pan 50 both pass the range checks, then fail the pan comparison, and false is
        /// returned without checking tilt, zoom or the grid.
        /// </summary>
        private bool ValidateSettings()
        {
            if (!this.BoundsCheck(this._minPanSpeedTextBox.Text, 0, 100))
            {
                System.Windows.MessageBox.Show("Min Pan speed must be between 0 and 100.", "PTZ Settings Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Exclamation);

                return false;
            }
            else if (!this.BoundsCheck(this._maxPanSpeedTextBox.Text, 0, 100))
            {
                System.Windows.MessageBox.Show("Max Pan speed must be between 0 and 100.", "PTZ Settings Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Exclamation);

                return false;
            }
            else if (!this.BoundsCheck(this._minTiltSpeedTextBox.Text, 0, 100))
            {
                System.Windows.MessageBox.Show("Min Tilt speed must be between 0 and 100.", "PTZ Settings Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Exclamation);

                return false;
            }
            else if (!this.BoundsCheck(this._maxTiltSpeedTextBox.Text, 0, 100))
            {
                System.Windows.MessageBox.Show("Max Tilt speed must be between 0 and 100.", "PTZ Settings Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Exclamation);

                return false;
            }
            else if (!this.BoundsCheck(this._minZoomSpeedTextBox.Text, 0, 100))
            {
                System.Windows.MessageBox.Show("Min Zoom speed must be between 0 and 100.", "PTZ Settings Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Exclamation);

                return false;
            }
            else if (!this.BoundsCheck(this._maxZoomSpeedTextBox.Text, 0, 100))
            {
                System.Windows.MessageBox.Show("Max Zoom speed must be between 0 and 100.", "PTZ Settings Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Exclamation);

                return false;
            }
            else if (Telranor.Utilities.Conversion.StringToInt(this._minPanSpeedTextBox.Text, 0) > Telranor.Utilities.Conversion.StringToInt(this._maxPanSpeedTextBox.Text, 0))
            {
                System.Windows.MessageBox.Show("Min Pan speed can not exceed Max Pan speed.", "PTZ Settings Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Exclamation);

                return false;
            }
            else if (Telranor.Utilities.Conversion.StringToInt(this._minTiltSpeedTextBox.Text, 0) > Telranor.Utilities.Conversion.StringToInt(this._maxTiltSpeedTextBox.Text, 0))
            {
                System.Windows.MessageBox.Show("Min Tilt speed can not exceed Max Tilt speed.", "PTZ Settings Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Exclamation);

                return false;
            }
            else if (Telranor.Utilities.Conversion.StringToInt(this._minZoomSpeedTextBox.Text, 0) > Telranor.Utilities.Conversion.StringToInt(this._maxZoomSpeedTextBox.Text, 0))
            {
                System.Windows.MessageBox.Show("Min Zoom speed can not exceed Max Zoom speed.", "PTZ Settings Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Exclamation);

                return false;
            }
            else if (!this.BoundsCheck(this._maxVideoGridRowCountTextBox.Text, 0, 8))
            {
                // The grid limit of 8 is passed into the message text, so it must be kept equal to
                // the maxValue given to BoundsCheck above.
                System.Windows.MessageBox.Show(string.Format("Max video grid row count must be between 0 and {0}.", 8), "Video Grid Setting Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Exclamation);

                return false;
            }
            else if (!this.BoundsCheck(this._maxVideoGridColumnCountTextBox.Text, 0, 8))
            {
                System.Windows.MessageBox.Show(string.Format("Max video grid column count must be between 0 and {0}.", 8), "Video Grid Setting Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Exclamation);

                return false;
            }

            return true;
        }

        /// <summary>
        /// Both bounds are inclusive. Empty text, non-numeric text such as "12.5", and values
        /// outside the int range fail TryParse and return false. Example with bounds 0 and 100:
        /// "100" returns true, "101" returns false.
        /// </summary>
        private bool BoundsCheck(string textValue, int minValue, int maxValue)
        {
            if (!int.TryParse(textValue, out int value) || value < minValue || value > maxValue)
            {
                return false;
            }

            return true;
        }
    }
}
