/*
 * Wraps a meeting video window, reporting clicks through a settable callback and exposing resize
 * and video display calls.
 */
using System;

namespace Telranor.eNet.midaTra.Zoom.Custom
{
    public interface IZoomWindowWrapper
    {
        System.Action Clicked { get; set; }

        bool Resize();
        void ShowParticipantVideo(ZoomUser zoomUser);
        bool ShowMeetingLocalVideo(bool show);
        bool MeetingStarted();
    }
}
