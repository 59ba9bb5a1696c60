//------------------------------------------------------------------------------
// The program's user settings (window sizes and places, column widths, the last tab, the
// outbound trip, tokens), in the form the settings designer generates, with the properties
// that the program reads and writes.
//------------------------------------------------------------------------------

namespace Telranor.eNet.Properties {


    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {

        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        public static Settings Default {
            get {
                return defaultInstance;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0.15")]
        public double AcknowledgedColumnWidth {
            get {
                return ((double)(this["AcknowledgedColumnWidth"]));
            }
            set {
                this["AcknowledgedColumnWidth"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("400")]
        public double AttachDialogWindowHeight {
            get {
                return ((double)(this["AttachDialogWindowHeight"]));
            }
            set {
                this["AttachDialogWindowHeight"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("600")]
        public double AttachDialogWindowWidth {
            get {
                return ((double)(this["AttachDialogWindowWidth"]));
            }
            set {
                this["AttachDialogWindowWidth"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("700")]
        public double CaseWindowHeight {
            get {
                return ((double)(this["CaseWindowHeight"]));
            }
            set {
                this["CaseWindowHeight"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool CaseWindowMaximized {
            get {
                return ((bool)(this["CaseWindowMaximized"]));
            }
            set {
                this["CaseWindowMaximized"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("900")]
        public double CaseWindowWidth {
            get {
                return ((double)(this["CaseWindowWidth"]));
            }
            set {
                this["CaseWindowWidth"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool ChatWindowMaximized {
            get {
                return ((bool)(this["ChatWindowMaximized"]));
            }
            set {
                this["ChatWindowMaximized"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("400")]
        public double ChatWindowWidth {
            get {
                return ((double)(this["ChatWindowWidth"]));
            }
            set {
                this["ChatWindowWidth"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("400")]
        public double ChatWindowHeight {
            get {
                return ((double)(this["ChatWindowHeight"]));
            }
            set {
                this["ChatWindowHeight"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public global::System.Collections.Specialized.StringCollection CollapsedFacilityIds {
            get {
                return ((global::System.Collections.Specialized.StringCollection)(this["CollapsedFacilityIds"]));
            }
            set {
                this["CollapsedFacilityIds"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public global::System.Collections.Specialized.StringCollection CollapsedVideoDestinationFacilityIds {
            get {
                return ((global::System.Collections.Specialized.StringCollection)(this["CollapsedVideoDestinationFacilityIds"]));
            }
            set {
                this["CollapsedVideoDestinationFacilityIds"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("600")]
        public double CreateMessageWindowHeight {
            get {
                return ((double)(this["CreateMessageWindowHeight"]));
            }
            set {
                this["CreateMessageWindowHeight"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool CreateMessageWindowMaximized {
            get {
                return ((bool)(this["CreateMessageWindowMaximized"]));
            }
            set {
                this["CreateMessageWindowMaximized"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("800")]
        public double CreateMessageWindowWidth {
            get {
                return ((double)(this["CreateMessageWindowWidth"]));
            }
            set {
                this["CreateMessageWindowWidth"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("768")]
        public double DashboardWindowHeight {
            get {
                return ((double)(this["DashboardWindowHeight"]));
            }
            set {
                this["DashboardWindowHeight"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public double DashboardWindowLeft {
            get {
                return ((double)(this["DashboardWindowLeft"]));
            }
            set {
                this["DashboardWindowLeft"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool DashboardWindowMaximized {
            get {
                return ((bool)(this["DashboardWindowMaximized"]));
            }
            set {
                this["DashboardWindowMaximized"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool DashboardWindowMinimized {
            get {
                return ((bool)(this["DashboardWindowMinimized"]));
            }
            set {
                this["DashboardWindowMinimized"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public double DashboardWindowTop {
            get {
                return ((double)(this["DashboardWindowTop"]));
            }
            set {
                this["DashboardWindowTop"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1024")]
        public double DashboardWindowWidth {
            get {
                return ((double)(this["DashboardWindowWidth"]));
            }
            set {
                this["DashboardWindowWidth"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool EnableZoomLogging {
            get {
                return ((bool)(this["EnableZoomLogging"]));
            }
            set {
                this["EnableZoomLogging"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int GeneralSettingsTabIndex {
            get {
                return ((int)(this["GeneralSettingsTabIndex"]));
            }
            set {
                this["GeneralSettingsTabIndex"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool IsDashboardFullScreen {
            get {
                return ((bool)(this["IsDashboardFullScreen"]));
            }
            set {
                this["IsDashboardFullScreen"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Home")]
        public string LastSelectedTabPage {
            get {
                return ((string)(this["LastSelectedTabPage"]));
            }
            set {
                this["LastSelectedTabPage"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public ulong LastZoomMeetingId {
            get {
                return ((ulong)(this["LastZoomMeetingId"]));
            }
            set {
                this["LastZoomMeetingId"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int MainSettingsTabIndex {
            get {
                return ((int)(this["MainSettingsTabIndex"]));
            }
            set {
                this["MainSettingsTabIndex"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool MainWindowCentered {
            get {
                return ((bool)(this["MainWindowCentered"]));
            }
            set {
                this["MainWindowCentered"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("768")]
        public double MainWindowHeight {
            get {
                return ((double)(this["MainWindowHeight"]));
            }
            set {
                this["MainWindowHeight"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public double MainWindowLeft {
            get {
                return ((double)(this["MainWindowLeft"]));
            }
            set {
                this["MainWindowLeft"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool MainWindowMaximized {
            get {
                return ((bool)(this["MainWindowMaximized"]));
            }
            set {
                this["MainWindowMaximized"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool MainWindowMinimized {
            get {
                return ((bool)(this["MainWindowMinimized"]));
            }
            set {
                this["MainWindowMinimized"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public double MainWindowTop {
            get {
                return ((double)(this["MainWindowTop"]));
            }
            set {
                this["MainWindowTop"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1024")]
        public double MainWindowWidth {
            get {
                return ((double)(this["MainWindowWidth"]));
            }
            set {
                this["MainWindowWidth"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int MessengerSettingsTabIndex {
            get {
                return ((int)(this["MessengerSettingsTabIndex"]));
            }
            set {
                this["MessengerSettingsTabIndex"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0.15")]
        public double OpenedColumnWidth {
            get {
                return ((double)(this["OpenedColumnWidth"]));
            }
            set {
                this["OpenedColumnWidth"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0001-01-01T00:00:00")]
        public global::System.DateTime OutboundTripArrivalTime {
            get {
                return ((global::System.DateTime)(this["OutboundTripArrivalTime"]));
            }
            set {
                this["OutboundTripArrivalTime"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0001-01-01T00:00:00")]
        public global::System.DateTime OutboundTripETA {
            get {
                return ((global::System.DateTime)(this["OutboundTripETA"]));
            }
            set {
                this["OutboundTripETA"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string OutboundTripGuid {
            get {
                return ((string)(this["OutboundTripGuid"]));
            }
            set {
                this["OutboundTripGuid"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool OutboundTripIsArrived {
            get {
                return ((bool)(this["OutboundTripIsArrived"]));
            }
            set {
                this["OutboundTripIsArrived"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int OutboundTripLinkedMessageId {
            get {
                return ((int)(this["OutboundTripLinkedMessageId"]));
            }
            set {
                this["OutboundTripLinkedMessageId"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int OutboundTripLinkedTrackingEventId {
            get {
                return ((int)(this["OutboundTripLinkedTrackingEventId"]));
            }
            set {
                this["OutboundTripLinkedTrackingEventId"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("600")]
        public double ReadMessageWindowHeight {
            get {
                return ((double)(this["ReadMessageWindowHeight"]));
            }
            set {
                this["ReadMessageWindowHeight"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool ReadMessageWindowMaximized {
            get {
                return ((bool)(this["ReadMessageWindowMaximized"]));
            }
            set {
                this["ReadMessageWindowMaximized"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("800")]
        public double ReadMessageWindowWidth {
            get {
                return ((double)(this["ReadMessageWindowWidth"]));
            }
            set {
                this["ReadMessageWindowWidth"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0.15")]
        public double ReceivedColumnWidth {
            get {
                return ((double)(this["ReceivedColumnWidth"]));
            }
            set {
                this["ReceivedColumnWidth"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string RefreshToken {
            get {
                return ((string)(this["RefreshToken"]));
            }
            set {
                this["RefreshToken"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0.15")]
        public double SentColumnWidth {
            get {
                return ((double)(this["SentColumnWidth"]));
            }
            set {
                this["SentColumnWidth"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0.25")]
        public double SubjectColumnWidth {
            get {
                return ((double)(this["SubjectColumnWidth"]));
            }
            set {
                this["SubjectColumnWidth"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int TelemetrySettingsTabIndex {
            get {
                return ((int)(this["TelemetrySettingsTabIndex"]));
            }
            set {
                this["TelemetrySettingsTabIndex"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0.15")]
        public double ToFromColumnWidth {
            get {
                return ((double)(this["ToFromColumnWidth"]));
            }
            set {
                this["ToFromColumnWidth"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int TrackingSettingsTabIndex {
            get {
                return ((int)(this["TrackingSettingsTabIndex"]));
            }
            set {
                this["TrackingSettingsTabIndex"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("768")]
        public double TrackingWindowHeight {
            get {
                return ((double)(this["TrackingWindowHeight"]));
            }
            set {
                this["TrackingWindowHeight"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public double TrackingWindowLeft {
            get {
                return ((double)(this["TrackingWindowLeft"]));
            }
            set {
                this["TrackingWindowLeft"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool TrackingWindowMaximized {
            get {
                return ((bool)(this["TrackingWindowMaximized"]));
            }
            set {
                this["TrackingWindowMaximized"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool TrackingWindowMinimized {
            get {
                return ((bool)(this["TrackingWindowMinimized"]));
            }
            set {
                this["TrackingWindowMinimized"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public double TrackingWindowTop {
            get {
                return ((double)(this["TrackingWindowTop"]));
            }
            set {
                this["TrackingWindowTop"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1024")]
        public double TrackingWindowWidth {
            get {
                return ((double)(this["TrackingWindowWidth"]));
            }
            set {
                this["TrackingWindowWidth"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool UpgradeRequired {
            get {
                return ((bool)(this["UpgradeRequired"]));
            }
            set {
                this["UpgradeRequired"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int VideoCallSettingsTabIndex {
            get {
                return ((int)(this["VideoCallSettingsTabIndex"]));
            }
            set {
                this["VideoCallSettingsTabIndex"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int WorkflowSettingsTabIndex {
            get {
                return ((int)(this["WorkflowSettingsTabIndex"]));
            }
            set {
                this["WorkflowSettingsTabIndex"] = value;
            }
        }
    }
}
