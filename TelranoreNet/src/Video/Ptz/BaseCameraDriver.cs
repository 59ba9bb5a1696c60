/*
 * Supplies do-nothing virtual defaults for optional PTZ operations, so each driver overrides only
 * the ones it supports; IsNdi is false unless overridden.
 */
namespace Telranor.eNet.Video.Ptz;

public class BaseCameraDriver
{
    public virtual bool IsNdi { get; set; } = false;
    public virtual void StartGoingToPercentage(int x, int y, int z) { }
    public virtual void StartGoingToRelative(int x, int y, int z) { }
    public virtual void GotoAbsolute(int panPosition, int tiltPosition, int zoomPosition) { }
    public virtual void PanTilt(float? panSpeed, float? tiltSpeed) { }
    public virtual void Zoom(float? zoomSpeed) { }
}
