/*
 * Describes one item to forward: the source XML path, its destinations, the file or quick message
 * to send, the subject, a reference id, and flags for auto-send and deletion. Status records the
 * parse outcome. ForwardingType is not stored but derived from which optional fields are filled.
 * ToString produces a multi-line log dump that includes the nested Destinations text.
 */
namespace Telranor.eNet.Messenger.Forwarding
{
    public class Info
    {
        public enum Statuses
        {
            Unknown,
            Parsed,
            ParseError
        }

        public enum DocumentTypes
        {
            Unknown,
            Telemetry,
            Form,
            AudioClip
        }

        public enum ForwardingTypes
        {
            Undefined,
            Message,
            Case,
            ActionButton
        }

        public Statuses Status { get; set; }
        public string XmlPath { get; set; }
        public int Version { get; set; }
        public Destinations Destinations { get; set; }
        public string FileToForward { get; set; }
        public bool DeleteWhenDone { get; set; }
        public DocumentTypes DocumentType { get; set; }
        public string Subject { get; set; }
        public bool AutoSend { get; set; }
        public QuickMessage QuickMessage { get; set; }
        public string ReferenceId { get; set; }
        public string CaseTemplateGuid { get; set; }
        public string HomeScreenButtonText { get; set; }

        /// <summary>
        /// Case wins over ActionButton, so an Info with both a case template GUID and button text
        /// is a Case, and one with neither is a Message. Whitespace-only values count as filled.
        /// </summary>
        public ForwardingTypes ForwardingType
        {
            get
            {
                if (!string.IsNullOrEmpty(CaseTemplateGuid))
                {
                    return ForwardingTypes.Case;
                }
                
                if (!string.IsNullOrEmpty(HomeScreenButtonText))
                {
                    return ForwardingTypes.ActionButton;
                }
                
                return ForwardingTypes.Message;
            }
        }

        /// <summary>
        /// Starts unparsed with an empty Destinations and an empty file path. QuickMessage,
        /// XmlPath, CaseTemplateGuid and HomeScreenButtonText stay null, so ForwardingType is
        /// Message by default.
        /// </summary>
        public Info()
        {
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

        public override string ToString()
        {
            // Destinations.ToString supplies its own "\n\t"-separated lines, which line up with
            // the others at one tab.
            return
                $"Forwarding Info:" +
                $"\n\tXml Path: {XmlPath}" +
                $"\n\tVersion: {Version}" +
                $"\n\t{Destinations}" +
                $"\n\tFile To Forward: {FileToForward}" +
                $"\n\tDelete When Done: {DeleteWhenDone}" +
                $"\n\tDocument Type: {DocumentType}" +
                $"\n\tSubject: {Subject}" +
                $"\n\tAuto Forward: {AutoSend}" +
                $"\n\tReference Id: {ReferenceId}" +
                $"\n\tCase Template GUID: {CaseTemplateGuid}" +
                $"\n\tHome Screen Button Text: {HomeScreenButtonText}";
        }
    }
}
