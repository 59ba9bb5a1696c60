using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using Telranor.eNet.Workflow.Database.Entities;
using Telranor.eNet.Workflow.Service;

namespace Telranor.eNet.Workflow.Controls.Chat
{
    /// <summary>
    /// Notification actions parsed from "onSentChatMessage", added when a message is sent to the team chat.
    /// </summary>
    public class OnSentChatMessage
    {
        public SendNotification SendNotification { get; set; }
        public List<SendNotification> SendNotifications { get; set; }

        public static OnSentChatMessage FromJson(JToken parent, TemplateControl templateControl)
        {
            return FromJson<OnSentChatMessage>(parent?["onSentChatMessage"], templateControl);
        }

        protected static T FromJson<T>(JToken token, TemplateControl templateControl) where T : OnSentChatMessage, new()
        {
            if (token == null)
            {
                return null;
            }

            return new T
            {
                SendNotification = SendNotification.FromJson(token, templateControl),
                SendNotifications = token.ParseArray("sendNotifications", SendNotification.FromJsonArray, templateControl, true)
            };
        }

        /// <summary>
        /// The array, when present, takes precedence over the single form.
        /// </summary>
        public List<CaseEvent> ToCaseEvents(string sourceControlName)
        {
            var caseEvents = new List<CaseEvent>();
            if (SendNotifications != null)
            {
                foreach (var sendNotification in SendNotifications)
                {
                    caseEvents.Add(sendNotification?.ToCaseEvent(sourceControlName));
                }
            }
            else
            {
                caseEvents.Add(SendNotification?.ToCaseEvent(sourceControlName));
            }
            return caseEvents;
        }
    }
}
