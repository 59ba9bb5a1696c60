/*
 * Declares two layers of PTZ camera control. ICameraController takes paired press and release
 * calls for each direction and zoom, plus presets and percentage moves. ICameraDriver issues
 * motion, stop, preset and position commands to a camera set up by Init.
 */
namespace Telranor.eNet.Video.Ptz
{
    public interface ICameraController
    {
        void LeftPressed();
        void LeftReleased();
        void RightPressed();
        void RightReleased();
        void UpPressed();
        void UpReleased();
        void DownPressed();
        void DownReleased();
        void ZoomInPressed();
        void ZoomInReleased();
        void ZoomOutPressed();
        void ZoomOutReleased();
        void PresetClicked(int presetIndex, bool @set);
        void GotoPercentage(int x, int y, int z);
        void SetRemoteDeviceId(int deviceId);
    }

    public interface ICameraDriver
    {
        bool IsNdi { get; set; }
        void Init(string commPortOrCameraId, string username = null, string password = null);
        void Left();
        void Right();
        void Up();
        void Down();
        void PanStop();
        void TiltStop();
        void ZoomIn();
        void ZoomOut();
        void ZoomStop();
        void StartUpdatingPreset(int presetIdx);
        void GotoPreset(int presetIdx);
        void StartGoingToPercentage(int x, int y, int z);
        void StartGoingToRelative(int x, int y, int z);
        void GotoAbsolute(int panPosition, int tiltPosition, int zoomPosition);
        /// <summary>
        /// Both speeds are nullable, so pan or tilt can be given alone and the other left null.
        /// </summary>
        void PanTilt(float? panSpeed, float? tiltSpeed);
        void Zoom(float? zoomSpeed);
    }
}
