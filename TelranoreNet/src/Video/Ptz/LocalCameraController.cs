/*
 * Drives the local PTZ camera from two sources: IM commands passed to ExecuteImCommand, and PubNub
 * messages raised by the injected service. The constructor subscribes to the PubNub events and
 * picks one camera driver from the configured camera model. That driver is NDI, Axis M50, or a
 * serial driver for any other model, and it is initialised right away. Every button, preset and
 * goto method forwards to this single driver, so both input paths share it.
 */
using System;
using System.Linq;
using Telranor.Utilities;
using Telranor.eNet.Video.Services;
using Telranor.eNet.Video.Settings;
using PubNubSdk;
using PubNubSdk.Messages;

namespace Telranor.eNet.Video.Ptz
{
    public class LocalCameraController : ICameraController
    {
        readonly IPubNubService _pubNubService;
        /// <summary>
        /// Chosen once in the constructor and never replaced. Every movement call goes through it.
        /// </summary>
        private readonly ICameraDriver _cameraDriver;

        public LocalCameraController(IPubNubService pubNubService)
        {
            _pubNubService = pubNubService;

            _pubNubService.ReceivedMovePtzCameraMessage += ReceivedMovePtzCameraMessage;
            _pubNubService.ReceivedMovePtzCameraToMessage += ReceivedMovePtzCameraToMessage;
            _pubNubService.ReceivedSetPtzPresetMessage += ReceivedSetPtzPresetMessage;
            _pubNubService.ReceivedGoToPtzPresetMessage += ReceivedGoToPtzPresetMessage;
            _pubNubService.ReceivedGoToPercentageMessage += ReceivedGoToPercentageMessage;

            if (Globals.Settings.Ptz.CameraModel == PtzSettings.CameraModels.Ndi)
            {
                _cameraDriver = new NdiCameraDriver();
            }
            else if (Globals.Settings.Ptz.CameraModel == PtzSettings.CameraModels.Axis_M50)
            {
                _cameraDriver = new AxisM50CameraDriver();
            }
            else
            {
                // Only the serial driver receives the configured local presets from here.
                _cameraDriver = new SerialCameraDriver() { Presets = Globals.Settings.Ptz.LocalPresets };
            }

            InitCamera();
        }

        /// <summary>
        /// Reads the settings again instead of checking the driver's type. The Init arguments
        /// therefore match the driver only while CameraModel is unchanged since construction: the
        /// camera id for NDI, the IP and credentials for Axis M50, and the comm port for the serial
        /// driver.
        /// </summary>
        public void InitCamera()
        {
            if (Globals.Settings.Ptz.CameraModel == PtzSettings.CameraModels.Ndi)
            {
                _cameraDriver.Init(Globals.Settings.Ptz.CameraId, null, null);
            }
            else if (Globals.Settings.Ptz.CameraModel == PtzSettings.CameraModels.Axis_M50)
            {
                _cameraDriver.Init(Globals.Settings.Ptz.CameraIp, Globals.Settings.Ptz.CameraUsername, Globals.Settings.Ptz.CameraPassword);
            }
            else
            {
                _cameraDriver.Init(Globals.Settings.Ptz.CommPort, null, null);
            }
        }

        public void LeftPressed()
        {
            // The flip setting is read on every press, so a change takes effect without rebuilding
            // the controller. With flip on, LeftPressed moves the camera right.
            if (Globals.Settings.Ptz.FlipLocalPtzXaxis == true)
            {
                _cameraDriver.Right();
            }
            else
            {
                _cameraDriver.Left();
            }
        }

        public void LeftReleased()
        {
            // No flip check is needed here, because PanStop ends either direction.
            _cameraDriver.PanStop();
        }

        public void RightPressed()
        {
            if (Globals.Settings.Ptz.FlipLocalPtzXaxis == true)
            {
                _cameraDriver.Left();
            }
            else
            {
                _cameraDriver.Right();
            }
        }

        public void RightReleased()
        {
            _cameraDriver.PanStop();
        }

        public void UpPressed()
        {
            _cameraDriver.Up();
        }

        public void UpReleased()
        {
            _cameraDriver.TiltStop();
        }

        public void DownPressed()
        {
            _cameraDriver.Down();
        }

        public void DownReleased()
        {
            _cameraDriver.TiltStop();
        }

        public void ZoomInPressed()
        {
            _cameraDriver.ZoomIn();
        }

        public void ZoomInReleased()
        {
            _cameraDriver.ZoomStop();
        }

        public void ZoomOutPressed()
        {
            _cameraDriver.ZoomOut();
        }

        public void ZoomOutReleased()
        {
            _cameraDriver.ZoomStop();
        }

        public void GotoPercentage(int x, int y, int z)
        {
            _cameraDriver.StartGoingToPercentage(x, y, z);
        }

        /// <summary>
        /// Has no effect for the local camera.
        /// </summary>
        public void SetRemoteDeviceId(int deviceId)
        {
            // Do nothing
        }

        public void GotoRelative(int x, int y, int z)
        {
            _cameraDriver.StartGoingToRelative(x, y, z);
        }

        public void GotoAbsolute(int x, int y, int z)
        {
            _cameraDriver.GotoAbsolute(x, y, z);
        }

        public void PresetClicked(int presetIndex)
        {
            PresetClicked(presetIndex, false);
        }

        /// <summary>
        /// When set is true, the current position is stored into the preset slot through
        /// StartUpdatingPreset. Otherwise the camera moves to that preset.
        /// </summary>
        public void PresetClicked(int presetIndex, bool set)
        {
            if (set == true)
            {
                _cameraDriver.StartUpdatingPreset(presetIndex);
            }
            else
            {
                _cameraDriver.GotoPreset(presetIndex);
            }
        }

        public void ExecuteImCommand(ImCommand command)
        {
            // IM preset ids are numbered 1 to 3, but the driver gets the indices 0 to 2, so
            // Preset2Clicked calls PresetClicked(1). Ids not listed, including Undefined, do
            // nothing.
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
                    // With fewer than three arguments nothing happens, and extra arguments are
                    // ignored. StringToInt is given 0, 0 and 100 as its second argument for x, y
                    // and z. For "|GotoPercentage;10;20;50|" the driver gets (10, 20, 50).
                    if (command.Arguments.Count >= 3)
                    {
                        GotoPercentage(Conversion.StringToInt(command.Arguments[0], 0), Conversion.StringToInt(command.Arguments[1], 0), Conversion.StringToInt(command.Arguments[2], 100));
                    }
                    break;
                case ImCommandId.GotoRelative:
                    if (command.Arguments.Count >= 3)
                    {
                        GotoRelative(Conversion.StringToInt(command.Arguments[0], 0), Conversion.StringToInt(command.Arguments[1], 0), Conversion.StringToInt(command.Arguments[2], 100));
                    }
                    break;
                case ImCommandId.GotoAbsolute:
                    if (command.Arguments.Count >= 3)
                    {
                        GotoAbsolute(Conversion.StringToInt(command.Arguments[0], 0), Conversion.StringToInt(command.Arguments[1], 0), Conversion.StringToInt(command.Arguments[2], 100));
                    }
                    break;
                // Nothing happens to the camera here. ImController sends SwitchCamera to the video
                // service's SwitchLocalCamera instead.
                case ImCommandId.SwitchCamera:
                    // Ignore
                    break;
            }
        }

        #region Pub Nub
        void ReceivedMovePtzCameraMessage(MovePtzCameraMessage message)
        {
            // NDI drivers receive the speeds themselves. The other drivers below use only the sign
            // of each speed.
            if (_cameraDriver.IsNdi == true)
            {
                _cameraDriver.PanTilt(message.PanSpeed, message.TiltSpeed);
                _cameraDriver.Zoom(message.ZoomSpeed);
                return;
            }

            // Only the sign matters: a PanSpeed of 0.4 calls Right, -0.4 calls Left, and 0 calls
            // PanStop. A NaN speed fails all three tests, so that axis gets no call.
            if (message.PanSpeed == 0f)
            {
                _cameraDriver.PanStop();
            }
            else if (message.PanSpeed > 0f)
            {
                _cameraDriver.Right();
            }
            else if (message.PanSpeed < 0f)
            {
                _cameraDriver.Left();
            }

            // Positive tilt means Up and negative means Down, with the same zero and NaN handling
            // as pan.
            if (message.TiltSpeed == 0f)
            {
                _cameraDriver.TiltStop();
            }
            else if (message.TiltSpeed > 0f)
            {
                _cameraDriver.Up();
            }
            else if (message.TiltSpeed < 0f)
            {
                _cameraDriver.Down();
            }

            // Positive zoom zooms in, negative zooms out, and zero stops the zoom.
            if (message.ZoomSpeed == 0f)
            {
                _cameraDriver.ZoomStop();
            }
            else if (message.ZoomSpeed > 0f)
            {
                _cameraDriver.ZoomIn();
            }
            else if (message.ZoomSpeed < 0f)
            {
                _cameraDriver.ZoomOut();
            }
        }

        void ReceivedMovePtzCameraToMessage(MovePtzCameraToMessage message)
        {
        }

        void ReceivedSetPtzPresetMessage(SetPtzPresetMessage message)
        {
            // Index is passed through unchanged, unlike the IM presets, which are shifted to
            // 0-based indices.
            _cameraDriver.StartUpdatingPreset(message.Index);
        }

        void ReceivedGoToPtzPresetMessage(GoToPtzPresetMessage message)
        {
            _cameraDriver.GotoPreset(message.Index);
        }

        void ReceivedGoToPercentageMessage(GoToPercentageMessage message)
        {
            // The coordinates go straight to the driver, with no argument-count check like the one
            // on the IM path.
            _cameraDriver.StartGoingToPercentage(message.X, message.Y, message.Z);
        }
        #endregion
    }
}
