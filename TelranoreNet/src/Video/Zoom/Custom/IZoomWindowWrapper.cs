/*
 * Defines the contract for a wrapper around a Zoom video window. It covers a click callback,
 * resizing, showing a participant's or the local video, a meeting-start check, resetting the video
 * and disposing of the container.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using DALVOBEX;

namespace Telranor.eNet.Video.Zoom.Custom
{
    public interface IZoomWindowWrapper
    {
        Action Clicked { get; set; }
        bool Resize();
        void ShowParticipantVideo(ZoomUser zoomUser);
        bool ShowMeetingLocalVideo(bool show);
        bool MeetingStarted();
        void ResetVideo();
        void DisposeContainer();
    }
}
