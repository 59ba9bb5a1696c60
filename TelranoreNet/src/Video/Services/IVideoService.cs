/*
 * Defines the application's video calling facade. It covers wiring in UI controls and the alert
 * manager, dialing, answering and joining calls, the hang-up variants, hold, speaker, microphone
 * and camera control, full-screen handling, instant messages, and Zoom connection and meeting
 * notifications. Outcomes are reported through settable Action properties rather than return
 * values. Several getters return void, so their results can't come back to the caller as a return
 * value.
 */
using VelnoTor.Config;
using Telranor.eNet.Alert;
using Telranor.eNet.Authorization;
using Telranor.eNet.Video.Contacts;
using Telranor.eNet.Video.Controls;
using Telranor.eNet.Video.History;
using Telranor.eNet.Video.Ptz;
using Telranor.eNet.Video.Settings;
using Telranor.eNet.Video.Zoom;
using Telranor.eNet.Workflow;
using Telranor.eNet.Workflow.Service.Dtos;
using System.Collections.Generic;
using System;
using System.Threading.Tasks;
using ESdk = VelnoTor;
using System.Windows;
using NLog;

namespace Telranor.eNet.Video.Services
{
    public interface IVideoService
    {
        void SetVideoContainerControl(VideoContainerControl control);
        void SetCaseListControl(CaseListControl control);
        void SetAlertManager(AlertManager alertManager);
        /// <summary>
        /// Exposes the underlying Zoom service, which has its own completion and status callbacks.
        /// </summary>
        IZoomVideoService GetZoomVideoService();

        void Uninitialize(bool isClosing = false);
        void ApplySettingsWithoutRestart(Settings.ChangedSettings changedSettings);
        /// <summary>
        /// selectedDeviceIds and caseClientId are optional and default to null.
        /// </summary>
        void ShowContactsMenu(Window owner, Point position, ContactMenuMode mode,
            List<int> selectedDeviceIds = null, string caseClientId = null);
        Action OpenVideoCallDestinations { get; set; }

        /// <summary>
        /// The three Dial overloads take contacts, raw device ids or a prepared VideoCall. The
        /// first two also accept an optional case client id that defaults to null.
        /// </summary>
        void Dial(List<Contact> contacts, bool isAudioOnlyCall, string caseClientId = null);

        void Dial(List<int> deviceIds, bool isAudioOnlyCall, string caseClientId = null);
        void Dial(VideoCall videoCall);
        /// <summary>
        /// This call can be awaited, and its bool result is the only direct outcome of the join.
        /// </summary>
        Task<bool> JoinOneTimeLinkZoom(OneTimeLinkZoomStartResult result, string caseClientId);

        Action<int, bool> IncomingZoomCall { get; set; }
        Action<int, bool> IncomingZoomCallWhileInCall { get; set; }
        void Answer(Contact contact);

        Action AnsweredCall { get; set; }
        void AskToJoin(Contact contact);
        Action<int, bool, string> IncomingJoinVideoCall { get; set; }

        void Dismiss();

        void HangUp();
        /// <summary>
        /// HangUp comes as a parameterless overload and as one taking isHangUpBlinking.
        /// </summary>
        void HangUp(bool isHangUpBlinking);
        void RejectOrHangUpCall(bool isIncoming);

        void HangUpAndAnswer(Contact contact);
        void HangUpAndJoin(Contact contact);

        Action HungUpCall { get; set; }
        void Hold(bool hold);

        Action<CallHistoryItem> CompletedCallHistoryItem { get; set; }

        void SetAudioMode(AudioSettings.Mode mode);

        /// <summary>
        /// The speaker and microphone groups each pair a setter, a void getter, a mute toggle and a
        /// mute query. Only the mute queries return a value directly.
        /// </summary>
        void SetSpeakerVolume(int volume);
        void GetSpeakerVolume();
        void MuteSpeaker(bool mute);
        bool IsSpeakerMuted();

        void SetMicLevel(int level);
        void GetMicLevel();
        void MuteMic(bool mute);
        bool IsMicMuted();

        void SwitchLocalCamera();

        void ShowFullScreenVideo(VideoControl videoControl);
        void ExitFullScreenVideo(VideoControl videoControl);
        void ExitFullScreenLayout();

        /// <summary>
        /// AcquireDevices and ReleaseDevices form a pair, and ReleasedDevices is the callback
        /// property named for the release.
        /// </summary>
        void AcquireDevices();
        void ReleaseDevices();
        Action ReleasedDevices { get; set; }
        void OnUsbDevicesChanged();


        /// <summary>
        /// SendIm is overloaded for free text and for a structured ImCommand, and
        /// ExecuteCameraImCommand takes the same command type.
        /// </summary>
        void SendIm(string message);
        void SendIm(ImCommand command);
        void ExecuteCameraImCommand(ImCommand command);
       
        /// <summary>
        /// Each notification is a single Action property, so plain assignment replaces any handler
        /// set earlier instead of adding another one.
        /// </summary>
        Action InitializingZoomServerConnection { get; set; }
        Action ConnectedToZoomServer { get; set; }
        Action ErrorConnectingToZoomServer { get; set; }
        Action<Meeting> MeetingConnecting { get; set; }
        Action<Meeting> MeetingStarted { get; set; }
        Action<Meeting> MeetingEnded { get; set; }
        Action<ZoomUser, Meeting, bool> UserJoinedMeeting { get; set; }
        Action<ZoomUser, Meeting> UserLeftMeeting { get; set; }
    }
}
