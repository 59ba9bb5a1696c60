/*
 * Adds a visibility flag, read from JSON, to DeviceInfo and answers whether a given device should
 * be shown. It also lets a caller attach one handler to the source control's DevicesChanged event,
 * so the visibility check can be re-run when the devices change.
 */
using Telranor.eNet.Workflow.Service;
using Newtonsoft.Json.Linq;
using System;

namespace Telranor.eNet.Workflow.Controls.Devices
{
    public class VisibilityDeviceInfo : DeviceInfo
    {
        private bool _subscribedToOnDevicesChanged;

        public bool IsVisible { get; set; }

        public static VisibilityDeviceInfo FromJson(JToken visibilityDeviceToken, TemplateControl templateControl)
        {
            if (visibilityDeviceToken == null)
                return null;

            return new VisibilityDeviceInfo(templateControl)
            {
                SourceControlName = visibilityDeviceToken.ParseString("sourceControl"),
                IsVisible = visibilityDeviceToken.ParseBool("isVisible"),
            };
        }

        private VisibilityDeviceInfo(TemplateControl templateControl) : base(templateControl)
        {
        }

        /// <summary>
        /// Gives true only when the source control holds the device and IsVisible is set. Without a
        /// resolvable source control the result is false, whatever IsVisible says.
        /// </summary>
        public bool IsDeviceVisible(int deviceId)
        {
            return (SourceControl?.DeviceExists(deviceId) ?? false) && IsVisible;
        }

        /// <summary>
        /// Only the first handler that attaches succeeds; later calls are ignored even when they
        /// pass a different handler. If the source control cannot be resolved yet, the flag stays
        /// false so a later call can still subscribe.
        /// </summary>
        public void SubscribeToDevicesChangedEvent(Action<IDeviceSourceControl> onDevicesChanged)
        {
            if (SourceControl == null)
                return;

            if (_subscribedToOnDevicesChanged)
                return;

            _subscribedToOnDevicesChanged = true;
            SourceControl.DevicesChanged += onDevicesChanged;
        }
    }
}
