/*
 * Turns PTZ button presses into messages sent through the injected messaging service to one remote
 * device, chosen with SetRemoteDeviceId. A press sends speed 1 or -1 on one axis and the matching
 * release sends 0 on that axis; presets are stored or recalled by index. Until a remote device is
 * set, every command is dropped.
 */
using System.Collections.Generic;
using PubNubSdk;
using PubNubSdk.Messages;
using Device = PubNubSdk.Device;

namespace Telranor.eNet.midaTra
{
    public class RemotePubNubCameraController : ICameraController
    {
        private readonly IPubNubService _pubNubService;
        /// <summary>
        /// Null until SetRemoteDeviceId; each call replaces it with a one-entry list holding a
        /// Client-type device with that id.
        /// </summary>
        private List<Device> _destinations;

        public RemotePubNubCameraController(IPubNubService pubNubService)
        {
            _pubNubService = pubNubService;
        }

        public void SetRemoteDeviceId(int deviceId)
        {
            _destinations = new List<Device>()
            {
                new Device()
                {
                    Id = deviceId,
                    Type = DeviceType.Client
                }
            };
        }

        public void LeftPressed()
        {
            // Left is pan -1 and right +1; up is tilt +1 and down -1.
            Pan(-1);
        }

        public void LeftReleased()
        {
            Pan(0);
        }

        public void RightPressed()
        {
            Pan(1);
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
            // With set true the camera stores its current position as the preset; otherwise it
            // recalls the preset at speed 1.
            if (set)
            {
                SendMessage(new SetPtzPresetMessage()
                {
                    Index = presetIndex
                });
            }
            else
            {
                SendMessage(new GoToPtzPresetMessage()
                {
                    Index = presetIndex,
                    Speed = 1
                });
            }
        }

        public void GotoPercentage(int x, int y, int z)
        {
            /* NOT SUPPORTED BY THIS CONTROLLER */
        }

        private void Pan(float speed)
        {
            // Each move message sets just one of the pan, tilt and zoom speeds, so one button
            // drives one axis.
            SendMessage(new MovePtzCameraMessage()
            {
                PanSpeed = speed
            });
        }

        public void Tilt(float speed)
        {

            SendMessage(new MovePtzCameraMessage()
            {
                TiltSpeed = speed
            });
        }

        public void Zoom(float speed)
        {
            
            SendMessage(new MovePtzCameraMessage()
            {
                ZoomSpeed = speed
            });
        }

        private void SendMessage(Message message)
        {
            // Messages sent before a destination is set are silently discarded.
            if (_destinations != null)
            {
                _pubNubService.SendMessageToDevices(message, _destinations);
            }
        }
    }
}
