/*
 * Hosts a meeting window inside a WPF panel. Callers report the panel's load, unload and size
 * changes, as well as meeting start and stop, and ShowZoomWindow toggles the window's visibility.
 */
using System.Windows;
using System.Windows.Controls;

namespace Telranor.eNet.midaTra.Zoom
{
    public interface IZoomLegacyWindowHandler
    {
        void HostingControlPanelLoaded(Panel panel, UIElement container);
        void HostingControlPanelUnloaded();
        void VideoMeetingStarted();
        void VideoMeetingStopped();
        void HostWindowSizeChanged(Panel panel, UIElement container);
        bool ShowZoomWindow(bool show);
    }
}
