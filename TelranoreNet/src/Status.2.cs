/*
 * Describes one status message: an identifier from Ids, a General or Specific type, display text,
 * a colour and an integer timeout. Ids lists the states reported across the video SDK, SIP calls,
 * JalnoDex messaging, monitor discovery, 12-lead and case handling, update checks, and the SignalR
 * and workflow servers. The constructor gives each new instance defaults, and the two constants
 * are the named values for Timeout. The settings window clears the status by calling SetStatus
 * with Ids.Undefined and empty text.
 */
using System;
using System.Drawing;

namespace Telranor.eNet
{
    public class Status
    {
        #region Member Data
        /// <summary>
        /// The value 0 is also the default for an int, so a Timeout left unset in an object
        /// initializer equals ONLY_SHOW_ONCE as well.
        /// </summary>
        public const int ONLY_SHOW_ONCE = 0;
        public const int NEVER_TIMES_OUT = -1;

        public Ids Id { get; set; }

        /// <summary>
        /// Only Undefined has an explicit value (0); the rest count up in order, so ClearStatus is
        /// 1 and InitializingVideoSdk is 2. Inserting or reordering members shifts the numbers of
        /// every later member, which matters wherever these ids are stored or compared as integers.
        /// </summary>
        public enum Ids
        {
            [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames")]
            Undefined = 0,
            ClearStatus,
            InitializingVideoSdk,
            VideoSdkInitialized,
            ErrorInitializingVideoSdk,
            ErrorInitializingVideoSdkCore,
            ErrorInitializingSipAccount,
            ConnectingToSipServer,
            ConnectedToSipServer,
            ErrorConnectingToSipServer,
            SdkCoreNotInitialized,
            AccountNotLoggedIntoSipServer,
            NoDestinationAddressSpecified,
            AnotherCallInProgress,
            Dialing,
            ErrorConnecting,
            Ringing,
            OutgoingCallAnswered,
            OutgoingCallRejected,
            CallHungUpLocally,
            CallHungUpRemotely,
            OffHold,
            LocalHold,
            RemoteHold,
            LocalAndRemoteHold,
            IncomingCall,
            AnsweredCall,
            ErrorAnsweringCall,
            PressTwiceToHangUp,
            AlreadyInCallWith,
            ConnectingToJalnoDex,
            ErrorConnectingToJalnoDex,
            ConnectedToJalnoDex,
            CheckingForMessages,
            ReceivedMessage,
            SendingMessage,
            ErrorSendingMessage,
            MessageSent,
            CloseButtonDisabled,
            DiscoveringMonitors,
            NoMonitorsDiscovered,
            DiscoveredMonitors,
            Getting12LeadList,
            ErrorGetting12LeadList,
            No12LeadsFound,
            Got12LeadList,
            Downloading12Lead,
            ErrorDownloading12Lead,
            Downloaded12Lead,
            Converting12LeadToPdf,
            Converted12LeadToPdf,
            ErrorConverting12LeadToPdf,
            Converting12LeadToTlm,
            ErrorConverting12LeadToTlm,
            Converted12LeadToTlm,
            Sending12Lead,
            ErrorSending12Lead,
            Sent12Lead,
            GettingCaseList,
            ErrorGettingCaseList,
            NoCasesFound,
            GotCaseList,
            DownloadingCase,
            ErrorDownloadingCase,
            DownloadedCase,
            ConvertingCaseToPdf,
            ConvertedCaseToPdf,
            ErrorConvertingCaseToPdf,
            CheckingForUpdates,
            NoNewUpdatesFound,
            ErrorCheckingForUpdates,
            NewUpdateFound,
            ConnectingToSignalrServer,
            ErrorConnectingToSignalrServer,
            ConnectedToSignalrServer,
            SuccessSendingSignalrMessage,
            ErrorSendingSignalrMessage,
            ConnectingToWorkflowServer,
            ErrorConnectingToWorkflowServer,
            ConnectedToWorkflowServer,
            ZoomCallEnded,
            ZoomSmsOrEmailCalling,
            ErrorTimeIsInThePast,
            ErrorCheckingAlertsStatus,
            ErrorSettingAlertsStatus,
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames")]
        public enum Types
        {
            General,
            Specific
        }
        public Types Type { get; set; }
        public string Text { get; set; }
        /// <summary>
        /// This is System.Drawing.Color, not the WPF media colour type, so WPF brushes need a
        /// conversion.
        /// </summary>
        public Color Color { get; set; }
        public int Timeout { get; set; }
        #endregion

        #region Standard Methods
        /// <summary>
        /// New statuses start as Undefined, General, empty text, red and ONLY_SHOW_ONCE; callers
        /// override only what differs.
        /// </summary>
        public Status()
        {
            Id = Ids.Undefined;
            Type = Types.General;
            Text = "";
            Color = Color.Red;
            Timeout = ONLY_SHOW_ONCE;
        }
        #endregion
    }
}
