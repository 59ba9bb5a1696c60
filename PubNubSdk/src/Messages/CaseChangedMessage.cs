namespace PubNubSdk.Messages
{
    /// <summary>
    /// Sets its Type so the receiver routes it to the case-changed handler.
    /// </summary>
    public class CaseChangedMessage : Message
    {
        public CaseChangedMessage()
        {
            Type = MessageType.CaseChanged;
        }

        public int CaseId { get; set; }
        public string TemplateGuid { get; set; }
        public int TemplateRevision { get; set; }
        public string ControlName { get; set; }
    }
}
