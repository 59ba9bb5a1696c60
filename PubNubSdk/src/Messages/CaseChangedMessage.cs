namespace PubNubSdk.Messages
{
    /// <summary>
    /// Sets no Type in its constructor, unlike the other message classes.
    /// </summary>
    public class CaseChangedMessage : Message
    {
        public int CaseId { get; set; }
        public string TemplateGuid { get; set; }
        public int TemplateRevision { get; set; }
        public string ControlName { get; set; }
    }
}
