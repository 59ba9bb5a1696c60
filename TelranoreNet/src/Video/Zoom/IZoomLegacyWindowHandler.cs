/*
 * Defines the contract for hosting a Zoom window in a WPF panel. It covers load and unload of the
 * host, meeting start and stop, size changes that pass the panel and container, and showing or
 * hiding the window.
 */
using System.Windows;
using System.Windows.Controls;

namespace Telranor.eNet.Video.Zoom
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
