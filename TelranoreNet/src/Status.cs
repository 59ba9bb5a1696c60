using System.Drawing;

namespace Telranor.eNet
{
    public class Status
    {
        /// <summary>
        /// Timeout values with special meaning: 0 shows the text once, and -1 keeps it until
        /// replaced. Other values are seconds.
        /// </summary>
        public const int ONLY_SHOW_ONCE = 0;
        public const int NEVER_TIMES_OUT = -1;

        /// <summary>
        /// Status IDs for the UI window.
        /// </summary>
        public enum Ids
        {
            /// <summary>
            /// Undefined is 0, so an unset or default Ids value means no status.
            /// </summary>
            Undefined = 0,
            /// <summary>
            /// Members are numbered by position. Inserting or reordering one shifts every later
            /// value wherever ids are stored or compared as numbers.
            /// </summary>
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
            /// <summary>
            /// StatusManager's name for Undefined: no status.
            /// </summary>
            None = Undefined,
            /// <summary>
            /// The video service's names for the two dialing statuses: a call to SMS or email
            /// contacts, and a call to devices.
            /// </summary>
            CallingSMS = ZoomSmsOrEmailCalling,
            CallingDevices = Dialing,
        }

        /// <summary>
        /// Status Types for the UI window.
        /// </summary>
        public enum Types
        {
            /// <summary>
            /// General is first, so it is also the default value of Types.
            /// </summary>
            General,
            Specific
        }

        /// <summary>
        /// The Status ID.
        /// </summary>
        public Ids Id { get; set; }

        /// <summary>
        /// The Status Type.
        /// </summary>
        public Types Type { get; set; }

        /// <summary>
        /// The text that is shown in the UI window.
        /// </summary>
        public string Text { get; set; }

        /// <summary>
        /// The color that the text should appear in the UI window.
        /// </summary>
        public Color Color { get; set; }

        /// <summary>
        /// The number of seconds the text should appear in the UI window before automatically changing.
        /// </summary>
        public int Timeout { get; set; }

        /// <summary>
        /// An unset status has no id and empty, not null, text. It is red and uses the show-once
        /// timeout.
        /// </summary>
        public Status()
        {
            Id = Ids.Undefined;
            Type = Types.General;
            Text = "";
            // This is System.Drawing.Color, not a WPF media color.
            Color = Color.Red;
            Timeout = ONLY_SHOW_ONCE;
        }
    }
}
