using System.Collections.Generic;

namespace VelnoTor.Config
{
    public enum ActionType
    {
        Function,
        Call
    }

    /// <summary>
    /// A home screen button. It sends a quick message, opens a case template, opens a menu of
    /// nested buttons (Function) or places a call. BackgroundColor is RGBA, red in the top byte.
    /// </summary>
    public class ActionButton
    {
        public string Text { get; set; }
        public bool Enabled { get; set; }
        public ActionType Type { get; set; }
        public int? ImageId { get; set; }
        public uint? BackgroundColor { get; set; }
        public string Arguments { get; set; }
        public List<ActionButton> ActionButtons { get; set; }
        public bool IsSearchEnabled { get; set; }
        public QuickMessage QuickMessage { get; set; }
        public CaseTemplate CaseTemplate { get; set; }
        public VideoCall VideoCall { get; set; }
    }

    public class CaseTemplate
    {
        public string Guid { get; set; }
        public int Revision { get; set; }
    }

    /// <summary>
    /// Path is the local file the template was saved to; the service does not send it.
    /// </summary>
    public class FormTemplate
    {
        public string Name { get; set; }
        public string Guid { get; set; }
        public int? Revision { get; set; }
        public string Path { get; set; }
    }
}
