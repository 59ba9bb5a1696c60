/*
 * Declares what other code may ask of the main window: bring it to the front, select a tab or show
 * tracking with a reason, and update a server status icon, along with the enums those calls take.
 */
namespace Telranor.eNet
{
    public interface IMainWindow
    {
        void ShowTrackingControl(SelectTabReason reason);
        /// <summary>
        /// Takes MainWindow.ServerType, which is a separate type from
        /// Telranor.eNet.Messenger.ServerType.
        /// </summary>
        void UpdateServerIcon(MainWindow.ServerType serverType, ServerStatus serverStatus);
        void BringToFront();
        void SelectTab(TabPages tabPage, SelectTabReason reason);
    }

    public enum SelectTabReason
    {
        ButtonClick,
        IncomingCase,
        VideoMeetingStarted,
        ReadMessageAudioCall,
        ReadMessageVideoCall,
        VideoOptionDisabled,
        InitialLoadLastSelected,
        InitialLoadConfigured,
        AnsweredVideoCall,
        TripAdded,
        TripArrived,
        LoginCallback,
        WorkflowOptionDisabled,
        TrackingOptionDisabled
    }

    /// <summary>
    /// Undefined is zero, so an unset ServerStatus reads as Undefined rather than Connected.
    /// </summary>
    public enum ServerStatus
    {
        Undefined,
        Connecting,
        Connected,
        Error
    }

    public enum TabPages
    {
        Home,
        Messages,
        VideoCall,
        CallHistory,
        Telemetry,
        Tracking,
        Cases,
        Dashboard,
        LastUsed
    }
}
