/*
 * Provides a form field that shows and edits a list of recipient devices. CreateView builds a list
 * box bound to the Devices collection with a placeholder text block over it. It then seeds the
 * list from the configured destinations by turning them into device id strings and resolving those
 * back to devices through the template control. Clicking the field opens the template's
 * destination window, which reports the chosen devices back through SetDestinations. That call
 * replaces the list, raises DevicesChanged and records a field value event when the ids differ
 * from the last recorded ones. The control also serves as a device source that a Destination can
 * name.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Interactivity;
using Telranor.eNet.GD_WPF;
using Telranor.eNet.Messenger;
using Telranor.eNet.Workflow.Controls.Devices;
using Telranor.eNet.Workflow.Controls.Expressions;
using Telranor.eNet.Workflow.Service;
using Newtonsoft.Json.Linq;

namespace Telranor.eNet.Workflow.Controls
{
    public class DestinationControl : MultiValueControl, IDeviceSourceControl, IDestinationCallback
    {
        private TextBlock _placeHolderTextBlock;
        private ListBox _destinationListBox;
        /// <summary>
        /// Parsed destination entries; in this class they are read only when the view is created.
        /// </summary>
        public List<Destination> Destinations { get; set; }
        /// <summary>
        /// Set by Enable; when false, clicks no longer open the destination window, but the list
        /// still shows its devices.
        /// </summary>
        private bool _isEnabled = true;

        public DestinationControl(JToken controlToken, TemplateControl templateControl) : base(controlToken, templateControl)
        {
        }

        public static DestinationControl FromJson(JToken controlToken, TemplateControl templateControl)
        {
            return new DestinationControl(controlToken, templateControl)
            {
                Destinations = controlToken.ParseArray("destinations", Destination.FromJson, templateControl)
            };
        }

        /// <summary>
        /// Created in CreateView, so it is null until the view exists; SetValues, GetDeviceIds and
        /// DeviceExists all read it.
        /// </summary>
        public ObservableCollection<Device> Devices { get; set; }

        public override FrameworkElement CreateView(bool isWrapped = false)
        {
            Devices = new ObservableCollection<Device>();
            _destinationListBox = new ListBox
            {
                Style = Helper.Get<Style>("UnselectableListBoxStyle"),
                Padding = new Thickness(5),
                ItemTemplate = Helper.Get<DataTemplate>("ListDeviceTemplate"),
                DataContext = this
            };
            // Because Devices is an observable collection, the list box follows additions and
            // removals made by SetValues and SetDestinations. Uninitialize clears this binding.
            _destinationListBox.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("Devices"));
            KeyboardNavigation.SetTabNavigation(_destinationListBox, KeyboardNavigationMode.None);

            Interaction.GetBehaviors(_destinationListBox)?.Add(new IgnoreMouseWheelBehavior());

            _placeHolderTextBlock = new TextBlock
            {
                Background = null,
                Style = Helper.Get<Style>("NormalTextBlockStyle"),
                FontStyle = FontStyles.Oblique,
                Opacity = 0.3,
                Margin = new Thickness(10),
                Text = "Click to add recipients"
            };

            _placeHolderTextBlock.MouseEnter += _placeHolderTextBlock_MouseEnter;
            _placeHolderTextBlock.GotFocus += _placeHolderTextBlock_GotFocus;

            Grid g = new Grid();

            g.MouseDown += GridOnMouseDown;

            g.Children.Add(_destinationListBox);
            // The placeholder is added after the list box so it is drawn on top of it.
            // UpdateDestinationListVisibility collapses it whenever the list has devices.
            g.Children.Add(_placeHolderTextBlock);

            // Seeding has to wait until this point because Devices was only just created.
            // SetValues also stores these ids as the last recorded values, so the initial fill
            // does not by itself produce a field value event.
            SetValues(Destinations);

            return FinalizeView(g);
        }

        private void _placeHolderTextBlock_GotFocus(object sender, RoutedEventArgs e)
        {
            //Handle case where tapping the element does not raise a PreviewMouseDownEvent (for example when in wrapped views).
            if (IsUnopened)
            {
                SetIsUnopened(false);
            }

            e.Handled = true;
        }

        private void _placeHolderTextBlock_MouseEnter(object sender, MouseEventArgs e)
        {
            //Handle Mouse down on the field border without triggering PreviewMouseDown on any of
            //the children (For example when in wrapped views).
            if(IsUnopened)
            {
                SetIsUnopened(false);
            }
           
            e.Handled = true;
        }

        public override void Enable(bool enable = true)
        {
            _isEnabled = enable;
        }

        /// <summary>
        /// Builds the string id list in first-seen order, skipping hidden destinations, zero fixed
        /// ids, hidden roles and repeats. Unlike Destination.ToDeviceIds, it does not include
        /// devices named by a destination's source.
        /// </summary>
        private void SetValues(List<Destination> destinations)
        {
            List<string> values = new List<string>();
            foreach (Destination d in destinations)
            {
                if ( d.VisibilityInfo?.IsVisible(true) == false )
                {
                    continue;
                }
                string id = d.DeviceId.ToString();
                // Example: DeviceId 0 becomes "0" and is skipped; a device reached both directly
                // and through a role is added only once.
                if (id != "0" && !values.Contains(id))
                {
                    values.Add(id);
                }
                foreach (var role in d.Roles)
                {
                    if (!role.IsVisible)
                    {
                        //Role is not visible. Skip
                        continue;
                    }

                    var roleDevices = _templateControl.GetDevicesByRole(role.Type);
                    foreach (Device dev in roleDevices)
                    {
                        if (!values.Contains(dev.Id.ToString()))
                        {
                            values.Add(dev.Id.ToString());
                        }
                    }
                }
            }

            SetValues(values);
        }

        private void GridOnMouseDown(object sender, MouseButtonEventArgs mouseButtonEventArgs)
        {
            var element = mouseButtonEventArgs.OriginalSource;
            
            // Only clicks whose original source is exactly a ScrollViewer, TextBlock or Image open
            // the window; the exact type comparison means subclasses of these do not match.
            if ( element.GetType() == typeof(ScrollViewer) || element.GetType() == typeof(TextBlock) || element.GetType() == typeof(Image) )
            {
                ShowDestinationWindow();
            }
        }

        private void ShowDestinationWindow()
        {
            if (_isEnabled)
            {
                // Passes a copy of the current devices, with this control as the callback that
                // later receives SetDestinations.
                _templateControl.MessageListControl?.ShowDestinationWindow(Devices.ToList(), this, "", false);
            }
        }

        private void UpdateDestinationListVisibility()
        {
            _placeHolderTextBlock.Visibility = Devices.Count == 0 ? Visibility.Visible : Visibility.Collapsed;
        }

        protected override List<string> GetValues()
        {
            return Devices.Select(d => d.Id.ToString()).ToList();
        }

        /// <summary>
        /// Stores the strings as the last recorded values, then rebuilds Devices from them. Strings
        /// that are not integers, and ids the template control cannot resolve, are dropped without
        /// error. CreateView must have run first, because Devices is null before it.
        /// </summary>
        public override void SetValues(List<string> values)
        {
            base.SetValues(values);
            Devices.Clear();
            foreach (string s in values)
            {
                if (int.TryParse(s, out int id))
                {
                    Device d = _templateControl.GetDeviceById(id);
                    if (d != null)
                    {
                        Devices.Add(d);
                    }
                }
            }

            UpdateDestinationListVisibility();
        }

        public Window Window => _templateControl.CaseWindow;
        /// <summary>
        /// With no case window, the control counts as closed.
        /// </summary>
        public bool IsClosed => _templateControl.CaseWindow?.IsClosed ?? true;

        /// <summary>
        /// Because this is async void, callers cannot await the event recording. The list is
        /// replaced before DevicesChanged fires so that handlers read the new devices, and the
        /// event check then compares the new ids with the last recorded ones.
        /// </summary>
        public async void SetDestinations(List<Device> newDevices)
        {
            Devices.Clear();
            foreach (Device d in newDevices)
            {
                Devices.Add(d);
            }

            UpdateDestinationListVisibility();
            DevicesChanged?.Invoke(this);
            await CreateSetFieldEventIfRequired();
        }

        public event Action<IDeviceSourceControl> DevicesChanged;

        public List<int> GetDeviceIds()
        {
            return Devices.Select(d => d.Id).ToList();
        }

        public bool DeviceExists(int deviceId)
        {
            return Devices.Any(d => d.Id == deviceId);
        }

        /// <summary>
        /// The placeholder exists only between CreateView and Uninitialize, hence the guard; the
        /// base state is updated in either case.
        /// </summary>
        public override void SetIsUnopened(bool set)
        {
            base.SetIsUnopened(set);
            if (_placeHolderTextBlock == null)
            {
                return;
            }

            if (IsUnopened)
            {
                _placeHolderTextBlock.Background = NotOpenedBackgroundBrush();
            }
            else
            {
                AnimateBackGroundColor(_placeHolderTextBlock, ColorFrom, ColorTo);
            }
        }

        public override void Uninitialize()
        {
            // Nulling the placeholder makes later SetIsUnopened calls skip its styling.
            _placeHolderTextBlock = null;
            Devices.Clear();
            BindingOperations.ClearBinding(_destinationListBox, ItemsControl.ItemsSourceProperty);
            base.Uninitialize();
        }
    }
}
