using Telranor.Utilities;
using PubNubSdk;
using PubNubSdk.Messages;
using System;

namespace Telranor.eNet.midaTra
{
    /// <summary>
    /// This class represents the camera controller for the local camera
    /// </summary>
    public class LocalCameraController : ICameraController
    {
        /// <summary>
        /// Drives the camera on this PC, taking input from the local buttons, IM commands and
        /// PubNub messages through one camera driver.
        /// </summary>
        private readonly IPubNubService _pubNubService;
        private readonly ICameraDriver _cameraDriver;


        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="pubNubService"></param>
        public LocalCameraController(IPubNubService pubNubService)
        {
            _pubNubService = pubNubService;
            _pubNubService.ReceivedMovePtzCameraMessage += ReceivedMovePtzCameraMessage;
            _pubNubService.ReceivedMovePtzCameraToMessage += ReceivedMovePtzCameraToMessage;
            _pubNubService.ReceivedSetPtzPresetMessage += ReceivedSetPtzPresetMessage;
            _pubNubService.ReceivedGoToPtzPresetMessage += ReceivedGoToPtzPresetMessage;

            // The driver is chosen once here, so a change to CameraModel takes effect only when a
            // new controller is built; InitCamera alone keeps the old driver.
            if (Globals.Settings.Ptz.CameraModel == PtzSettings.CameraModels.Ndi)
            {
                _cameraDriver = new NdiCameraDriver();
            }
            else
            {
                // The serial driver receives the same presets list that is held in settings, so
                // preset updates it makes land in that list.
                _cameraDriver = new SerialCameraDriver() { Presets = Globals.Settings.Ptz.LocalPresets };
            }
            InitCamera();
        }


        /// <summary>
        /// NDI cameras are found by CameraId and serial cameras by CommPort; the branch must match
        /// the driver chosen in the constructor.
        /// </summary>
        public void InitCamera()
        {
            if (Globals.Settings.Ptz.CameraModel == PtzSettings.CameraModels.Ndi)
            {
                _cameraDriver.Init(Globals.Settings.Ptz.CameraId);
            }
            else
            {
                _cameraDriver.Init(Globals.Settings.Ptz.CommPort);
            }
        }


        /// <summary>
        /// Call this method when Left button is pressed
        /// </summary>
        public void LeftPressed()
        {
            // With FlipLocalPtzXaxis set, left and right are swapped, for a camera mounted upside
            // down or mirrored. The tilt methods have no matching flip.
            if (Globals.Settings.Ptz.FlipLocalPtzXaxis)
            {
                _cameraDriver.Right();
                return;
            }
            _cameraDriver.Left();
        }


        /// <summary>
        /// Call this method when Left button is released
        /// </summary>
        public void LeftReleased()
        {
            // Left and right share one pan stop, so releasing either button stops all pan
            // movement.
            _cameraDriver.PanStop();
        }


        /// <summary>
        /// Call this method when Right button is pressed
        /// </summary>
        public void RightPressed()
        {
            if (Globals.Settings.Ptz.FlipLocalPtzXaxis)
            {
                _cameraDriver.Left();
                return;
            }
            _cameraDriver.Right();
        }


        /// <summary>
        /// Call this method when Right button is released
        /// </summary>
        public void RightReleased()
        {
            _cameraDriver.PanStop();
        }


        /// <summary>
        /// Call this method when Up button is pressed
        /// </summary>
        public void UpPressed()
        {
            _cameraDriver.Up();
        }


        /// <summary>
        /// Call this method when Up button is released
        /// </summary>
        public void UpReleased()
        {
            _cameraDriver.TiltStop();
        }


        /// <summary>
        /// Call this method when Down button is pressed
        /// </summary>
        public void DownPressed()
        {
            _cameraDriver.Down();
        }


        /// <summary>
        /// Call this method when Down button is released
        /// </summary>
        public void DownReleased()
        {
            _cameraDriver.TiltStop();
        }


        /// <summary>
        /// Call this method when Zoom In button is pressed
        /// </summary>
        public void ZoomInPressed()
        {
            _cameraDriver.ZoomIn();
        }


        /// <summary>
        /// Call this method when Zoom In button is released
        /// </summary>
        public void ZoomInReleased()
        {
            _cameraDriver.ZoomStop();
        }


        /// <summary>
        /// Call this method when Zoom Out button is pressed
        /// </summary>
        public void ZoomOutPressed()
        {
            _cameraDriver.ZoomOut();
        }


        /// <summary>
        /// Call this method when Zoom Out button is released
        /// </summary>
        public void ZoomOutReleased()
        {
            _cameraDriver.ZoomStop();
        }


        /// <summary>
        /// Goto a camera location where x, y, z are each in the interval
        /// [0, 100] where 0 and 0 are both in the upper left corner, and 
        /// 100 is the farthest zoom
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="z"></param>
        public void GotoPercentage(int x, int y, int z)
        {
            // For example, (50, 50, 0) aims at the middle of the range with no zoom, on the 0–100
            // scale described above.
            _cameraDriver.StartGoingToPercentage(x, y, z);
        }


        /// <summary>
        /// Only needed for a remote camera controller
        /// </summary>
        /// <param name="deviceId"></param>
        public void SetRemoteDeviceId(int deviceId)
        {
            // This is a no-op for a LocalCameraController. This method needs to 
            // be here so the ICameraController interface works
        }


        /// <summary>
        /// Relative movement by x, y, z
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="z"></param>
        public void GotoRelative(int x, int y, int z)
        {
            _cameraDriver.StartGoingToRelative(x, y, z);
        }


        /// <summary>
        /// Move camera to absolute pan/tilt/zoom positions
        /// </summary>
        /// <param name="x">pan position</param>
        /// <param name="y">tilt position</param>
        /// <param name="z">zoom position</param>
        public void GotoAbsolute(int x, int y, int z)
        {
            _cameraDriver.GotoAbsolute(x, y, z);
        }


        /// <summary>
        /// Call this method when a preset button like P1, P2, P3 is clicked
        /// </summary>
        /// <param name="presetIndex"></param>
        public void PresetClicked(int presetIndex)
        {
            PresetClicked(presetIndex, false);
        }


        /// <summary>
        /// Call this method when a preset button like P1, P2, P3 is clicked
        /// </summary>
        /// <param name="presetIndex"></param>
        /// <param name="set">If the preset button is in set mode</param>
        public void PresetClicked(int presetIndex, bool set)
        {
            if (set)
            {
                _cameraDriver.StartUpdatingPreset(presetIndex);
            }
            else
            {
                _cameraDriver.GotoPreset(presetIndex);
            }
        }


        /// <summary>
        /// Execute a camera im command
        /// </summary>
        /// <param name="command"></param>
        public void ExecuteImCommand(ImCommand command)
        {
            // Preset commands 1–3 map to zero-based indexes 0–2. Ids not listed here, such as
            // SwitchCamera, are ignored without any error.
            switch (command.Id)
            {
                case ImCommandId.LeftPressed:
                    LeftPressed();
                    break;
                case ImCommandId.LeftReleased:
                    LeftReleased();
                    break;
                case ImCommandId.RightPressed:
                    RightPressed();
                    break;
                case ImCommandId.RightReleased:
                    RightReleased();
                    break;
                case ImCommandId.UpPressed:
                    UpPressed();
                    break;
                case ImCommandId.UpReleased:
                    UpReleased();
                    break;
                case ImCommandId.DownPressed:
                    DownPressed();
                    break;
                case ImCommandId.DownReleased:
                    DownReleased();
                    break;
                case ImCommandId.ZoomOutPressed:
                    ZoomOutPressed();
                    break;
                case ImCommandId.ZoomOutReleased:
                    ZoomOutReleased();
                    break;
                case ImCommandId.ZoomInPressed:
                    ZoomInPressed();
                    break;
                case ImCommandId.ZoomInReleased:
                    ZoomInReleased();
                    break;
                case ImCommandId.Preset1Clicked:
                    PresetClicked(0);
                    break;
                case ImCommandId.Preset2Clicked:
                    PresetClicked(1);
                    break;
                case ImCommandId.Preset3Clicked:
                    PresetClicked(2);
                    break;
                case ImCommandId.SetPreset1Clicked:
                    PresetClicked(0, true);
                    break;
                case ImCommandId.SetPreset2Clicked:
                    PresetClicked(1, true);
                    break;
                case ImCommandId.SetPreset3Clicked:
                    PresetClicked(2, true);
                    break;
                case ImCommandId.GotoPercentage:
                    // Arguments will have x, y, z in that order
                    if (command.Arguments.Count >= 3)
                    {
                        // Text that cannot be parsed falls back to 0 for pan and tilt and to 100
                        // for zoom, so a bad zoom value ends at the far end of the range and not
                        // at 0.
                        int x = Conversion.StringToInt(command.Arguments[0], 0);
                        int y = Conversion.StringToInt(command.Arguments[1], 0);
                        int z = Conversion.StringToInt(command.Arguments[2], 100);
                        GotoPercentage(x, y, z);
                    }
                    break;
                case ImCommandId.GotoRelative:
                    // Arguments will have x, y, z in that order
                    if (command.Arguments.Count >= 3)
                    {
                        int x = Conversion.StringToInt(command.Arguments[0], 0);
                        int y = Conversion.StringToInt(command.Arguments[1], 0);
                        int z = Conversion.StringToInt(command.Arguments[2], 100);
                        GotoRelative(x, y, z);
                    }
                    break;
                case ImCommandId.GotoAbsolute:
                    // Arguments will have x, y, z in that order
                    if (command.Arguments.Count >= 3)
                    {
                        int pan = Conversion.StringToInt(command.Arguments[0], 0);
                        int tilt = Conversion.StringToInt(command.Arguments[1], 0);
                        int zoom = Conversion.StringToInt(command.Arguments[2], 100);
                        GotoAbsolute(pan, tilt, zoom);
                    }
                    break;
            }
        }


        /// <summary>
        /// NDI drivers take signed speeds directly. Serial drivers only use the sign: 0 stops,
        /// positive goes right, up or zoom in, and negative goes the other way, whatever the size
        /// of the value.
        /// </summary>
        private void ReceivedMovePtzCameraMessage(MovePtzCameraMessage message)
        {
            // The X-axis flip setting is not applied to these messages, so remote pan is not
            // mirrored the way local buttons are.
            if (_cameraDriver.IsNdi)
            {
                _cameraDriver.PanTilt(message.PanSpeed, message.TiltSpeed);
                _cameraDriver.Zoom(message.ZoomSpeed);
            }
            else
            {
                if (message.PanSpeed == 0) _cameraDriver.PanStop();
                else if (message.PanSpeed > 0) _cameraDriver.Right();
                else if (message.PanSpeed < 0) _cameraDriver.Left();

                if (message.TiltSpeed == 0) _cameraDriver.TiltStop();
                else if (message.TiltSpeed > 0) _cameraDriver.Up();
                else if (message.TiltSpeed < 0) _cameraDriver.Down();

                if (message.ZoomSpeed == 0) _cameraDriver.ZoomStop();
                else if (message.ZoomSpeed > 0) _cameraDriver.ZoomIn();
                else if (message.ZoomSpeed < 0) _cameraDriver.ZoomOut();
            }
        }


        private void ReceivedMovePtzCameraToMessage(MovePtzCameraToMessage message)
        {
        }


        /// <summary>
        /// Message Index is passed to the driver as it is, with no range check; IM commands use
        /// zero-based indexes 0–2.
        /// </summary>
        private void ReceivedSetPtzPresetMessage(SetPtzPresetMessage message)
        {
            _cameraDriver.StartUpdatingPreset(message.Index);
        }


        private void ReceivedGoToPtzPresetMessage(GoToPtzPresetMessage message)
        {
            _cameraDriver.GotoPreset(message.Index);
        }
    }
}
