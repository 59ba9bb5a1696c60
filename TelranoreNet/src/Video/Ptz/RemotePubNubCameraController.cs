/*
 * Turns direction-button presses and releases into PubNub messages for one remote monitor device.
 * A press sends a speed of +1 or -1 on one axis and a release sends 0. Each MovePtzCameraMessage
 * sets only one of the pan, tilt or zoom speeds. Presets and percentage targets are forwarded as
 * their own message types. Nothing is sent until SetRemoteDeviceId has chosen the destination.
 */
using System.Collections.Generic;
using PubNubSdk;

namespace Telranor.eNet.Video.Ptz
{
    public class RemotePubNubCameraController : ICameraController
    {
        private readonly IPubNubService _pubNubService;
        /// <summary>
        /// Null until SetRemoteDeviceId runs; while it is null, SendMessage drops every message.
        /// </summary>
        List<Device> _destinations;

        public RemotePubNubCameraController(IPubNubService pubNubService)
        {
            _pubNubService = pubNubService;
        }

        public void SetRemoteDeviceId(int deviceId)
        {
            // Each call replaces the whole list, so messages go only to the monitor with the most
            // recently set id.
            _destinations = new List<Device>
            {
                new()
                {
                    Id = deviceId,
                    Type = DeviceType.Monitor
                }
            };
        }

        public void LeftPressed()
        {
            // Left is pan -1 here, the opposite of NdiCameraDriver.Left(), which sends +1;
            // NdiCameraDriver.PanTilt negates its pan argument.
            Pan(-1);
        }

        public void LeftReleased()
        {
            Pan(0);
        }

        public void RightPressed()
        {
            Pan(+1);
        }

        public void RightReleased()
        {
            Pan(0);
        }

        public void UpPressed()
        {
            Tilt(1);
        }

        public void UpReleased()
        {
            Tilt(0);
        }

        public void DownPressed()
        {
            Tilt(-1);
        }

        public void DownReleased()
        {
            Tilt(0);
        }

        public void ZoomInPressed()
        {
            Zoom(1);
        }

        public void ZoomInReleased()
        {
            Zoom(0);
        }

        public void ZoomOutPressed()
        {
            Zoom(-1);
        }

        public void ZoomOutReleased()
        {
            Zoom(0);
        }

        public void PresetClicked(int presetIndex, bool set)
        {
            // With set true the camera stores its current position as the preset; otherwise it goes
            // to the preset at full speed (1f).
            if (set)
            {
                SendMessage(new PubNubSdk.Messages.SetPtzPresetMessage { Index = presetIndex });
            }
            else
            {
                SendMessage(new PubNubSdk.Messages.GoToPtzPresetMessage { Index = presetIndex, Speed = 1f });
            }
        }

        public void GotoPercentage(int x, int y, int z)
        {
            // X, Y and Z are forwarded as given, with no range check or scaling here.
            SendMessage(new PubNubSdk.Messages.GoToPercentageMessage { X = x, Y = y, Z = z });
        }

        // ------------------

        private void Pan(float speed)
        {
            SendMessage(new PubNubSdk.Messages.MovePtzCameraMessage { PanSpeed = speed });
        }

        public void Tilt(float speed)
        {
            SendMessage(new PubNubSdk.Messages.MovePtzCameraMessage { TiltSpeed = speed });
        }

        public void Zoom(float speed)
        {
            SendMessage(new PubNubSdk.Messages.MovePtzCameraMessage { ZoomSpeed = speed });
        }

        private void SendMessage(PubNubSdk.Messages.Message message)
        {
            if (_destinations != null)
            {
                _pubNubService.SendMessageToDevices(message, _destinations);
            }
        }
    }
}
