/*
 * Base camera driver whose virtual motion members all do nothing, so a subclass overrides only the
 * moves it supports; IsNdi is a plain settable property.
 */
using NewTek.NDI;

namespace Telranor.eNet.midaTra
{
    public class BaseCameraDriver
    {
        public virtual bool IsNdi { get; set; }
        public virtual void StartGoingToPercentage(int x, int y, int z) { }
        public virtual void StartGoingToRelative(int x, int y, int z) { }
        public virtual void GotoAbsolute(int panPosition, int tiltPosition, int zoomPosition) { }

        public virtual void PanTilt(float? panSpeed, float? tiltSpeed) { }
        public virtual void Zoom(float? zoomSpeed) { }
    }
}
