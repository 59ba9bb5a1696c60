using Newtonsoft.Json.Linq;

namespace Telranor.eNet.Workflow.Controls.Chat
{
    /// <summary>
    /// Notification actions parsed from "onSentPrivateChatMessage", added when a private chat message is sent.
    /// </summary>
    public class OnSentPrivateChatMessage : OnSentChatMessage
    {
        public static new OnSentPrivateChatMessage FromJson(JToken parent, TemplateControl templateControl)
        {
            return FromJson<OnSentPrivateChatMessage>(parent?["onSentPrivateChatMessage"], templateControl);
        }
    }
}
