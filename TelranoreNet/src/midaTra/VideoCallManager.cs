/*
 * Connects the application to a SIP video SDK held in _portSipSdk. Public methods forward call,
 * audio, video and device requests to asynchronous SDK calls. The SDK's completion events return
 * through handlers that update VideoCallControl, the global status manager and the settings device
 * lists, or re-raise them as this class's own events. Non-child login and logout drive the
 * lifecycle through Initialize, which builds the IM and camera controllers before starting the
 * SDK, and through Uninitialize. Two dispatcher timers add state: one retries the server
 * connection every 60 seconds after a failed registration, and one holds off a device reload until
 * USB changes pause for a second.
 */
using System;
using System.Windows;
using System.Windows.Forms.Integration;
using System.Windows.Threading;

using Telranor.eNet.Authorization;
using Telranor.eNet.midaTra.CameraController;
using Telranor.eNet.midaTra.History;
using Telranor.eNet.midaTra.ImCommands;
using Telranor.eNet.Messenger;

namespace Telranor.eNet.midaTra
{
    /// <summary>
    /// Holds one SDK instance for its whole lifetime and keeps the UI control, the status manager
    /// and the settings in step with what the SDK reports.
    /// </summary>
    public class VideoCallManager
    {
        public event OnInitializingSipServerConnectionHandler OnInitializingSipServerConnection;

        public event OnConnectedToSipServerHandler OnConnectedToSipServer;

        public event OnErrorConnectingToSipServerHandler OnErrorConnectingToSipServer;

        public delegate void OnAnsweredCallHandler();

        public event OnAnsweredCallHandler OnAnsweredCall;

        public delegate void OnIncomingCallHandler(Contact contact);

        public event OnIncomingCallHandler OnIncomingCall;

        public delegate void OnReleasedDevicesHandler();

        public event OnReleasedDevicesHandler OnReleasedDevices;

        /// <summary>
        /// The completion handlers below call this control without a null check, so it has to be
        /// set whenever SDK events can arrive; the constructor sets it first.
        /// </summary>
        public VideoCallControl VideoCallControl { get; set; }

        /// <summary>
        /// The constructor assigns this and subscribes every handler to that one instance, so an
        /// instance assigned later would not raise events into this class.
        /// </summary>
        public ISipVideoSdk _portSipSdk;

        /// <summary>
        /// These three controllers are created in InitializeCameraControllers on each Initialize.
        /// They stay null until the first enabled login and are replaced, not reused, on each
        /// re-initialization.
        /// </summary>
        private LocalCameraController _localCameraController;
        private RemoteCameraController _remoteCameraController;
        private ImController _imController;

        /// <summary>
        /// One-second debounce timer that UsbDevicesChanged restarts; its tick reloads the devices
        /// once a burst of changes has settled.
        /// </summary>
        private DispatcherTimer _usbDevicesChangedTimer;
        /// <summary>
        /// Connection retry timer, started only when the SDK reports a failed server connection and
        /// stopped on success, on logout, or by its own tick.
        /// </summary>
        private DispatcherTimer _retryConnectingToSipServerTimer;

        /// <summary>
        /// Subscribes to login, logout and every SDK event, then creates both timers without
        /// starting them; the SDK itself is not started until an enabled login.
        /// </summary>
        public VideoCallManager(VideoCallControl videoCallControl, AuthService authService)
        {
            VideoCallControl = videoCallControl;
            authService.AccountLoggedIn += OnAccountLoggedIn;
            authService.AccountLoggedOut += OnAccountLoggedOut;

            _portSipSdk = new PortSipSdk();
            _portSipSdk.OnInitializingSipServerConnection += _portSipSdk_OnInitializingSipServerConnection;
            _portSipSdk.OnConnectedToSipServer += _portSipSdk_OnConnectedToSipServer;
            _portSipSdk.OnErrorConnectingToSipServer += _portSipSdk_OnErrorConnectingToSipServer;

            _portSipSdk.OnAddStatus += _portSipSdk_OnAddStatus;
            _portSipSdk.InitializeCompleted += _portSipSdk_InitializeCompleted;
            _portSipSdk.LoadDevicesCompleted += _portSipSdk_LoadDevicesCompleted;
            _portSipSdk.SetAudioModeCompleted += _portSipSdk_SetAudioModeCompleted;
            _portSipSdk.SetMicLevelCompleted += _portSipSdk_SetMicLevelCompleted;
            _portSipSdk.SetSpeakerVolumeCompleted += _portSipSdk_SetSpeakerVolumeCompleted;
            _portSipSdk.GetMicLevelCompleted += _portSipSdk_GetMicLevelCompleted;
            _portSipSdk.GetSpeakerVolumeCompleted += _portSipSdk_GetSpeakerVolumeCompleted;
            _portSipSdk.MuteMicCompleted += _portSipSdk_MuteMicCompleted;
            _portSipSdk.MuteSpeakerCompleted += _portSipSdk_MuteSpeakerCompleted;
            _portSipSdk.DialCompleted += _portSipSdk_DialCompleted;
            _portSipSdk.AnswerCompleted += _portSipSdk_AnswerCompleted;
            _portSipSdk.HoldCompleted += _portSipSdk_HoldCompleted;
            _portSipSdk.HangUpCompleted += _portSipSdk_HangUpCompleted;
            _portSipSdk.ConnectedToSipServer += _portSipSdk_ConnectedToSipServer;
            _portSipSdk.IncomingCall += _portSipSdk_IncomingCall;
            _portSipSdk.Ringing += _portSipSdk_Ringing;
            _portSipSdk.OutgoingCallAnswered += _portSipSdk_OutgoingCallAnswered;
            _portSipSdk.OutgoingCallFailed += _portSipSdk_OutgoingCallFailed;
            _portSipSdk.ReceivedSipMessage += _portSipSdk_ReceivedSipMessage;
            _portSipSdk.OnReleasedDevices += _portSipSdk_OnReleasedDevices;
            _portSipSdk.OnRecordingVideo += _portSipSdk_OnRecordingVideo;
            _portSipSdk.OnNewCallHistoryItem += _portSipSdk_OnNewCallHistoryItem;

            // A 60-second interval spaces out full SDK restarts while the server keeps rejecting
            // or failing the connection.
            _retryConnectingToSipServerTimer = new DispatcherTimer();
            _retryConnectingToSipServerTimer.Interval = TimeSpan.FromSeconds(60);
            _retryConnectingToSipServerTimer.Tick += _retryConnectingToSipServerTimer_Tick;

            _usbDevicesChangedTimer = new DispatcherTimer();
            _usbDevicesChangedTimer.Interval = TimeSpan.FromSeconds(1);
            _usbDevicesChangedTimer.Tick += _usbDevicesChangedTimer_Tick;

        }

        /// <summary>
        /// Child logins are ignored; midaTra is started or stopped only for other login types.
        /// </summary>
        private void OnAccountLoggedIn(Account account)
        {
            if (account.Device.LoginType == LoginType.Child)
                return;

            // Logging in with midaTra disabled stops any pending device reload and uninitializes
            // the SDK.
            if (Globals.Settings.Midatra.IsEnabled)
            {
                // Runs on every non-child login with midaTra enabled: it rebuilds the controllers
                // and starts asynchronous SDK initialization.
                Initialize();
            }
            else
            {
                _usbDevicesChangedTimer?.Stop();
                Uninitialize();
            }
        }

        /// <summary>
        /// Stops both timers before uninitializing, so neither a pending device reload nor a
        /// connection retry calls Initialize or the SDK after logout.
        /// </summary>
        private void OnAccountLoggedOut(Account account)
        {
            //When user was not a parent, we aren't logged in here so skip anything done during logout
            if (account.Device.LoginType == LoginType.Child)
            {
                return;
            }

            _usbDevicesChangedTimer?.Stop();
            _retryConnectingToSipServerTimer?.Stop();
            Uninitialize();
        }

        /// <summary>
        /// The three connection handlers here only re-raise the SDK event; nothing happens when no
        /// one has subscribed.
        /// </summary>
        private void _portSipSdk_OnInitializingSipServerConnection()
        {
            if (OnInitializingSipServerConnection != null)
                OnInitializingSipServerConnection();
        }

        private void _portSipSdk_OnConnectedToSipServer()
        {
            if (OnConnectedToSipServer != null)
                OnConnectedToSipServer();
        }

        private void _portSipSdk_OnErrorConnectingToSipServer()
        {
            if (OnErrorConnectingToSipServer != null)
                OnErrorConnectingToSipServer();
        }

        /// <summary>
        /// Fires every 60 seconds once started. If midaTra was disabled in the meantime, it stops
        /// without retrying. With a username set, it stops itself and restarts the SDK, and the new
        /// connection result decides whether the timer starts again. With a null or empty username,
        /// it keeps running and checks again on the next tick.
        /// </summary>
        private void _retryConnectingToSipServerTimer_Tick(object sender, EventArgs e)
        {
            if (!Globals.Settings.Midatra.IsEnabled)
            {
                _retryConnectingToSipServerTimer.Stop();
                return;
            }

            if (!string.IsNullOrEmpty(Globals.Settings.SipAccount.Username))
            {
                _retryConnectingToSipServerTimer.Stop();
                Uninitialize();
                Initialize();
            }
        }

        /// <summary>
        /// Controllers come first because SDK events such as ReceivedSipMessage use _imController
        /// as soon as the SDK is running.
        /// </summary>
        private void Initialize()
        {
            InitializeCameraControllers();
            _portSipSdk.InitializeAsync();
        }

        /// <summary>
        /// Both the IM controller and the remote camera controller receive this manager, so they
        /// can call back into it, for example to send IM commands.
        /// </summary>
        private void InitializeCameraControllers()
        {
            _imController = new ImController(this);
            _localCameraController = new LocalCameraController();
            _remoteCameraController = new RemoteCameraController();
            _remoteCameraController._videoCallManager = this;
        }

        /// <summary>
        /// Both overloads pass straight to the global status manager.
        /// </summary>
        public void AddStatus(Status.Ids statusId)
        {
            Globals.StatusManager.AddStatus(statusId);
        }

        public void AddStatus(Status.Ids statusId, string statusText)
        {
            Globals.StatusManager.AddStatus(statusId, statusText);
        }

        /// <summary>
        /// Translates the SDK's status id and keeps the SDK's text, so an unmapped id still shows
        /// its text under Status.Ids.Undefined.
        /// </summary>
        void _portSipSdk_OnAddStatus(SdkStatusId sdkStatusId, string statusText)
        {
            AddStatus(SdkStatusToEnetStatus(sdkStatusId), statusText);
        }

        /// <summary>
        /// Maps one to one, except that SdkStatusId.ErrorInitializingVideoSdkCore becomes
        /// Status.Ids.ErrorInitializingVideoSdk; any id not listed becomes Undefined.
        /// </summary>
        private Status.Ids SdkStatusToEnetStatus(SdkStatusId sdkStatusId)
        {
            switch (sdkStatusId)
            {
                case SdkStatusId.ConnectingToSipServer: return Status.Ids.ConnectingToSipServer;
                case SdkStatusId.ErrorConnectingToSipServer: return Status.Ids.ErrorConnectingToSipServer;
                case SdkStatusId.InitializingVideoSdk: return Status.Ids.InitializingVideoSdk;
                case SdkStatusId.ErrorInitializingVideoSdkCore: return Status.Ids.ErrorInitializingVideoSdk;
                case SdkStatusId.ErrorInitializingSipAccount: return Status.Ids.ErrorInitializingSipAccount;
                default: return Status.Ids.Undefined;
            }
        }

        /// <summary>
        /// Reads the speaker volume and mic level whether or not initialization succeeded; the
        /// values arrive later through the Get...Completed handlers, which update the control.
        /// </summary>
        void _portSipSdk_InitializeCompleted(bool success)
        {
            if (success)
                AddStatus(Status.Ids.VideoSdkInitialized);
            else
                AddStatus(Status.Ids.ErrorInitializingVideoSdk);

            _portSipSdk.GetSpeakerVolumeAsync();
            _portSipSdk.GetMicLevelAsync();
        }

        /// <summary>
        /// Clears and refills the existing settings collections instead of replacing them, so
        /// anything holding those collection objects sees the new device lists in the order the SDK
        /// reported them. An empty list from the SDK leaves the matching collection empty.
        /// </summary>
        void _portSipSdk_LoadDevicesCompleted(LoadDevicesCompletedArgs args)
        {
            Globals.Settings.Audio.SpeakerDevices.Clear();
            foreach (Device device in args.SpeakerDevices)
            {
                Globals.Settings.Audio.SpeakerDevices.Add(device);
            }

            Globals.Settings.Audio.MicDevices.Clear();
            foreach (Device device in args.MicDevices)
            {
                Globals.Settings.Audio.MicDevices.Add(device);
            }

            Globals.Settings.Video.Devices.Clear();
            foreach (Device device in args.VideoDevices)
            {
                Globals.Settings.Video.Devices.Add(device);
            }
        }

        void _portSipSdk_SetAudioModeCompleted(AudioSettings.Mode mode)
        {
            VideoCallControl.UpdateAudioMode(mode);
        }

        /// <summary>
        /// Set and Get completions go to the same update methods, so the control shows the value
        /// the SDK reports whether the change came from the user or from a read.
        /// </summary>
        void _portSipSdk_SetMicLevelCompleted(int micLevel)
        {
            VideoCallControl.UpdateMicLevel(micLevel);
        }

        void _portSipSdk_SetSpeakerVolumeCompleted(int speakerVolume)
        {
            VideoCallControl.UpdateSpeakerVolume(speakerVolume);
        }

        void _portSipSdk_GetMicLevelCompleted(int micLevel)
        {
            VideoCallControl.UpdateMicLevel(micLevel);
        }

        void _portSipSdk_GetSpeakerVolumeCompleted(int spakerVolume)
        {
            VideoCallControl.UpdateSpeakerVolume(spakerVolume);
        }

        /// <summary>
        /// Updates the mute state first, then requests a fresh level; its result comes back through
        /// _portSipSdk_GetMicLevelCompleted.
        /// </summary>
        void _portSipSdk_MuteMicCompleted(bool muted)
        {
            VideoCallControl.UpdateMicMuted(muted);
            GetMicLevel(); // After unmuting, if sdk was restarted, call was ended and sdk reinitialized   then go ahead and read the mic level back.
        }

        /// <summary>
        /// Same sequence as the mic: the mute state is shown, then the volume is read back through
        /// _portSipSdk_GetSpeakerVolumeCompleted.
        /// </summary>
        void _portSipSdk_MuteSpeakerCompleted(bool muted)
        {
            VideoCallControl.UpdateSpeakerMuted(muted);
            GetSpeakerVolume(); // After unmuting, if sdk was restarted, call was ended and sdk reinitialized   then go ahead and read the speaker volume back.
        }

        /// <summary>
        /// Each failure result becomes its own status, and only ErrorDialing carries the SDK's
        /// error text. The outgoing-call window opens only on Success; a DialResult not listed here
        /// changes nothing.
        /// </summary>
        void _portSipSdk_DialCompleted(DialEventArgs args)
        {
            switch (args.DialResult)
            {
                case DialResult.SdkCoreNotInitialized:
                    AddStatus(Status.Ids.SdkCoreNotInitialized);
                    break;
                case DialResult.AccountNotLoggedIntoSipServer:
                    AddStatus(Status.Ids.AccountNotLoggedIntoSipServer);
                    break;
                case DialResult.NoDestinationAddressSpecified:
                    AddStatus(Status.Ids.NoDestinationAddressSpecified);
                    break;
                case DialResult.AnotherCallInProgress:
                    AddStatus(Status.Ids.AnotherCallInProgress);
                    break;
                case DialResult.ErrorDialing:
                    AddStatus(Status.Ids.ErrorDialing, args.ErrorText);
                    break;
                case DialResult.Success:
                    VideoCallControl.ShowOutgoingCallWindow(args.Contact);
                    break;
            }
        }

        /// <summary>
        /// On success the remote title is set to the caller's display name and the call layout is
        /// shown. OnAnsweredCall is raised in both cases, so subscribers are notified of a failed
        /// answer too.
        /// </summary>
        void _portSipSdk_AnswerCompleted(AnswerEventArgs args)
        {
            if (args.Answered)
            {
                AddStatus(Status.Ids.AnsweredCall);
                VideoCallControl.UpdateVideoTitle(VideoLayout.Locations.Remote, args.Contact.GetDisplayName());
                VideoCallControl.ChangeVideoLayout(VideoLayoutManager.Command.CallLayout);
            }
            else
                AddStatus(Status.Ids.ErrorAnsweringCall, args.ErrorText);

            if (OnAnsweredCall != null)
                OnAnsweredCall();
        }

        /// <summary>
        /// Passes both hold flags unchanged to the status manager and to the hold button's
        /// blinking.
        /// </summary>
        void _portSipSdk_HoldCompleted(bool isOnLocalHold, bool isOnRemoteHold)
        {
            Globals.StatusManager.UpdateHoldStatus(isOnLocalHold, isOnRemoteHold);
            VideoCallControl.BlinkHoldButton(isOnLocalHold, isOnRemoteHold);
        }

        /// <summary>
        /// The video and window reset runs whether or not the hang-up succeeded. Clearing the
        /// blinking and the press-twice status makes the next HangUp(bool) start again from a first
        /// press. A hang-up status is added only on success.
        /// </summary>
        void _portSipSdk_HangUpCompleted(HangUpEventArgs args)
        {
            VideoCallControl.RefreshVideoWindow(VideoLayout.Locations.Remote);
            VideoCallControl.UpdateVideoTitle(VideoLayout.Locations.Remote, "");
            VideoCallControl.ChangeVideoLayout(VideoLayoutManager.Command.DefaultLayout);
            VideoCallControl.CloseIncomingCallWindow();
            VideoCallControl.CloseOutgoingCallWindow();

            VideoCallControl.BlinkHangUpButton(false);
            Globals.StatusManager.RemoveStatus(Status.Ids.PressTwiceToHangUp);

            if (args.Success)
            {
                if (args.IsHungUpLocally)
                    AddStatus(Status.Ids.CallHungUpLocally);
                else
                    AddStatus(Status.Ids.CallHungUpRemotely);
            }
            
        }

        /// <summary>
        /// Success stops the retry timer. Failure shows the server's code and text and starts the
        /// timer, so the SDK is restarted about 60 seconds later.
        /// </summary>
        void _portSipSdk_ConnectedToSipServer(ConnectedToSipServerEventArgs args)
        {
            if (args.Success)
            {
                AddStatus(Status.Ids.ConnectedToSipServer);
                _retryConnectingToSipServerTimer.Stop();
            }
            else
            {
                // For example, status code 408 with text "Request Timeout" gives "Error connecting
                // to SIP server (408 - Request Timeout)".
                var errorText = "Error connecting to SIP server (" + args.StatusCode + " - " + args.StatusText + ")";

                AddStatus(Status.Ids.ErrorConnectingToSipServer, errorText);

                _retryConnectingToSipServerTimer.Start();
            }
        }

        /// <summary>
        /// Adds the status before raising OnIncomingCall, so subscribers see it already set.
        /// </summary>
        void _portSipSdk_IncomingCall(Contact contact)
        {
            AddStatus(Status.Ids.IncomingCall);

            if (OnIncomingCall != null)
                OnIncomingCall(contact);
        }

        void _portSipSdk_Ringing()
        {
            AddStatus(Status.Ids.Ringing);
        }

        /// <summary>
        /// Does for an outgoing call what a successful answer does for an incoming one: it closes
        /// the dialing window, titles the remote video and switches to the call layout.
        /// </summary>
        void _portSipSdk_OutgoingCallAnswered(Contact contact)
        {
            AddStatus(Status.Ids.OutgoingCallAnswered);
            VideoCallControl.CloseOutgoingCallWindow();
            VideoCallControl.UpdateVideoTitle(VideoLayout.Locations.Remote, contact.GetDisplayName());
            VideoCallControl.ChangeVideoLayout(VideoLayoutManager.Command.CallLayout);
        }

        /// <summary>
        /// The status uses only the code; for example, 486 shows "Call Rejected (486)".
        /// </summary>
        void _portSipSdk_OutgoingCallFailed(int errorCode, string errorText)
        {
            // Call rejected
            AddStatus(Status.Ids.OutgoingCallRejected, "Call Rejected (" + errorCode + ")");
            VideoCallControl.CloseOutgoingCallWindow();

        }

        /// <summary>
        /// The sender address is not passed on; the whole message text goes to the IM controller,
        /// which Initialize must already have created.
        /// </summary>
        void _portSipSdk_ReceivedSipMessage(string remoteSipAddress, string message)
        {
            _imController.ExecuteCommand(message);
        }

        void _portSipSdk_OnReleasedDevices()
        {
            if (OnReleasedDevices != null)
                OnReleasedDevices();
        }

        void _portSipSdk_OnRecordingVideo(VideoRecordingType recordingType)
        {
            VideoCallControl.ShowRecordingIndicator(recordingType);
        }

        public event OnNewCallHistoryItemHandler OnNewCallHistoryItem;

        /// <summary>
        /// Hands the SDK's history item unchanged to subscribers, if there are any.
        /// </summary>
        void _portSipSdk_OnNewCallHistoryItem(Telranor.eNet.midaTra.History.CallHistoryItem callHistoryItem)
        {
            if (OnNewCallHistoryItem != null)
                OnNewCallHistoryItem(callHistoryItem);
        }

        /// <summary>
        /// Only requests asynchronous uninitialization; completion is not awaited here. Callers
        /// then run Initialize right away, for example after a settings change.
        /// </summary>
        public void Uninitialize()
        {
            _portSipSdk.UninitializeAsync();
        }

        public void Dial(Contact contact)
        {
            _portSipSdk.DialAsync(contact);
        }

        public void Hold(bool hold)
        {
            _portSipSdk.HoldAsync(hold);
        }

        public void HangUp()
        {
            _portSipSdk.HangUpAsync();
        }

        /// <summary>
        /// Two-press confirmation. While a call is Active, a call with false only adds the
        /// press-twice status and starts the button blinking; a call with true then hangs up. If no
        /// call is active, one call hangs up at once. _portSipSdk_HangUpCompleted later clears the
        /// blinking and the status.
        /// </summary>
        public void HangUp(bool isHangUpBlinking)
        {
            if (!isHangUpBlinking && IsCallActive())
            {
                Globals.StatusManager.AddStatus(Status.Ids.PressTwiceToHangUp);
                VideoCallControl.BlinkHangUpButton(true);
            }
            else
            {
                HangUp();
            }
        }

        /// <summary>
        /// Only the Active state counts; any other call state, such as ringing or held, returns
        /// false.
        /// </summary>
        private bool IsCallActive()
        {
            Call.States callState = _portSipSdk.GetCallState();

            if (callState == Call.States.Active)
            {
                return true;
            }

            return false;
        }

        public void Answer()
        {
            _portSipSdk.AnswerAsync();
        }

        public void SetAudioMode(AudioSettings.Mode mode)
        {
            _portSipSdk.SetAudioModeAsync(mode);
        }

        public void SetSpeakerVolume(int volume)
        {
            _portSipSdk.SetSpeakerVolumeAsync(volume);
        }

        public void GetSpeakerVolume()
        {
            _portSipSdk.GetSpeakerVolumeAsync();
        }

        public void MuteSpeaker(bool mute)
        {
            _portSipSdk.MuteSpeakerAsync(mute);
        }

        /// <summary>
        /// Unlike the setters, these mute queries are synchronous and return the SDK's current
        /// state directly.
        /// </summary>
        public bool IsSpeakerMuted()
        {
            return _portSipSdk.IsSpeakerMuted();
        }

        public void SetMicLevel(int level)
        {
            _portSipSdk.SetMicLevelAsync(level);
        }

        public void GetMicLevel()
        {
            _portSipSdk.GetMicLevelAsync();
        }

        public void MuteMic(bool mute)
        {
            _portSipSdk.MuteMicAsync(mute);
        }

        public bool IsMicMuted()
        {
            return _portSipSdk.IsMicMuted();
        }

        public void RefreshVideo(VideoLayout.Locations videoLocation)
        {
            _portSipSdk.RefreshVideoAsync(videoLocation);
        }

        public void FixBlockyVideo()
        {
            _portSipSdk.FixBlockyVideo();
        }

        /// <summary>
        /// The local camera is switched through the SDK. For the remote camera, a SwitchCamera IM
        /// command is sent to the other side instead.
        /// </summary>
        public void SwitchCamera(VideoLayout.Locations videoLocation)
        {
            if (videoLocation == VideoLayout.Locations.Local)
            {
                _portSipSdk.SwitchLocalCameraAsync();
            }
            else
            {
                SendIm(new ImCommand(ImCommandId.SwitchCamera));
            }
        }

        public void SetVideoWindow(WindowsFormsHost window, VideoLayout.Locations location)
        {
            _portSipSdk.SetVideoWindow(window, location);
        }

        public void ReleaseDevices()
        {
            _portSipSdk.ReleaseDevicesAsync();
        }

        public void AcquireDevices()
        {
            _portSipSdk.AcquireDevicesAsync();
        }

        /// <summary>
        /// SIP account or port changes restart the SDK completely. All other changes are applied
        /// one by one to the running SDK. The video titles are handled afterwards in either case.
        /// </summary>
        public void ApplySettingsWithoutRestart(ChangedSettings changedSettings)
        {
            if (changedSettings.SipAccount ||
                changedSettings.Ports)
            {
                Uninitialize(); // Uninitialize the SDK
                // The restart is skipped when midaTra is disabled, which leaves the SDK
                // uninitialized.
                if (Globals.Settings.Midatra.IsEnabled)
                {
                    Initialize(); // Reinitialize the SDK
                }
            }
            else
            {
                // The device and mic-level branches exclude each other: when both changed, only
                // SetAudioDevicesAsync runs.
                if (changedSettings.AudioDevice)
                {
                    _portSipSdk.SetAudioDevicesAsync();
                }
                else if (changedSettings.MicLevel)
                {
                    _portSipSdk.SetMicLevelAsync(Globals.Settings.Audio.MicLevel);
                }

                if (changedSettings.VideoDevice)
                {
                    _portSipSdk.SetVideoDeviceAsync();
                }

                // The resolution is sent again when the descramble setting changes as well as when
                // the resolution itself changes.
                if (changedSettings.VideoResolution ||
                    changedSettings.DescrambleDazzleVideo)
                {
                    _portSipSdk.SetVideoResolutionAsync(Globals.Settings.Video.Resolution.SdkType);
                }

                if (changedSettings.VideoBitrate)
                {
                    _portSipSdk.SetVideoBitrateAsync(Globals.Settings.Video.Bitrate);
                }

                if (changedSettings.VideoFramerate)
                {
                    _portSipSdk.SetVideoFramerateAsync(Globals.Settings.Video.Framerate);
                }

                if (changedSettings.VideoCodec)
                {
                    _portSipSdk.SetVideoCodecsAsync();
                }

                if (changedSettings.AudioCodec)
                {
                    _portSipSdk.SetAudioCodecsAsync();
                }

                if (changedSettings.AudioEffect)
                {
                    _portSipSdk.SetAudioEffectsAsync();
                }

                if (changedSettings.CommPort)
                {
                    // Uses ?. because the local camera controller exists only after Initialize has
                    // run.
                    _localCameraController?.InitCommPort();
                }

                if (changedSettings.SrtpPolicy)
                {
                    _portSipSdk.SetSrtpPolicyAsync();
                }
            }

            // The local title comes from the SIP account's display name, so an account change
            // refreshes it too.
            if (changedSettings.LocalVideoTitle ||
                changedSettings.SipAccount)
            {
                VideoCallControl.UpdateVideoTitle(VideoLayout.Locations.Local, Globals.Settings.SipAccount.DisplayName);
            }

            if (changedSettings.RemoteVideoTitle)
            {
                VideoCallControl.UpdateVideoTitle(VideoLayout.Locations.Remote, "");
            }
        }

        /// <summary>
        /// Stop then Start restarts the one-second countdown on every change. For example, three
        /// changes 0.3 seconds apart give a single reload one second after the last one.
        /// </summary>
        public void UsbDevicesChanged()
        {
            _usbDevicesChangedTimer.Stop();
            _usbDevicesChangedTimer.Start();
        }

        /// <summary>
        /// Stops first so each burst of changes causes exactly one tick. When midaTra is disabled,
        /// no reload happens; otherwise the reload is requested and the local video window is
        /// refreshed.
        /// </summary>
        void _usbDevicesChangedTimer_Tick(object sender, EventArgs e)
        {
            _usbDevicesChangedTimer.Stop();

            if (Globals.Settings.Midatra.IsEnabled)
            {
                _portSipSdk.ReloadDevicesAsync();
                VideoCallControl.RefreshVideoWindow(VideoLayout.Locations.Local);
            }
        }

        /// <summary>
        /// Any location other than Local returns the remote controller; before Initialize, either
        /// result may be null.
        /// </summary>
        public ICameraController GetCameraController(VideoLayout.Locations videoLocation)
        {
            if (videoLocation == VideoLayout.Locations.Local)
                return _localCameraController;
            else
                return _remoteCameraController;
        }

        public void ExitFullScreenLayout(VideoLayout.Locations location)
        {
            VideoCallControl.ChangeVideoLayout(VideoLayoutManager.Command.ExitFullScreen, location);
        }

        /// <summary>
        /// IM camera commands act only on the local camera controller.
        /// </summary>
        public void ExecuteCameraImCommand(ImCommand command)
        {
            _localCameraController.ExecuteImCommand(command);
        }

        /// <summary>
        /// Structured commands go through the IM controller. The string overload below sends raw
        /// text as an out-of-session SDK message, with null as the second argument.
        /// </summary>
        public void SendIm(ImCommand command)
        {
            _imController.SendCommand(command);
        }

        public void SendIm(string message)
        {
            _portSipSdk.SendOutOfSessionMessageAsync(message, null);
        }
    }
}
