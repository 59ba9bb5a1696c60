using System.Windows.Media;
using RALBEREN.EvmeFen.Parser;
using Point = System.Drawing.Point;

namespace Telranor.eNet.midaTra
{
    /// <summary>
    /// Describes common protocol for camera driver implementations.
    /// </summary>
    public interface ICameraDriver
    {
        /// <summary>
        /// Set by the caller, so the driver can pick its transport before Init is called.
        /// </summary>
        bool IsNdi { get; set; }
        /// <summary>
        /// Initialize the camera driver
        /// </summary>
        /// <param name="commPortOrCameraId">can be anything (depending on camera driver)</param>
        void Init(string commPortOrCameraId);

        /// <summary>
        /// Starts moving left
        /// </summary>
        void Left();

        /// <summary>
        /// Starts moving right
        /// </summary>
        void Right();

        /// <summary>
        /// Starts moving up
        /// </summary>
        void Up();

        /// <summary>
        /// Starts moving down
        /// </summary>
        void Down();

        /// <summary>
        /// Stops panning
        /// </summary>
        void PanStop();

        /// <summary>
        /// Stops tilting
        /// </summary>
        void TiltStop();

        /// <summary>
        /// Starts zooming in (with the speed programmed into the driver)
        /// </summary>
        void ZoomIn();

        /// <summary>
        /// Starts zooming out (with the speed programmed into the driver)
        /// </summary>
        void ZoomOut();

        /// <summary>
        /// Stops zooming
        /// </summary>
        void ZoomStop();

        /// <summary>
        /// Stores the current position of the camera to the specified preset location
        /// </summary>
        /// <param name="presetIdx">0-based index of the preset entry</param>
        void StartUpdatingPreset(int presetIdx);

        /// <summary>
        /// Starts moving the camera to the preset location with the given index.
        /// </summary>
        /// <param name="presetIdx">0-based index of the preset entry</param>
        void GotoPreset(int presetIdx);

        /// <summary>
        /// Starts moving the camera to the given p/t position.
        /// </summary>
        /// <param name="x">x value between 0 and 100 percent</param>
        /// <param name="y">y value between 0 and 100 percent</param>
        /// <param name="z">z value between 0 and 100 percent</param>
        void StartGoingToPercentage(int x, int y, int z);

        /// <summary>
        /// Unlike StartGoingToPercentage, no range is stated for these arguments; the driver alone
        /// decides their units and bounds.
        /// </summary>
        void StartGoingToRelative(int x, int y, int z);
        void GotoAbsolute(int panPosition, int tiltPosition, int zoomPosition);

        /// <summary>
        /// A null speed leaves that axis out of the command, so a pan can be driven without
        /// touching tilt and the other way round.
        /// </summary>
        void PanTilt(float? panSpeed, float? tiltSpeed);
        /// <summary>
        /// A null speed leaves zoom out of the command.
        /// </summary>
        void Zoom(float? zoomSpeed);
    }
}
