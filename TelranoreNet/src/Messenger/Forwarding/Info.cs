using System;
using System.Runtime.Serialization;

namespace Telranor.eNet.Messenger.Forwarding {
    public class Info {
        public enum Statuses {
            Unknown,
            Parsed,
            ParseError
        }

        public enum ForwardingTypes {
            Undefined,
            Message,
            Case,
            ActionButton,
            QuickMessage
        }

        public enum DocumentTypes {
            Unknown,
            Telemetry,
            Form,
            AudioClip
        }
#if WORKFLOW || ONMIDATRA 
        [IgnoreDataMember]
#endif
        public Statuses Status { get; set; }
        public string XmlPath { get; set; }
#if WORKFLOW || ONMIDATRA
        [IgnoreDataMember]
#endif
        public int Version { get; set; }
#if WORKFLOW || ONMIDATRA
        [IgnoreDataMember]
#endif
        public Destinations Destinations { get; set; }
#if WORKFLOW || ONMIDATRA
        [IgnoreDataMember]
#endif
        public string FileToForward { get; set; }
#if WORKFLOW || ONMIDATRA
        [IgnoreDataMember]
#endif
        public bool DeleteWhenDone { get; set; }
        public DocumentTypes DocumentType { get; set; }
        public string Subject { get; set; }
        public bool AutoSend { get; set; }
        public QuickMessage QuickMessage { get; set; }
        public string ReferenceId { get; set; }
        public string CaseTemplateGuid { get; set; }
        public string HomeScreenButtonText { get; set; }
#if WORKFLOW || ONMIDATRA
        [IgnoreDataMember]
#endif
        public bool WasRepaired { get; set; }
        public string StartArguments { get; set; }
#if WORKFLOW || ONMIDATRA
        [IgnoreDataMember]
#endif
        public bool IsFolderMonitorAutoForward { get; set; }
#if WORKFLOW || ONMIDATRA
        [IgnoreDataMember]
#endif
        public string FolderMonitorTitle { get; set; }

        public ForwardingTypes ForwardingType {
            get {
                if ( !String.IsNullOrEmpty( CaseTemplateGuid ) ) {
                    return ForwardingTypes.Case;
                }
                if ( !String.IsNullOrEmpty( HomeScreenButtonText ) ) {
                    return ForwardingTypes.ActionButton;
                }
                return ForwardingTypes.Message;
            }
        }

        // Constructor
        public Info() {
            Status = Statuses.Unknown;
            Version = 0;
            Destinations = new Destinations();
            FileToForward = "";
            DeleteWhenDone = false;
            DocumentType = DocumentTypes.Unknown;
            Subject = null;
            AutoSend = false;
            ReferenceId = null;
        }

        public override string ToString() {
            return String.Format( "Forwarding Info:\n\tXml Path: {0}\n\tVersion: {1}\n\t{2}\n\tFile To Forward: {3}\n\tDelete When Done: {4}\n\tDocument Type: {5}\n\tSubject: {6}\n\tAuto Forward: {7}\n\tReference Id: {8}\n\tCase Template GUID: {9}\n\tHome Screen Button Text: {10}\n\tStart Arguments: {11}",
                XmlPath, Version, Destinations, FileToForward, DeleteWhenDone, DocumentType, Subject, AutoSend, ReferenceId,
                CaseTemplateGuid, HomeScreenButtonText, StartArguments );
        }
    }
}
