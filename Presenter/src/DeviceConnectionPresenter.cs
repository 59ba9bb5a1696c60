/*
 * Manages the list of device connections and the form used to edit them. The constructor
 * subscribes to the view and model events, copies every device from the model into the view, and
 * selects the model's default device if it has one. Selecting, adding, editing and cancelling move
 * the form between a browse state and an edit state through the enabled flags. NewLabelVisible is
 * set only by Add and cleared by displayDevice, and Save reads it to decide between adding and
 * updating. After a save, at most one device is left marked default, and discovery events from the
 * model add or remove devices in the view.
 */
using System.Linq;
using Domain;

namespace Presenter
{
    /// <summary>
    /// The delegate type used for events that carry no payload; events with a payload use
    /// ObjectDelegate.
    /// </summary>
    public delegate void EventDelegate();

    public class DeviceConnectionPresenter
    {
        /// <summary>
        /// These values are placed in the ClientId and Password fields when Add starts a new
        /// device.
        /// </summary>
        public const string DefaultClientId = "<client-id>";
        public const string DefaultPassword = "<password>";

        private IDeviceConnectionModel model;
        private IDeviceConnectionView view;

        public DeviceConnectionPresenter(IDeviceConnectionModel model, IDeviceConnectionView view)
        {
            this.model = model;
            this.view = view;

            view.SubscribeSelectEvent(new ObjectDelegate(HandleViewSelectEvent));
            view.SubscribeAddEvent(new ObjectDelegate(HandleViewAddEvent));
            view.SubscribeEditEvent(new ObjectDelegate(HandleViewEditEvent));
            view.SubscribeDeleteEvent(new ObjectDelegate(HandleViewDeleteEvent));
            view.SubscribeSaveEvent(new ObjectDelegate(HandleViewSaveEvent));
            view.SubscribeCancelEvent(new ObjectDelegate(HandleViewCancelEvent));
            view.SubscribeShowHeadersEvent(new ObjectDelegate(HandleViewShowHeadersEvent));
            view.SubscribeShowResponseEvent(new ObjectDelegate(HandleViewShowResponseEvent));
            view.SubscribeSaveResponseEvent(new ObjectDelegate(HandleViewSaveResponseEvent));
            view.SubscribeShowFormEvent(new EventDelegate(HandleViewShowFormEvent));

            model.SubscribeDiscoveryBroadcast(new EventDelegate(ModelDiscoveryBroadcastHandler));
            model.SubscribeDeviceChange(new EventDelegate(HandleModleDeviceChange));
            model.SubscribeDeviceChangeFailure(new ObjectDelegate(HandleModleDeviceChangeFailure));
            model.SubscribeDeviceRemove(new ObjectDelegate(HandleModleDeviceRemove));

            // Devices is a SortedDictionary, so the view receives the devices in key order.
            foreach (var device in model.Devices.Values)
            {
                view.AddDevice(device);
            }

            // With no default device, the view's selection is left as it is.
            if (model.DefaultDevice != null)
            {
                view.SelectedDevice = model.DefaultDevice;
            }
        }

        #region View Event Handlers

        private void HandleViewSelectEvent(object obj)
        {
            // A null selection changes neither the model nor the form.
            if (obj != null)
            {
                var selectedDevice = obj as DeviceConnection;
                model.SelectedDevice = selectedDevice;
                displayDevice(selectedDevice);
            }
        }

        /// <summary>
        /// Puts the form in the browse state: Add and Delete are enabled, Save and Cancel are
        /// disabled, and the new label is hidden, so a later Save takes the update path.
        /// </summary>
        private void displayDevice(DeviceConnection device)
        {
            view.DeviceName = device.Name;
            view.HostName = device.HostName;
            view.IpAddress = device.IpAddress;
            view.Serial = device.Serial;
            view.ClientId = device.ClientId;
            view.Password = device.Password;
            view.Default = device.Default;

            view.AddEnabled = true;
            view.DeleteEnabled = true;
            view.SaveEnabled = false;
            view.CancelEnabled = false;
            view.NewLabelVisible = false;
        }

        private void HandleViewAddEvent(object obj)
        {
            view.DeviceName = "";
            view.HostName = "";
            view.IpAddress = "";
            view.Serial = "";
            view.ClientId = DefaultClientId;
            view.Password = DefaultPassword;
            view.Default = false;

            // Save stays disabled until an edit event supplies a device name.
            view.AddEnabled = false;
            view.DeleteEnabled = false;
            view.SaveEnabled = false;
            view.CancelEnabled = true;
            view.NewLabelVisible = true;

            view.FocusOnDeviceName();
        }

        private void HandleViewEditEvent(object obj)
        {
            view.AddEnabled = false;
            view.DeleteEnabled = false;
            // For example, a name of "  " keeps Save disabled, while "Unit 2" enables it.
            view.SaveEnabled = !string.IsNullOrWhiteSpace(view.DeviceName);
            view.CancelEnabled = true;
        }

        private void HandleViewDeleteEvent(object obj)
        {
            // The device is removed from the model first, then from the view, and the model's
            // default is selected afterwards.
            DeviceConnection device = obj as DeviceConnection;
            model.DeleteDevice(device);
            view.RemoveDevice(device);
            view.SelectedDevice = model.DefaultDevice;
        }

        private void HandleViewSaveEvent(object obj)
        {
            DeviceConnection newDevice = new DeviceConnection(view.DeviceName, view.Default,
                view.HostName, view.IpAddress, view.Serial, view.ClientId, view.Password,true);

            // This is true only after Add, because displayDevice hides the label again.
            if (view.NewLabelVisible)
            {
                model.AddDevice(newDevice);
                view.AddDevice(newDevice);
                view.SelectedDevice = newDevice;
                displayDevice(newDevice);
            }
            else
            {
                // obj is the device as it was before editing. Its old name identifies the model
                // entry, since the edited name in newDevice may differ. UpdateDevice returns the
                // device the view then selects.
                DeviceConnection oldDevice = obj as DeviceConnection;
                view.SelectedDevice = model.UpdateDevice(oldDevice.Name, newDevice);

                // Redisplay / Refresh the view
                view.RefreshDeviceList();
                displayDevice(view.SelectedDevice);
            }

            // Ensure only one default
            if (model.SelectedDevice.Default)
            {
                // The match is by name, so the selected device is skipped. For example, if A is
                // default and B is saved as default, A is set to false and written back through
                // UpdateDevice under its own name.
                var moreDefaults = model.Devices.Values.Where(device => device.Name != model.SelectedDevice.Name && device.Default);

                foreach (var device in moreDefaults)
                {
                    device.Default = false;
                    model.UpdateDevice(device.Name, device);
                }
            }
        }

        private void HandleViewCancelEvent(object obj)
        {
            DeviceConnection device = obj as DeviceConnection;
            displayDevice(device);
        }

        private void HandleViewShowHeadersEvent(object obj)
        {
            // obj must be a boxed bool; any other type throws on the cast.
            model.ShowHeaders = ((bool)obj);
        }

        private void HandleViewShowResponseEvent(object obj)
        {
            model.ShowResponse = ((bool)obj);
        }

        private void HandleViewSaveResponseEvent(object obj)
        {
            // When checked, a folder dialog asks for the output folder, using "LastXmlFolder" as
            // its start folder. When unchecked, the folder is set to null.
            if ((bool)obj)
            {
                model.SaveResponseFolder = view.GetFileFolder("Response Output Folder", "LastXmlFolder");
            }
            else
                model.SaveResponseFolder = null;
        }

        private void HandleViewShowFormEvent()
        {
            // Discovery is started each time the view raises its show-form event.
            model.StartServiceDiscovery();
        }

        #endregion

        #region Model Event Handlers

        private void ModelDiscoveryBroadcastHandler()
        {
            // Status messages about discovery are shown only while the view's discovery option is
            // checked.
            if (view.ShowDiscoveryChecked)
            {
                view.CommStatusMessage("Looking for devices...");
            }
        }

        private void HandleModleDeviceChange()
        {
            // The whole service list is offered again on each change. A device is reported only
            // when the view's AddDevice returns true for it.
            var devices = model.GetServiceList();
            foreach (var device in devices)
            {
                if (view.AddDevice(device) && view.ShowDiscoveryChecked)
                {
                    view.CommStatusMessage(string.Format("Added device {0}", device.Name));
                }
            }
        }

        private void HandleModleDeviceChangeFailure(object obj)
        {
            view.CommStatusMessage(obj as string);
        }

        private void HandleModleDeviceRemove(object obj)
        {
            DeviceConnection device = obj as DeviceConnection;
            // The removal is reported only when the view's RemoveDevice returns true and the
            // discovery option is checked.
            if (view.RemoveDevice(device) && view.ShowDiscoveryChecked)
            {
                view.CommStatusMessage(string.Format("Removed device {0}", device.Name));
            }
        }

        #endregion
    }
}
